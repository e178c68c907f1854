/*
 * Builds the scene objects that the tests share and wires each one's fields the way the game reads
 * them. Child is the base step: it creates a named object under a parent. Label, Input, Selector
 * and SelectionBox each add components on top of it. Profiles and Results run their building
 * inside EngineHost.BuildScene and return the manager that the closure captured. Asset and the
 * rubble in PolygonManager are made inside an EngineHost.Assets() scope, so they act as prefabs,
 * while Ship, PolygonManager and EditorPolygon build straight into the current scene.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the parts of scenes that several tests need, as the scenes hold them.
/// </summary>
public static class SceneBuilder
{
	/// <summary>
	/// A null parent leaves the new object at the scene root, and most callers here rely on that.
	/// </summary>
	public static GameObject Child(string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	public static UILabel Label(string name, Transform parent, string text = "")
	{
		UILabel label = Child(name, parent).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	public static UIInput Input(string name, Transform parent, string text = "")
	{
		GameObject go = Child(name, parent);
		// The collider goes on before UIInput, and the input's label is a child named "label" that
		// starts with the given text.
		go.AddComponent<BoxCollider>();
		UIInput input = go.AddComponent<UIInput>();
		input.label = Label("label", go.transform, text);
		return input;
	}

	// A selection box with ten slots of "root/name", "root/input", "button/label" and a highlight sprite under "selectionBoxSelectedSprite".
	public static scriptSelectionBoxNGUI SelectionBox(string name, string[] modes, GameObject handler, string selectionFunction, string changedFunction)
	{
		// This title label sits at the root and is not stored anywhere; tests find it again by the
		// name "labelTitle" to read the title that opening a mode writes.
		Label("labelTitle", null);
		GameObject box = new GameObject(name);
		scriptSelectionBoxNGUI selection = box.AddComponent<scriptSelectionBoxNGUI>();
		selection.Modes = modes;
		selection.ModeTitles = modes;
		// Every per-mode array gets modes.Length entries, and the loop gives all modes the same
		// handler and function names; two modes, for example, give two-element arrays.
		selection.ModeSelectionButtonLabels = new string[modes.Length];
		selection.ModeInputHandlers = new GameObject[modes.Length];
		selection.ModeSelectionFunctions = new string[modes.Length];
		selection.ModeInputChangedFunctions = new string[modes.Length];
		selection.TextInputEnabledInMode = new bool[modes.Length];
		for (int i = 0; i < modes.Length; i++)
		{
			selection.ModeSelectionButtonLabels[i] = "SELECT";
			selection.ModeInputHandlers[i] = handler;
			selection.ModeSelectionFunctions[i] = selectionFunction;
			selection.ModeInputChangedFunctions[i] = changedFunction;
			selection.TextInputEnabledInMode[i] = true;
		}
		// The closing arrays are empty rather than null, so code that walks them finds nothing to
		// call.
		selection.WhenClosingHandlers = new GameObject[0];
		selection.WhenClosingFunctions = new string[0];
		// The enabled count and the slot array both use ten, so every slot the box may touch
		// exists.
		selection.ElementEnabledCount = 10;
		selection.Slots = new GameObject[10];
		for (int i = 0; i < 10; i++)
		{
			GameObject slot = Child("slot" + i, box.transform);
			GameObject root = Child("root", slot.transform);
			Label("name", root.transform);
			UIInput input = Input("input", root.transform);
			// The slot input also gets a sliced sprite and key navigation, next to the collider
			// that Input added.
			input.gameObject.AddComponent<UISlicedSprite>();
			input.gameObject.AddComponent<UIButtonKeys>();
			GameObject button = Child("button", slot.transform);
			button.AddComponent<BoxCollider>();
			button.AddComponent<UIButton>();
			button.AddComponent<UIButtonKeys>();
			Label("label", button.transform);
			Child("sprite", Child("selectionBoxSelectedSprite", slot.transform).transform).AddComponent<UISprite>();
			selection.Slots[i] = slot;
		}
		return selection;
	}

	// The profiles screen: its box, the seat selector (four seats) and the gun selectors telling the manager, the ship it holds.
	public static scriptProfilesManager Profiles()
	{
		// The manager stays null until BuildScene runs the closure, and only then does the method
		// return it.
		scriptProfilesManager manager = null;
		EngineHost.BuildScene(() =>
		{
			manager = Child("ProfilesManager", null).AddComponent<scriptProfilesManager>();
			manager.m_seatSelector = Selector("seats", manager.gameObject);
			// Only the seat selector gets items, "1" to "4"; the gun selectors keep whatever their
			// component starts with.
			manager.m_seatSelector.m_items = new List<string> { "1", "2", "3", "4" };
			manager.m_gun1Selector = Selector("gun1", manager.gameObject);
			manager.m_gun2Selector = Selector("gun2", manager.gameObject);
			manager.m_profileBox = SelectionBox("profileBox", new[] { "profiles" }, manager.gameObject, "SelectProfile", "ChangeProfileName");
			GameObject ship = Child("Ship", null);
			ship.AddComponent<Rigidbody>();
			manager.m_ship = ship.AddComponent<scriptRocketShip>();
			// The ship is switched off once its parts are attached.
			ship.SetActive(false);
			manager.m_labelShipTitle = Label("labelShipTitle", null);
			manager.m_labelShipDescription = Label("labelShipDescription", null);
		});
		return manager;
	}

	private static TwoButtonSelectorManager Selector(string name, GameObject target)
	{
		// Selectors sit at the root, not under their target, and report to the target object
		// through m_target.
		TwoButtonSelectorManager selector = Child(name, null).AddComponent<TwoButtonSelectorManager>();
		selector.m_label = Label("label", selector.transform);
		selector.m_target = target;
		return selector;
	}

	public static Material Mat(string name)
	{
		// Only the name is set, and callers tell materials apart by that name.
		Material material = new Material();
		material.name = name;
		return material;
	}

	public static Transform Asset<T>(string name) where T : Component
	{
		// The object is created inside the Assets scope, which closes after the transform is
		// returned, so the object is built as an asset.
		using (EngineHost.Assets())
		{
			GameObject go = new GameObject(name);
			go.AddComponent<T>();
			return go.transform;
		}
	}

	// A ship as its prefab is.
	public static scriptRocketShip Ship(Vector3 position)
	{
		GameObject go = new GameObject("Ship");
		// The "Player" tag is set before any component is added.
		go.tag = "Player";
		go.transform.position = position;
		go.AddComponent<Rigidbody>();
		go.AddComponent<SphereCollider>().radius = 20.0f;
		go.AddComponent<NetworkView>();
		go.AddComponent<NetworkRigidbody>();
		// The Visualization child carries two shared materials, "Ship" then "Glass".
		Child("Visualization", go.transform).AddComponent<MeshRenderer>().sharedMaterials = new[] { Mat("Ship"), Mat("Glass") };
		scriptRocketShip ship = go.AddComponent<scriptRocketShip>();
		ship.m_materialsCamouflageMyself = new[] { Mat("CamoMine") };
		ship.m_materialsCamouflageOthers = new[] { Mat("CamoOthers") };
		ship.m_materialsWarpMyself = new[] { Mat("WarpMine") };
		ship.m_materialsWarpOthers = new[] { Mat("WarpOthers") };
		ship.m_explosionPrefabPlayer = Asset<MeshRenderer>("ExplosionPlayer");
		ship.m_explosionPrefabEnemy = Asset<MeshRenderer>("ExplosionEnemy");
		ship.m_explosionPrefabSuicide = Asset<MeshRenderer>("ExplosionSuicide");
		ship.m_prefabParticleSystemThrust = Asset<ParticleSystem>("Thrust");
		ship.m_prefabParticleSystemThrustNoFuel = Asset<ParticleSystem>("ThrustNoFuel");
		return ship;
	}

	// The results screen, its BACK button a results-screen button.
	public static scriptResultsScreenManager Results()
	{
		scriptResultsScreenManager results = null;
		EngineHost.BuildScene(() =>
		{
			results = Child("ResultsManager", null).AddComponent<scriptResultsScreenManager>();
			results.gameObject.AddComponent<NetworkView>();
			results.m_labelPlayers = Label("labelPlayers", null).transform;
			results.m_labelKills = Label("labelKills", null).transform;
			results.m_labelSuicides = Label("labelSuicides", null).transform;
			results.m_labelTotal = Label("labelTotal", null).transform;
			results.m_labelDeaths = Label("labelDeaths", null).transform;
			results.m_panelSadStory = Child("panelSadStory", null).transform;
			// The sad-story panel starts switched off.
			results.m_panelSadStory.gameObject.SetActive(false);
			results.m_inputChat = Input("inputChat", null).transform;
			results.m_labelChatText = Label("labelChat", null).transform;
			results.m_youWonThings = Child("youWon", null).transform;
			Child("cup", results.m_youWonThings).AddComponent<UISprite>();
			scriptResultsScreenButtons back = Child("ButtonBack", null).AddComponent<scriptResultsScreenButtons>();
			back.gameObject.AddComponent<BoxCollider>();
			back.m_manager = results.transform;
			// BUTTON_BACK, together with the results transform as m_manager, makes this the
			// results screen's back button.
			back.m_iD = scriptResultsScreenButtons.BUTTON_BACK;
		});
		return results;
	}

	// The scene's "Polygon Manager" with a material per land type and a rubble prefab.
	public static scriptPolygonManager PolygonManager()
	{
		// The rubble prefab is built in an Assets scope and tagged "Rubble" before the manager is
		// given it.
		GameObject rubble;
		using (EngineHost.Assets())
		{
			rubble = new GameObject("Rubble");
			rubble.tag = "Rubble";
			rubble.AddComponent<MeshRenderer>();
			rubble.AddComponent<Rigidbody>();
			rubble.AddComponent<scriptLandRubble>();
		}
		scriptPolygonManager manager = new GameObject("Polygon Manager").AddComponent<scriptPolygonManager>();
		// There is one material per entry of TEXTURE_MAP_UV_SCALE, named "Land0", "Land1" and so
		// on by index.
		manager.m_materials = new Material[scriptLand.TEXTURE_MAP_UV_SCALE.Length];
		for (int i = 0; i < manager.m_materials.Length; i++)
		{
			manager.m_materials[i] = new Material();
			manager.m_materials[i].name = "Land" + i;
		}
		manager.m_prefabRubble = rubble.transform;
		return manager;
	}

	// An editor polygon of the given land type with a vertex at each point, its land built as the editor builds it.
	public static scriptEditorPolygon EditorPolygon(int type, params Vector2[] points)
	{
		scriptEditorPolygon polygon = new GameObject("Polygon").AddComponent<scriptEditorPolygon>();
		polygon.m_type = type;
		foreach (Vector2 point in points)
		{
			GameObject vertex = new GameObject("Vertex");
			vertex.transform.position = point;
			vertex.AddComponent<scriptEditorPolygonVertex>();
			// Vertices are added in the order the points were given, and the mesh is rebuilt once,
			// after the last vertex.
			polygon.AddVertex(vertex.transform, true);
		}
		polygon.RecreateMesh();
		return polygon;
	}
}
