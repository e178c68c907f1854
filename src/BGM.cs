/// <summary>
/// Music ids for scriptBGMManager; the in-game tracks and None are the ids 0..4 that levels store.
/// </summary>
public enum BGM
{
	InGame1,
	InGame2,
	InGame3,
	InGame4,
	None,
	Menu,
	JingleMatchStart,
	JingleMatchEnd
}
