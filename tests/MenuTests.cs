/*
 * Drives the menu-side scripts by building small scenes, sending them the messages a UI would
 * send, stepping frames and checking the levels loaded, the settings saved and the audio, screen
 * and application state left behind. Much of that state is static, so tests call EngineHost.Reset
 * and put defaults back. The feedback test starts a WebServer on a free loopback port and
 * publishes its URL in UNITY_STANDIN_HTTP, so the form's post reaches that server and can be
 * inspected.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	/// <summary>
	/// Binding to port 0 lets the OS pick a free loopback port; the listener is stopped at once so
	/// WebServer can bind the same number, which nothing holds in between.
	/// </summary>
	private static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	internal static WebServer StartWebServer()
	{
		WebServer server = new WebServer(FreePort(), null);
		Environment.SetEnvironmentVariable("UNITY_STANDIN_HTTP", server.Url);
		return server;
	}

	[Fact]
	public void MainMenuButtonsLoadTheirScenes()
	{
		// Nine button ids against eight expected scenes: one id loads no level, and LoadedLevels
		// must match the rest in this exact order.
		int[] ids = { 0, 1, 2, 3, 4, 5, 6, 11, 7 };
		string[] scenes = { "scenePlayTypeSelection", "sceneEditor", "sceneProfiles", "sceneInstructions", "sceneApplicationEnd", "sceneCredits", "sceneInAppStore", "sceneSettings" };
		foreach (int id in ids)
		{
			StartTests.MainMenu();
			scriptMainMenuButtons button = Make<scriptMainMenuButtons>("button");
			button.m_iD = id;
			button.SendMessage("OnClick");
			Step();
		}
		Assert.Equal(scenes, EngineHost.LoadedLevels);
	}

	[Fact]
	public void ChangedSettingsComeBackAfterARestart()
	{
		// Known starting values make the changes below real changes, so after Reset only Load can
		// bring them back; the final call keeps them from leaking into later tests.
		void Defaults()
		{
			scriptSaveGameManager.SetGFXQuality(scriptSaveGameManager.GFX_QUALITY_NORMAL);
			scriptSaveGameManager.sm_showNetStatus = false;
			scriptBGMManager.sm_bgmVolume = 0.5f;
			scriptSFXManager.SetVolume(0.5f);
		}
		Defaults();
		scriptSettingsManager settings = null;
		EngineHost.BuildScene(() =>
		{
			settings = Make<scriptSettingsManager>("SettingsManager");
			settings.m_gfxQuality = Make<TwoButtonSelectorManager>("gfxQuality");
			settings.m_gfxQuality.m_items = new[] { "NORMAL", "LOW", "LOWEST" }.ToList();
			settings.m_checkBoxNetStatus = Make<UICheckbox>("checkBoxNetStatus").transform;
			settings.m_sliderMusicVolume = Make<UISlider>("sliderMusic");
			settings.m_sliderSoundVolume = Make<UISlider>("sliderSound");
		});
		Step();
		// Next moves quality from NORMAL to LOW, the checkbox flips net status from false to true,
		// and the sliders give 0.2 music and 0.3 sound; the sound value is expected in both the
		// SFX volume and NGUITools.soundVolume.
		settings.m_gfxQuality.SendMessage("OnButtonNext");
		settings.m_checkBoxNetStatus.SendMessage("OnClick");
		settings.m_sliderMusicVolume.sliderValue = 0.2f;
		settings.m_sliderSoundVolume.sliderValue = 0.3f;
		Step();
		Click<scriptSettingsButtons>(settings, scriptSettingsButtons.BUTTON_BACK);
		Step();
		Assert.Equal("sceneMainMenu", LastLevel);

		EngineHost.Reset();
		Defaults();
		scriptSaveGameManager.Load();
		Assert.Equal((scriptSaveGameManager.GFX_QUALITY_LOW, true, 0.2f, 0.3f, 0.3f), (scriptSaveGameManager.sm_gfxQuality, scriptSaveGameManager.sm_showNetStatus, scriptBGMManager.sm_bgmVolume, scriptSFXManager.sm_sfxVolume, NGUITools.soundVolume));
		Defaults();
	}

	/// <summary>
	/// Opens the feedback panel with main-menu button id 13, fills and submits the form through the
	/// messages its inputs send, and returns the result box once it shows; StepUntil returning
	/// false fails the test.
	/// </summary>
	private static scriptQuickResultBox SendFeedback(string name, string eMail, string message)
	{
		scriptMainMenuManager menu = StartTests.MainMenu();
		scriptMainMenuButtons feedback = Make<scriptMainMenuButtons>("buttonFeedback");
		feedback.m_iD = 13;
		Step();
		feedback.SendMessage("OnClick");
		Assert.True(menu.m_sendFeedbackPanel.gameObject.activeSelf);
		Assert.Equal("buttonCancel", UICamera.selectedObject.name);
		menu.SendMessage("OnSendFeedbackName", name);
		menu.SendMessage("OnSendFeedbackEMail", eMail);
		menu.SendMessage("OnSendFeedbackMessage", message);
		menu.SendMessage("OnButtonSendFeedbackSend");
		Assert.False(menu.m_sendFeedbackPanel.gameObject.activeSelf);
		scriptQuickResultBox box = menu.m_quickResultBox.GetComponent<scriptQuickResultBox>();
		Assert.True(StepUntil(box.IsShowing));
		return box;
	}

	[Fact]
	public void FeedbackFormIsPostedAndItsResultShown()
	{
		using (WebServer server = StartWebServer())
		{
			scriptQuickResultBox box = SendFeedback("", "me@mail.example", "Great game");
			Assert.Equal("FEEDBACK", box.m_labelTitle.text);
			Assert.Equal("RESULT - SUCCESS", box.m_labelMessage.text);
			var received = server.Received.Single();
			Assert.Equal("/Multispace/multiSpace-Feedback.php", received.Key);
			// An empty name is posted as "?", while e-mail and message go as typed.
			Assert.Equal(("?", "me@mail.example", "Great game"), (received.Value["name"], received.Value["eMail"], received.Value["message"]));
			Step(100);
			Assert.True(box.IsShowing());

			EngineHost.Reset();
			// An empty message is refused locally: the result says EMPTY FEEDBACK and the server
			// still holds only the first post.
			Assert.Equal("RESULT - EMPTY FEEDBACK", SendFeedback("Bob", "", "").m_labelMessage.text);
			Assert.Single(server.Received);
		}
		EngineHost.Reset();
		// The server is disposed by now, so the post cannot be delivered and the result is FAILED.
		Assert.Equal("RESULT - FAILED", SendFeedback("Bob", "", "Hello").m_labelMessage.text);
	}

	[Fact]
	public void LoadingScreenGoesOnToTheNextSceneOnItsFourthFrame()
	{
		scriptLoadingScreenManager.sm_loadNextSceneName = "sceneTestLevel";
		Screen.orientation = ScreenOrientation.LandscapeRight;
		EngineHost.BuildScene(() => Make<scriptLoadingScreenManager>("loading"));
		Step(3);
		// Within three steps orientation is unlocked to AutoRotation, yet the next scene only
		// loads on the fourth.
		Assert.Equal(ScreenOrientation.AutoRotation, Screen.orientation);
		Assert.Empty(EngineHost.LoadedLevels);
		Step();
		Assert.Equal("sceneTestLevel", LastLevel);
	}

	[Fact]
	public void QuitMutesThenQuitsAfterItsWait()
	{
		EngineHost.BuildScene(() => Make<scriptApplicationEndManager>("end").m_waitTimeS = 0.5f);
		// With a 0.5 s wait and 0.25 s steps, the first step mutes and pauses audio without
		// quitting; the second reaches 0.5 s and quits.
		Step(1, 0.25f);
		Assert.Equal((0.0f, true), (AudioListener.volume, AudioListener.pause));
		Assert.False(Application.QuitCalled);
		Step(1, 0.25f);
		Assert.True(Application.QuitCalled);
	}

	[Fact]
	public void MusicPlaysPausesOnFocusLossAndResumes()
	{
		scriptBGMManager.sm_play = -1;
		scriptBGMManager.sm_playing = -1;
		scriptBGMManager.sm_paused = false;
		scriptBGMManager music = null;
		EngineHost.BuildScene(() =>
		{
			music = Make("BGMManager").AddComponent<AudioSource>().gameObject.AddComponent<scriptBGMManager>();
			music.m_bgmMenu = new AudioClip("menu", 60.0f);
			music.m_jingleMatchStart = new AudioClip("start", 1.0f);
			music.m_jingleMatchEnd = new AudioClip("end", 1.0f);
			Make<scriptBGMChanger>("changer").m_bgm = (int)BGM.Menu;
		});
		Step();
		Step();
		Assert.Equal(("menu", true, true), (music.audio.clip.name, music.audio.loop, music.audio.isPlaying));

		scriptBGMManager.Override((int)BGM.JingleMatchStart);
		Step();
		Assert.Equal(("start", false), (music.audio.clip.name, music.audio.loop));
		scriptBGMManager.Override((int)BGM.JingleMatchEnd);
		Step();
		Assert.Equal(("end", false), (music.audio.clip.name, music.audio.loop));
		// By 20 steps the one-second end jingle has given way to the looping menu track.
		Step(20);
		Assert.Equal(("menu", true), (music.audio.clip.name, music.audio.loop));
		scriptBGMManager.sm_bgmVolume = 0.0f;
		Step();
		scriptBGMManager.Override((int)BGM.JingleMatchStart);
		Step();
		scriptBGMManager.sm_bgmVolume = 0.5f;
		Step();
		Assert.Equal(("menu", true), (music.audio.clip.name, music.audio.loop));

		// Losing focus stops playback and zeroes the listener volume at once, before any step;
		// regaining it restores both after one step.
		music.SendMessage("OnApplicationFocus", false);
		Assert.False(music.audio.isPlaying);
		Assert.Equal(0.0f, AudioListener.volume);
		Step();
		Assert.False(music.audio.isPlaying);
		music.SendMessage("OnApplicationFocus", true);
		Step();
		Assert.True(music.audio.isPlaying);
		Assert.Equal(1.0f, AudioListener.volume);
	}

	[Fact]
	public void FrameCounterWarnsAfterItsLimitOfLowFrameRate()
	{
		Transform box;
		using (EngineHost.Assets())
		{
			// The prefab is made inside the Assets scope; the checks below look for the instance
			// the counter spawns, which Unity names with a (Clone) suffix.
			box = new GameObject("warningInfoBox").transform;
		}
		scriptFSPCounter counter = null;
		EngineHost.BuildScene(() =>
		{
			counter = Make<scriptFSPCounter>("FPSCounter");
			counter.m_warningInfoBoxPrefab = box;
		});
		// At 0.25 s per step (4 fps): 26 steps, 6.5 s, give no warning and the 27th, 6.75 s, gives
		// warning 0; six more, 8.25 s, give warning 1; after 22 more, 5.5 s, the spawned box is
		// gone.
		Step(26, 0.25f);
		Assert.False(scriptFSPCounter.HasWarningBeenGiven(0));
		Step(1, 0.25f);
		Assert.True(scriptFSPCounter.HasWarningBeenGiven(0));
		Assert.False(scriptFSPCounter.HasWarningBeenGiven(1));
		Assert.NotNull(GameObject.Find("warningInfoBox(Clone)"));
		Step(6, 0.25f);
		Assert.True(scriptFSPCounter.HasWarningBeenGiven(1));
		Step(22, 0.25f);
		Assert.Null(GameObject.Find("warningInfoBox(Clone)"));
	}
}
