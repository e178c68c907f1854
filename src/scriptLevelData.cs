/// <summary>
/// Names of the levels that come with the game, each "NAME" or "NAME;SUFFIX". The layouts of the
/// built-in and bonus levels are not part of these scripts.
/// </summary>
public static class scriptLevelData
{
	public static readonly string[] BUILT_IN_LEVEL_NAMES = { "LEVEL 1", "LEVEL 2", "LEVEL 3", "LEVEL 4" };
	public static readonly string[] BONUS_LEVEL_NAMES = { "BONUS" };
	public static readonly string[] GENERATOR_LEVEL_NAMES = { "GENERATOR;  /  2-4P" };
}
