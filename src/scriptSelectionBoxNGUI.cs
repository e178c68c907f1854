/*
 * Drives a reusable NGUI list dialog of up to MaximumNumberOfSlotsInUI rows, each with a text
 * input, a name label, a button and an optional highlight sprite. Awake validates the inspector
 * arrays, caches each row's components into parallel lists indexed by row, and links the rows for
 * keyboard navigation. OnMessageOpenInMode picks a mode by name. That mode index then selects the
 * title, the button label, whether inputs are editable, and which handler and functions receive
 * results. Per-row button and submit callbacks go through DoSelection and UpdateSelectionName,
 * which send the row index and input text to the mode's handler, and closing sends the configured
 * closing messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public sealed class scriptSelectionBoxNGUI : MonoBehaviour
{
    /// <summary>
    /// Parallel per-mode settings: index i of Modes, ModeSelectionButtonLabels, ModeInputHandlers,
    /// ModeSelectionFunctions, ModeInputChangedFunctions and TextInputEnabledInMode all describe
    /// the same mode, and Awake stops if their lengths differ.
    /// </summary>
    public string[] Modes;
    /// <summary>
    /// A title is read only when the mode index falls inside this array, so it may be shorter than
    /// Modes.
    /// </summary>
    public string[] ModeTitles;
    public string[] ModeSelectionButtonLabels;
    public GameObject[] ModeInputHandlers;
    public string[] ModeSelectionFunctions;
    public string[] ModeInputChangedFunctions;
    public bool[] TextInputEnabledInMode;
    public Color InputDisabledColor;
    /// <summary>
    /// Paired by index with WhenClosingFunctions; on close, each handler gets its function as a
    /// parameterless message.
    /// </summary>
    public GameObject[] WhenClosingHandlers;
    public string[] WhenClosingFunctions;
    /// <summary>
    /// Number of leading rows shown when the box opens; Awake stops if it exceeds
    /// MaximumNumberOfSlotsInUI.
    /// </summary>
    public int ElementEnabledCount = 0;
    public bool CloseAfterSelection = false;
    public bool DeselectAllOtherInScene = false;

    /// <summary>
    /// Row objects, each needing root/name, root/input, button and button/label children; the
    /// layout loops assume at least MaximumNumberOfSlotsInUI of them.
    /// </summary>
    public  GameObject[] Slots;
    /// <summary>
    /// Index of the row button to focus on open; -1 or an index past the last row gives no focus.
    /// </summary>
    public int m_giveInitialFocusTo = -1;
    /// <summary>
    /// Row highlighted after Awake; -1 highlights none.
    /// </summary>
    public int InitiallySelectedIndex = -1;
    public int MaximumNumberOfSlotsInUI = 10;

    private UILabel m_title;
    /// <summary>
    /// Index into Modes of the open mode, or -1 while no mode is open.
    /// </summary>
    private int m_selectedMode;
    private int m_enabledSlots;
    private Color m_originalTextInputLabelColor;

    // Temporary storage
    private List<GameObject> m_slots = new List<GameObject>();
    /// <summary>
    /// Per-row caches filled once in Awake; entry i of every list belongs to Slots[i], and
    /// m_selectedSprites holds null for rows without a highlight sprite.
    /// </summary>
    private List<UILabel> m_nameLabels = new List<UILabel>();
    private List<UIInput> m_nameInputs = new List<UIInput>();
    private List<UISlicedSprite> m_bgSpriteInputs = new List<UISlicedSprite>();
    private List<UILabel> m_buttonLabels = new List<UILabel>();
    private List<UIButton> m_buttons = new List<UIButton>();
    private List<UIButtonKeys> m_inputKeys = new List<UIButtonKeys>();
    private List<UIButtonKeys> m_buttonKeys = new List<UIButtonKeys>();
    private List<GameObject> m_selectedSprites = new List<GameObject>();
    /// <summary>
    /// Row currently highlighted, remembered so a relayout can restore it; -1 for none.
    /// </summary>
    private int m_currentSelection = -1;


    private void Awake()
    {
        // Some checks, shouldn't allow to continue.
        if (ElementEnabledCount > MaximumNumberOfSlotsInUI)
        {
            string statusText = "scriptSelectionBoxNGUI.Awake - too many elements for selection box (maximum is 10).";
            Debug.LogError(string.Format("{0} Current size={1}", statusText, ElementEnabledCount));
            // Returning here skips the caching below, so the per-row lists stay empty.
            return;
        }
        if (Modes.Length != ModeSelectionButtonLabels.Length || Modes.Length != ModeInputHandlers.Length ||
            Modes.Length != ModeSelectionFunctions.Length || Modes.Length != TextInputEnabledInMode.Length ||
            Modes.Length != ModeInputChangedFunctions.Length)
        {
            string statusText = "scriptSelectionBoxNGUI.Awake - these Property array-sizes need to be the same (=current):";
            Debug.LogError(string.Format("{0} Modes={1}, ModeSelectionButtonLabels={2}, ModeSelectionHandlers={3}, ModeSelectionFunctions={4}, TextInputEnabledInMode={5}, ModeInputChangedFunctions={6}",
                statusText, Modes.Length, ModeSelectionButtonLabels.Length, ModeInputHandlers.Length, ModeSelectionFunctions.Length, TextInputEnabledInMode.Length, ModeInputChangedFunctions.Length));

            return;
        }
        if (WhenClosingHandlers.Length != WhenClosingFunctions.Length)
        {
            string statusText = "scriptSelectionBoxNGUI.Awake - sizes do not Match!";
            Debug.LogError(string.Format("{0} WhenClosingHandlers={1}, WhenClosingFunctions={2}",
                statusText, WhenClosingHandlers.Length, WhenClosingFunctions.Length));
            return;
        }

        // Find the title label.
        GameObject objLabelTitle = GameObject.Find("labelTitle");
        if (objLabelTitle)
        {
            m_title = objLabelTitle.GetComponent<UILabel>();
        }

        UIButtonKeys lastInputKey = null;
        UIButtonKeys lastButtonKey = null;

        // m_selectedMode still holds its default 0 here, so the first mode decides whether buttons
        // may navigate left into the inputs.
        bool textInputsEnabled = TextInputEnabledInMode[m_selectedMode];
        for (int i = 0; i < Slots.Length; i++)
        {
            var slot = Slots[i];
            m_slots.Add(slot);

            // FindChild returns null for a missing path and reading gameObject then throws, so
            // every slot must have these children.
            GameObject foundObj = slot.transform.FindChild("root/name").gameObject;
            m_nameLabels.Add(foundObj.GetComponent<UILabel>());

            foundObj = slot.transform.FindChild("root/input").gameObject;
            m_nameInputs.Add(foundObj.GetComponent<UIInput>());

            foundObj = slot.transform.FindChild("root/input").gameObject;
            m_bgSpriteInputs.Add(foundObj.GetComponent<UISlicedSprite>());

            foundObj = slot.transform.FindChild("button/label").gameObject;
            m_buttonLabels.Add(foundObj.GetComponent<UILabel>());

            // Unlike the other children, the highlight sprite is optional: a missing one is stored
            // as null and skipped later.
            var foundTrans = slot.transform.FindChild("selectionBoxSelectedSprite");
            m_selectedSprites.Add(foundTrans != null ? foundTrans.gameObject : null);

            UIButtonKeys currentInputKey = slot.transform.FindChild("root/input").gameObject.GetComponent<UIButtonKeys>();
            UIButton uiButton = slot.transform.FindChild("button").GetComponent<UIButton>();
            m_buttons.Add(uiButton);
            UIButtonKeys currentButtonKey = uiButton.GetComponent<UIButtonKeys>();

            m_inputKeys.Add(currentInputKey);
            m_buttonKeys.Add(currentButtonKey);

            // Rows are linked into a grid. Right and left move between a row's input and button,
            // while up and down link to the previous row's input or button held in lastInputKey
            // and lastButtonKey. Example with three rows: input 1 goes up to input 0 and down to
            // input 2.
            if (currentInputKey != null)
            {
                // Right key from input.
                currentInputKey.selectOnRight = currentButtonKey;
            }
            if (currentButtonKey != null)
            {
                // Left-go back to input.
                currentButtonKey.selectOnLeft = currentInputKey;
            }
            if (!textInputsEnabled && currentButtonKey != null)
            {
                // Block Left into input.
                currentButtonKey.selectOnLeft = null;
            }

            // Going downwards, the input should only go "Down"/downwards to the next row, and vice versa.
            if (lastInputKey != null)
            {
                // Down/downwards outside of button.
                lastInputKey.selectOnDown = currentInputKey;
            }

            if (currentInputKey != null && lastInputKey != null)
            {
                // Up/upwards outside of button.
                currentInputKey.selectOnUp = lastInputKey;
            }

            // Going downwards, the button should only go "Down"/downwards to the next row, and vice versa.
            if (lastButtonKey != null)
            {
                // Down/downwards outside of button.
                lastButtonKey.selectOnDown = currentButtonKey;
            }

            if (currentButtonKey != null && lastButtonKey != null)
            {
                // Up/upwards outside of button.
                currentButtonKey.selectOnUp = lastButtonKey;
            }

            lastButtonKey = currentButtonKey;
            lastInputKey = currentInputKey;
        }
        // Applied before layout; SetSelectionCountEnabled reapplies it from m_currentSelection,
        // and the label color saved next is taken from row 0.
        UpdateSelectedSprites(InitiallySelectedIndex);

        // Save original text label color.
        m_originalTextInputLabelColor = m_nameLabels[0].color;
        
        // Set which selections to be visible
        SetSelectionCountEnabled(ElementEnabledCount);

        // The layout just done ran with mode 0 still stored, so rows were set up as if mode 0 were
        // open. -1 now marks the box as closed until OnMessageOpenInMode chooses a mode.
        m_selectedMode = -1;
    }
   
    /// <summary>
    /// Shows the first number rows, hides the rest, and applies the open mode's button label and
    /// input editability to every row. Example: number 3 with a mode open and a maximum of 10 shows
    /// rows 0 to 2 and hides rows 3 to 9. The count is stored so OnMessageOpenInMode can reapply
    /// it, and the highlight is reapplied at the end because the highlight sprite sits under the
    /// row whose children are toggled.
    /// </summary>
    public void SetSelectionCountEnabled(int number)
    {
        m_enabledSlots = number;

        // If not active, then shouldn't enable any children.
        bool isActive = m_selectedMode != -1;

        // Loops to MaximumNumberOfSlotsInUI rather than Slots.Length, so Slots must supply at
        // least that many rows.
        for (int i = 0; i < MaximumNumberOfSlotsInUI; i++)
        {
            NGUITools.SetActiveChildren(m_slots[i], isActive && i < m_enabledSlots);

            UILabel label = m_buttonLabels[i];
            NGUITools.SetActiveChildren(label.gameObject, isActive && i < m_enabledSlots);
            // With no mode open, the && and ?: short-circuit, so TextInputEnabledInMode and
            // ModeSelectionButtonLabels are never read at index -1.
            label.text = isActive ? ModeSelectionButtonLabels[m_selectedMode] : string.Empty;

            UIInput input = m_nameInputs[i];
            input.collider.enabled = isActive && TextInputEnabledInMode[m_selectedMode];

            // Small UI optimization
            if (m_buttonKeys[i] != null)
            {
                // Left navigation from the button follows whether the input is clickable, matching
                // the block Awake set up.
                m_buttonKeys[i].selectOnLeft = input.collider.enabled ? m_inputKeys[i] : null;
            }

            UISlicedSprite sprite = m_bgSpriteInputs[i];
            sprite.enabled = isActive && TextInputEnabledInMode[m_selectedMode];

            // Non-editable inputs show their name in InputDisabledColor; editable ones get back
            // the color saved from row 0 in Awake.
            m_nameLabels[i].color = input.collider.enabled ? m_originalTextInputLabelColor : InputDisabledColor;
        }
        // Refresh
        UpdateSelectedSprites(m_currentSelection);
    }

    /// <summary>
    /// Returns a row's input text, or an empty string for an index outside the cached rows, such as
    /// -1.
    /// </summary>
    public string GetInputValue(int index)
    {
        return index < m_nameInputs.Count && index > -1 ? m_nameInputs[index].text : string.Empty;
    }

    /// <summary>
    /// Cancel closes the box without sending any selection message.
    /// </summary>
    public void OnButtonSelectionBoxCancel()
    {
        Debug.Log(string.Format("scriptSelectionBoxNGUI.OnButtonSelectionBoxCancel(), name={0}", gameObject.name));
        CloseMyself();
    }

    /// <summary>
    /// Matches the mode by exact name, and the first match wins. An unknown name logs an error and
    /// returns with m_selectedMode at -1, leaving the children as they were.
    /// </summary>
    public void OnMessageOpenInMode(string mode)
    {
        Debug.Log(string.Format("scriptSelectionBoxNGUI.OnMessageOpenInMode( mode = {0}), name={1}", mode, gameObject.name));
        m_selectedMode = -1;
        for (int i = 0; i < Modes.Length; i++)
        {
            if (Modes[i] == mode)
            {
                m_selectedMode = i;
                break;
            }
        }
        if (m_selectedMode == -1)
        {
            Debug.LogError(string.Format("scriptSelectionBoxNGUI.OnMessageOpenInMode - tried to switch to invalid mode: {0}", mode));
            return;
        }
        NGUITools.SetActiveChildren(gameObject, true);
        if (m_title && m_selectedMode < ModeTitles.Length)
        {
            m_title.text = ModeTitles[m_selectedMode];
        }
        // Reapplies the stored row count now that a mode is set, so labels and input states follow
        // the new mode.
        SetSelectionCountEnabled(m_enabledSlots);

        // Clearing the scene's selection first keeps an old highlight from staying on another
        // button while focus moves to the chosen row.
        if (m_buttons.Count > 0 && m_giveInitialFocusTo > -1 && m_giveInitialFocusTo < m_buttons.Count)
        {
            DeselectOtherElements();
            UICamera.selectedObject = m_buttons[m_giveInitialFocusTo].gameObject;
        }
    }

    /// <summary>
    /// Clears NGUI's current selection and asks every scriptAddSelectionColorToButtons in the scene
    /// to reset its colors.
    /// </summary>
    public static void DeselectOtherElements()
    {
        UICamera.selectedObject = null;
        var resetScripts = (scriptAddSelectionColorToButtons[])FindObjectsOfType(typeof(scriptAddSelectionColorToButtons));
        if (resetScripts != null)
        {
            foreach (var item in resetScripts)
            {
                item.ResetColors();
            }
        }
    }

    /// <summary>
    /// Takes the index as a string so it can arrive as a string message argument; text that is not
    /// an integer changes nothing. Example: "3" makes rows 0 to 2 read-only and rows 3 onward
    /// editable, whatever the mode says, until the next SetSelectionCountEnabled rewrites these
    /// states.
    /// </summary>
    public void SetInputEnabledFromSlotIndex(string indexAsString)
    {
        int startIndex;
        if (!int.TryParse(indexAsString, out startIndex))
        {
            return;
        }
        for (int i = 0; i < MaximumNumberOfSlotsInUI; i++)
        {
            bool enable = (i >= startIndex);

            UIInput input = m_nameInputs[i];
            input.collider.enabled = enable;
            m_nameLabels[i].color = enable ? m_originalTextInputLabelColor : InputDisabledColor;
            m_bgSpriteInputs[i].enabled = enable;
        }
    }

    /// <summary>
    /// Fills every row from the array: missing or null entries become empty strings, and extra
    /// entries are ignored. Example: two names with ten rows clear rows 2 to 9.
    /// </summary>
    public void UpdateSelectionNames(string[] selectionEntryNames)
    {
        for (int i = 0; i < m_nameLabels.Count; i++)
        {
            string value = i < selectionEntryNames.Length && selectionEntryNames[i] != null ? selectionEntryNames[i] : string.Empty;
            SetValue(i, value);
        }
    }

    /// <summary>
    /// Stores the index and shows the highlight only on that row; -1 or any index outside the rows
    /// hides all highlights.
    /// </summary>
    public void UpdateSelectedSprites(int index)
    {
        m_currentSelection = index;
        for (int i = 0; i < m_selectedSprites.Count; i++)
        {
            if (m_selectedSprites[i] != null)
            {
                NGUITools.SetActiveChildren(m_selectedSprites[i], i == index);
            }
        }
    }

    #region Private Methods

    /// <summary>
    /// Needs an open mode, since m_selectedMode indexes the mode arrays directly. Sends the handler
    /// a string array holding the row index and its input text, for example { "2", "Alpha" } for
    /// row 2.
    /// </summary>
    private void DoSelection(int slot)
    {
        Debug.Log(string.Format("scriptSelectionBoxNGUI.DoSelection( slot: {0})", slot));
        GameObject inputHandler = ModeInputHandlers[m_selectedMode];
        string functionName = ModeSelectionFunctions[m_selectedMode];
        string msg = slot.ToString();
        string inputValue = m_nameInputs[slot].text;
        // Without a handler or function this only logs; the highlight and closing still follow.
        if (inputHandler == null || string.IsNullOrEmpty(functionName) || string.IsNullOrEmpty(msg))
        {
            Debug.LogError(string.Format("scriptSelectionBoxNGUI.DoSelection - error, handler==null=>{0}, func:\"{1}\", val=\"{2}\"",
                inputHandler == null, functionName, msg));
        }
        else
        {
            // RequireReceiver makes Unity log an error when no component on the handler has the
            // named method.
            inputHandler.SendMessage(functionName, new string[] { msg, inputValue }, SendMessageOptions.RequireReceiver);
        }

        // Clears the highlight in every other selection box in the scene, so only this box's
        // choice shows.
        if (DeselectAllOtherInScene)
        {
            var resetScripts = (scriptSelectionBoxNGUI[])FindObjectsOfType(typeof(scriptSelectionBoxNGUI));
            foreach (var item in resetScripts)
            {
                if (item != this)
                {
                    item.UpdateSelectedSprites(-1);
                }
            }
        }
        // The highlight is stored in m_currentSelection before any close, so it is restored when
        // the box is laid out again.
        UpdateSelectedSprites(slot);

        if (CloseAfterSelection)
        {
            CloseMyself();   // Close this UI element
        }
    }

    /// <summary>
    /// Hides the box's children, then sends each closing message in array order; m_selectedMode
    /// keeps its value.
    /// </summary>
    private void CloseMyself()
    {
        Debug.Log("scriptSelectionBoxNGUI.CloseMyself()");
        NGUITools.SetActiveChildren(gameObject, false);

        // Send messages
        for (int i = 0; i < WhenClosingHandlers.Length; i++)
        {
            WhenClosingHandlers[i].SendMessage(WhenClosingFunctions[i], SendMessageOptions.RequireReceiver);
        }
    }

    /// <summary>
    /// Writes the same text to the input's value, its label and the separate name label so all
    /// three stay in step.
    /// </summary>
    private void SetValue(int index, string val)
    {
        m_nameInputs[index].text = val;
        m_nameInputs[index].label.text = val;
        m_nameLabels[index].text = val; 
    }

    /// <summary>
    /// Called on submit, it stores the text first, so the row shows it even when no change function
    /// is set. An empty function name ends quietly, a null handler logs an error, and otherwise the
    /// handler receives { row index, text }.
    /// </summary>
    private void UpdateSelectionName(int index, string val)
    {
        SetValue(index, val);

        GameObject inputHandler = ModeInputHandlers[m_selectedMode];
        string functionName = ModeInputChangedFunctions[m_selectedMode];
        if (string.IsNullOrEmpty(functionName))
        {
            return;
        }
        string[] vals = new string[] { index.ToString(), val };
        bool failed = inputHandler == null;
        if (failed)
        {
            Debug.LogError(string.Format("scriptSelectionBoxNGUI.UpdateSelectionName - error, handler==null=>{0}, func:{1}, vals[0]=\"{2}\", vals[1]=\"{3}\"",
                inputHandler == null, functionName, vals[0], vals[1]));
            return;
        }
        inputHandler.SendMessage(functionName, vals, SendMessageOptions.RequireReceiver);
    }

    /// <summary>
    /// Fixed per-row entry points: each row's input names its own method, which supplies the row
    /// index, and the ten methods cover rows 0 to 9.
    /// </summary>
    public void OnSubmitSelectionName_00(string nameValue) { UpdateSelectionName(0, nameValue); }
    public void OnSubmitSelectionName_01(string nameValue) { UpdateSelectionName(1, nameValue); }
    public void OnSubmitSelectionName_02(string nameValue) { UpdateSelectionName(2, nameValue); }
    public void OnSubmitSelectionName_03(string nameValue) { UpdateSelectionName(3, nameValue); }
    public void OnSubmitSelectionName_04(string nameValue) { UpdateSelectionName(4, nameValue); }
    public void OnSubmitSelectionName_05(string nameValue) { UpdateSelectionName(5, nameValue); }
    public void OnSubmitSelectionName_06(string nameValue) { UpdateSelectionName(6, nameValue); }
    public void OnSubmitSelectionName_07(string nameValue) { UpdateSelectionName(7, nameValue); }
    public void OnSubmitSelectionName_08(string nameValue) { UpdateSelectionName(8, nameValue); }
    public void OnSubmitSelectionName_09(string nameValue) { UpdateSelectionName(9, nameValue); }

    /// <summary>
    /// Per-row button entry points, one per row from 0 to 9, each passing its fixed row index to
    /// DoSelection.
    /// </summary>
    public void OnButtonMessageSelection_00() { DoSelection(0); }
    public void OnButtonMessageSelection_01() { DoSelection(1); }
    public void OnButtonMessageSelection_02() { DoSelection(2); }
    public void OnButtonMessageSelection_03() { DoSelection(3); }
    public void OnButtonMessageSelection_04() { DoSelection(4); }
    public void OnButtonMessageSelection_05() { DoSelection(5); }
    public void OnButtonMessageSelection_06() { DoSelection(6); }
    public void OnButtonMessageSelection_07() { DoSelection(7); }
    public void OnButtonMessageSelection_08() { DoSelection(8); }
    public void OnButtonMessageSelection_09() { DoSelection(9); }
    #endregion
}
