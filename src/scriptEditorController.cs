/*
 * Runs a level editor scene and turns pointer, touch, gamepad and GUI button input into edits of
 * tagged scene objects: polygons with vertex handles, spawn points, bases with buildings, physics
 * objects and decorations. Each frame, Update reads a GUI button code held in m_guiButtonPressed
 * and either dispatches it or, when no button is active, applies a click according to the current
 * select, add, delete or clone mode. Levels are written to and read from a flat token string split
 * by ";". GetLevelAsString writes one header record per setting and one record per object, and
 * ParseObjectFromArray reads one record at a time. That string carries the level to the test
 * scene, to a contest web form and, as a static backup, through a trip to the main menu; the same
 * record format is used to clone single objects. Selection changes go through SelectObject so that
 * polygon vertex handles are hidden and shown in step.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;

using UnityEngine;

using Obfuscar;
using Random = UnityEngine.Random;


/// <summary>
/// Per-scene state lives in instance fields. Level-wide settings and the level backup are static,
/// so they outlive scene loads and the static save and load methods can use them.
/// </summary>
public sealed class scriptEditorController : MonoBehaviour
{
	/// <summary>
	/// Changed by this class only through SelectObject. Each frame it is passed to the editor UI
	/// together with the note.
	/// </summary>
	public Transform m_selectedObject;
	/// <summary>
	/// While non-null, this object follows the pointer on the z = 0 plane every frame until the
	/// mouse button or joystick button 2 is released.
	/// </summary>
	public Transform m_movingObject;
	public Transform m_camera;
	/// <summary>
	/// Update moves this to 0.3 of the camera's x and y each frame. For example, a camera at (1000,
	/// 200) puts it at (300, 60).
	/// </summary>
	public Transform m_cameraBackground;
	/// <summary>
	/// Update keeps this at the camera's x and y but leaves its own z unchanged.
	/// </summary>
	public Transform m_light;

	/// <summary>
	/// Title and text shown by the editor UI. They are changed only through SetNote.
	/// </summary>
	private string m_noteText = "Welcome to Editor";
	private string m_noteTitle = "HELLO";

	private const int MODE_SELECT = 0;
	private const int MODE_ADD = 1;
	private const int MODE_DELETE = 2;
	private const int MODE_CLONE = 3;
	/// <summary>
	/// Holds one of the MODE_* values and decides what a scene click does when no GUI button code
	/// is active.
	/// </summary>
	private int m_mode;

	/// <summary>
	/// Has two clone stages: 0 waits for the user to pick a source object, and 1 places a copy
	/// wherever an empty spot is clicked.
	/// </summary>
	private int m_cloneMode;
	/// <summary>
	/// The source object serialized as a record. It is null while no valid source has been picked.
	/// </summary>
	private string m_clonedObjectString;

	private const int ADD_NONE = -1;
	private const int ADD_POLYGON = 0;
	private const int	ADD_SPAWN_POINT = 1;
	private const int	ADD_BASE = 2;
	private const int	ADD_PHYSICS_OBJECT = 3;
	private const int	ADD_POLYGON_VERTEX = 4;
	private const int ADD_DECORATION = 5;
	/// <summary>
	/// Holds the ADD_* kind that a click creates in add mode. Polygon creation works through
	/// ADD_POLYGON_VERTEX, so the first click makes both the polygon and its first vertex.
	/// </summary>
	private int m_adding;

	/// <summary>
	/// Holds a GUI_BUTTON_* code set by the UI or by UpdateKeyboard. One-shot actions reset it to
	/// NONE after running once. Held actions such as pan, zoom, scale and rotate keep running until
	/// Release clears it.
	/// </summary>
	public int m_guiButtonPressed = GUI_BUTTON_NONE;
	public const int GUI_BUTTON_NONE = -1;
	public const int GUI_BUTTON_MAIN = 0;
	public const int GUI_BUTTON_CLEAR = 1;
	public const int GUI_BUTTON_LOAD = 2;
	public const int GUI_BUTTON_SAVE = 3;
	public const int GUI_BUTTON_TEST = 4;
	public const int GUI_BUTTON_DELETE = 5;
	public const int GUI_BUTTON_SELECT = 6;
	public const int GUI_BUTTON_POLYGON = 7;
	public const int GUI_BUTTON_SPAWN_POINT = 8;
	public const int GUI_BUTTON_BASE = 9;
	public const int GUI_BUTTON_PHYSICS = 10;
	public const int GUI_BUTTON_UP = 11;
	public const int GUI_BUTTON_DOWN = 12;
	public const int GUI_BUTTON_LEFT = 13;
	public const int GUI_BUTTON_RIGHT = 14;
	public const int GUI_BUTTON_ZOOM_IN = 15;
	public const int GUI_BUTTON_ZOOM_OUT = 16;
	public const int GUI_BUTTON_SCALE_UP = 17;
	public const int GUI_BUTTON_SCALE_DOWN = 18;
	public const int GUI_BUTTON_TYPE_PREV = 19;
	public const int GUI_BUTTON_TYPE_NEXT = 20;
	public const int GUI_BUTTON_BACKGROUND_PREV = 21;
	public const int GUI_BUTTON_BACKGROUND_NEXT = 22;
	public const int GUI_BUTTON_BGM_PREV = 23;
	public const int GUI_BUTTON_BGM_NEXT = 24;
	public const int GUI_BUTTON_ROTATE_LEFT = 25;
	public const int GUI_BUTTON_ROTATE_RIGHT = 26;
	public const int GUI_BUTTON_USE_GRAVITY = 27;
	public const int GUI_BUTTON_ADD_VERTICES = 28;
	public const int GUI_BUTTON_CLONE = 29;
	public const int GUI_BUTTON_FLIP_X = 30;
	public const int GUI_BUTTON_FLIP_Y = 31;
	public const int GUI_BUTTON_DECORATIONS = 32;
	public const int GUI_BUTTON_IS_STATIC = 33;
	public const int GUI_BUTTON_SUBMIT_TO_CONTEST = 34;

	/// <summary>
	/// The on/off value that comes with a toggle button code (use gravity, is static, add
	/// vertices). It is read only in the frame that code is dispatched.
	/// </summary>
	public bool m_guiButtonBool;

	public Transform m_levelItemPrefabs;
	/// <summary>
	/// While true, scene clicks are ignored, keyboard and joystick panning is not polled, and any
	/// pending delayed add is cancelled.
	/// </summary>
	public bool m_mouseInsideGUIButton;
	/// <summary>
	/// Lets UpdateKeyboard clear only the codes it set itself, once the axes return to rest, and
	/// leave codes set by the UI alone.
	/// </summary>
	private bool m_lastFrameKeyboardPressed;

	/// <summary>
	/// Placed after every token, so a serialized string ends with one trailing separator.
	/// </summary>
	private const string LEVEL_DATA_SEPARATOR = ";";


	public static bool sm_scrollX = true;
	public static bool sm_scrollY = true;
	public static bool sm_useGravity = true;
	public static bool sm_isStatic = false;


	/// <summary>
	/// Button codes listed here are skipped by the dispatch in Update, and a listed code also
	/// blocks scene clicks while it is set.
	/// </summary>
	public static List<int> sm_handledExternally = new List<int>();
	/// <summary>
	/// Set when leaving for the main menu. Start reloads the level from it once and then nulls it.
	/// </summary>
	public static string sm_levelBackup = null;


	public static float sm_gravity = 10.0f;
	public static bool sm_addVertices = false;
	/// <summary>
	/// Mirrors the depth slider. At the top of Update it is written into a selected polygon or
	/// decoration, and at the bottom it is read back from them.
	/// </summary>
	public static float sm_depth = 0.0f;

	/// <summary>
	/// Index into BACKGROUND_NAMES. The previous and next buttons wrap it within 0 to 3.
	/// </summary>
	public static int sm_backgroundID = 0;

	/// <summary>
	/// Index into BGM_NAMES. The previous and next buttons wrap it within 0 to 4, and each change
	/// restarts the music.
	/// </summary>
	public static int sm_bgmID = 0;


	/// <summary>
	/// Found in Start and used at the very top of Update, so an instance must exist in the scene.
	/// </summary>
	private scriptEditorNGUI m_editorNGUI;
	/// <summary>
	/// When true, Update returns at once, so no input, dragging, panning or pinch zoom is
	/// processed.
	/// </summary>
	public bool ControlsDisabled;


	/// <summary>
	/// Type and scale of the last physics object that was selected, reused for the next physics
	/// object added.
	/// </summary>
	private int m_previousPhysicsObjectType = 0;


	public Transform m_quickResultBox;
	public Transform m_submitToContestButton;
	/// <summary>
	/// Contest form values are set by the three On… handlers. Because they are static, they keep
	/// their values across editor scene loads.
	/// </summary>
	private static string sm_submitToContestName = string.Empty;
	private static string sm_submitToContestEMail = string.Empty;
	private static string sm_submitToContestLevelName = string.Empty;
	/// <summary>
	/// Static, so after one submission the submit button stays hidden in later editor scenes too.
	/// </summary>
	public static int sm_submitToContestCounter = 0;


	/// <summary>
	/// Stays true from a press until its release, including frames without a down or up event. Drag
	/// detection depends on it.
	/// </summary>
	private bool m_mousePressedDown;
	/// <summary>
	/// Screen position at the moment of a selection click. Dragging starts once the pointer is more
	/// than 10 pixels away from it.
	/// </summary>
	private Vector3 m_selectionMousePos;


	/// <summary>
	/// After a return from the main menu, the level is rebuilt from the backup; LoadLevelFromString
	/// also plays the saved music. Otherwise the current music index is played. The UI controller
	/// is looked up here before the first Update needs it.
	/// </summary>
	void Start( )
	{
		if (sm_levelBackup != null)
		{
			LoadLevelFromString(sm_levelBackup, m_levelItemPrefabs);
			sm_levelBackup = null;
			scriptBackgroundManager.RepositionAll();			
		}
		else
		{
			scriptBGMManager.Play(sm_bgmID);
		}

		m_editorNGUI = (scriptEditorNGUI)FindObjectOfType(typeof(scriptEditorNGUI));

		if (sm_submitToContestCounter > 0)
		{
			NGUITools.SetActive(m_submitToContestButton.gameObject, false);
		}
	}


	/// <summary>
	/// Stores the text field value for SubmitToContest. The two handlers below do the same for
	/// e-mail and level name.
	/// </summary>
	public void OnSubmitToContestName(string s)
	{
		sm_submitToContestName = s;
	}

	public void OnSubmitToContestEMail(string s)
	{
		sm_submitToContestEMail = s;
	}

	public void OnSubmitToContestLevelName(string s)
	{
		sm_submitToContestLevelName = s;
	}


	/// <summary>
	/// Increments the counter and hides the button before sending, so no second submission is
	/// possible from this or a later editor scene. A null or empty field is sent as "?". The whole
	/// level string goes in the levelData field, and the reply is handled by a coroutine.
	/// </summary>
	[Obfuscate]
	public void SubmitToContest( )
	{
		sm_submitToContestCounter++;
		NGUITools.SetActive(m_submitToContestButton.gameObject, false);

		string u_name = sm_submitToContestName;
		if (u_name == null || u_name.Length < 1)
		{
			u_name = "?";
		}

		string u_eMail = sm_submitToContestEMail;
		if (u_eMail == null || u_eMail.Length < 1)
		{
			u_eMail = "?";
		}

		string u_levelName = sm_submitToContestLevelName;
		if (u_levelName == null || u_levelName.Length < 1)
		{
			u_levelName = "?";
		}

		WWWForm form = new WWWForm();
		form.AddField("name", u_name);
		form.AddField("eMail", u_eMail);
		form.AddField("levelName", u_levelName);
		form.AddField("levelData", GetLevelAsString(m_levelItemPrefabs));

		// Creating the request with a form starts a POST at once. Its result is only read once the
		// coroutine below resumes.
		WWW www = new WWW("http://contest.example/Multispace/multiSpace-eMail.php", form);
		StartCoroutine(WaitForRequestSubmitToContest(www));
	}


	/// <summary>
	/// Waits for the request to finish. Success requires both no error and a reply body of exactly
	/// "OK". Any other body, or a transport error, reports failure.
	/// </summary>
	[Obfuscate]
	private IEnumerator WaitForRequestSubmitToContest( WWW www )
	{
		yield return www;

		if (www.error == null)
		{
			if (www.text == "OK")
			{
				ShowSubmitToContestResult(true, "RESULT - SUCCESS");
			}
			else
			{
				ShowSubmitToContestResult(false, "RESULT - FAILED");
			}
		}
		else
		{
			ShowSubmitToContestResult(false, "RESULT - FAILED");
		}
	}


	/// <summary>
	/// Shows the message in the quick result box under the "SUBMIT" heading.
	/// </summary>
	[Obfuscate]
	private void ShowSubmitToContestResult(bool success, string message)
	{
		scriptQuickResultBox box = m_quickResultBox.GetComponent<scriptQuickResultBox>();
		box.Show("SUBMIT", message, -1.0f);
	}


	/// <summary>
	/// Destroys every object carrying a level tag, including vertex handles, base buildings, lands
	/// and effects. Unity's Destroy takes effect at the end of the frame, so these objects can
	/// still be found during the current frame. With deselect set, it also clears the selection,
	/// returns to select mode and restores the welcome note.
	/// </summary>
	[Obfuscate]
	public void ClearLevel( bool deselect )
	{
		GameObject[] gos;
		gos = FindObjectsOfType(typeof(GameObject)) as GameObject[];

		foreach (GameObject go in gos)
		{
			string tag = go.tag;
			if (tag == "Polygon" || tag == "PolygonVertex" || tag == "SpawnPoint" || tag == "Base" || tag == "BaseBuilding" || tag == "Land" || tag == "PhysicsObject" || tag == "Effect" || tag == "Decoration")
			{
				Destroy(go);
			}
		}

		if (deselect)
		{
			SelectObject(null);
			m_mode = MODE_SELECT;
			SetNote("HELLO", "Welcome to Editor");
		}
	}


	/// <summary>
	/// Clears the button code and the inside-GUI flag. This is what stops held actions such as pan,
	/// zoom, scale and rotate.
	/// </summary>
	[Obfuscate]
	public void Release()
	{
		m_guiButtonPressed = GUI_BUTTON_NONE;
		m_mouseInsideGUIButton = false;
	}


	/// <summary>
	/// Clears the selection, which hides any visible vertex handles, and returns to select mode.
	/// </summary>
	[Obfuscate]
	public void DeSelect()
	{
		SetNote("SELECT MODE", "Touch on the object you want to select");
		m_mode = MODE_SELECT;
		SelectObject(null);
	}


	/// <summary>
	/// Joystick 1 axes 4 and 5 are preferred, with Y inverted. When both are inside the 0.2 dead
	/// zone, the keyboard axes are used instead. Y is tested after X, so a diagonal such as x =
	/// 0.5, y = -0.6 first sets RIGHT and then ends as DOWN.
	/// </summary>
	[Obfuscate]
	private void UpdateKeyboard()
	{
		bool push = false;

		float axisX = Input.GetAxis("Joy1 - Axis4");
		float axisY = -1.0f * Input.GetAxis("Joy1 - Axis5");

		if (System.Math.Abs(axisX) < 0.2f && System.Math.Abs(axisY) < 0.2f)
		{
			axisX = Input.GetAxis("Keyboard - Horizontal");
			axisY = Input.GetAxis("Keyboard - Vertical");
		}

		if (System.Math.Abs(axisX) > 0.2f)
		{
			if (axisX < 0.0f)
			{
				m_guiButtonPressed = GUI_BUTTON_LEFT;
				push = true;
			}
			else if (axisX > 0.0f)
			{
				m_guiButtonPressed = GUI_BUTTON_RIGHT;
				push = true;
			}
		}

		if (System.Math.Abs(axisY) > 0.2f)
		{
			if (axisY < 0.0f)
			{
				m_guiButtonPressed = GUI_BUTTON_DOWN;
				push = true;
			}
			else if (axisY > 0.0f)
			{
				m_guiButtonPressed = GUI_BUTTON_UP;
				push = true;
			}
		}

		// Clears the code only when the keyboard was pushing last frame and now is not. A code set
		// by a GUI button is therefore left untouched.
		if (m_lastFrameKeyboardPressed && !push)
		{
			m_guiButtonPressed = GUI_BUTTON_NONE;
		}

		m_lastFrameKeyboardPressed = push;
	}


	/// <summary>
	/// An empty title keeps the previous title, but the text is always replaced.
	/// </summary>
	[Obfuscate]
	private void SetNote(string title, string text)
	{
		if (title != string.Empty)
		{
			m_noteTitle = title;
		}

		m_noteText = text;
	}


	/// <summary>
	/// The z = 0 plane, facing -z. Pointer rays are intersected with it to get world positions for
	/// placing, dragging and cloning.
	/// </summary>
	private Plane m_plane = new Plane(new Vector3(0.0f, 0.0f, -1.0f), new Vector3(0.0f, 0.0f, 0.0f));
	/// <summary>
	/// Holds the number of frames to wait before a clicked add is carried out, with -1 meaning
	/// nothing is pending. It counts down only while no button code is set and the pointer is
	/// outside the GUI; otherwise it is reset to -1 and the add is dropped.
	/// </summary>
	private int m_addObjectDelay = -1;
	/// <summary>
	/// The kind and plane position of the pending add, captured at the click.
	/// </summary>
	private int m_addObjectType = ADD_NONE;
	private Vector2 m_addObjectPos = new Vector2(0.0f, 0.0f);



	/// <summary>
	/// The array length sets the wrap range of sm_backgroundID.
	/// </summary>
	public readonly string[] BACKGROUND_NAMES = { "BG IMAGE 1", "BG IMAGE 2", "BG IMAGE 3", "BG IMAGE 4" };
	/// <summary>
	/// Scale used for new physics objects until one has been selected.
	/// </summary>
	private float m_previousPhysicsObjectScale = 45.0f;
	/// <summary>
	/// The array length sets the wrap range of sm_bgmID. The last entry is a silent track name.
	/// </summary>
	public readonly string[] BGM_NAMES = { "BGM 1", "BGM 2", "BGM 3", "BGM 4", "BGM SILENT" };



	void Update( )
	{
		if (ControlsDisabled)
		{
			return;
		}

		// The UI is refreshed before input handling, so it shows the selection and note from the
		// end of the previous frame.
		m_editorNGUI.UpdateSelectedObject(m_selectedObject, m_noteText, m_noteTitle);

		bool useTwoFingersZoom = false;

		// With two or more touches, scene clicks are skipped for this frame. Pinch zoom near the
		// end of Update handles exactly two touches.
		if (Input.touchCount > 1)
		{
			useTwoFingersZoom = true;
		}

		// Joystick button 2 acts like the left mouse button for both press and release.
		bool keyUpE = Input.GetKeyUp(KeyCode.JoystickButton2);
		bool keyDownE = Input.GetKeyDown(KeyCode.JoystickButton2);

		bool mouseUp = Input.GetMouseButtonUp(0) || keyUpE;
		bool mouseDown = Input.GetMouseButtonDown(0) || keyDownE;

		if (mouseDown)
		{
			m_mousePressedDown = true;
		}

		if (mouseUp)
		{
			m_mousePressedDown = false;
		}

		// Each frame, while a physics object is selected its type and scale are remembered for the
		// next physics object added. A selected polygon or decoration takes the depth slider value.
		if (m_selectedObject != null)
		{
			GameObject go = m_selectedObject.gameObject;
			if (go.tag == "PhysicsObject")
			{
				scriptEditorPhysicsObject obj = go.GetComponent<scriptEditorPhysicsObject>();
				m_previousPhysicsObjectType = obj.m_type;
				m_previousPhysicsObjectScale = obj.m_scale;
			}
			else if (go.tag == "Polygon")
			{
				scriptEditorPolygon poly = go.GetComponent<scriptEditorPolygon>();
				poly.m_depth = sm_depth;
			}
			else if (go.tag == "Decoration")
			{
				scriptDecoration decoration = go.GetComponent<scriptDecoration>();
				decoration.m_depth = sm_depth;
			}
		}

		// A release ends the drag in the same frame, and the object stays where the last move put
		// it.
		if (m_movingObject != null)
		{
			if (mouseUp)
			{
				m_movingObject = null;
			}
			else
			{
				Vector2 pos = GetMouseOnEditorPlane();
				MoveToNewPosition(m_movingObject, new Vector3(pos.x, pos.y, 0.0f));
			}
		}

		if (m_mode == MODE_ADD && m_guiButtonPressed == GUI_BUTTON_NONE && !m_mouseInsideGUIButton)
		{
			// A click sets the delay to 6. The click itself is handled later in the same frame, so
			// the next frames count 6 to 5, then 4, and so on. The object appears on the 7th frame
			// after the click.
			if (m_addObjectDelay >= 0)
			{
				m_addObjectDelay--;
				if (m_addObjectDelay < 0)
				{
					Vector2 pos = m_addObjectPos;

					// Physics objects reuse the remembered type and scale, and every other kind
					// gets subtype 0. Under a network server or client, AddNewObject returns null
					// for physics objects.
					Transform t = m_adding == ADD_PHYSICS_OBJECT ? AddNewObject(m_adding, pos, m_levelItemPrefabs, m_previousPhysicsObjectType, m_previousPhysicsObjectScale) : AddNewObject(m_adding, pos, m_levelItemPrefabs, 0);

					// After a polygon is created, it is selected and later clicks add vertices to
					// it.
					if (m_addObjectType == ADD_POLYGON)
					{
						m_adding = ADD_POLYGON_VERTEX;
						SelectObject(t);

						SetNote(string.Empty, "Now place the vertices");
					}
					else if (m_addObjectType == ADD_POLYGON_VERTEX)
					{
						// With nothing selected, a polygon is first created at the click point and
						// selected. From then on the selection must be a polygon, because the new
						// vertex is appended to it and its mesh is rebuilt.
						if (m_selectedObject == null)
						{
							SelectObject(AddNewObject(ADD_POLYGON, pos, m_levelItemPrefabs, m_previousPhysicsObjectType, m_previousPhysicsObjectScale));
						}

						scriptEditorPolygon poly = m_selectedObject.GetComponent<scriptEditorPolygon>();
						poly.AddVertex(t, true);
						poly.RecreateMesh();

						SetNote(string.Empty, "Now place the other vertices");
					}
				}
			}
		}
		else
		{
			m_addObjectDelay = -1;
		}

		if (!m_mouseInsideGUIButton)
		{
			UpdateKeyboard();
		}

		if (m_guiButtonPressed != GUI_BUTTON_NONE && !sm_handledExternally.Contains(m_guiButtonPressed))
		{
			// Maps the zoom range to a pan speed factor from 5 to 15. At size 500 the factor is 5,
			// and at 60 fps that gives 100 × 5 / 60 ≈ 8.3 units per frame. At 3000 it is 15, or
			// about 25 units per frame.
			float zoomInternal = ((m_camera.camera.orthographicSize - ZOOM_MIN) / (ZOOM_MAX - ZOOM_MIN));
			zoomInternal = 5.0f + zoomInternal * 10.0f;

			float zoomSpeed = Time.deltaTime * 100.0f * zoomInternal;			

			if (m_guiButtonPressed == GUI_BUTTON_MAIN)
			{
				// Backs up the level so that Start can restore it on return, then saves and leaves
				// the scene.
				sm_levelBackup = GetLevelAsString(m_levelItemPrefabs);
				scriptSaveGameManager.SaveAll(false);
				Application.LoadLevel("sceneMainMenu");
			}
			else if (m_guiButtonPressed == GUI_BUTTON_CLEAR)
			{
				ClearLevel(true);
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_SUBMIT_TO_CONTEST)
			{
				SubmitToContest();
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_TEST)
			{
				// A test run needs at least one player spawn point. The level is passed as a
				// string through a static field, and the loading screen is told to open the test
				// scene next.
				if (scriptSpawnPoint.sm_instancesPlayer.Count <= 0)
				{
					SetNote("ERROR", "The level has no player spawn points!");
				}
				else
				{
					scriptGameController.sm_testLevel = GetLevelAsString(m_levelItemPrefabs);
					scriptLoadingScreenManager.sm_loadNextSceneName = "sceneTestLevel";
					Application.LoadLevel("sceneLoadingScreen");
				}
			}
			else if (m_guiButtonPressed == GUI_BUTTON_DELETE)
			{
				SetNote("DELETE MODE", "Touch on the object you want to delete");
				m_mode = MODE_DELETE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_CLONE)
			{
				SetNote("CLONE MODE", "Touch on the object you want to clone");
				m_mode = MODE_CLONE;
				m_cloneMode = 0;
				m_clonedObjectString = null;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_SELECT)
			{
				SetNote("SELECT MODE", "Touch on the object you want to select");
				m_mode = MODE_SELECT;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_POLYGON)
			{
				SetNote("CREATE POLYGON", "Touch on the screen to create a new polygon");
				m_mode = MODE_ADD;
				m_adding = ADD_POLYGON_VERTEX;
				SelectObject(null);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_SPAWN_POINT)
			{
				SetNote("CREATE SPAWN POINT", "Touch on the screen to create a new spawn point");
				m_mode = MODE_ADD;
				m_adding = ADD_SPAWN_POINT;
				SelectObject(null);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_BASE)
			{
				SetNote("CREATE BASE", "Touch on the screen to create a new base");
				m_mode = MODE_ADD;
				m_adding = ADD_BASE;
				SelectObject(null);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_PHYSICS)
			{
				SetNote("CREATE PHYSICS OBJECT", "Touch on the screen to create a new loose, physics object");
				m_mode = MODE_ADD;
				m_adding = ADD_PHYSICS_OBJECT;
				SelectObject(null);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_DECORATIONS)
			{
				SetNote("CREATE A DECORATION", "Touch on the screen to create a new decoration sprite");
				m_mode = MODE_ADD;
				m_adding = ADD_DECORATION;
				SelectObject(null);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_UP)
			{
				// Pans while the button is held. Panning is faster when zoomed out.
				m_camera.position += new Vector3(0.0f, zoomSpeed, 0.0f);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_DOWN)
			{
				m_camera.position += new Vector3(0.0f, -zoomSpeed, 0.0f);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_LEFT)
			{
				m_camera.position += new Vector3(-zoomSpeed, 0.0f, 0.0f);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_RIGHT)
			{
				m_camera.position += new Vector3(zoomSpeed, 0.0f, 0.0f);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_ZOOM_OUT)
			{
				// Changes the orthographic size by half the pan speed each frame. CameraZoom
				// clamps the result.
				CameraZoom(zoomSpeed * 0.5f);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_ZOOM_IN)
			{
				CameraZoom(-zoomSpeed * 0.5f);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_SCALE_UP)
			{
				// Scales by a factor of 1 + 0.5 × deltaTime per frame, for example 1.01 at a frame
				// time of 0.02 seconds.
				ScaleObject(m_selectedObject, 0.5f * Time.deltaTime);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_SCALE_DOWN)
			{
				ScaleObject(m_selectedObject, -0.5f * Time.deltaTime);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_ROTATE_LEFT)
			{
				// Rotates at 40 per second while the button is held. Left is positive and right is
				// negative.
				RotateObject(m_selectedObject, 40.0f * Time.deltaTime);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_ROTATE_RIGHT)
			{
				RotateObject(m_selectedObject, -40.0f * Time.deltaTime);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_FLIP_X)
			{
				// Flips, toggles and type, background and music changes clear the button so they
				// run once. Pan, zoom, scale and rotate repeat every frame while the button is held.
				FlipObject(m_selectedObject, -1.0f, 1.0f);
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_FLIP_Y)
			{
				FlipObject(m_selectedObject, 1.0f, -1.0f);
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_TYPE_PREV)
			{
				// ChangeType may destroy the object and build a new one, so the returned transform
				// becomes the selection. ChangeType also resets the button code.
				SelectObject(ChangeType(m_selectedObject, -1));
			}
			else if (m_guiButtonPressed == GUI_BUTTON_TYPE_NEXT)
			{
				SelectObject(ChangeType(m_selectedObject, 1));
			}
			else if (m_guiButtonPressed == GUI_BUTTON_BACKGROUND_PREV)
			{
				// Wraps from the first entry to the last, for example 0 to -1 to 3.
				sm_backgroundID--;
				if (sm_backgroundID < 0)
				{
					sm_backgroundID = BACKGROUND_NAMES.Length - 1;
				}
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_BACKGROUND_NEXT)
			{
				sm_backgroundID++;
				if (sm_backgroundID >= BACKGROUND_NAMES.Length)
				{
					sm_backgroundID = 0;
				}
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_BGM_PREV)
			{
				// Wraps the same way as the background, then restarts the music with the new
				// index.
				sm_bgmID--;
				if (sm_bgmID < 0)
				{
					sm_bgmID = BGM_NAMES.Length - 1;
				}
				scriptBGMManager.Play(sm_bgmID);
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_BGM_NEXT)
			{
				sm_bgmID++;
				if (sm_bgmID >= BGM_NAMES.Length)
				{
					sm_bgmID = 0;
				}
				scriptBGMManager.Play(sm_bgmID);
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_USE_GRAVITY)
			{
				// Applies the toggle value only when a physics object is selected. Any other
				// selection ignores it.
				if (m_selectedObject != null)
				{
					GameObject go = m_selectedObject.gameObject;
					if (go.tag == "PhysicsObject")
					{
						scriptEditorPhysicsObject obj = go.GetComponent<scriptEditorPhysicsObject>();
						obj.m_useGravity = m_guiButtonBool;
					}
				}

				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_IS_STATIC)
			{
				if (m_selectedObject != null)
				{
					GameObject go = m_selectedObject.gameObject;
					if (go.tag == "PhysicsObject")
					{
						scriptEditorPhysicsObject obj = go.GetComponent<scriptEditorPhysicsObject>();
						obj.m_isStatic = m_guiButtonBool;
					}
				}

				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_ADD_VERTICES)
			{
				// Turns on the mode in which clicking two vertices inserts a new vertex between
				// them.
				sm_addVertices = m_guiButtonBool;
				m_guiButtonPressed = GUI_BUTTON_NONE;
				if (sm_addVertices)
				{
					SetNote(m_noteTitle, "Touch on two adjacent vertices to create a new vertex between them");
				}
			}
		}
		else if (!m_mouseInsideGUIButton && !useTwoFingersZoom)
		{
			if (m_mode == MODE_SELECT)
			{
				if (mouseDown)
				{
					Transform t = GetObjectUnderMouse();

					// Runs only when add-vertex mode is on, a different vertex is clicked while a
					// vertex is selected, and both belong to the same polygon. The clicked vertex
					// then becomes the selection, so further clicks keep inserting next to it.
					if (t != null && m_selectedObject != null && t != m_selectedObject && t.gameObject.tag == "PolygonVertex" && m_selectedObject.gameObject.tag == "PolygonVertex" && sm_addVertices)
					{
						scriptEditorPolygonVertex polygonVertexNew = t.GetComponent<scriptEditorPolygonVertex>();
						scriptEditorPolygonVertex polygonVertexLast = m_selectedObject.GetComponent<scriptEditorPolygonVertex>();

						if (polygonVertexNew.m_polygon == polygonVertexLast.m_polygon)
						{
							scriptEditorPolygon polygon = polygonVertexNew.m_polygon.GetComponent<scriptEditorPolygon>();
							polygon.CreateNewVertex(t, m_selectedObject, m_levelItemPrefabs);
						}
					}

					SelectObject(t);

					// Records the press position that the drag threshold below is measured from.
					m_selectionMousePos = GetPointerPosition();

					if (m_selectedObject == null)
					{
						SetNote("SELECT MODE", "Touch on the object you want to select");
					}
					else
					{
						SetNote("SELECT MODE", "Object selected");
					}
				}

				// While the button stays held with nothing selected, the spot under the pointer is
				// probed every frame. The first object hit is selected and dragged at once.
				if (!mouseDown && m_mousePressedDown && m_selectedObject == null)
				{
					Transform t = GetObjectUnderMouse();

					if (t != null)
					{
						SelectObject(t);
						m_movingObject = t;

						SetNote("SELECT MODE", "Object selected");
					}
				}

				if (m_mousePressedDown && m_selectedObject != null && m_movingObject == null)
				{
					// Starts a drag only beyond 10 pixels. A move from (100, 100) to (106, 108) is
					// exactly 10 and does not drag, while one to (107, 108), about 10.6, does.
					Vector3 dist = m_selectionMousePos - GetPointerPosition();
					if (dist.magnitude > 10.0f)
					{
						m_movingObject = m_selectedObject;
					}
				}
			}
			else if (m_mode == MODE_DELETE)
			{
				// Deletes the object under the pointer on each press, and stays in delete mode.
				if (mouseDown)
				{
					DeleteObjectAtMousePosition();
				}
			}
			else if (m_mode == MODE_CLONE)
			{
				if (m_cloneMode == 0)
				{
					if (mouseDown)
					{
						Transform t = GetObjectUnderMouse();

						if (t != null)
						{
							SelectObject(t);

							// Tags without a record format, and polygons with fewer than 3
							// vertices, serialize to an empty string. The pick is then refused.
							m_clonedObjectString = GetGameObjectAsString(t.gameObject, LEVEL_DATA_SEPARATOR);

							if (m_clonedObjectString == null || m_clonedObjectString == string.Empty)
							{
								m_clonedObjectString = null;
								SetNote(m_noteTitle, "Error! The object cannot be cloned. Please try another one...");
							}
							else
							{
								SetNote(m_noteTitle, "Now touch on the screen where you want a clone to appear");

								m_cloneMode = 1;
							}
						}
					}
				}
				else
				{
					// In stage 1, clicking an object switches selection back to select mode.
					// Clicking empty space places a copy at the plane point and stays in stage 1,
					// so more copies can follow.
					if (mouseDown)
					{
						Transform t = GetObjectUnderMouse();

						if (t != null)
						{
							SelectObject(t);

							m_mode = MODE_SELECT;
							SetNote("SELECT MODE", "Object selected");
						}
						else
						{
							//clone
							m_clonedObjectString = GetGameObjectAsString(m_selectedObject.gameObject, LEVEL_DATA_SEPARATOR);
							CreateCloneFromString(m_clonedObjectString, GetMouseOnEditorPlane(), m_levelItemPrefabs);
						}
					}
				}
			}
			else if (m_mode == MODE_ADD)
			{
				if (mouseDown)
				{
					//lock onto some item, then move to select, rather than creating new on top of it
					Transform t = GetObjectUnderMouse(m_adding != ADD_POLYGON_VERTEX);
					if (t != null)
					{
						SelectObject(t);
						m_mode = MODE_SELECT;
						SetNote("SELECT MODE", "Object selected");
					}
					else
					{
						m_addObjectPos = GetMouseOnEditorPlane();
						// Defers the add. If the press turns out to start a GUI button action, the
						// countdown at the top of Update cancels it.
						m_addObjectDelay = 6;
						m_addObjectType = m_adding;
					}
				}
			}
		}

		// Pushes the selection's values back to the UI. Depth is only pushed when it differs,
		// which happens after a selection change. The gravity and static toggles are pushed every
		// frame.
		if (m_selectedObject != null)
		{
			string tag = m_selectedObject.gameObject.tag;

			if (tag == "Polygon")
			{
				scriptEditorPolygon poly = m_selectedObject.GetComponent<scriptEditorPolygon>();
				if (sm_depth != poly.m_depth)
				{
					sm_depth = poly.m_depth;
					scriptEditorNGUI.SetDepthSliderValue();
				}
			}
			else if (tag == "PhysicsObject")
			{
				scriptEditorPhysicsObject obj = m_selectedObject.GetComponent<scriptEditorPhysicsObject>();
				sm_useGravity = obj.m_useGravity;
				sm_isStatic = obj.m_isStatic;
				scriptEditorNGUI.SetUseGravityValue();
				scriptEditorNGUI.SetIsStaticValue();
			}
			else if (tag == "Decoration")
			{
				scriptDecoration decoration = m_selectedObject.GetComponent<scriptDecoration>();
				if (sm_depth != decoration.m_depth)
				{
					sm_depth = decoration.m_depth;
					scriptEditorNGUI.SetDepthSliderValue();
				}
			}
		}

		// The Delete key removes whatever is under the pointer in any mode, even over the GUI.
		if (Input.GetKeyDown(KeyCode.Delete))
		{
			DeleteObjectAtMousePosition();
		}

		Vector3 camPos = m_camera.position;
		m_light.position = new Vector3(camPos.x, camPos.y, m_light.position.z);

		Vector3 posBG = m_cameraBackground.position;
		posBG.x = camPos.x * 0.3f;
		posBG.y = camPos.y * 0.3f;
		m_cameraBackground.position = posBG;

		// Compares the current finger distance with last frame's (position minus deltaPosition).
		// Fingers 200 apart that were 180 apart give diff 20, and CameraZoom(-40) shrinks the
		// orthographic size, which zooms in.
		if (Input.touchCount == 2)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				if (Input.GetTouch(1).phase == TouchPhase.Moved)
				{
					Vector2 dist1 = (Input.GetTouch(0).position - Input.GetTouch(1).position);
					Vector2 dist2 = (Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
					float diff = dist1.magnitude - dist2.magnitude;

					CameraZoom(-diff * 2.0f);
				}
			}
		}
	}


	/// <summary>
	/// Moves the object, then lets dependents follow. A polygon updates itself, a vertex
	/// recalculates its offset and refreshes its polygon, and a base shifts its building by the
	/// same delta. For example, a base moved from (0, 0) to (100, 50) takes a building at (0, 50)
	/// to (100, 100).
	/// </summary>
	[Obfuscate]
	private static void MoveToNewPosition(Transform objT, Vector3 pos)
	{
		Vector3 old = objT.position;
		Vector3 diff = pos - old;

		objT.position = pos;

		GameObject gO = objT.gameObject;
		if (gO.tag == "Polygon")
		{
			scriptEditorPolygon poly = gO.GetComponent<scriptEditorPolygon>();
			poly.UpdateChanges();
		}
		else if (gO.tag == "PolygonVertex")
		{
			scriptEditorPolygonVertex polyVertex = gO.GetComponent<scriptEditorPolygonVertex>();
			polyVertex.RecalculateOffset(true);
			scriptEditorPolygon poly = polyVertex.m_polygon.GetComponent<scriptEditorPolygon>();
			poly.Update();
		}
		else if (gO.tag == "Base")
		{
			scriptBase baseObj = gO.GetComponent<scriptBase>();

			if (baseObj.m_building != null)
			{
				baseObj.m_building.position += diff;
			}
		}
	}


	/// <summary>
	/// A polygon is reset before it is destroyed. A vertex is removed from its polygon and the mesh
	/// is rebuilt without it. A deleted selection is cleared first so that later frames do not use
	/// it.
	/// </summary>
	[Obfuscate]
	private void DeleteObjectAtMousePosition()
	{
		Transform t = GetObjectUnderMouse();

		if (t != null)
		{
			string tag = t.gameObject.tag;

			if (tag == "Polygon")
			{
				scriptEditorPolygon polygon = t.GetComponent<scriptEditorPolygon>();
				polygon.Reset();
			}
			else if (tag == "PolygonVertex")
			{
				scriptEditorPolygonVertex polygonVertex = t.GetComponent<scriptEditorPolygonVertex>();
				Transform polygonT = polygonVertex.m_polygon;
				scriptEditorPolygon polygon = polygonT.GetComponent<scriptEditorPolygon>();
				polygon.RemoveVertex(t);
				polygon.RecreateMesh();
			}

			if (m_selectedObject == t)
			{
				SelectObject(null);
			}

			Destroy(t.gameObject);
		}
	}


	/// <summary>
	/// Hides the old selection's vertex handles before showing the new one's. Passing the current
	/// selection again hides and reshows them, and passing null just clears.
	/// </summary>
	[Obfuscate]
	private void SelectObject(Transform t)
	{
		SelectObjectInternal(m_selectedObject, false);
		SelectObjectInternal(t, true);

		m_selectedObject = t;
	}


	/// <summary>
	/// Only polygons and vertices change visually. Selecting a vertex shows all the handles of its
	/// polygon.
	/// </summary>
	[Obfuscate]
	private void SelectObjectInternal(Transform t, bool selected)
	{
		if (t == null)
		{
			return;
		}

		string tag = t.gameObject.tag;

		if (tag == "Polygon")
		{
			scriptEditorPolygon polygon = t.GetComponent<scriptEditorPolygon>();
			polygon.SetVerticesVisibility(selected);
		}
		else if (tag == "PolygonVertex")
		{
			scriptEditorPolygonVertex polygonVertex = t.GetComponent<scriptEditorPolygonVertex>();
			Transform polygonT = polygonVertex.m_polygon;
			scriptEditorPolygon polygon = polygonT.GetComponent<scriptEditorPolygon>();
			polygon.SetVerticesVisibility(selected);
		}
	}


	/// <summary>
	/// Bounds on the camera's orthographic size. The pan speed in Update is scaled across this
	/// range.
	/// </summary>
	public const float ZOOM_MIN = 500.0f;
	public const float ZOOM_MAX = 3000.0f;

	/// <summary>
	/// Clamps after adding. For example, 2990 + 25 = 3015 becomes 3000.
	/// </summary>
	[Obfuscate]
	private void CameraZoom(float zoomAdder)
	{
		Camera cam = m_camera.camera;
		cam.orthographicSize += zoomAdder;

		if (cam.orthographicSize < ZOOM_MIN)
		{
			cam.orthographicSize = ZOOM_MIN;
		}
		else if (cam.orthographicSize > ZOOM_MAX)
		{
			cam.orthographicSize = ZOOM_MAX;
		}
	}


	/// <summary>
	/// Only physics objects, polygons and decorations rotate. Any other tag is ignored.
	/// </summary>
	[Obfuscate]
	private void RotateObject(Transform objT, float rotation)
	{
		GameObject gO = objT.gameObject;
		if (gO.tag == "PhysicsObject")
		{
			scriptEditorPhysicsObject physicsObj = gO.GetComponent<scriptEditorPhysicsObject>();
			physicsObj.Rotate(rotation);
		}
		else if (gO.tag == "Polygon")
		{
			scriptEditorPolygon polygon = gO.GetComponent<scriptEditorPolygon>();
			polygon.Rotate(rotation);
		}
		else if (gO.tag == "Decoration")
		{
			scriptDecoration decoration = gO.GetComponent<scriptDecoration>();
			decoration.Rotate(rotation);
		}
	}


	/// <summary>
	/// Passes the axis multipliers on: -1 on X mirrors horizontally and -1 on Y mirrors vertically.
	/// Only polygons and decorations respond.
	/// </summary>
	[Obfuscate]
	private void FlipObject(Transform objT, float xMul, float yMul)
	{
		GameObject gO = objT.gameObject;
		if (gO.tag == "Polygon")
		{
			scriptEditorPolygon polygon = gO.GetComponent<scriptEditorPolygon>();
			polygon.Flip(xMul, yMul);
		}
		else if (gO.tag == "Decoration")
		{
			scriptDecoration decoration = m_selectedObject.GetComponent<scriptDecoration>();
			decoration.Flip(xMul, yMul);
		}
	}


	/// <summary>
	/// Turns a signed step into a factor. For example, -0.01 gives 0.99. Spawn points and vertices
	/// are not scaled.
	/// </summary>
	[Obfuscate]
	private void ScaleObject(Transform objT, float direction)
	{
		float factor = 1.0f + direction;

		GameObject gO = objT.gameObject;
		if (gO.tag == "Polygon")
		{
			scriptEditorPolygon polygon = gO.GetComponent<scriptEditorPolygon>();
			polygon.Scale(factor);
		}
		else if (gO.tag == "PhysicsObject")
		{
			scriptEditorPhysicsObject physicsObject = gO.GetComponent<scriptEditorPhysicsObject>();
			physicsObject.Scale(factor);
		}
		else if (gO.tag == "Base")
		{
			scriptBase baseObject = gO.GetComponent<scriptBase>();
			baseObject.Scale(factor);
		}
		else if (gO.tag == "Decoration")
		{
			scriptDecoration decoration = gO.GetComponent<scriptDecoration>();
			decoration.Scale(factor);
		}
	}


	/// <summary>
	/// Polygons change type in place. Bases, decorations, physics objects and spawn points are
	/// destroyed and rebuilt with the new type, carrying over their position and other state. The
	/// caller must select the returned transform, because the old one is gone at the end of the
	/// frame.
	/// </summary>
	[Obfuscate]
	private Transform ChangeType(Transform objT, int direction)
	{
		GameObject gO = objT.gameObject;

		string tag = gO.tag;

		if (tag == "Polygon")
		{
			scriptEditorPolygon polygon = gO.GetComponent<scriptEditorPolygon>();
			polygon.ChangeType(direction);
		}
		else if (tag == "Base")
		{
			scriptBase baseObject = gO.GetComponent<scriptBase>();
			// Keeps the building's position. If the old base had no building, the one created with
			// the new base is removed.
			int newType = baseObject.ChangeType(direction);
			
			Vector3 posNew = objT.position;
			Vector3 posCabin = posNew;
			bool hasCabin = baseObject.m_building != null;
			if (hasCabin)
			{
				posCabin = baseObject.m_building.position;
			}
			
			float scale = baseObject.m_scale;			

			Destroy(gO);
			objT = AddNewObject(ADD_BASE, posNew, m_levelItemPrefabs, newType, scale, 0.0f);
			baseObject = objT.GetComponent<scriptBase>();

			if (hasCabin)
			{
				baseObject.m_building.position = posCabin;
			}
			else
			{
				baseObject.RemoveBuilding();
			}
		}
		else if (tag == "Decoration")
		{
			scriptDecoration decoration = gO.GetComponent<scriptDecoration>();
			int newType = decoration.ChangeType(direction);

			Vector3 pos = objT.position;
			float scale = decoration.m_scale;		
			float depth = decoration.m_depth;
			float rotation = objT.rotation.eulerAngles.z;
			float flipX = decoration.m_flipX;
			float flipY = decoration.m_flipY;

			Destroy(gO);

			// AddNewObject does not take depth or flips, so they are copied onto the rebuilt
			// decoration afterwards.
			objT = AddNewObject(ADD_DECORATION, pos, m_levelItemPrefabs, newType, scale, rotation, false);			
			decoration = objT.GetComponent<scriptDecoration>();

			decoration.m_depth = depth;
			decoration.m_flipX = flipX;
			decoration.m_flipY = flipY;
		}
		else if (tag == "PhysicsObject")
		{
			scriptEditorPhysicsObject physicsObject = gO.GetComponent<scriptEditorPhysicsObject>();
			int newType = physicsObject.ChangeType(direction);

			Vector3 pos = objT.position;
			float scale = physicsObject.m_scale;
			bool useGravity = physicsObject.m_useGravity;
			bool isStatic = physicsObject.m_isStatic;
			float rotation = objT.rotation.eulerAngles.z;

			Destroy(gO);
			// Under a network server or client this returns null, so the selection becomes empty.
			objT = AddNewObject(ADD_PHYSICS_OBJECT, pos, m_levelItemPrefabs, newType, scale, rotation, useGravity, isStatic);
		}
		else if (tag == "SpawnPoint")
		{
			// The next type is read from ChangeType, and then the original m_type is written back
			// onto the component before it is destroyed.
			scriptSpawnPoint spawnPoint = gO.GetComponent<scriptSpawnPoint>();
			int type = spawnPoint.m_type;
			int newType = spawnPoint.ChangeType(direction);
			spawnPoint.m_type = type;

			Vector3 pos = objT.position;

			Destroy(gO);
			objT = AddNewObject(ADD_SPAWN_POINT, pos, m_levelItemPrefabs, newType);	
		}

		m_guiButtonPressed = GUI_BUTTON_NONE;

		return objT;
	}


	/// <summary>
	/// Returns the selection's type label. Tags without a type, such as vertices, give an empty
	/// string.
	/// </summary>
	[Obfuscate]
	public string GetTypeString(Transform objT)
	{
		GameObject gO = objT.gameObject;

		string tag = gO.tag;
		string typeString = string.Empty;

		if (tag == "Polygon")
		{
			scriptEditorPolygon polygon = gO.GetComponent<scriptEditorPolygon>();
			typeString = polygon.GetTypeString();
		}
		else if (tag == "Base")
		{
			scriptBase baseObject = gO.GetComponent<scriptBase>();
			typeString = baseObject.GetTypeString();
		}
		else if (tag == "PhysicsObject")
		{
			scriptEditorPhysicsObject physicsObject = gO.GetComponent<scriptEditorPhysicsObject>();
			typeString = physicsObject.GetTypeString();
		}
		else if (tag == "Decoration")
		{
			scriptDecoration decoration = gO.GetComponent<scriptDecoration>();
			typeString = decoration.GetTypeString();
		}
		else if (tag == "SpawnPoint")
		{
			scriptSpawnPoint spawnPoint = gO.GetComponent<scriptSpawnPoint>();
			typeString = spawnPoint.GetTypeString();
		}

		return typeString;
	}


	/// <summary>
	/// Writes header records in the order cam, scr, gra, bim, bgm, then one record per object, in
	/// whatever order FindObjectsOfType returns. Only the first camera is saved. Vertices are not
	/// searched directly, because each polygon record carries its own.
	/// </summary>
	[Obfuscate]
	public static string GetLevelAsString(Transform prefabsT)
	{
		scriptLevelItemPrefabs prefabs = prefabsT.GetComponent<scriptLevelItemPrefabs>();

		string str = string.Empty;
		string s = LEVEL_DATA_SEPARATOR;
		

		Transform camT = prefabs.m_cameras[0];
		Vector3 pos = camT.position;
		str = str + "cam" + s + f2S(pos.x) + s + f2S(pos.y) + s + f2S(camT.camera.orthographicSize) + s;
		str = str + "scr" + s + scriptMisc.BoolToInt(sm_scrollX) + s + scriptMisc.BoolToInt(sm_scrollY) + s;
		str = str + "gra" + s + f2S(sm_gravity) + s;
		str = str + "bim" + s + sm_backgroundID + s;
		str = str + "bgm" + s + sm_bgmID + s;


		GameObject[] gos = FindObjectsOfType(typeof(GameObject)) as GameObject[];
		foreach (GameObject go in gos)
		{
			if (go.tag == "SpawnPoint" || go.tag == "Base" || go.tag == "PhysicsObject" || go.tag == "Polygon" || go.tag == "Decoration")
			{
				str += GetGameObjectAsString(go, s);
			}
		}

		return str;
	}


	/// <summary>
	/// Unsupported tags give an empty string rather than null. The parse below then returns null
	/// for them.
	/// </summary>
	[Obfuscate]
	public static Transform CloneObject(Transform objT, Vector3 pos, Transform prefabsT)
	{
		string data = GetGameObjectAsString(objT.gameObject, LEVEL_DATA_SEPARATOR);
		if (data == null)
		{
			return null;
		}

		return CreateCloneFromString(data, pos, prefabsT);
	}


	/// <summary>
	/// Data without any ";" is split on spaces. Only the first record is parsed, and the new object
	/// is moved to pos with its dependents following.
	/// </summary>
	[Obfuscate]
	public static Transform CreateCloneFromString(string data, Vector3 pos, Transform prefabsT)
	{
		char sep = ' ';

		if (data.Contains(LEVEL_DATA_SEPARATOR))
		{
			sep = LEVEL_DATA_SEPARATOR[0];
		}

		string[] words = data.Split(sep);

		int i = 0;
		Transform t = ParseObjectFromArray(words, 0, out i, prefabsT);

		if (t == null)
		{
			return null;
		}

		MoveToNewPosition(t, pos);
		return t;
	}


	/// <summary>
	/// Appends to the current scene without clearing it. Each parse call advances past one record,
	/// and an unknown key, such as the empty token after the trailing separator, uses up only
	/// itself. The music is then started from the parsed bgm index.
	/// </summary>
	[Obfuscate]
	public static void LoadLevelFromString(string data, Transform prefabsT)
	{
		char sep = ' ';

		if (data.Contains(LEVEL_DATA_SEPARATOR))
		{
			sep = LEVEL_DATA_SEPARATOR[0];
		}

		string[] words = data.Split(sep);

		int len = words.Length;
		int i = 0;
		while (i < len)
		{
			ParseObjectFromArray(words, i, out i, prefabsT);
		}

		scriptBGMManager.Play(sm_bgmID);
	}


	/// <summary>
	/// Reads the key at start, then the fields for that key. The out index is where the next record
	/// begins. Floats are parsed culture-invariant. world2Size is 1, so coordinates are kept as
	/// written.
	/// </summary>
	[Obfuscate]
	public static Transform ParseObjectFromArray(string[] words, int start, out int i, Transform prefabsT)
	{
		Transform t = null;

		float x, y, orthographicSize, size, rotVal;
		bool useGravity, isStatic;
		int subType;
		float world2Size = 1.0f;

		i = start;
		string key = words[i++];
	
		switch (key)
		{			
		case "cam":

			x = float.Parse(words[i++], CultureInfo.InvariantCulture);
			y = float.Parse(words[i++], CultureInfo.InvariantCulture);
			orthographicSize = float.Parse(words[i++], CultureInfo.InvariantCulture);

			scriptLevelItemPrefabs prefabsCamera = prefabsT.GetComponent<scriptLevelItemPrefabs>();
			foreach (Transform cam in prefabsCamera.m_cameras)
			{
				// Every camera gets the saved x, y and size, and a fixed z of -1100.
				cam.position = new Vector3(x, y, -1100.0f);
				cam.camera.orthographicSize = orthographicSize;
			}

			break;
			
		case "scr":

			sm_scrollX = scriptMisc.IntToBool(int.Parse(words[i++]));
			sm_scrollY = scriptMisc.IntToBool(int.Parse(words[i++]));

			break;
			
		case "gra":

			sm_gravity = float.Parse(words[i++], CultureInfo.InvariantCulture);

			break;
			
		case "bim":

			sm_backgroundID = int.Parse(words[i++]);

			break;
			
		case "bgm":

			sm_bgmID = int.Parse(words[i++]);

			break;
			
		// "a0" has no depth and absolute vertex positions. "a0+" adds depth with absolute
		// positions. "aA" has depth and vertices relative to the polygon, so a polygon at (100,
		// 50) with offset (10, -5) places a vertex at (110, 45).
		case "a0":
		case "a0+":
		case "aA":
			{
				x = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;
				y = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;

				t = AddNewObject(ADD_POLYGON, new Vector3(x, y, 0.0f), prefabsT);
				scriptEditorPolygon poly = t.GetComponent<scriptEditorPolygon>();

				poly.m_type = int.Parse(words[i++]);

				if (key != "a0")
				{
					poly.m_depth = float.Parse(words[i++], CultureInfo.InvariantCulture);
				}

				int verticesCount = int.Parse(words[i++]);
				// Starts from a fresh vertex list, and the mesh is built once after all vertices
				// are added.
				poly.m_vertices = new List<Transform>();

				if (key == "aA")
				{
					for (int v = 0; v < verticesCount; v++)
					{
						float vx = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;
						float vy = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;

						Transform t2 = AddNewObject(ADD_POLYGON_VERTEX, new Vector3(x + vx, y + vy, 0.0f), prefabsT);
						poly.AddVertex(t2, false);
					}
				}
				else
				{
					for (int v = 0; v < verticesCount; v++)
					{
						x = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;
						y = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;

						Transform t2 = AddNewObject(ADD_POLYGON_VERTEX, new Vector3(x, y, 0.0f), prefabsT);
						poly.AddVertex(t2, false);
					}
				}

				poly.RecreateMesh();
			}

			break;
			
		// "a1" records carry no type and get type 0. "a1+" records add a type field.
		case "a1":
		case "a1+":

			x = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;
			y = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;

			subType = 0;
			if (key == "a1+")
			{
				subType = int.Parse(words[i++]);
			}				

			t = AddNewObject(ADD_SPAWN_POINT, new Vector3(x, y, 0.0f), prefabsT, subType);

			break;
			
		case "a2":

			x = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;
			y = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;
			subType = int.Parse(words[i++]);
			size = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;

			t = AddNewObject(ADD_BASE, new Vector3(x, y, 0.0f), prefabsT, subType, size);

			scriptBase baseObj = t.GetComponent<scriptBase>();

			// A "!b" token means the base has no building. Any other token is taken as the
			// building marker and is followed by the building's x and y.
			if (words[i] == "!b")
			{
				i++;
				baseObj.RemoveBuilding();
			}
			else
			{
				i++;
				x = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;
				y = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;

				baseObj.m_building.position = new Vector3(x, y, 0.0f);
			}

			break;
			
		// "a3" defaults to gravity on and not static. "a3+" adds a bit field that is tested
		// against the physics object's mask constants.
		case "a3":
		case "a3+":

			x = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;
			y = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;
			subType = int.Parse(words[i++]);
			size = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;
			rotVal = float.Parse(words[i++], CultureInfo.InvariantCulture);

			useGravity = true;
			isStatic = false;

			if (key == "a3+")
			{
				int miscBits = int.Parse(words[i++]);				
				useGravity = (miscBits & scriptEditorPhysicsObject.MISC_BITS_USE_GRAVITY) != 0;
				isStatic = (miscBits & scriptEditorPhysicsObject.MISC_BITS_IS_STATIC) != 0;
			}

			t = AddNewObject(ADD_PHYSICS_OBJECT, new Vector3(x, y, 0.0f), prefabsT, subType, size, rotVal, useGravity, isStatic);

			break;
			
		// Field order is x, y, type, depth, scale, rotation, flipX, flipY.
		case "a4":

			x = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;
			y = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;
			subType = int.Parse(words[i++]);
			float depth = float.Parse(words[i++], CultureInfo.InvariantCulture);
			size = float.Parse(words[i++], CultureInfo.InvariantCulture) * world2Size;
			rotVal = float.Parse(words[i++], CultureInfo.InvariantCulture);

			t = AddNewObject(ADD_DECORATION, new Vector3(x, y, 0.0f), prefabsT, subType, size, rotVal, false);

			scriptDecoration decoration = t.GetComponent<scriptDecoration>();
			decoration.m_depth = depth;
			decoration.m_flipX = float.Parse(words[i++], CultureInfo.InvariantCulture);
			decoration.m_flipY = float.Parse(words[i++], CultureInfo.InvariantCulture);

			break;		
		}

		return t;
	}


	/// <summary>
	/// Always writes the fuller formats: aA, a1+, a2, a3+ and a4. A polygon with fewer than 3
	/// vertices, and any tag not listed, gives an empty string, so such objects are left out of
	/// saves and cannot be cloned.
	/// </summary>
	[Obfuscate]
	private static string GetGameObjectAsString(GameObject gO, string sep)
	{
		Transform t = gO.transform;
		Vector3 pos = t.position;
		string str = string.Empty;

		switch (gO.tag)
		{
			case "Polygon":

				scriptEditorPolygon poly = gO.GetComponent<scriptEditorPolygon>();
				List<Transform> vertices = poly.m_vertices;
				int verticesCount = vertices.Count;
				
				if (verticesCount > 2)
				{
					float x = pos.x;
					float y = pos.y;
					
					// For a polygon at (100, 50) with 3 vertices, this writes aA, x, y, type,
					// depth, 3, and then each vertex as an offset from (x, y).
					str = str + "aA" + sep + f2S(x) + sep + f2S(y) + sep + poly.m_type + sep + f2S(poly.m_depth) + sep + verticesCount + sep;
					foreach (Transform vertex in vertices)
					{
						pos = vertex.position;
						str = str + f2S(pos.x - x) + sep + f2S(pos.y - y) + sep;
					}
				}
				
				break;
				
			case "SpawnPoint":

				scriptSpawnPoint spawnPoint = gO.GetComponent<scriptSpawnPoint>();
				str = str + "a1+" + sep + f2S(pos.x) + sep + f2S(pos.y) + sep + spawnPoint.m_type + sep;
				break;
				
			case "Decoration":

				scriptDecoration decoration = gO.GetComponent<scriptDecoration>();
				str = str + "a4" + sep + f2S(pos.x) + sep + f2S(pos.y) + sep + decoration.m_type + sep + f2S(decoration.m_depth) + sep + f2S(decoration.m_scale) + sep;
				str = str + f2S(t.rotation.eulerAngles.z) + sep + f2S(decoration.m_flipX) + sep + f2S(decoration.m_flipY) + sep;
				break;
				
			case "Base":

				scriptBase baseObj = gO.GetComponent<scriptBase>();
				str = str + "a2" + sep + f2S(pos.x) + sep + f2S(pos.y) + sep + baseObj.m_type + sep + f2S(baseObj.m_scale) + sep;
				if (baseObj.m_building == null)
				{
					str = str + "!b" + sep;  //null cabin
				}
				else
				{
					pos = baseObj.m_building.position;
					str = str +  "b" + sep + f2S(pos.x) + sep + f2S(pos.y) + sep;  // cabin
				}				
				break;
				
			case "PhysicsObject":

				scriptEditorPhysicsObject physicsObj = gO.GetComponent<scriptEditorPhysicsObject>();
				// Called before the physics object's fields are read for the record.
				physicsObj.PrepareForSave();
				str = str + "a3+" + sep + f2S(pos.x) + sep + f2S(pos.y) + sep + physicsObj.m_type + sep + f2S(physicsObj.m_scale) + sep + f2S(t.rotation.eulerAngles.z) + sep + physicsObj.GetMiscBits() + sep;
				break;
				
			default:
				break;
		}

		return str;
	}


	/// <summary>
	/// Formats with 3 decimals by default, using scriptMisc.
	/// </summary>
	[Obfuscate]
	private static string f2S( float val, int decimals = 3 )
	{
		return scriptMisc.FloatToString(val, decimals);
	}


	/// <summary>
	/// Creates one level item and returns its transform, or null. Rotation is applied only to
	/// decorations and physics objects; the other kinds use identity.
	/// </summary>
	[Obfuscate]
	private static Transform AddNewObject(int type, Vector3 position, Transform prefabsT, int subType = -1, float scale = 1.0f, float rotation = 0.0f, bool useGravity = true, bool isStatic = false)
	{
		scriptLevelItemPrefabs prefabs = prefabsT.GetComponent<scriptLevelItemPrefabs>();
		Transform t = null;

		Quaternion quat = Quaternion.Euler(0.0f, 0.0f, rotation);

		switch (type)
		{
			case ADD_BASE:
				// Subtype 0 makes a base, and any other value makes a repair shop. The building
				// spawns 50 units above, so a base at (0, 0) gets a building at (0, 50) until
				// loaded data overrides it.
				if (subType == 0)
				{
					t = Instantiate(prefabs.m_baseBasePrefab, position, Quaternion.identity) as Transform;
				}
				else
				{
					t = Instantiate(prefabs.m_baseRepairShopPrefab, position, Quaternion.identity) as Transform;
				}

				scriptBase baseObj = t.GetComponent<scriptBase>();
				baseObj.m_type = subType == 0 ? scriptBase.TYPE_BASE : scriptBase.TYPE_REPAIR_SHOP;
				baseObj.SetScale(scale);

				position.y += 50;
				Transform cabin = null;

				if (subType == 0)
				{
					cabin = Instantiate(prefabs.m_baseBaseBuildingPrefab, position, Quaternion.identity) as Transform;
				}
				else
				{
					cabin = Instantiate(prefabs.m_baseRepairShopBuildingPrefab, position, Quaternion.identity) as Transform;
				}

				baseObj.m_building = cabin;
				break;
				
			case ADD_DECORATION:
				// The type is validated before it indexes the decoration prefab array.
				subType = scriptDecoration.ValidateType(subType);
				t = Instantiate(prefabs.m_decorationPrefabs[subType], position, quat) as Transform;

				scriptDecoration decoration = t.GetComponent<scriptDecoration>();
				decoration.SetScale(scale);
				break;
				
			case ADD_POLYGON:
				t = Instantiate(prefabs.m_polygonPrefab, position, Quaternion.identity) as Transform;
				break;
				
			case ADD_SPAWN_POINT:
				t = Instantiate(prefabs.m_spawnPointPrefabs[subType], position, Quaternion.identity) as Transform;
				break;
				
			case ADD_PHYSICS_OBJECT:

				int miscBits = scriptEditorPhysicsObject.GetMiscBits(useGravity, isStatic);

				// A server broadcasts the creation and returns null, and a client creates nothing.
				// Only an offline editor gets a transform back.
				if (Network.isServer)
				{
					scriptGameController.SendCreateObject(scriptNetworkID.TYPE_PHYSICS_OBJECT, subType, position, scale, quat, Vector3.zero, miscBits, scriptEditorPhysicsObject.ALLOCATE_VIEW_ID[subType], Network.player.ToString(), -100);
				}
				else if (!Network.isClient)
				{
					t = scriptGameController.CreateSharedPhysicsObject(subType, position, scale, quat, miscBits, prefabsT);
				}

				break;
				
			case ADD_POLYGON_VERTEX:
				t = Instantiate(prefabs.m_polygonVertexPrefab, position, Quaternion.identity) as Transform;
				break;
				
			default:
				break;
		}

		return t;
	}


	/// <summary>
	/// Returns true only when both objects are land or decoration and t1's render queue is not
	/// above t2's. With queues of 3000 and 3001, the hit with the higher queue, drawn later, wins
	/// the tie.
	/// </summary>
	[Obfuscate]
	private bool IsLandCloser(Transform t1, Transform t2)
	{
		string tag = t1.gameObject.tag;
		if (tag != "Land" && tag != "Decoration")
		{
			return false;
		}

		tag = t2.gameObject.tag;
		if (tag != "Land" && tag != "Decoration")
		{
			return false;
		}

		if (t1.renderer.material.renderQueue > t2.renderer.material.renderQueue)
		{
			return false;
		}

		return true;
	}


	/// <summary>
	/// Picks the nearest visible hit from a ray cast from the main camera. A hit within 0.001 of
	/// the best distance replaces it only when IsLandCloser allows. A land hit is mapped to the
	/// polygon that owns it, or to null when processLands is false.
	/// </summary>
	[Obfuscate]
	private Transform GetObjectUnderMouse(bool processLands = true)
	{
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(GetPointerPosition());
		RaycastHit[] hits = Physics.RaycastAll(ray);

		if (hits != null && hits.Length > 0)
		{
			int idx = -1;
			float dist = 0;

			Transform closestT = null;

			for (int i = 0; i < hits.Length; i++)
			{
				bool visible = false;
				Transform t = hits[i].collider.transform;

				// Colliders without an enabled renderer are skipped, unless they are collision
				// transmitters. A transmitter is replaced by its parent and always counts as
				// visible.
				if (t.renderer != null && t.renderer.enabled)
				{
					visible = true;
				}

				if (t.gameObject.tag == "CollisionTransmitter")
				{
					scriptCollisionTransmitter colT = t.GetComponent<scriptCollisionTransmitter>();
					t = colT.m_parent.transform;
					visible = true;
				}

				if (visible)
				{
					if (idx < 0 || hits[i].distance < dist)
					{
						dist = hits[i].distance;
						idx = i;
						closestT = t;
					}
					else if (System.Math.Abs(hits[i].distance - dist) < 0.001)
					{
						if (IsLandCloser(hits[idx].collider.transform, t))
						{
							dist = hits[i].distance;
							idx = i;
							closestT = t;
						}
					}
				}
			}

			if (closestT == null)
			{
				return null;
			}

			string tag = closestT.gameObject.tag;
			if (tag == "Land")
			{
				if (processLands)
				{
					GameObject[] gos = FindObjectsOfType(typeof(GameObject)) as GameObject[];
			
					foreach (GameObject go in gos)
					{
						if (go.tag == "Polygon")
						{
							scriptEditorPolygon polygon = go.GetComponent<scriptEditorPolygon>();
							if (polygon.m_land == closestT)
							{
								closestT = go.transform;
								break;
							}
						}
					}
				}
				else
				{
					closestT = null;
				}
			}

			return closestT;
		}

		return null;
	}


	/// <summary>
	/// Uses the mouse position unless the UI has a selected object and the editor UI supplies its
	/// selector sprite's screen position, which is then used instead.
	/// </summary>
	[Obfuscate]
	private Vector3 GetPointerPosition()
	{
		Vector3 touchPos = Input.mousePosition;

		Vector3 screenPos = Vector3.zero;

		if (UICamera.selectedObject != null && m_editorNGUI.GetSelectorSpriteScreenPosition(ref screenPos))
		{
			touchPos = screenPos;
		}

		return touchPos;
	}


	/// <summary>
	/// Returns where the pointer ray meets the z = 0 plane. The point is returned as a Vector2, so
	/// z is dropped and callers set it back to 0.
	/// </summary>
	[Obfuscate]
	private Vector2 GetMouseOnEditorPlane()
	{       
		Vector3 touchPos = GetPointerPosition();
		
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(touchPos);
		
		float distance = 0;
		m_plane.Raycast(ray, out distance);

		return ray.origin + ray.direction * distance;
	}
}
