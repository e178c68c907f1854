/*
 * Tests UI widgets: the text input helper, axis activation in player input, the selection box,
 * focus from the submit key and the collider disabler. Handlers are Receiver objects, so each
 * check compares the values they were sent.
 */
using UnityEngine;
using Xunit;

public class WidgetTests : GameTest
{
	[Fact]
	public void TextInputHelperHandsSubmittedAndEditedTextToItsHandler()
	{
		UIInput input = null;
		Receiver handler = null;
		scriptTextInputHelper helper = null;
		EngineHost.BuildScene(() =>
		{
			handler = Make<Receiver>("handler");
			input = SceneBuilder.Input("inputName", null, "Bob");
			helper = input.gameObject.AddComponent<scriptTextInputHelper>();
			helper.Handler = handler.gameObject;
			helper.HandlerFunction = "Received";
		});
		// The first frame lets the helper start, and submitting "Carol" then sends it once.
		Step();
		input.text = "Carol";
		input.Submit();
		Assert.Equal(new object[] { "Carol" }, handler.m_received);
		Step();

		// With ResetIfNotAccepted on, editing to "Alice" and deselecting without submitting sends
		// "Carol", the last accepted text, again.
		helper.ResetIfNotAccepted = true;
		UICamera.selectedObject = input.gameObject;
		Step();
		input.text = "Alice";
		Step();
		UICamera.selectedObject = null;
		Step();
		Assert.Equal(new object[] { "Carol", "Carol" }, handler.m_received);
	}

	[Fact]
	public void PlayerInputReportsAnAxisCrossingOnceWithFilterNew()
	{
		scriptPlayerInput player = null;
		EngineHost.BuildScene(() =>
		{
			player = Make<scriptPlayerInput>("player1");
			player.m_keyBasePlayer = KeyCode.Joystick1Button0;
			player.AxisThrusting = "Vertical";
		});
		bool[] filtered = new bool[4];
		bool[] unfiltered = new bool[4];
		// With filter new, 0.6, 0.6, 0.4, 0.7 report only the first crossing and the crossing
		// again after 0.4 drops below. Without the filter, every frame past the threshold reports.
		float[] values = { 0.6f, 0.6f, 0.4f, 0.7f };
		for (int i = 0; i < values.Length; i++)
		{
			Input.SetAxis("Vertical", values[i]);
			filtered[i] = player.GetPositiveActivation("Vertical", true);
		}
		for (int i = 0; i < values.Length; i++)
		{
			Input.SetAxis("Vertical", -values[i]);
			unfiltered[i] = player.GetNegativeActivation("Vertical", false);
		}
		Assert.Equal(new[] { true, false, false, true }, filtered);
		Assert.Equal(new[] { true, true, false, true }, unfiltered);
		// An unmapped axis gives false, and with base Joystick1Button0 the exit button maps to
		// Joystick1Button7.
		Assert.False(player.GetPositiveActivation("Unmapped", false));
		Assert.Equal(KeyCode.Joystick1Button7, player.m_gamepadButtonMap["buttonExit"]);
	}

	[Fact]
	public void SelectionBoxOpensInAModeAndSendsTheChosenSlotToItsHandler()
	{
		Receiver handler = null;
		scriptSelectionBoxNGUI box = null;
		EngineHost.BuildScene(() =>
		{
			handler = Make<Receiver>("handler");
			box = SceneBuilder.SelectionBox("boxPersonal", new[] { "lan", "match_making" }, handler.gameObject, "Received", "Received");
			Object.DestroyImmediate(box.Slots[9].transform.Find("button").GetComponent<UIButtonKeys>());
		});
		// An unknown mode only logs an error.
		box.OnMessageOpenInMode("nope");
		Assert.Contains("Error: scriptSelectionBoxNGUI.OnMessageOpenInMode - tried to switch to invalid mode: nope", Debug.Logged);

		box.OnMessageOpenInMode("match_making");
		Assert.Equal("match_making", GameObject.Find("labelTitle").GetComponent<UILabel>().text);
		// GetInputValue is zero-based: the null name in slot 1 reads "", slot 2 reads "c.example",
		// and index 10, past the ten slots, reads "".
		box.UpdateSelectionNames(new[] { "a.example", null, "c.example" });
		box.SendMessage("OnSubmitSelectionName_03", "10.0.0.3");
		box.SendMessage("OnButtonMessageSelection_03");
		Assert.Equal(new[] { "3", "10.0.0.3" }, (string[])handler.m_received[0]);
		Assert.Equal(new[] { "3", "10.0.0.3" }, (string[])handler.m_received[1]);
		Assert.Equal("", box.GetInputValue(1));
		Assert.Equal("c.example", box.GetInputValue(2));
		Assert.Equal("", box.GetInputValue(10));

		// Slot "3" enables the input collider of slot 3 and leaves slot 2 disabled.
		box.SetInputEnabledFromSlotIndex("3");
		Assert.False(box.Slots[2].transform.Find("root/input").collider.enabled);
		Assert.True(box.Slots[3].transform.Find("root/input").collider.enabled);
	}

	[Fact]
	public void SubmitKeyGivesFocusBackAfterTheMouseClearedIt()
	{
		GameObject play = null;
		EngineHost.BuildScene(() =>
		{
			UICamera camera = Make<UICamera>("UI Camera");
			camera.submitKey0 = KeyCode.Return;
			play = Make("buttonPlay");
			play.AddComponent<BoxCollider>();
			play.AddComponent<UIButtonKeys>().startsSelected = true;
			Make<scriptAddSelectionColorToButtons>("colors").DontOperateThese = new GameObject[0];
		});
		// A startsSelected button is not selected after the first frame, and the first Return
		// press does not select it. Only a press after release and two frames does.
		Step();
		Assert.Null(UICamera.selectedObject);
		Input.SetKey(KeyCode.Return, true);
		Step();
		Assert.Null(UICamera.selectedObject);
		Input.SetKey(KeyCode.Return, false);
		Step(2);
		Input.SetKey(KeyCode.Return, true);
		Step();
		Assert.Equal(play, UICamera.selectedObject);
	}

	[Fact]
	public void ColliderDisablerTurnsOtherCollidersOffWhileItIsEnabled()
	{
		Collider other = null;
		Collider kept = null;
		scriptDisableColliders disabler = null;
		EngineHost.BuildScene(() =>
		{
			other = Make<BoxCollider>("button");
			kept = Make<BoxCollider>("popupButton");
			disabler = Make<scriptDisableColliders>("popup");
			disabler.CollidersToSkip = new Collider[] { kept };
		});
		// The disablers are activated while this one is off. Enabling it turns off colliders other
		// than the skipped ones, and disabling it turns them back on.
		disabler.enabled = false;
		scriptDisableColliders.ActivateColliderDisablers();
		disabler.enabled = true;
		Assert.False(other.enabled);
		Assert.True(kept.enabled);
		disabler.enabled = false;
		Assert.True(other.enabled);
	}
}
