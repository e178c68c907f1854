/*
 * Drives the level editor through simulated taps, drags, held GUI buttons and keyboard, stick and
 * touch input on scenes that the class builds itself, then checks objects, panel labels, static
 * fields and the level text. The constructor resets the static state of the editor and the scene
 * scripts and hands BuildScene to EngineHost as the level loader, so each test starts from
 * OpenEditor on a fresh editor scene. Levels go in as semicolon strings through Load and come back
 * through Save. The input helpers turn world coordinates into screen positions through the main
 * camera before each Step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using E = scriptEditorController;

public class EditorTests : GameTest
{
	/// <summary>
	/// One polygon record: "aA", then x and y, type 0, depth 5, 4 vertices, then the vertex offsets
	/// from that position. Here they form a 200-unit square centred on the origin, listed from
	/// (-100, -100) counterclockwise.
	/// </summary>
	private const string SQUARE = "aA;0;0;0;5;4;-100;-100;100;-100;100;100;-100;100;";

	private scriptEditorController m_editor;
	private scriptEditorNGUI m_panel;
	private scriptLevelItemPrefabs m_prefabs;
	private Camera m_camera;
	private scriptQuickResultBox m_box;
	private GameObject m_contestButton;
	private scriptBackgroundManager m_background;

	/// <summary>
	/// xUnit builds a new instance for each test, but static fields live on between tests, so every
	/// static that a test reads or changes is put back here.
	/// </summary>
	public EditorTests()
	{
		// Together with the cameras' orthographic size of 1024, this 2048-pixel screen makes one
		// world unit one pixel.
		Screen.width = 2048;
		Screen.height = 2048;
		E.sm_levelBackup = null;
		E.sm_backgroundID = 0;
		E.sm_bgmID = 0;
		E.sm_depth = 0.0f;
		E.sm_useGravity = true;
		E.sm_isStatic = false;
		E.sm_addVertices = false;
		E.sm_gravity = 10.0f;
		E.sm_scrollX = E.sm_scrollY = true;
		E.sm_submitToContestCounter = 0;
		E.sm_handledExternally.Clear();
		scriptSpawnPoint.sm_instancesPlayer.Clear();
		scriptSpawnPoint.sm_instancesNonPlayer.Clear();
		scriptEditorPhysicsObject.sm_instances.Clear();
		scriptLand.sm_instances.Clear();
		scriptBase.sm_instances.Clear();
		scriptDecoration.sm_instances.Clear();
		scriptBackgroundManager.sm_instances.Clear();
		scriptBackgroundManager.sm_backgroundStars = true;
		scriptSaveGameManager.SetGFXQuality(scriptSaveGameManager.GFX_QUALITY_NORMAL);
		scriptPlayTypeSelectionManager.sm_localPlayerCount = 1;
		scriptGameController.sm_testLevel = null;
		scriptGameController.sm_disabled = false;
		scriptBGMManager.sm_play = -1;
		scriptPlayerProfiles.InitProfiles();
		EngineHost.SetLevelLoader(BuildScene);
	}

	// ---- The scenes

	private static Transform Prefab(string name, string tag, Vector3 scale, params System.Type[] components)
	{
		GameObject go = new GameObject(name, components);
		go.tag = tag;
		go.transform.localScale = scale;
		if (go.renderer != null)
		{
			go.renderer.sharedMaterial = new Material { name = name };
		}
		return go.transform;
	}

	private static Transform[] Prefabs(int count, System.Func<int, Transform> make)
	{
		// Calls make with 0 to count-1, so each element's index can be stored as its type.
		return Enumerable.Range(0, count).Select(make).ToArray();
	}

	private static Transform[] PhysicsPrefabs(string quality)
	{
		// 16 prefabs per quality level, named "Physics" + quality + index with m_type equal to the
		// index. The later checks on names such as "PhysicsLow11(Clone)" rely on this.
		return Prefabs(16, i =>
		{
			Transform t = Prefab("Physics" + quality + i, "PhysicsObject", new Vector3(1, 1, 5), typeof(MeshFilter), typeof(MeshRenderer), typeof(Rigidbody), typeof(SphereCollider), typeof(scriptEditorPhysicsObject));
			t.GetComponent<scriptEditorPhysicsObject>().m_type = i;
			t.rigidbody.useGravity = false;
			// Only the turret gun gets a "Barrel" child, 2 units up, carrying a collision
			// transmitter.
			if (i == scriptEditorPhysicsObject.TYPE_TURRET_GUN)
			{
				GameObject barrel = new GameObject("Barrel", typeof(SphereCollider), typeof(scriptCollisionTransmitter));
				barrel.tag = "CollisionTransmitter";
				barrel.transform.parent = t;
				barrel.transform.localPosition = new Vector3(0, 2, 0);
			}
			return t;
		});
	}

	private static scriptLevelItemPrefabs LevelItemPrefabs(Camera camera)
	{
		// Builds the scriptLevelItemPrefabs that the editor and the game controller both receive:
		// bases, buildings, polygons, vertices, 3 spawn point types, 12 decorations and three
		// quality sets of physics objects.
		scriptLevelItemPrefabs prefabs = Make<scriptLevelItemPrefabs>("Prefabs");
		prefabs.m_cameras = new[] { camera.transform };
		using (EngineHost.Assets())
		{
			prefabs.m_baseBasePrefab = Prefab("Base", "Base", new Vector3(1, 20, 1), typeof(MeshRenderer), typeof(BoxCollider), typeof(scriptBase));
			prefabs.m_baseRepairShopPrefab = Prefab("RepairShop", "Base", new Vector3(1, 20, 1), typeof(MeshRenderer), typeof(BoxCollider), typeof(scriptBase));
			prefabs.m_baseBaseBuildingPrefab = Prefab("BaseBuilding", "BaseBuilding", Vector3.one * 40, typeof(MeshRenderer), typeof(BoxCollider));
			prefabs.m_baseRepairShopBuildingPrefab = Prefab("RepairShopBuilding", "BaseBuilding", Vector3.one * 40, typeof(MeshRenderer), typeof(BoxCollider));
			prefabs.m_polygonPrefab = Prefab("Polygon", "Polygon", Vector3.one, typeof(scriptEditorPolygon));
			prefabs.m_polygonVertexPrefab = Prefab("Vertex", "PolygonVertex", Vector3.one * 40, typeof(MeshRenderer), typeof(SphereCollider), typeof(scriptEditorPolygonVertex));
			prefabs.m_spawnPointPrefabs = Prefabs(3, i =>
			{
				Transform t = Prefab("SpawnPoint" + i, "SpawnPoint", Vector3.one * 40, typeof(MeshRenderer), typeof(SphereCollider), typeof(scriptSpawnPoint));
				t.GetComponent<scriptSpawnPoint>().m_type = i;
				return t;
			});
			Mesh quad = new Mesh();
			// One shared quad with plain UVs. The flip tests read the flipped order from this
			// mesh, for example (1,0),(0,0),(1,1),(0,1) after a flip in x.
			quad.vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) };
			quad.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
			// Types 0 to 11, which the panel labels "Decoration 01" to "Decoration 12".
			prefabs.m_decorationPrefabs = Prefabs(12, i =>
			{
				Transform t = Prefab("Decoration" + i, "Decoration", Vector3.one, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider), typeof(scriptDecoration));
				t.GetComponent<MeshFilter>().sharedMesh = quad;
				t.GetComponent<scriptDecoration>().m_type = i;
				return t;
			});
			// Which set is used depends on the graphics quality, as the CreateSharedPhysicsObject
			// checks show.
			prefabs.m_physicsObjectPrefabs = PhysicsPrefabs("");
			prefabs.m_physicsObjectPrefabsLowQuality = PhysicsPrefabs("Low");
			prefabs.m_physicsObjectPrefabsLowestQuality = PhysicsPrefabs("Lowest");
		}
		return prefabs;
	}

	private static Camera MainCamera()
	{
		// Orthographic at size 1024 and z -1100. Every camera position asserted in the tests keeps
		// that z.
		Camera camera = Make<Camera>("Main Camera");
		camera.tag = "MainCamera";
		camera.orthographic = true;
		camera.orthographicSize = 1024;
		camera.transform.position = new Vector3(0, 0, -1100);
		return camera;
	}

	private void BuildScene(string name)
	{
		// Scene names that no branch matches build nothing, so a test only sees the editor, the
		// loading screen or the test level.
		if (name == "sceneLoadingScreen")
		{
			Make<scriptLoadingScreenManager>("LoadingScreen");
		}
		else if (name == "sceneTestLevel")
		{
			Camera camera = MainCamera();
			camera.gameObject.AddComponent<scriptCameraLightManager>();
			scriptXYFollower follower = camera.gameObject.AddComponent<scriptXYFollower>();
			follower.m_masters = new Transform[0];
			follower.m_z = -1100;
			Make<scriptTestServer>("TestServer");
			SceneBuilder.PolygonManager();
			scriptGameController controller = Make<scriptGameController>("GameController");
			controller.gameObject.AddComponent<NetworkView>();
			controller.m_levelItemPrefabs = LevelItemPrefabs(camera).transform;
			controller.m_playerInputs = new[] { Make<scriptPlayerInput>("Input") };
			using (EngineHost.Assets())
			{
				controller.m_rocketShipPrefab = SceneBuilder.Ship(Vector3.zero).transform;
			}
		}
		else if (name == "sceneEditor")
		{
			BuildEditor();
		}
	}

	private void BuildEditor()
	{
		// Wires the editor scene: a main camera, a background camera and a light that the editor
		// moves, the background manager, the NGUI panel with its labels, slider and checkboxes,
		// the quick result box and the contest button.
		m_camera = MainCamera();
		Camera backgroundCamera = Make<Camera>("Background Camera");
		Light light = Make<Light>("Light");
		light.transform.position = new Vector3(0, 0, -500);
		SceneBuilder.PolygonManager();
		m_prefabs = LevelItemPrefabs(m_camera);

		m_background = Make<scriptBackgroundManager>("Background");
		m_background.m_camera = backgroundCamera.transform;
		m_background.m_starsCount = 20;
		using (EngineHost.Assets())
		{
			System.Func<string, Transform> plain = name => Prefab(name, "Untagged", Vector3.one, typeof(MeshRenderer));
			m_background.m_prefabPlate = plain("Plate");
			m_background.m_prefabStarMenu = plain("StarMenu");
			m_background.m_prefabStar1 = plain("Star1");
			m_background.m_prefabStar2 = plain("Star2");
			m_background.m_prefabStar3 = plain("Star3");
			m_background.m_prefabStar4 = plain("Star4");
		}
		m_background.m_materialMenu = new Material();
		m_background.m_material1 = new Material();
		m_background.m_material2 = new Material();
		m_background.m_material3 = new Material();
		m_background.m_material4 = new Material();

		Transform ui = Make("UI Root").transform;
		// Places the UI far from the level area, whose objects the tests keep within about ±1000
		// units.
		ui.position = new Vector3(10000, 0, 0);
		m_panel = Make<scriptEditorNGUI>("EditorPanel", ui);
		m_panel.m_labelNoteTitle = SceneBuilder.Label("labelNoteTitle", ui);
		m_panel.m_labelNoteText = SceneBuilder.Label("labelNoteText", ui);
		m_panel.m_labelSelectedType = SceneBuilder.Label("labelSelectedType", ui);
		m_panel.m_sliderDepth = Make<UISlider>("sliderDepth", ui);
		m_panel.m_checkboxUseGravity = Make<UICheckbox>("checkboxUseGravity", ui);
		m_panel.m_checkboxIsStatic = Make<UICheckbox>("checkboxIsStatic", ui);
		m_panel.m_selectorSprite = Make<UISprite>("selectorSprite", ui).transform;
		m_panel.m_selectorSprite.gameObject.SetActive(false);
		m_panel.m_uiCamera = Make<Camera>("UI Camera", ui);
		m_panel.m_uiCamera.orthographic = true;
		m_panel.m_uiCamera.orthographicSize = 1024;
		// The UI camera matches the main camera's size 1024, so the selector sprite at local (300,
		// 300) maps to the same pixel as At(300, 300).
		m_panel.m_uiCamera.transform.localPosition = new Vector3(0, 0, -10);

		m_box = Make<scriptQuickResultBox>("QuickResultBox");
		m_box.m_labelTitle = SceneBuilder.Label("labelTitle", m_box.transform);
		m_box.m_labelMessage = SceneBuilder.Label("labelMessage", m_box.transform);
		m_box.gameObject.SetActive(false);
		m_contestButton = Make("buttonSubmitToContest");

		m_editor = Make<scriptEditorController>("EditorController");
		m_editor.m_camera = m_camera.transform;
		m_editor.m_cameraBackground = backgroundCamera.transform;
		m_editor.m_light = light.transform;
		m_editor.m_levelItemPrefabs = m_prefabs.transform;
		m_editor.m_quickResultBox = m_box.transform;
		m_editor.m_submitToContestButton = m_contestButton.transform;
		// A checkbox click reaches the editor through a scriptEditorButtons that is added to the
		// checkbox itself with the matching button id.
		m_panel.m_checkboxUseGravity.eventReceiver = Button(E.GUI_BUTTON_USE_GRAVITY, m_panel.m_checkboxUseGravity.gameObject).gameObject;
		m_panel.m_checkboxIsStatic.eventReceiver = Button(E.GUI_BUTTON_IS_STATIC, m_panel.m_checkboxIsStatic.gameObject).gameObject;
		m_panel.m_sliderDepth.eventReceiver = m_panel.gameObject;
		// Slot box with "save" and "load" modes. Picking a slot calls OnSaveLevel in mode 0 and
		// OnLoadLevel in mode 1 on the panel.
		m_panel.m_levelSlots = SceneBuilder.SelectionBox("levelSlots", new[] { "save", "load" }, m_panel.gameObject, "OnSaveLevel", "");
		m_panel.m_levelSlots.ModeSelectionFunctions[1] = "OnLoadLevel";
	}

	private void OpenEditor()
	{
		// Every test that needs the editor scene begins here. The scene is built by BuildScene
		// through the loader set in the constructor.
		Application.LoadLevel("sceneEditor");
		Step(2);
	}

	[Fact]
	public void ObjectsAreSelectedDraggedDeletedAndCloned()
	{
		OpenEditor();
		// A base at (0,-500) with scale 45 and its building at (0,-450), a rock at (500,0) (type
		// 0, scale 45, no rotation, bits 1), and the square polygon moved to (-500,0) with type 1.
		Load("a2;0;-500;0;45;b;0;-450;a3+;500;0;0;45;0;1;aA;-500;0;1;5;4;-100;-100;100;-100;100;100;-100;100;");
		scriptBase baseObject = All<scriptBase>().Single();
		Tap(0, -500);
		Assert.Equal(("SELECT MODE", "Object selected", "Base"), Labels());
		// Pressing on the selected base and moving the pointer 200 to the right drags the base,
		// and its building keeps its 50-unit offset above it.
		Input.SetMouseButton(0, true);
		Step();
		Input.SetMousePosition(At(200, -500));
		Step(2);
		Input.SetMouseButton(0, false);
		Step();
		Near(new Vector3(200, -500, 0), baseObject.transform.position);
		Near(new Vector3(200, -450, 0), baseObject.m_building.position);

		// Held on empty space, the first object the pointer passes over is picked up.
		Transform rock = scriptEditorPhysicsObject.sm_instances.Single();
		Input.SetMousePosition(At(0, 300));
		Input.SetMouseButton(0, true);
		Step();
		// Nothing is selected at the press itself. The rock is only taken once the pointer reaches
		// (500,0).
		Assert.Null(m_editor.m_selectedObject);
		Input.SetMousePosition(At(500, 0));
		Step();
		Input.SetMousePosition(At(500, 200));
		Step();
		Input.SetMouseButton(0, false);
		Step();
		// After release the rock stays selected, at the spot where the pointer let go, but is no
		// longer being moved.
		Assert.Equal((rock, null), (m_editor.m_selectedObject, m_editor.m_movingObject));
		Near(new Vector3(500, 200, 0), rock.position);

		scriptEditorPolygon polygon = All<scriptEditorPolygon>().Single();
		Tap(-500, 0);
		Assert.Equal(polygon.transform, m_editor.m_selectedObject);
		Assert.True(polygon.m_vertices.All(v => v.renderer.enabled));
		// In delete mode the polygon's vertex markers stay visible.
		Press(E.GUI_BUTTON_DELETE);
		Assert.Equal("DELETE MODE", Labels().Item1);
		// Hits the vertex at offset (100,100) of the polygon at (-500,0). The polygon and its land
		// both drop to 3 points.
		Tap(-400, 100);
		Assert.Equal(3, polygon.m_vertices.Count);
		Assert.Equal(3, polygon.m_land.GetComponent<scriptLand>().m_polygons[0].Count);
		Tap(500, 200);
		// (500,200) is where the rock was dropped. (-550,-50) lies inside the remaining triangle
		// (-600,-100), (-400,-100), (-600,100), so the polygon, its vertices and its land all go.
		Tap(-550, -50);
		Assert.Empty(scriptEditorPhysicsObject.sm_instances);
		Assert.Empty(All<scriptEditorPolygon>());
		Assert.Empty(All<scriptEditorPolygonVertex>());
		Assert.Empty(scriptLand.sm_instances);
		Assert.Null(m_editor.m_selectedObject);

		Press(E.GUI_BUTTON_CLONE);
		// (200,-450) is the base's building, which clone mode refuses. The base itself at
		// (200,-500) is accepted.
		Tap(200, -450);
		Assert.Equal("Error! The object cannot be cloned. Please try another one...", Labels().Item2);
		Tap(200, -500);
		Assert.Equal(("CLONE MODE", "Now touch on the screen where you want a clone to appear"), (Labels().Item1, Labels().Item2));
		// Each later tap adds a clone whose building keeps the 50-unit offset. Tapping a clone
		// afterwards ends clone mode and selects it.
		Tap(-300, -700);
		Tap(-300, 700);
		scriptBase[] bases = All<scriptBase>();
		Assert.Equal(3, bases.Length);
		Near(new Vector3(-300, -700, 0), bases[1].transform.position);
		Near(new Vector3(-300, -650, 0), bases[1].m_building.position);
		Near(new Vector3(-300, 700, 0), bases[2].transform.position);
		Tap(-300, -700);
		Assert.Equal(("SELECT MODE", bases[1].transform), (Labels().Item1, m_editor.m_selectedObject));

		// Two rocks on the same spot. The Delete key with the pointer over them removes one, not
		// both.
		Load("a3+;500;0;0;45;0;1;a3+;500;0;0;45;0;1;");
		Input.SetMousePosition(At(500, 0));
		Input.SetKey(KeyCode.Delete, true);
		Step(3);
		Assert.Single(scriptEditorPhysicsObject.sm_instances);
	}

	[Fact]
	public void TapSelectsALandOnlyInsideItsTriangles()
	{
		OpenEditor();
		// The point (150,250) is inside the triangle's bounding box but outside the triangle, so
		// it selects nothing. (400,0) is inside it.
		Load("aA;0;0;0;5;3;100;-300;700;-300;400;300;");
		Tap(150, 250);
		Assert.Null(m_editor.m_selectedObject);
		Tap(400, 0);
		Assert.Equal(All<scriptEditorPolygon>().Single().transform, m_editor.m_selectedObject);
	}

	[Fact]
	public void TappingTwoNeighbourVerticesAddsOneBetweenThem()
	{
		OpenEditor();
		Load(SQUARE);
		scriptEditorPolygon polygon = All<scriptEditorPolygon>().Single();
		// Before add-vertices mode is on, taps on two neighbouring vertices only select and add
		// nothing.
		Tap(0, 0);
		Tap(-100, -100);
		Tap(100, -100);
		Assert.Equal(4, polygon.m_vertices.Count);
		Press(E.GUI_BUTTON_ADD_VERTICES, true);
		Assert.Equal("Touch on two adjacent vertices to create a new vertex between them", Labels().Item2);
		// The vertices at indices 0 and 1 are neighbours. The new vertex lands at their midpoint
		// (0,-100) and goes in at index 1.
		Tap(-100, -100);
		Tap(100, -100);
		Assert.Equal(5, polygon.m_vertices.Count);
		Near(new Vector3(0, -100, 0), polygon.m_vertices[1].position);
		// (-100,100), now index 4, and (-100,-100), index 0, are neighbours across the end of the
		// list. The first tap alone adds nothing; the pair adds (-100,0) at index 5.
		Tap(-100, 100);
		Assert.Equal(5, polygon.m_vertices.Count);
		Tap(-100, -100);
		Assert.Equal(6, polygon.m_vertices.Count);
		Near(new Vector3(-100, 0, 0), polygon.m_vertices[5].position);
		Step();
		Assert.Equal(6, polygon.m_land.GetComponent<MeshFilter>().sharedMesh.vertexCount);
	}

	[Fact]
	public void SelectedObjectIsRotatedScaledAndFlipped()
	{
		OpenEditor();
		Load(SQUARE + "a4;600;0;0;5;40;0;1;1;a2;-600;-500;0;40;b;-600;-450;a3+;600;-500;0;40;0;1;");
		scriptEditorPolygon polygon = All<scriptEditorPolygon>().Single();
		Tap(0, 0);
		// 2.25 s of rotate-left turns vertex 0 from (-100,-100) to (100,-100), a quarter turn
		// counterclockwise, which is 40 degrees per second.
		Hold(E.GUI_BUTTON_ROTATE_LEFT, 1, 2.25f);
		Near(new Vector3(100, -100, 0), polygon.m_vertices[0].position);
		// 2 s of scale-up doubles the square: (100,-100) becomes (200,-200).
		Hold(E.GUI_BUTTON_SCALE_UP, 1, 2.0f);
		Near(new Vector3(200, -200, 0), polygon.m_vertices[0].position);
		// The flips mirror the vertices about the polygon's centre, and the land's bounds follow:
		// (-200,-200) with size 400 by 400.
		Press(E.GUI_BUTTON_FLIP_X);
		Near(new Vector3(-200, -200, 0), polygon.m_vertices[0].position);
		Press(E.GUI_BUTTON_FLIP_Y);
		Near(new Vector3(-200, 200, 0), polygon.m_vertices[0].position);
		Assert.Equal(new Rect(-200, -200, 400, 400), polygon.m_land.GetComponent<scriptLand>().m_aabb);

		Tap(600, 0);
		scriptDecoration decoration = Selected<scriptDecoration>();
		// The decoration turns to 270 degrees, and its scale goes from 40 to 60 in 1 s.
		// localScale.x is 5 times m_scale and stays positive, because flipping swaps the mesh UVs
		// instead of negating the scale.
		Hold(E.GUI_BUTTON_ROTATE_RIGHT, 1, 2.25f);
		Hold(E.GUI_BUTTON_SCALE_UP, 1, 1.0f);
		Press(E.GUI_BUTTON_FLIP_X);
		Assert.Equal((270.0f, 60.0f, 300.0f), (Rounded(decoration.transform.eulerAngles.z), decoration.m_scale, decoration.transform.localScale.x));
		Assert.Equal((-1.0f, 1.0f), (decoration.m_flipX, decoration.m_flipY));
		Assert.Equal(new[] { new Vector2(1, 0), new Vector2(0, 0), new Vector2(1, 1), new Vector2(0, 1) }, decoration.GetComponent<MeshFilter>().mesh.uv);
		Press(E.GUI_BUTTON_FLIP_Y);
		Assert.Equal((-1.0f, -1.0f, new Vector2(1, 1)), (decoration.m_flipX, decoration.m_flipY, decoration.GetComponent<MeshFilter>().mesh.uv[0]));

		Tap(-600, -500);
		scriptBase baseObject = Selected<scriptBase>();
		// A base only clamps at scale 30 (from 40) and never rotates. Flip X leaves its localScale
		// positive at 5 × 30.
		Hold(E.GUI_BUTTON_SCALE_DOWN, 1, 1.0f);
		Hold(E.GUI_BUTTON_ROTATE_LEFT, 1, 1.0f);
		Press(E.GUI_BUTTON_FLIP_X);
		Assert.Equal((30.0f, 150.0f, Quaternion.identity), (baseObject.m_scale, baseObject.transform.localScale.x, baseObject.transform.rotation));

		Tap(600, -500);
		scriptEditorPhysicsObject rock = Selected<scriptEditorPhysicsObject>();
		// A rock rotates like the decoration and its localScale is m_scale on all three axes: 40 +
		// 20 = 60.
		Hold(E.GUI_BUTTON_ROTATE_LEFT, 1, 2.25f);
		Hold(E.GUI_BUTTON_SCALE_UP, 1, 1.0f);
		Assert.Equal((90.0f, 60.0f, new Vector3(60, 60, 60)), (Rounded(rock.transform.eulerAngles.z), rock.m_scale, rock.transform.localScale));
	}

	[Fact]
	public void ChangingTypeRebuildsEachKindInPlace()
	{
		OpenEditor();
		// Loads a square, a base with scale 40 and building offset (-50,50), decoration type 3
		// (depth 8, scale 40, rotation 30, flipX -1), a rock of type 1 with scale 50, rotation 30
		// and bits 2, and a player spawn point.
		Load(SQUARE + "a2;-600;-500;0;40;b;-650;-450;a4;600;0;3;8;40;30;-1;1;a3+;600;-500;1;50;30;2;a1+;-600;500;0;");
		scriptEditorPolygon polygon = All<scriptEditorPolygon>().Single();
		Tap(0, 0);
		// The polygon type goes 0 → 1 (stone). PREV twice wraps to 10, and NEXT from 10 wraps to
		// 0, so polygon types run from 0 to 10.
		Press(E.GUI_BUTTON_TYPE_NEXT);
		Assert.Equal((1, scriptLand.TYPE_STONE, "Stone"), (polygon.m_type, polygon.m_land.GetComponent<scriptLand>().m_type, Labels().Item3));
		Press(E.GUI_BUTTON_TYPE_PREV);
		Press(E.GUI_BUTTON_TYPE_PREV);
		Assert.Equal(10, polygon.m_type);
		Press(E.GUI_BUTTON_TYPE_NEXT);
		Assert.Equal(0, polygon.m_type);

		// Base to repair shop keeps the scale and the building's position. Only the building
		// prefab changes, and no second base or building is left behind.
		Tap(-600, -500);
		Press(E.GUI_BUTTON_TYPE_NEXT);
		scriptBase shop = Selected<scriptBase>();
		Assert.Equal(("Repair shop", 40.0f, "RepairShopBuilding(Clone)"), (Labels().Item3, shop.m_scale, shop.m_building.name));
		Near(new Vector3(-650, -450, 0), shop.m_building.position);
		Assert.Single(All<scriptBase>());
		Assert.Single(GameObject.FindGameObjectsWithTag("BaseBuilding"));

		Tap(600, 0);
		// Type 3 → 2, labelled "Decoration 03". Depth, scale, flip and rotation carry over, and
		// the new mesh keeps the x flip in uv[0].
		Press(E.GUI_BUTTON_TYPE_PREV);
		scriptDecoration decoration = Selected<scriptDecoration>();
		Assert.Equal(("Decoration 03", 8.0f, 40.0f, -1.0f, 30.0f), (Labels().Item3, decoration.m_depth, decoration.m_scale, decoration.m_flipX, Rounded(decoration.transform.eulerAngles.z)));
		Assert.Equal(new Vector2(1, 0), decoration.GetComponent<MeshFilter>().mesh.uv[0]);

		Tap(600, -500);
		// Type 1 → 2 gives "Balloon" and keeps scale, bits, rotation and position. Three PREVs
		// wrap from 0 to TYPE_UFO, which brings the scale down from 50 to 30, and NEXT wraps back
		// to 0.
		Press(E.GUI_BUTTON_TYPE_NEXT);
		scriptEditorPhysicsObject balloon = Selected<scriptEditorPhysicsObject>();
		Assert.Equal(("Balloon", 50.0f, false, true, 30.0f), (Labels().Item3, balloon.m_scale, balloon.m_useGravity, balloon.m_isStatic, Rounded(balloon.transform.eulerAngles.z)));
		Near(new Vector3(600, -500, 0), balloon.transform.position);
		Press(E.GUI_BUTTON_TYPE_PREV);
		Press(E.GUI_BUTTON_TYPE_PREV);
		Press(E.GUI_BUTTON_TYPE_PREV);
		Assert.Equal((scriptEditorPhysicsObject.TYPE_UFO, 30.0f), (Selected<scriptEditorPhysicsObject>().m_type, Selected<scriptEditorPhysicsObject>().m_scale));
		Press(E.GUI_BUTTON_TYPE_NEXT);
		Assert.Equal(0, Selected<scriptEditorPhysicsObject>().m_type);
		Assert.Single(scriptEditorPhysicsObject.sm_instances);

		Tap(-600, 500);
		// PREV from the player spawn point (type 0) wraps to type 2. That object leaves the player
		// list, and NEXT brings a player spawn point back at the same spot.
		Press(E.GUI_BUTTON_TYPE_PREV);
		Assert.Equal(("Spawn point 2", 0), (Labels().Item3, scriptSpawnPoint.sm_instancesPlayer.Count));
		Press(E.GUI_BUTTON_TYPE_NEXT);
		Assert.Equal("Player spawn point", Labels().Item3);
		Near(new Vector3(-600, 500, 0), scriptSpawnPoint.sm_instancesPlayer.Single().position);
		Assert.Empty(scriptSpawnPoint.sm_instancesNonPlayer);
	}

	[Fact]
	public void CameraMovesAndZoomsWithinItsLimitsAndCyclesPickBackgroundAndMusic()
	{
		OpenEditor();
		// At ZOOM_MIN the opposite holds cancel to one frame up and one frame left, each 0.1 s
		// long, so the camera moves 50 units per such frame. The light follows at z -500, and the
		// background camera moves 0.3 of the distance.
		m_camera.orthographicSize = E.ZOOM_MIN;
		Hold(E.GUI_BUTTON_UP, 2, 0.1f);
		Hold(E.GUI_BUTTON_RIGHT, 1, 0.1f);
		Hold(E.GUI_BUTTON_LEFT, 2, 0.1f);
		Hold(E.GUI_BUTTON_DOWN, 1, 0.1f);
		Near(new Vector3(-50, 50, -1100), m_camera.transform.position);
		Near(new Vector3(-50, 50, -500), m_editor.m_light.position);
		Near(new Vector3(-15, 15, 0), m_editor.m_cameraBackground.position);
		// 30 s of zoom hits each limit exactly, with no overshoot.
		Hold(E.GUI_BUTTON_ZOOM_OUT, 30, 1.0f);
		Assert.Equal(E.ZOOM_MAX, m_camera.orthographicSize);
		Hold(E.GUI_BUTTON_ZOOM_IN, 30, 1.0f);
		Assert.Equal(E.ZOOM_MIN, m_camera.orthographicSize);

		// Keyboard: the vertical axis wins over the horizontal one; a stick past its dead zone hides the keyboard.
		Input.SetAxis("Keyboard - Horizontal", 1.0f);
		Input.SetAxis("Keyboard - Vertical", -1.0f);
		Step(1, 0.1f);
		Input.SetAxis("Joy1 - Axis4", -0.5f);
		Step(1, 0.1f);
		Input.SetAxis("Joy1 - Axis4", 0.0f);
		Input.SetAxis("Keyboard - Horizontal", 0.0f);
		Input.SetAxis("Keyboard - Vertical", 0.0f);
		Step(1, 0.1f);
		Assert.Equal(E.GUI_BUTTON_NONE, m_editor.m_guiButtonPressed);
		// From (-50,50), the keyboard frame moves only down 50 and the stick frame moves left 50,
		// which gives (-100,0).
		Near(new Vector3(-100, 0, -1100), m_camera.transform.position);

		m_camera.orthographicSize = 1000;
		// Two touches moving apart by 50 pixels each zoom in, from size 1000 to 800.
		Input.SetTouches(new Touch(new Vector2(900, 1000), new Vector2(-50, 0), TouchPhase.Moved), new Touch(new Vector2(1100, 1000), new Vector2(50, 0), TouchPhase.Moved));
		Step();
		Input.SetTouches();
		Assert.Equal(800, m_camera.orthographicSize);

		// 0 wraps back to 3. A 3-frame hold steps once to 0, and the press then gives 1, so a held
		// button advances once per press, not once per frame.
		Press(E.GUI_BUTTON_BACKGROUND_PREV);
		Assert.Equal(3, E.sm_backgroundID);
		Hold(E.GUI_BUTTON_BACKGROUND_NEXT, 3, 0.1f);
		Press(E.GUI_BUTTON_BACKGROUND_NEXT);
		Assert.Equal(1, E.sm_backgroundID);
		// Music ids wrap from 0 back to 4 and from 4 to 0. scriptBGMManager.sm_play follows each
		// change.
		Press(E.GUI_BUTTON_BGM_PREV);
		Assert.Equal((4, 4), (E.sm_bgmID, scriptBGMManager.sm_play));
		Press(E.GUI_BUTTON_BGM_NEXT);
		Assert.Equal((0, 0), (E.sm_bgmID, scriptBGMManager.sm_play));
	}

	[Fact]
	public void PanelShowsTheSelectionItsTogglesAndDepthAndItsSelectorActsAsThePointer()
	{
		OpenEditor();
		Load("a3+;300;300;0;45;0;1;aA;-500;0;4;8;4;-100;-100;100;-100;100;100;-100;100;a4;500;-500;0;3;40;0;1;1;");
		Tap(300, 300);
		scriptEditorPhysicsObject rock = Selected<scriptEditorPhysicsObject>();
		Assert.Equal((true, false), (m_panel.m_checkboxUseGravity.isChecked, m_panel.m_checkboxIsStatic.isChecked));
		// The checkboxes write the selected rock's flags, and the panel shows the new states.
		Press(E.GUI_BUTTON_USE_GRAVITY, false);
		Press(E.GUI_BUTTON_IS_STATIC, true);
		Assert.Equal((false, true), (rock.m_useGravity, rock.m_isStatic));
		Assert.Equal((false, true), (m_panel.m_checkboxUseGravity.isChecked, m_panel.m_checkboxIsStatic.isChecked));

		Tap(-500, 0);
		// The slider shows depth / 10. Setting it to 0.2 gives depth 2 and a render queue of 300
		// on the land's material.
		Assert.Equal(("Metal", 8.0f, 0.8f), (Labels().Item3, E.sm_depth, m_panel.m_sliderDepth.sliderValue));
		scriptEditorPolygon polygon = Selected<scriptEditorPolygon>();
		m_panel.m_sliderDepth.sliderValue = 0.2f;
		Step();
		Assert.Equal((2.0f, 300), (polygon.m_depth, polygon.m_land.renderer.material.renderQueue));
		Tap(500, -500);
		Assert.Equal(("Decoration 01", 0.3f), (Labels().Item3, m_panel.m_sliderDepth.sliderValue));
		// With a decoration selected, these toggles only change the editor's static flags.
		Press(E.GUI_BUTTON_IS_STATIC, false);
		Press(E.GUI_BUTTON_USE_GRAVITY, true);
		Assert.Equal((false, true), (E.sm_useGravity, E.sm_isStatic));

		Vector3 screen = Vector3.zero;
		// An inactive selector sprite reports no screen position.
		Assert.False(m_panel.GetSelectorSpriteScreenPosition(ref screen));
		m_panel.m_selectorSprite.gameObject.SetActive(true);
		m_panel.m_selectorSprite.localPosition = new Vector3(300, 300, 0);
		Assert.True(m_panel.GetSelectorSpriteScreenPosition(ref screen));
		Assert.Equal((Vector2)At(300, 300), (Vector2)screen);
		// While the selector sprite is active, a tap is taken at the sprite's position (300,300)
		// rather than at the pointer, so the rock there is selected.
		UICamera.selectedObject = m_panel.m_checkboxIsStatic.gameObject;
		Tap(-900, -900);
		Assert.Equal(rock.transform, m_editor.m_selectedObject);
		m_panel.m_selectorSprite.gameObject.SetActive(false);
		// With the selector off, a tap on empty space clears the selection and the panel returns
		// to its select prompt.
		Tap(-900, -900);
		Assert.Null(m_editor.m_selectedObject);
		Assert.Equal(("SELECT MODE", "Touch on the object you want to select", ""), Labels());
	}

	[Fact]
	public void SavedLevelLoadsBackAsTheSameObjects()
	{
		OpenEditor();
		// The header holds camera x, y and size, the x and y scroll flags, gravity, the background
		// and music ids. The older record forms (a0, a0+, a1, a3) load alongside the current ones.
		Load("cam;100;-50;1500;scr;0;1;gra;25;bim;3;bgm;2;a0;0;0;1;3;-100;-100;100;-100;0;100;a0+;0;0;6;2.5;3;-300;-100;-200;-100;-250;0;"
			+ "aA;500;500;3;7.5;4;-100;-100;100;-100;100;100;-100;100;a1;-300;0;a1+;-400;0;2;a2;0;-500;0;45;b;10;-420;a2;300;-500;1;60;!b;"
			+ "a3;-500;300;0;50;30;a3+;-600;300;9;100;45;1;a3+;-700;300;6;100;0;2;a4;700;-300;2;8;40;90;-1;1;");
		string saved = Save();
		// The "a0" polygons are saved as "aA" with the default depth 5 and their position moved to
		// the centroid. For example, (-100,-100), (100,-100), (0,100) has its centroid y at
		// -33.333, and the offsets become -66.667 and 133.333. Type 9 loses its rotation and gets
		// bits 2, and the type 6 scale of 100 becomes 66.667.
		Assert.Equal("cam;100;-50;1500;scr;0;1;gra;25;bim;3;bgm;2;aA;0;-33.333;1;5;3;-100;-66.667;100;-66.667;0;133.333;"
			+ "aA;-250;-66.667;6;2.5;3;-50;-33.333;50;-33.333;0;66.667;aA;500;500;3;7.5;4;-100;-100;100;-100;100;100;-100;100;"
			+ "a1+;-300;0;0;a1+;-400;0;2;a2;0;-500;0;45;b;10;-420;a2;300;-500;1;60;!b;"
			+ "a3+;-500;300;0;50;30;1;a3+;-600;300;9;100;0;2;a3+;-700;300;6;66.667;0;2;a4;700;-300;2;8;40;90;-1;1;", saved);
		Near(new Vector3(100, -50, -1100), m_camera.transform.position);
		Assert.Equal((1500.0f, false, true, 2), (m_camera.orthographicSize, E.sm_scrollX, E.sm_scrollY, scriptBGMManager.sm_play));

		// CLEAR leaves only untagged objects and the main camera.
		Press(E.GUI_BUTTON_CLEAR);
		Assert.DoesNotContain(All<GameObject>(), go => go.tag != "Untagged" && go.tag != "MainCamera");
		// Gravity and the camera are put back to their defaults first, so the reload has to
		// restore them from the text.
		E.sm_gravity = 10.0f;
		m_camera.transform.position = new Vector3(0, 0, -1100);
		Load(saved);
		Assert.Equal(saved, Save());
		Assert.Equal(new[] { "Base", "Repair shop" }, All<scriptBase>().Select(b => b.GetTypeString()));
		Assert.Equal(new Vector2(1, 0), All<scriptDecoration>().Single().GetComponent<MeshFilter>().mesh.uv[0]);
		Assert.Equal(new[] { 0, 2 }, All<scriptSpawnPoint>().Select(p => p.m_type));
		Assert.Equal(3, All<scriptEditorPolygon>()[2].m_land.GetComponent<scriptLand>().m_type);
	}

	[Fact]
	public void LeavingForTheMainMenuKeepsTheLevelForTheNextEditor()
	{
		E.sm_bgmID = 3;
		OpenEditor();
		Assert.Equal(3, scriptBGMManager.sm_play);
		Load(SQUARE + "a2;0;-500;0;45;b;0;-450;a3+;500;0;0;45;0;1;");
		string level = Save();
		// Leaving for the main menu stores the level text in sm_levelBackup and leaves no level
		// objects behind.
		Press(E.GUI_BUTTON_MAIN);
		Assert.Equal("sceneMainMenu", LastLevel);
		Assert.Equal(level, E.sm_levelBackup);
		Assert.Empty(All<scriptBase>());

		// The next editor loads that backup and clears it. The polygon gets its land back.
		OpenEditor();
		Assert.Null(E.sm_levelBackup);
		Assert.Equal(level, Save());
		Assert.NotNull(All<scriptEditorPolygon>().Single().m_land);
	}

	[Fact]
	public void TestNeedsAPlayerSpawnPointThenPlaysTheLevelAfterTheLoadingScreen()
	{
		OpenEditor();
		// Only a spawn point of type 1 is present, which is not a player spawn point, so TEST
		// stays in the editor.
		Load("a1+;300;0;1;a2;0;-500;0;45;b;0;-450;a4;500;-500;0;3;40;0;1;1;");
		Press(E.GUI_BUTTON_TEST);
		Assert.Equal(("ERROR", "The level has no player spawn points!"), (Labels().Item1, Labels().Item2));
		Assert.Equal(new[] { "sceneEditor" }, EngineHost.LoadedLevels);
		Press(E.GUI_BUTTON_SPAWN_POINT);
		Tap(-300, 0);
		string level = Save();
		scriptMatchData.sm_timeLimitM = 1;
		scriptMatchData.sm_timeS = 60;
		// A valid level is handed over in scriptGameController.sm_testLevel and played through the
		// loading screen. In the test level, decorations and base buildings carry no colliders.
		Press(E.GUI_BUTTON_TEST);
		Assert.Equal(level, scriptGameController.sm_testLevel);
		Assert.Equal("sceneLoadingScreen", LastLevel);
		Step(4);
		Assert.Equal("sceneTestLevel", LastLevel);
		Step(2);
		scriptMatchData.sm_timeLimitM = 0;
		Assert.Equal(("sceneTestLevel", 60.0f), (LastLevel, scriptMatchData.sm_timeS));
		Assert.Equal((1, 1), (scriptSpawnPoint.sm_instancesPlayer.Count, scriptSpawnPoint.sm_instancesNonPlayer.Count));
		Assert.Null(All<scriptDecoration>().Single().collider);
		Assert.Null(All<scriptBase>().Single().m_building.collider);
	}

	[Fact]
	public void SubmitToContestPostsTheLevelShowsTheResultAndHidesItsButton()
	{
		using (WebServer server = MenuTests.StartWebServer())
		{
			OpenEditor();
			Load(SQUARE + "a1+;300;0;0;");
			m_editor.SendMessage("OnSubmitToContestName", "Ann");
			// An empty e-mail is posted as "?".
			m_editor.SendMessage("OnSubmitToContestEMail", "");
			m_editor.SendMessage("OnSubmitToContestLevelName", "Cave");
			Press(E.GUI_BUTTON_SUBMIT_TO_CONTEST);
			Assert.False(m_contestButton.activeSelf);
			Assert.True(StepUntil(m_box.IsShowing));
			Assert.Equal(("SUBMIT", "RESULT - SUCCESS"), (m_box.m_labelTitle.text, m_box.m_labelMessage.text));
			var received = server.Received.Single();
			Assert.Equal("/Multispace/multiSpace-eMail.php", received.Key);
			Assert.Equal(("Ann", "?", "Cave", Save()), (received.Value["name"], received.Value["eMail"], received.Value["levelName"], received.Value["levelData"]));
		}
		// The server is gone now. The contest button stays hidden in a new editor, and a second
		// submit shows a failure while the counter reaches 2.
		OpenEditor();
		Assert.False(m_contestButton.activeSelf);
		m_editor.SubmitToContest();
		Assert.True(StepUntil(m_box.IsShowing));
		Assert.Equal(("RESULT - FAILED", 2), (m_box.m_labelMessage.text, E.sm_submitToContestCounter));
	}

	[Fact]
	public void PhysicsObjectsKeepToTheRulesOfTheirType()
	{
		OpenEditor();
		Load("a3+;0;0;0;45;0;1;a3+;400;0;9;100;0;2;");
		Tap(0, 0);
		// A rock's scale clamps at 200, and its localScale equals m_scale. Health is
		// BASE_HEALTH[0] × 80 and mass is 1600 at that scale.
		Hold(E.GUI_BUTTON_SCALE_UP, 1, 20.0f);
		scriptEditorPhysicsObject rock = Selected<scriptEditorPhysicsObject>();
		Assert.Equal((200.0f, new Vector3(200, 200, 200)), (rock.m_scale, rock.transform.localScale));
		Assert.Equal((scriptEditorPhysicsObject.BASE_HEALTH[0] * 80.0f, 1600.0f), (rock.m_health, rock.rigidbody.mass));
		// 1.9 s of scale-down clamps at 30. The next physics object added takes that last scale.
		Hold(E.GUI_BUTTON_SCALE_DOWN, 1, 1.9f);
		Assert.Equal(30.0f, rock.m_scale);
		Press(E.GUI_BUTTON_PHYSICS);
		Tap(0, 400);
		Assert.Equal(30.0f, scriptEditorPhysicsObject.sm_instances.Last().GetComponent<scriptEditorPhysicsObject>().m_scale);

		Tap(400, 0);
		scriptEditorPhysicsObject star = Selected<scriptEditorPhysicsObject>();
		// Type 9 ignores rotation. SetScale clamps 5000 to 400, its localScale is 3 × 400 in x and
		// y with z 1, and PrepareForSave forces no gravity, static, bits 2.
		Hold(E.GUI_BUTTON_ROTATE_LEFT, 1, 1.0f);
		Assert.Equal(Quaternion.identity, star.transform.rotation);
		star.SetScale(5000.0f);
		Assert.Equal((400.0f, new Vector3(1200, 1200, 1)), (star.m_scale, star.transform.localScale));
		star.m_useGravity = true;
		star.m_isStatic = false;
		star.PrepareForSave();
		Assert.Equal((false, true, 2), (star.m_useGravity, star.m_isStatic, star.GetMiscBits()));

		scriptSaveGameManager.SetGFXQuality(scriptSaveGameManager.GFX_QUALITY_LOW);
		// The LOW prefab list gives "PhysicsLow11", so TYPE_GRAVITY_FIELD is index 11. Its z of 5
		// comes from the prefab's scale.
		Transform field = scriptGameController.CreateSharedPhysicsObject(scriptEditorPhysicsObject.TYPE_GRAVITY_FIELD, Vector3.zero, 5000.0f, Quaternion.identity, 3, m_prefabs.transform);
		Assert.Equal(("PhysicsLow11(Clone)", "PhysicsObject", new Vector3(3600, 3600, 5)), (field.name, field.tag, field.localScale));
		// A UFO created with scale 100 and bits 3 is clamped to 30. PrepareForSave clears both
		// flags and its rotation.
		scriptEditorPhysicsObject ufo = scriptGameController.CreateSharedPhysicsObject(scriptEditorPhysicsObject.TYPE_UFO, Vector3.zero, 100.0f, Quaternion.Euler(0, 0, 40), 3, m_prefabs.transform).GetComponent<scriptEditorPhysicsObject>();
		Assert.Equal((30.0f, true, true), (ufo.m_scale, ufo.m_useGravity, ufo.m_isStatic));
		ufo.PrepareForSave();
		Assert.Equal((false, false, Quaternion.identity), (ufo.m_useGravity, ufo.m_isStatic, ufo.transform.rotation));
		scriptSaveGameManager.SetGFXQuality(scriptSaveGameManager.GFX_QUALITY_LOWEST);
		Assert.Equal("PhysicsLowest0(Clone)", scriptGameController.CreateSharedPhysicsObject(0, Vector3.zero, 1.0f, Quaternion.identity, 0, m_prefabs.transform).name);
	}

	[Fact]
	public void DecorationsAndBasesKeepToTheirRulesAndARepairShopStaysOne()
	{
		OpenEditor();
		// Decorations of types 11 and 0 at depths 5 and 6 with scales 10 and 500, a repair shop
		// with scale 10 and no building, and a repair shop with scale 600 and a building.
		Load("a4;0;0;11;5;10;0;1;1;a4;400;0;0;6;500;0;1;1;a2;0;-500;1;10;!b;a2;-600;-500;1;600;b;-600;-400;");
		scriptDecoration[] decorations = All<scriptDecoration>();
		// Scale 10 clamps up to 30 (localScale 150). Depth 5 gives z 50 and queue 50, depth 6
		// gives z -50 and queue 4000, and scale 500 clamps to 120.
		Assert.Equal(("Decoration 12", 30.0f, 150.0f, 50.0f, 50), (decorations[0].GetTypeString(), decorations[0].m_scale, decorations[0].transform.localScale.x, decorations[0].transform.position.z, decorations[0].renderer.material.renderQueue));
		Assert.Equal(("Decoration 01", 120.0f, -50.0f, 4000), (decorations[1].GetTypeString(), decorations[1].m_scale, decorations[1].transform.position.z, decorations[1].renderer.material.renderQueue));
		// ValidateType clamps out-of-range types (-1 → 0, 12 → 11), while ChangeType wraps (11 + 1
		// → 0, 0 - 1 → 11).
		Assert.Equal((0, 11, 0, 11), (scriptDecoration.ValidateType(-1), scriptDecoration.ValidateType(12), decorations[0].ChangeType(1), decorations[0].ChangeType(-1)));

		scriptBase[] bases = All<scriptBase>();
		// A repair shop clamps from 10 up to 30 and from 600 down to 500, and Save writes the
		// clamped scales.
		Assert.Equal(("Repair shop", 30.0f, 150.0f, 100.0f), (bases[0].GetTypeString(), bases[0].m_scale, bases[0].transform.localScale.x, bases[0].m_health));
		Assert.Null(bases[0].m_building);
		Assert.Equal((500.0f, 2500.0f, "RepairShopBuilding(Clone)"), (bases[1].m_scale, bases[1].transform.localScale.x, bases[1].m_building.name));
		Assert.Contains("a2;0;-500;1;30;!b;a2;-600;-500;1;500;b;-600;-400;", Save());

		Tap(0, -500);
		// Turning the building-less repair shop into a base gives base health 200 and still no
		// building.
		Press(E.GUI_BUTTON_TYPE_NEXT);
		scriptBase baseObject = Selected<scriptBase>();
		Assert.Equal(("Base", scriptBase.TYPE_BASE, 200.0f, 30.0f), (baseObject.GetTypeString(), baseObject.m_type, baseObject.m_health, baseObject.m_scale));
		Assert.Null(baseObject.m_building);
		Tap(-600, -500);
		// Here the base's building is rebuilt as "BaseBuilding" at the saved building position,
		// and it stays the only building.
		Press(E.GUI_BUTTON_TYPE_PREV);
		Assert.Equal(("Base", "BaseBuilding(Clone)"), (Labels().Item3, Selected<scriptBase>().m_building.name));
		Near(new Vector3(-600, -400, 0), Selected<scriptBase>().m_building.position);
		Assert.Single(GameObject.FindGameObjectsWithTag("BaseBuilding"));
	}

	[Fact]
	public void GeneratedLevelIsReadToTheEnd()
	{
		string level = scriptPlayerProfiles.GenerateLevel("0;2;1;1;1;1");
		string[] words = level.Split(';');
		OpenEditor();
		Load(level);
		scriptEditorPolygon[] polygons = All<scriptEditorPolygon>();
		Assert.Equal(words.Count(w => w == "aA"), polygons.Length);
		Assert.All(polygons, p => Assert.NotNull(p.m_land));
		Assert.Equal(polygons.Length, scriptLand.sm_instances.Count);
		Assert.Equal(2, All<scriptBase>().Count(b => b.m_building != null));
		Assert.Equal(2, scriptSpawnPoint.sm_instancesPlayer.Count);
		// In an "a3+" record the type is the third word after the tag, after x and y.
		int[] types = Enumerable.Range(0, words.Length).Where(i => words[i] == "a3+").Select(i => int.Parse(words[i + 3])).OrderBy(t => t).ToArray();
		Assert.Equal(types, scriptEditorPhysicsObject.sm_instances.Select(t => t.GetComponent<scriptEditorPhysicsObject>().m_type).OrderBy(t => t));
		Assert.Contains(scriptEditorPhysicsObject.TYPE_UFO, types);
		Assert.Equal((15.0f, 2, 0), (E.sm_gravity, E.sm_backgroundID, E.sm_bgmID));
	}

	[Fact]
	public void BackgroundShowsTheChosenImageAndStarsFollowTheGraphicsQuality()
	{
		// At LOWEST quality the background has 49 plates and 5 Star1 stars.
		scriptSaveGameManager.SetGFXQuality(scriptSaveGameManager.GFX_QUALITY_LOWEST);
		OpenEditor();
		Transform camera = m_background.m_camera;
		System.Func<string, int> count = name => camera.GetComponentsInChildren<Transform>().Count(t => t.name == name + "(Clone)");
		Assert.Equal((49, 5), (count("Plate"), count("Star1")));
		Assert.Equal(m_background.m_material1, camera.GetChild(0).renderer.sharedMaterial);
		// After the camera moves and a reposition, the plates still stand in 7 distinct columns.
		camera.position = new Vector3(1000, 0, camera.position.z);
		m_background.m_reposition = true;
		Step();
		camera.position += new Vector3(100, 0, 0);
		Step();
		Assert.Equal(7, camera.GetComponentsInChildren<Transform>().Where(t => t.name == "Plate(Clone)").Select(t => t.position.x).Distinct().Count());
		// At LOW quality, recreating the stars gives 10.
		scriptSaveGameManager.SetGFXQuality(scriptSaveGameManager.GFX_QUALITY_LOW);
		scriptBackgroundManager.RecreateStars();
		Step();
		Assert.Equal(10, count("Star1"));

		// The next background swaps every plate to material2 and replaces the Star1 stars with
		// Star2.
		Press(E.GUI_BUTTON_BACKGROUND_NEXT);
		Assert.Equal((49, 10, 0), (count("Plate"), count("Star2"), count("Star1")));
		Assert.True(camera.GetComponentsInChildren<Transform>().Where(t => t.name == "Plate(Clone)").All(t => t.renderer.sharedMaterial == m_background.m_material2));
		// With background stars switched off, recreating leaves none.
		scriptBackgroundManager.sm_backgroundStars = false;
		scriptBackgroundManager.RecreateStars();
		Step();
		Assert.Equal(0, count("Star2"));
	}

	// ---- The editor's input

	private Vector3 At(float x, float y)
	{
		// Maps a point in the z = 0 plane to pixels through the main camera. With the camera
		// centred at (0,0) and size 1024 on the 2048-pixel screen, (x, y) becomes (x + 1024, y +
		// 1024).
		return m_camera.WorldToScreenPoint(new Vector3(x, y, 0));
	}

	private void Tap(float x, float y)
	{
		// One frame with the button down at the point, then release and 8 more frames.
		Input.SetMousePosition(At(x, y));
		Input.SetMouseButton(0, true);
		Step();
		Input.SetMouseButton(0, false);
		Step(8);
	}

	private void Press(int button, bool value = false)
	{
		// The value goes into m_guiButtonBool before the press, which is how the checkbox and
		// add-vertices buttons get their on or off state.
		m_editor.m_guiButtonBool = value;
		Hold(button, 1, 0.1f);
		Step();
	}

	private void Hold(int button, int frames, float deltaTime)
	{
		// Sends OnPress true, runs the given frames at the given deltaTime, then sends OnPress
		// false. Rotate, scale, move and zoom amounts therefore scale with frames × deltaTime.
		scriptEditorButtons pressed = Button(button);
		pressed.SendMessage("OnPress", true);
		Step(frames, deltaTime);
		pressed.SendMessage("OnPress", false);
	}

	private scriptEditorButtons Button(int id, GameObject go = null)
	{
		// Without go, each call makes a new "button" object, so every press uses a fresh
		// scriptEditorButtons.
		scriptEditorButtons button = (go ?? Make("button")).AddComponent<scriptEditorButtons>();
		button.m_manager = m_editor.transform;
		button.m_iD = id;
		return button;
	}

	private void PickSlot(int button, int slot)
	{
		// Opens save or load mode on the slot box, then picks slot 0 to 9 through the message
		// named with two digits.
		Press(button);
		m_panel.m_levelSlots.SendMessage("OnButtonMessageSelection_0" + slot);
		Step();
	}

	private void Load(string level)
	{
		// Reads the level text straight into the editor's prefabs.
		E.LoadLevelFromString(level, m_prefabs.transform);
		Step();
	}

	private string Save()
	{
		return E.GetLevelAsString(m_prefabs.transform);
	}

	private T Selected<T>() where T : Component
	{
		// Throws when nothing is selected, so a test that calls this also checks that a selection
		// exists.
		return m_editor.m_selectedObject.GetComponent<T>();
	}

	private static T[] All<T>() where T : Object
	{
		return Object.FindObjectsOfType<T>();
	}

	private (string, string, string) Labels()
	{
		return (m_panel.m_labelNoteTitle.text, m_panel.m_labelNoteText.text, m_panel.m_labelSelectedType.text);
	}

	private static float Rounded(float value)
	{
		return (float)System.Math.Round(value);
	}

	private static void Near(Vector3 expected, Vector3 actual)
	{
		// Passes when the vectors are within 0.01 units of each other, and puts both in the
		// failure message.
		Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
	}

	// ---- The jobs

	[Fact]
	public void EachAddToolPlacesItsObjectWhereThePointerPresses()
	{
		OpenEditor();
		Assert.Equal(("HELLO", "Welcome to Editor", ""), Labels());
		// The first tap starts a polygon with the default "Border stone" type. The land appears
		// only with the third vertex, and the position is the centroid (0,0).
		Press(E.GUI_BUTTON_POLYGON);
		Tap(-200, -100);
		scriptEditorPolygon polygon = Selected<scriptEditorPolygon>();
		Assert.Equal(("CREATE POLYGON", "Now place the other vertices", "Border stone"), Labels());
		Tap(200, -100);
		Assert.Null(polygon.m_land);
		Tap(0, 200);
		Assert.Equal(3, polygon.m_vertices.Count);
		Near(new Vector3(200, -100, 0), polygon.m_vertices[1].position);
		Near(Vector3.zero, polygon.transform.position);
		scriptLand land = polygon.m_land.GetComponent<scriptLand>();
		Assert.Equal(scriptLand.TYPE_BORDER_STONE, land.m_type);
		// The triangle (-200,-100), (200,-100), (0,200) has a 400-unit base and a 300-unit height,
		// so the land polygon's area is 60000.
		Assert.Equal(60000.0, System.Math.Abs(ClipperLib.Clipper.Area(land.m_polygons[0])));

		Press(E.GUI_BUTTON_SPAWN_POINT);
		Assert.Null(m_editor.m_selectedObject);
		Tap(-600, 400);
		Near(new Vector3(-600, 400, 0), scriptSpawnPoint.sm_instancesPlayer.Single().position);
		Press(E.GUI_BUTTON_BASE);
		Tap(600, 400);
		scriptBase baseObject = All<scriptBase>().Single();
		Near(new Vector3(600, 400, 0), baseObject.transform.position);
		// A new base has its building 50 units above it and m_scale 30, so its localScale.x is
		// 150.
		Near(new Vector3(600, 450, 0), baseObject.m_building.position);
		Assert.Equal((scriptBase.TYPE_BASE, 150.0f), (baseObject.m_type, baseObject.transform.localScale.x));
		Press(E.GUI_BUTTON_PHYSICS);
		Tap(600, -400);
		scriptEditorPhysicsObject rock = scriptEditorPhysicsObject.sm_instances.Single().GetComponent<scriptEditorPhysicsObject>();
		Near(new Vector3(600, -400, 0), rock.transform.position);
		Assert.Equal((0, 45.0f), (rock.m_type, rock.m_scale));
		Press(E.GUI_BUTTON_DECORATIONS);
		Tap(-600, -400);
		scriptDecoration decoration = All<scriptDecoration>().Single();
		// A new decoration has depth 5, which puts it at z 50.
		Near(new Vector3(-600, -400, 50), decoration.transform.position);
		Assert.Equal((0, 30.0f), (decoration.m_type, decoration.m_scale));

		// A press on an object selects it instead; a press that turns into a GUI button press adds nothing.
		Press(E.GUI_BUTTON_PHYSICS);
		Tap(600, -400);
		Assert.Equal(rock.transform, m_editor.m_selectedObject);
		Assert.Equal(("SELECT MODE", "Object selected", "Rock (breakable)"), Labels());
		Press(E.GUI_BUTTON_SPAWN_POINT);
		// The press turns into a GUI button press before release, so no spawn point is added.
		Input.SetMousePosition(At(0, -600));
		Input.SetMouseButton(0, true);
		Step();
		m_editor.m_mouseInsideGUIButton = true;
		Step();
		m_editor.Release();
		Input.SetMouseButton(0, false);
		Step(8);
		Assert.Single(scriptEditorPhysicsObject.sm_instances);
		Assert.Single(scriptSpawnPoint.sm_instancesPlayer);
	}

	[Fact]
	public void CheckboxClickChangesTheSelectedObject()
	{
		OpenEditor();
		Load("a3+;300;300;0;45;0;1;");
		Tap(300, 300);
		UICheckbox gravity = m_panel.m_checkboxUseGravity;
		// While the pointer hovers the checkbox, the tap on empty space keeps the rock selected,
		// and the click then clears its gravity flag.
		gravity.SendMessage("OnHover", true);
		Tap(-900, -900);
		gravity.SendMessage("OnClick");
		Step();
		Assert.Equal((false, false), (Selected<scriptEditorPhysicsObject>().m_useGravity, gravity.isChecked));
	}

	[Fact]
	public void SavedLevelShowsInTheHostScreensHomeMadeListAndLoadsBack()
	{
		OpenEditor();
		Load(SQUARE + "a1+;300;0;0;");
		string level = Save();
		// Saving to slot 2 under the name "Cave" makes it the HOME MADE level with id -3, and its
		// distributed data equals the editor's text.
		Press(E.GUI_BUTTON_SAVE);
		m_panel.m_levelSlots.SendMessage("OnSubmitSelectionName_02", "Cave");
		m_panel.m_levelSlots.SendMessage("OnButtonMessageSelection_02");
		scriptPlayerProfiles.InitProfiles();
		scriptSaveGameManager.Load();
		List<string> categories;
		List<List<scriptLevel>> levels;
		scriptPlayerProfiles.GetAllLevels(out categories, out levels);
		Assert.Equal(("HOME MADE", "Cave", -3), (categories[1], levels[1].Single().m_name, levels[1].Single().m_iD));
		Assert.Equal(level, scriptPlayerProfiles.GetLevelDataForDistribution(-3, null));

		// Loading slot 2 drops the spawn point added after saving. Slot 8, where this test saved
		// nothing, leaves the level as it was.
		Press(E.GUI_BUTTON_SPAWN_POINT);
		Tap(-300, 0);
		PickSlot(E.GUI_BUTTON_LOAD, 2);
		Assert.Equal(level, Save());
		PickSlot(E.GUI_BUTTON_LOAD, 8);
		Assert.Equal(level, Save());
	}

	[Fact]
	public void SpawnPointAndBaseToolsAfterABalloonAddTheirOwnKinds()
	{
		OpenEditor();
		// The selected physics object of type 6 does not carry over. The spawn point and base
		// tools still add a player spawn point and a plain base.
		Load("a3+;600;-500;6;50;0;0;");
		Tap(600, -500);
		Press(E.GUI_BUTTON_SPAWN_POINT);
		Tap(-600, 400);
		Press(E.GUI_BUTTON_BASE);
		Tap(0, 400);
		Assert.Equal((0, scriptBase.TYPE_BASE), (All<scriptSpawnPoint>().Single().m_type, All<scriptBase>().Single().m_type));
	}

	[Fact]
	public void LevelSavedAndLoadedUnderACommaCultureKeepsItsNumbers()
	{
		// de-DE writes 1367.5 as "1367,5". The size and gravity come back exactly from the saved
		// slot, so the level text has to read and write numbers the same way in this culture.
		System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
		OpenEditor();
		m_camera.orthographicSize = 1367.5f;
		E.sm_gravity = 9.5f;
		PickSlot(E.GUI_BUTTON_SAVE, 0);
		m_camera.orthographicSize = 1000;
		E.sm_gravity = 10;
		PickSlot(E.GUI_BUTTON_LOAD, 0);
		Assert.Equal((1367.5f, 9.5f), (m_camera.orthographicSize, E.sm_gravity));
	}
}
