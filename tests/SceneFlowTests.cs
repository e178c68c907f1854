/*
 * Tests the screens that move the game to another level: a delayed scene change, the credits
 * scroll with its buttons, and the instructions and store back buttons. Each test steps frames and
 * then checks EngineHost.LoadedLevels or LastLevel.
 */
using UnityEngine;
using Xunit;

public class SceneFlowTests : GameTest
{
	[Fact]
	public void ChangeSceneLoadsItsSceneOnceItsDelayHasRunOut()
	{
		EngineHost.BuildScene(() =>
		{
			scriptChangeScene change = Make<scriptChangeScene>("changer");
			change.DelayToSwitchSceneSeconds = 1.0f;
			change.SceneNameToSwitch = "sceneMainMenu";
		});
		// Ten frames leave the one-second delay unfinished, and two more finish it.
		Step(10);
		Assert.Empty(EngineHost.LoadedLevels);
		Step(2);
		Assert.Equal("sceneMainMenu", LastLevel);
	}

	[Fact]
	public void CreditsScrollAndWrapTheirButtonsOpenAddressesAndIdZeroGoesBack()
	{
		GameObject list = null;
		scriptCreditsManager credits = null;
		scriptCreditsButtons back = null;
		EngineHost.BuildScene(() =>
		{
			list = Make("creditsList");
			credits = Make<scriptCreditsManager>("credits");
			credits.m_creditsList = list.transform;
			credits.m_endY = 100.0f;
			credits.m_speedMultiplier = 10.0f;
			back = Make<scriptCreditsButtons>("buttonBack");
		});
		// Ten one-second frames at speed multiplier 10 bring the list to m_endY, 100, and the next
		// frame wraps it back to 0.
		Step(10, 1.0f);
		Assert.Equal(100.0f, list.transform.localPosition.y, 3);
		Step(1, 1.0f);
		Assert.Equal(0.0f, list.transform.localPosition.y);

		// Each button message opens one address, recorded in order in Application.OpenedURLs.
		foreach (string button in new[] { "OnButtonForum", "OnButtonHomepage", "OnButtonFacebook", "OnButtonTwitter" })
		{
			credits.SendMessage(button);
		}
		Assert.Equal(new[] { "http://forums.toucharcade.com/showthread.php?p=2774908", "http://www.studio.example", "https://www.facebook.com/pages/example-studio", "https://twitter.com/examplestudio" }, Application.OpenedURLs);

		back.SendMessage("OnClick");
		Step();
		Assert.Equal("sceneMainMenu", LastLevel);
	}

	[Fact]
	public void InstructionsAndStoreBackButtonsGoToTheMainMenu()
	{
		scriptInstructionsButtons instructions = Make<scriptInstructionsButtons>("back");
		scriptInAppPurchasesButtons store = Make<scriptInAppPurchasesButtons>("back");
		// Id 1 on the store button loads nothing. After instructions back and store id 0 both
		// click in the same frame, the list holds a single "sceneMainMenu".
		store.m_iD = 1;
		store.SendMessage("OnClick");
		Step();
		Assert.Empty(EngineHost.LoadedLevels);
		instructions.SendMessage("OnClick");
		store.m_iD = 0;
		store.SendMessage("OnClick");
		Step();
		Assert.Equal(new[] { "sceneMainMenu" }, EngineHost.LoadedLevels);
	}
}
