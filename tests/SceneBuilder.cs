using UnityEngine;

/// <summary>
/// Builds the parts of scenes that several tests need, as the scenes hold them.
/// </summary>
public static class SceneBuilder
{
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
		go.AddComponent<BoxCollider>();
		UIInput input = go.AddComponent<UIInput>();
		input.label = Label("label", go.transform, text);
		return input;
	}

	// A selection box with ten slots of "root/name", "root/input", "button/label" and a highlight sprite.
	public static scriptSelectionBoxNGUI SelectionBox(string name, string[] modes, GameObject handler, string selectionFunction, string changedFunction)
	{
		Label("labelTitle", null);
		GameObject box = new GameObject(name);
		scriptSelectionBoxNGUI selection = box.AddComponent<scriptSelectionBoxNGUI>();
		selection.Modes = modes;
		selection.ModeTitles = modes;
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
		selection.WhenClosingHandlers = new GameObject[0];
		selection.WhenClosingFunctions = new string[0];
		selection.ElementEnabledCount = 10;
		selection.Slots = new GameObject[10];
		for (int i = 0; i < 10; i++)
		{
			GameObject slot = Child("slot" + i, box.transform);
			GameObject root = Child("root", slot.transform);
			Label("name", root.transform);
			UIInput input = Input("input", root.transform);
			input.gameObject.AddComponent<UISlicedSprite>();
			input.gameObject.AddComponent<UIButtonKeys>();
			GameObject button = Child("button", slot.transform);
			button.AddComponent<BoxCollider>();
			button.AddComponent<UIButton>();
			button.AddComponent<UIButtonKeys>();
			Label("label", button.transform);
			Child("selectionBoxSelectedSprite", slot.transform).AddComponent<UISprite>();
			selection.Slots[i] = slot;
		}
		return selection;
	}

	// The scene's "Polygon Manager" with a material per land type and a rubble prefab.
	public static scriptPolygonManager PolygonManager()
	{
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
			polygon.AddVertex(vertex.transform, true);
		}
		polygon.RecreateMesh();
		return polygon;
	}
}
