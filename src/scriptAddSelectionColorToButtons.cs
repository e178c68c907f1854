/*
 * Gives NGUI buttons colour feedback and manages keyboard or gamepad focus. AddColorsToButtons
 * walks the scene's UIButtons and, for each child label and sliced sprite not listed in
 * DontOperateThese, points a UIButton component on that button at the widget with the configured
 * hover, pressed and disabled colours. It records those widgets so ResetColors can restore them.
 * Start records and may clear NGUI's selection. Update drops non-input selections while the mouse
 * is used and restores focus when a submit key is pressed after the IgnoreFocusSeconds delay.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class scriptAddSelectionColorToButtons : MonoBehaviour {
    List<UILabel> m_labels = new List<UILabel>();
    List<UISlicedSprite> m_sprites = new List<UISlicedSprite>();
    List<KeyCode> m_activateKeys = new List<KeyCode>();
    HashSet<GameObject> m_dontOperate = new HashSet<GameObject>();
    /// <summary>
    /// Buttons already processed, so AddColorsToButtons can run again after new buttons appear
    /// without adding a second set of components to earlier ones.
    /// </summary>
    HashSet<UIButton> m_operatedButtons = new HashSet<UIButton>();

    public bool OperateLabels;
    public bool OperateSprites;
    public GameObject[] DontOperateThese;
    public Color LabelHoverColor;
    public Color LabelPressedColor;
    public Color LabelDisabledColor;
    public float LabelDuration;
    public Color BgHoverColor;
    public Color BgPressedColor;
    public Color BgDisabledColor;
    public float BgDuration;
    public float IgnoreFocusSeconds = 0.2f;

    GameObject m_objectToGetInitialFocus;
    UICamera m_initialFocusCamera;
    bool m_resetInitialSelection = false;
    float m_acceptFocusTimeSeconds = 0;
    bool m_addColors = true;

    void Awake() {
        foreach(GameObject o in DontOperateThese) {
            m_dontOperate.Add(o);
        }

        // Colours are added only when running in the editor, while the initial selection is
        // cleared in every case.
        m_addColors = false;
        m_resetInitialSelection = true;

        if(Application.isEditor) {
            m_addColors = true;
            m_resetInitialSelection = true;
        }


        if(m_addColors) {
            AddColorsToButtons();
        }

        // Submit keys come from the UICameras that exist at Awake; a key shared by several cameras
        // is listed more than once, which only repeats a check in Update.
        UICamera[] cams = GameObject.FindObjectsOfType( typeof( UICamera ) ) as UICamera[];

        foreach(UICamera c in cams) {
            if(c.submitKey0 != KeyCode.None) m_activateKeys.Add( c.submitKey0 );
            if(c.submitKey1 != KeyCode.None) m_activateKeys.Add( c.submitKey1 );
        }
    }

    void Start()
    {
        m_objectToGetInitialFocus = UICamera.selectedObject;
        m_initialFocusCamera = UICamera.current;

        if ( m_resetInitialSelection ) {
            UICamera.selectedObject = null;
        }

        // Submit keys are ignored until this time: with Start at 3.0 s and the default 0.2, the
        // first accepted press comes after 3.2 s, since Update uses a strict greater-than.
        m_acceptFocusTimeSeconds = Time.time + IgnoreFocusSeconds;
    }

    void Update() {
        //if mouse is used, deselect any selection that is not a UIInput
        if(UICamera.MouseUsed && UICamera.selectedObject != null) {
            // While the mouse is in use, a selected object with a UIInput keeps focus and any
            // other selection is dropped.
            UIInput input = UICamera.selectedObject.GetComponent<UIInput>();
            if(input == null) {
                UICamera.selectedObject = null;
            }
        }

        //if nothing is selected, take initially selected as selected when a submit key is pressed
        if (UICamera.selectedObject == null && m_objectToGetInitialFocus != null && Time.time > m_acceptFocusTimeSeconds ) {
            bool allow = false;
            foreach (KeyCode c in m_activateKeys) {
                // allow ends true if any collected key went down this frame; the loop stops at the
                // first such key.
                allow = (c != KeyCode.None && Input.GetKeyDown( c ) );
                if (allow) break;
            }

            if (allow) {
                //pick previously selected if possible
                GameObject selectThis = UICamera.previousNonNullSelection;
                // The last non-null selection is preferred while still active; otherwise focus
                // goes back to what was selected at Start.
                if (selectThis == null || !NGUITools.GetActive( selectThis )) {
                    selectThis = m_objectToGetInitialFocus;
                }

                if ( selectThis != null ) {
                    // Input fields and sliders also set UICamera.skipFirstSubmitOnSelected before
                    // they are selected.
                    if ( selectThis.GetComponent<UIInput>() != null || selectThis.GetComponent<UISlider>() != null ) {
                        UICamera.skipFirstSubmitOnSelected = true;

                    }
                }

				UICamera.selectedObject = selectThis;
            }
        }
    }

    public void ResetColors() {
        if(!m_addColors) {
            return;
        }

        // Each widget goes back to its button's resting colour.
        foreach(UILabel lbl in m_labels) {
            lbl.color = NGUITools.FindInParents<UIButton>( lbl.gameObject ).defaultColor;
        }
        foreach(UISlicedSprite spr in m_sprites) {
            spr.color = NGUITools.FindInParents<UIButton>( spr.gameObject ).defaultColor;
        }


        //keep ignoring focus for some time
        m_acceptFocusTimeSeconds = Time.time + IgnoreFocusSeconds;
    }

    public void AddColorsToButtons() {
        if(!m_addColors) {
            return;
        }

        // Every UIButton in the scene is scanned, but m_operatedButtons limits the work to buttons
        // not seen before.
        UIButton[] buttons = ( UIButton[] ) GameObject.FindSceneObjectsOfType( typeof( UIButton ) );

        Debug.Log( string.Format( "scriptAddSelectionColorToButtons.AddColorsToButtons(), buttonCount: {0}", buttons.Length ) );

        foreach(UIButton button in buttons) {

            if(m_operatedButtons.Contains( button )) {
                continue;
            }

            // Running slot index into this button's UIButton components; each label or sprite
            // takes the next slot, so every widget under one button gets its own colour component.
            int tween = 0;

            UILabel[] lbls = button.transform.GetComponentsInChildren<UILabel>( true );
            if(OperateLabels && lbls != null) {
                foreach(UILabel l in lbls) {
                    if(m_dontOperate.Contains( l.gameObject )) {
                        continue;
                    }

                    tween = ApplyOrMakeColorTween( tween, button, l.gameObject, LabelHoverColor, LabelPressedColor, LabelDisabledColor, LabelDuration );
                    m_labels.Add( l );
                }
            }

            UISlicedSprite[] bgs = button.transform.GetComponentsInChildren<UISlicedSprite>( true );
            if(OperateSprites && bgs != null) {
                foreach(UISlicedSprite spr in bgs) {
                    if(m_dontOperate.Contains( spr.gameObject )) {
                        continue;
                    }

                    tween = ApplyOrMakeColorTween( tween, button, spr.gameObject, BgHoverColor, BgPressedColor, BgDisabledColor, BgDuration );
                    m_sprites.Add( spr );
                }
            }

            m_operatedButtons.Add( button );
        }
    }

    /// <summary>
    /// Returns the slot the next widget of the same button should use. Example: with one UIButton
    /// on the button, slot 0 reuses it and returns 1; slot 1 sees length 1, adds a component and
    /// returns 2; slot 2 now sees two, adds a third and returns 3.
    /// </summary>
    int ApplyOrMakeColorTween(int startIndex, UIButton button, GameObject obj, Color hoverColor, Color pressedColor, Color disabledColor, float duration) {
        UIButton buttonColorTween = null;

        int retNextIndex = startIndex+1;

        UIButton[] existingButtons = button.GetComponents<UIButton>();
        if ( existingButtons == null || existingButtons.Length <= startIndex ) {
			buttonColorTween = button.gameObject.AddComponent<UIButton>();

            if(existingButtons == null ) {
                retNextIndex = 1;
            } else {
                // The count was read before adding, so it equals the new component's position, and
                // one more is the next free slot.
                retNextIndex = existingButtons.Length + 1;
            }

        } else {
            buttonColorTween = existingButtons[startIndex];        
        }

        buttonColorTween.tweenTarget = obj;
        buttonColorTween.hover = hoverColor;
        buttonColorTween.pressed = pressedColor;
        // The resting colour is copied from the button itself, so all components on one button
        // share the same default that ResetColors restores.
        buttonColorTween.defaultColor = button.defaultColor;
        buttonColorTween.disabledColor = disabledColor;
        buttonColorTween.duration = duration;
        buttonColorTween.enabled = true;

        return retNextIndex;
    }
}
