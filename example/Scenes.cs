// The host's part of the start: builds the game's scenes and prefabs from the real classes, as
// the scene and prefab assets would (objects made inactive, fields set as an inspector would, then
// activated), and registers the scenes with the engine stand-in. Art is blank placeholders: named
// sprites of a given size and materials with a colour. No game rule is written here.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Builds every object the game needs in code. Boot fills the two static fields below, and the
/// scene builders registered as lambdas read them later, so Boot must run before any run scene is
/// built.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// These names serve twice: as the keys passed to SceneManager.RegisterScene and as each game
	/// mode's m_SceneName. A rename must change both together. BuildRunScene and BuildMainSlope
	/// also compare against Menu and InfiniteRun to choose what to build.
	/// </summary>
	public const string Menu = "Menu", TimeRun = "TimeRun", InfiniteRun = "InfiniteRun", Tuto = "Tuto";

	/// <summary>
	/// Prefab assets looked up by name. BuildPrefabs makes a new dictionary on every Boot. A lookup
	/// of a name it never added throws KeyNotFoundException.
	/// </summary>
	static Dictionary<string, GameObject> s_Prefabs;
	/// <summary>
	/// Copied onto the MasterGame of every run scene as it is built, so it holds for all scenes
	/// until the next Boot.
	/// </summary>
	static bool s_bMultiplayer;

	/// <summary>
	/// Sets the project's settings, builds the prefabs and the objects kept across scenes,
	/// registers the scenes, then starts at the menu as the game does.
	/// </summary>
	public static void Boot(bool bMultiplayer = false)
	{
		// Runs before any setting, order or registration below, so all of them are made after it.
		Engine.Reset();
		s_bMultiplayer = bMultiplayer;
		// With the orthographic size set in BuildRunScene, this 1280 by 720 screen shows 50 units
		// of height and about 88.9 units of width (50 × 1280 / 720).
		Screen.width = 1280;
		Screen.height = 720;
		// Downward gravity of 20 units per second squared, twice the common default of about 9.81
		// rounded up, applies to every Rigidbody2D, including the shuttle's.
		Physics2D.gravity = new Vector2(0.0f, -20.0f);
		// Script execution order of the project: singletons first, the main slope before the
		// background slopes, the background after every slope.
		Engine.SetExecutionOrder(typeof(GameUtils), -200);
		// A lower value runs earlier. The order is GameUtils (-200), Game, GameCamera, Slope
		// (-50), then every script left at the default of 0, and Background (50) last.
		Engine.SetExecutionOrder(typeof(Game), -150);
		Engine.SetExecutionOrder(typeof(GameCamera), -100);
		Engine.SetExecutionOrder(typeof(Slope), -50);
		Engine.SetExecutionOrder(typeof(Background), 50);

		// Must come before BuildKeptObjects, which reads s_Prefabs["AudioEffect"]. It must also
		// come before any registered builder runs, because they read the hill, trigger, tree, bird
		// and network prefabs.
		BuildPrefabs();
		// Registration stores only a lambda. Nothing of a run scene exists until that lambda calls
		// BuildRunScene, and each call builds a fresh set of objects.
		SceneManager.RegisterScene(Menu, () => BuildRunScene(Menu));
		SceneManager.RegisterScene(TimeRun, () => BuildRunScene(TimeRun));
		SceneManager.RegisterScene(InfiniteRun, () => BuildRunScene(InfiniteRun));
		SceneManager.RegisterScene(Tuto, () => BuildRunScene(Tuto));
		// Built after registration and before GoToMenu. GoToMenu goes through
		// GameModeManager.Singleton, and that object is on the Game root, which this call
		// activates.
		BuildKeptObjects();
		GameModeManager.Singleton.GoToMenu();
	}

	#region Helpers

	/// <summary>
	/// A child of an asset is itself created as an asset, so every object below a prefab root stays
	/// part of the prefab. With no parent, or a scene parent, an ordinary scene object is created.
	/// The parent is set after creation.
	/// </summary>
	static GameObject Make(string name, Transform parent = null)
	{
		GameObject go = parent != null && parent.gameObject.isAsset ? GameObject.CreateAsset(name) : new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// A scene root, inactive until Activate, so nothing awakes before its fields are set.
	/// </summary>
	static GameObject Root(string name)
	{
		// Deactivating before any component is added means no Awake runs during set-up. The caller
		// must call SetActive(true) once every field is filled.
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Every call makes a new material, even for a name already used, so materials are shared only
	/// where the same reference is passed on, as with the sky material.
	/// </summary>
	static Material Mat(string name, Color color)
	{
		return new Material(name, color);
	}

	/// <summary>
	/// The rectangle covers the whole texture, and the texture and sprite share the name. The
	/// pivot's y is always centred, and its x defaults to centred. For example, the tree at 256 by
	/// 512 pixels and 64 pixels per unit is 4 by 8 units.
	/// </summary>
	static Sprite MakeSprite(string name, int width, int height, float pixelsPerUnit = 100.0f, float pivotX = 0.5f)
	{
		Texture2D texture = new Texture2D(width, height);
		texture.name = name;
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(pivotX, 0.5f), pixelsPerUnit);
		sprite.name = name;
		return sprite;
	}

	/// <summary>
	/// Adds the renderer with a white material before the system and returns the system.
	/// SweepEffect keeps that return value.
	/// </summary>
	static ParticleSystem Particles(GameObject go)
	{
		Add<ParticleSystemRenderer>(go).sharedMaterial = Mat("Default-Particle", Color.white);
		return Add<ParticleSystem>(go);
	}

	/// <summary>
	/// Every call makes its own white material. The sprite may be null, as for the
	/// BackgroundChunk_Sprite prefab.
	/// </summary>
	static SpriteRenderer SpriteObject(GameObject go, Sprite sprite)
	{
		SpriteRenderer spriteRenderer = Add<SpriteRenderer>(go);
		spriteRenderer.sharedMaterial = Mat("Sprites-Default", Color.white);
		spriteRenderer.sprite = sprite;
		return spriteRenderer;
	}

	/// <summary>
	/// Returns the new source with a blank clip of the given name and length. Callers set loop and
	/// playOnAwake themselves where needed.
	/// </summary>
	static AudioSource Audio(GameObject go, string clipName, float length)
	{
		AudioSource source = Add<AudioSource>(go);
		source.clip = AudioClip.Create(clipName, length);
		return source;
	}

	/// <summary>
	/// The filter is added before the renderer. The material may be null, as for the hill chunk and
	/// background chunk prefabs.
	/// </summary>
	static MeshRenderer MeshObject(GameObject go, Material material)
	{
		Add<MeshFilter>(go);
		MeshRenderer meshRenderer = Add<MeshRenderer>(go);
		meshRenderer.sharedMaterial = material;
		return meshRenderer;
	}

	/// <summary>
	/// Each call gives new materials named from the prefix. For example, "Main" gives MainGround,
	/// MainTopLayer and MainShadeAbove. The shade-above material is black whatever colour is
	/// passed, and the top-layer sprite is always 128 by 64. The spawn managers go in as the given
	/// array and may be empty.
	/// </summary>
	static SlopeParams Params(string name, Color color, ELevel eLevel, params SpawnManager[] spawnManagers)
	{
		SlopeParams slopeParams = new SlopeParams();
		slopeParams.m_eLevel = eLevel;
		slopeParams.m_SharedMaterial = Mat(name + "Ground", color);
		slopeParams.m_SharedMaterialTopLayer = Mat(name + "TopLayer", color);
		slopeParams.m_SharedMaterialShadeAbove = Mat(name + "ShadeAbove", Color.black);
		slopeParams.m_SpriteTopLayer = MakeSprite(name + "TopLayer", 128, 64);
		slopeParams.m_SpawnManager = spawnManagers;
		return slopeParams;
	}

	#endregion

	#region Prefabs

	/// <summary>
	/// Every prefab is created as an asset, so it stays out of the scene until something copies it.
	/// OtherShuttle is never stored in the dictionary: it is reached only through the
	/// NetworkManager prefab, so it must be built first.
	/// </summary>
	static void BuildPrefabs()
	{
		s_Prefabs = new Dictionary<string, GameObject>();

		// Hill chunk: ground mesh, top layer strip and shade band.
		GameObject hillChunk = GameObject.CreateAsset("HillChunk");
		// The chunk root carries the ground mesh with no material set here. Its two children go
		// through Make, so they are assets too.
		MeshObject(hillChunk, null);
		HillChunk chunk = Add<HillChunk>(hillChunk);
		GameObject topLayer = Make("TopLayer", hillChunk.transform);
		chunk.m_RendererTopLayer = MeshObject(topLayer, null);
		chunk.m_MeshFilterTopLayer = topLayer.GetComponent<MeshFilter>();
		GameObject shadeAbove = Make("ShadeAbove", hillChunk.transform);
		chunk.m_RendererShadeAbove = MeshObject(shadeAbove, null);
		chunk.m_MeshFilterShadeAbove = shadeAbove.GetComponent<MeshFilter>();
		s_Prefabs["HillChunk"] = hillChunk;

		// Triggers span the whole height the shuttle can reach.
		GameObject changeLevel = GameObject.CreateAsset("TriggerChangeLevel");
		// Both level and bounds triggers get the same tall box from Trigger, then their own
		// behaviour component.
		Trigger(changeLevel);
		Add<TriggerChangeBackground>(changeLevel);
		s_Prefabs["TriggerChangeLevel"] = changeLevel;
		GameObject changeBounds = GameObject.CreateAsset("TriggerChangeBounds");
		Trigger(changeBounds);
		Add<TriggerChangeBounds>(changeBounds);
		s_Prefabs["TriggerChangeBounds"] = changeBounds;

		GameObject textureChunk = GameObject.CreateAsset("BackgroundChunk_Texture");
		MeshObject(textureChunk, null);
		Add<BackgroundChunk_Texture>(textureChunk);
		s_Prefabs["BackgroundChunk_Texture"] = textureChunk;

		GameObject spriteChunk = GameObject.CreateAsset("BackgroundChunk_Sprite");
		SpriteObject(spriteChunk, null);
		Add<BackgroundChunk_Sprite>(spriteChunk);
		s_Prefabs["BackgroundChunk_Sprite"] = spriteChunk;

		GameObject tree = GameObject.CreateAsset("Tree");
		TreeObject treeObject = Add<TreeObject>(tree);
		treeObject.m_SpriteRenderer = SpriteObject(tree, MakeSprite("Tree", 256, 512, 64.0f));
		s_Prefabs["Tree"] = tree;

		GameObject bird = GameObject.CreateAsset("Bird");
		Bird birdScript = Add<Bird>(bird);
		birdScript.m_Transform = bird.transform;
		GameObject birdRenderer = Make("BirdRenderer", bird.transform);
		birdScript.m_BirdRendererTrans = birdRenderer.transform;
		birdScript.m_SpriteRenderer = SpriteObject(birdRenderer, MakeSprite("Bird", 64, 32));
		birdScript.m_Animator = Add<Animator>(birdRenderer);
		s_Prefabs["Bird"] = bird;

		GameObject softLanding = GameObject.CreateAsset("SoftLanding");
		Particles(softLanding);
		s_Prefabs["SoftLanding"] = softLanding;

		GameObject audioEffect = GameObject.CreateAsset("AudioEffect");
		Add<AudioEffect>(audioEffect).m_AudioSource = Add<AudioSource>(audioEffect);
		s_Prefabs["AudioEffect"] = audioEffect;

		// The other player's shuttle follows the states it receives; it has no controller.
		GameObject otherShuttle = GameObject.CreateAsset("OtherShuttle");
		// Disabled on the prefab, so every copy starts with its ShuttlePawn off.
		Add<ShuttlePawn>(otherShuttle).enabled = false;
		SpriteObject(otherShuttle, MakeSprite("Wolf", 128, 128));
		GameObject networkManager = GameObject.CreateAsset("NetworkManager");
		Add<NetworkView>(networkManager);
		Add<NetworkManager>(networkManager).m_ShuttlePrefab = otherShuttle;
		s_Prefabs["NetworkManager"] = networkManager;
	}

	/// <summary>
	/// isTrigger makes the box report overlaps without blocking bodies. At 2 by 2000 units centred
	/// on the object, it reaches 1000 units above and below its position.
	/// </summary>
	static void Trigger(GameObject go)
	{
		BoxCollider2D box = Add<BoxCollider2D>(go);
		box.isTrigger = true;
		box.size = new Vector2(2.0f, 2000.0f);
	}

	/// <summary>
	/// A spawn manager prefab with one factory planting from a bank of the given prefab.
	/// </summary>
	static SpawnManager SpawnManagerPrefab(string name, string pooled, bool bActiveOnStart, float distanceMin, float distanceMax)
	{
		// One manager asset with one child factory, which holds both the Spawner_Tree and its
		// PoolObjectBank. It reads s_Prefabs[pooled], so BuildPrefabs must have run. Each call
		// makes a new asset, so every scene build adds new ones.
		GameObject manager = GameObject.CreateAsset(name);
		SpawnManager spawnManager = Add<SpawnManager>(manager);
		spawnManager.m_bActiveOnStart = bActiveOnStart;
		GameObject factory = Make(name + "Factory", manager.transform);
		Spawner_Tree spawner = Add<Spawner_Tree>(factory);
		spawner.m_DistanceAfterSpawnMin = distanceMin;
		spawner.m_DistanceAfterSpawnMax = distanceMax;
		PoolObjectBank bank = Add<PoolObjectBank>(factory);
		bank.m_PoolObjectPrefab = s_Prefabs[pooled];
		// Four copies of the pooled prefab, whatever the spawn distances are.
		bank.m_PoolSizeOnAwake = 4;
		spawner.m_PoolObjectBank = bank;
		return spawnManager;
	}

	#endregion

	#region Kept objects

	static void BuildKeptObjects()
	{
		// Everything kept across scenes hangs under this one inactive root. Its children are made
		// while it is inactive, so none of them wakes until the SetActive call at the end.
		GameObject game = Root("Game");
		Add<Game>(game);

		GameUtils utils = Add<GameUtils>(Make("GameUtils", game.transform));
		utils.m_SpriteUp = MakeSprite("Up", 64, 64);
		utils.m_SpriteCloud = MakeSprite("Cloud", 64, 64);
		utils.m_SpriteFever = MakeSprite("Fever", 64, 64);
		utils.m_SpriteSpace = MakeSprite("Space", 64, 64);

		GameObject modes = Make("GameModeManager", game.transform);
		GameModeManager manager = Add<GameModeManager>(modes);
		manager.m_GMMenuRun = Add<GMMenuRun>(modes);
		// Each mode gets the same constant that Boot registered, which is what ties a mode to its
		// builder.
		manager.m_GMMenuRun.m_SceneName = Menu;
		manager.m_GMTimeRun = Add<GMTimeRun>(modes);
		manager.m_GMTimeRun.m_SceneName = TimeRun;
		manager.m_GMInfiniteRun = Add<GMInfiniteRun>(modes);
		manager.m_GMInfiniteRun.m_SceneName = InfiniteRun;
		manager.m_GMTuto = Add<GMTuto>(modes);
		manager.m_GMTuto.m_SceneName = Tuto;

		GameObject music = Make("GameMusic", game.transform);
		GameMusic gameMusic = Add<GameMusic>(music);
		gameMusic.m_Source1 = Add<AudioSource>(Make("Source1", music.transform));
		// Only the first source is set to 0.8. The second keeps its default volume.
		gameMusic.m_Source1.volume = 0.8f;
		gameMusic.m_Source2 = Add<AudioSource>(Make("Source2", music.transform));
		gameMusic.m_Musics = new AudioClip[] { AudioClip.Create("Track1", 95.0f), AudioClip.Create("Track2", 120.0f), AudioClip.Create("Track3", 80.0f) };
		gameMusic.m_AudioOnUpAsButton = new AudioClip[] { AudioClip.Create("Click1", 0.2f), AudioClip.Create("Click2", 0.25f) };
		gameMusic.m_ForestGameObject = Make("Forest", music.transform);
		// Looping and played on awake, so the forest ambient starts as soon as the Game root is
		// activated.
		AudioSource forest = Audio(gameMusic.m_ForestGameObject, "ForestAmbient", 60.0f);
		forest.loop = true;
		forest.playOnAwake = true;
		gameMusic.m_AudioEffectPrefab = s_Prefabs["AudioEffect"];

		Add<GameAchievementManager>(Make("GameAchievementManager", game.transform));
		Add<SocialSignIn>(Make("SocialSignIn", game.transform));

		// The last step: every component above wakes only now, with its fields already set.
		game.SetActive(true);
	}

	#endregion

	#region Run scenes

	/// <summary>
	/// Every run scene has the same layout; the menu run uses the menu's hills and has the menus,
	/// the other runs have the run's hills and the pause and game-over buttons.
	/// </summary>
	static void BuildRunScene(string scene)
	{
		// The menu run differs from the other runs only here and in BuildMainSlope's choice of
		// component.
		bool bMenu = scene == Menu;

		// Camera rig
		GameObject rig = Root("CameraRig");
		Add<GameCamera>(rig);
		GameObject cameraObject = Make("Main Camera", rig.transform);
		cameraObject.tag = "MainCamera";
		// The camera sits 10 units toward the viewer on the rig. Its orthographic size of 25 is
		// half the view height, so the view is 50 units tall.
		cameraObject.transform.localPosition = new Vector3(0.0f, 0.0f, -10.0f);
		Camera camera = Add<Camera>(cameraObject);
		camera.orthographic = true;
		camera.orthographicSize = 25.0f;
		// The legacy GUI menus built in BuildMenus need this layer on the camera.
		Add<GUILayer>(cameraObject);

		GameObject managers = Root("Managers");
		Add<ScoreManager>(managers);
		EffectManager effectManager = Add<EffectManager>(managers);
		// One effect prefab, taken as the ParticleSystem of the SoftLanding asset.
		effectManager.m_EffectPrefabs = new ParticleSystem[] { s_Prefabs["SoftLanding"].GetComponent<ParticleSystem>() };
		MasterGame masterGame = Add<MasterGame>(managers);
		masterGame.m_bAllowMultiplayer = s_bMultiplayer;
		masterGame.m_NetworkManagerPrefab = s_Prefabs["NetworkManager"];

		// The order matters: BuildBackground reads the main slope's first SlopeParams, so
		// BuildMainSlope must run first.
		GameObject shuttle = BuildShuttle();
		Slope mainSlope;
		GameObject mainSlopeObject = BuildMainSlope(scene, out mainSlope);
		GameObject background = BuildBackground(mainSlope);
		GameObject ui = BuildUI(bMenu);

		// All six roots stay inactive until every field of every one is set. They then wake in
		// this order.
		foreach (GameObject root in new[] { rig, managers, shuttle, mainSlopeObject, background, ui })
		{
			root.SetActive(true);
		}
	}

	static GameObject BuildShuttle()
	{
		GameObject shuttle = Root("Shuttle");
		shuttle.tag = "Player";
		// Starts 20 units up at x 0. Only gravity and the body move it from there.
		shuttle.transform.position = new Vector3(0.0f, 20.0f, 0.0f);
		Rigidbody2D body = Add<Rigidbody2D>(shuttle);
		body.mass = 1.0f;
		Add<CircleCollider2D>(shuttle).radius = 0.5f;
		// This source is on the same object as the controller, so it is the AudioSource the
		// Watcher reads for howls.
		Audio(shuttle, "Howl", 2.0f);
		ShuttlePlayerController controller = Add<ShuttlePlayerController>(shuttle);

		GameObject wolf = Make("Wolf", shuttle.transform);
		// The pawn sits on a child, and the controller on the root is linked to it here.
		ShuttlePawn pawn = Add<ShuttlePawn>(wolf);
		pawn.m_Controller = controller;
		SpriteObject(wolf, MakeSprite("Wolf", 128, 128));
		Add<Animator>(wolf);

		GameObject trail = Make("Trail", shuttle.transform);
		Particles(trail);
		Add<TrailOnGroundParticle>(trail);

		GameObject sweep = Make("Sweep", shuttle.transform);
		SweepEffect sweepEffect = Add<SweepEffect>(sweep);
		sweepEffect.m_ParticleSystem = Particles(sweep);
		sweepEffect.m_AudioSource = Audio(sweep, "Sweep", 0.5f);

		GameObject slowDown = Make("SlowDown", shuttle.transform);
		Particles(slowDown);
		Add<SlowDownParticle>(slowDown);
		return shuttle;
	}

	static GameObject BuildMainSlope(string scene, out Slope slope)
	{
		GameObject slopeObject = Root("MainSlope");
		// The menu gets KG_Menu and the infinite run gets KG_InfiniteRun. Every other scene name,
		// TimeRun and Tuto included, gets KG_Run.
		if (scene == Menu)
			Add<KG_Menu>(slopeObject);
		else if (scene == InfiniteRun)
			Add<KG_InfiniteRun>(slopeObject);
		else
			Add<KG_Run>(slopeObject);

		slope = Add<Slope>(slopeObject);
		slope.m_HillChunkPrefab = s_Prefabs["HillChunk"];
		slope.m_ChangeLevelTriggerPrefab = s_Prefabs["TriggerChangeLevel"];
		slope.m_ChangeBoundsTriggerPrefab = s_Prefabs["TriggerChangeBounds"];
		slope.m_SlopeSettings = new SlopeSettings();
		// Unlike the background slopes, the main slope is not translated with the camera.
		slope.m_SlopeSettings.m_TranslateType = eTranslateType.None;
		slope.m_SlopeSettings.m_RenderSortingLayerName = "Slope";
		// Starts inactive, with 80 to 200 units between spawns, unlike the trees, which start
		// active at 8 to 30.
		SpawnManager birds = SpawnManagerPrefab("BirdSpawnManager", "Bird", false, 80.0f, 200.0f);
		// As element 0, these are the params BuildBackground reads the shade-above material from.
		slope.m_SlopeSettings.slopeParams.Add(Params("Main", Color.white, ELevel.ProceduralSimple, birds));

		// Two colliders used in turn, ahead of the shuttle.
		GameObject physics = Make("SlopePhysics", slopeObject.transform);
		SlopePhysics slopePhysics = Add<SlopePhysics>(physics);
		slopePhysics.m_SlopeOwner = slope;
		// Both colliders sit on their own children and start disabled.
		slopePhysics.m_PolygonColliders = new PolygonCollider2D[] { Add<PolygonCollider2D>(Make("Collider1", physics.transform)), Add<PolygonCollider2D>(Make("Collider2", physics.transform)) };
		foreach (PolygonCollider2D collider in slopePhysics.m_PolygonColliders)
		{
			collider.enabled = false;
		}
		return slopeObject;
	}

	/// <summary>
	/// Built with Make rather than Root, so it wakes when the background root is activated. It gets
	/// no trigger prefabs, unlike the main slope.
	/// </summary>
	static Slope BuildBackgroundSlope(string name, Transform parent, SlopeParams slopeParams, float translateCoef, float y, float z)
	{
		GameObject slopeObject = Make(name, parent);
		slopeObject.transform.position = new Vector3(0.0f, y, z);
		Add<KG_Background>(slopeObject);
		Slope slope = Add<Slope>(slopeObject);
		slope.m_bBackground = true;
		slope.m_HillChunkPrefab = s_Prefabs["HillChunk"];
		slope.m_SlopeSettings = new SlopeSettings();
		slope.m_SlopeSettings.m_TranslateType = eTranslateType.RelToCameraX;
		slope.m_SlopeSettings.m_TranslateCoef = new Vector2(translateCoef, 0.0f);
		// A sorting order of -z draws the nearer slope on top. The dark slope at z 40 gets -40,
		// and the light slope at z 50 gets -50.
		slope.m_SlopeSettings.m_RenderSortingOrder = -(int)z;
		slope.m_SlopeSettings.slopeParams.Add(slopeParams);
		return slope;
	}

	static GameObject BuildBackground(Slope mainSlope)
	{
		GameObject backgroundObject = Root("Background");
		Background background = Add<Background>(backgroundObject);

		// The one SpawnManager instance goes into both the dark and light params.
		SpawnManager trees = SpawnManagerPrefab("TreeSpawnManager", "Tree", true, 8.0f, 30.0f);
		BackgroundParam param = new BackgroundParam();
		param.m_Name = "Procedural";
		param.m_eLevel = ELevel.ProceduralSimple;
		param.m_SlopeDark = Params("Dark", Color.gray, ELevel.ProceduralSimple, trees);
		param.m_SlopeLight = Params("Light", Color.white, ELevel.ProceduralSimple, trees);
		background.m_BackgroundParams = new BackgroundParam[] { param };
		// Each scheme sets only some fields, and the others keep their defaults.
		background.m_MonochromeProceduralParams = new ProceduralParams { m_LightDark_S = 0.0f, m_LightLight_S = 0.0f, m_LightSky_S = 0.0f, m_SlopeDark_B = 0.35f, m_SlopeLight_B = 0.6f, m_Sky_S = 0.3f, m_Dust1_S = 0.5f, m_Dust2_B = 0.8f };
		background.m_BicolorProceduralParams = new ProceduralParams { m_SlopeDark_B = 0.4f, m_LightLight_S = 0.5f, m_Sky_S = 0.4f, m_Dust2_S = 0.6f };
		background.m_WhiteAndColorProceduralParams = new ProceduralParams { m_SlopeDark_S = 0.0f, m_SlopeLight_S = 0.0f, m_LightSky_S = 0.0f, m_Sky_S = 0.5f, m_Dust1_S = 0.0f, m_Dust1_A = 0.5f };

		// Sky: a texture layer moving almost with the camera, and its colour fade.
		GameObject sky = Make("Sky", backgroundObject.transform);
		// At z 100, the sky is the farthest layer. The mountains are at 60 and the slopes at 50
		// and 40.
		sky.transform.position = new Vector3(0.0f, -10.0f, 100.0f);
		BackgrounLayer_Texture skyLayer = Add<BackgrounLayer_Texture>(sky);
		Material skyMaterial = Mat("Sky", Color.white);
		skyLayer.m_Settings.m_SharedMaterial = skyMaterial;
		skyLayer.m_Settings.m_Size = new Vector2(20.0f, 120.0f);
		skyLayer.m_Settings.m_TranslateType = eTranslateType.RelToCameraX;
		skyLayer.m_Settings.m_TranslateCoef = new Vector2(0.95f, 0.0f);
		skyLayer.m_BackgroundChunkPrefab = s_Prefabs["BackgroundChunk_Texture"];
		background.m_SkyTop = skyLayer;
		background.m_SkyChangeMaterialColor = Add<ChangeMaterialColor>(sky);
		// The sky layer holds this same material instance, so colour set through it shows on the
		// sky.
		background.m_SkyChangeMaterialColor.m_Material = skyMaterial;
		background.m_SkyChangeMaterialColor.m_bCamera = true;
		background.m_LightDarkChangeMaterialColor = Add<ChangeMaterialColor>(backgroundObject);
		// Shares the main slope's shade-above material by reference, not a copy.
		background.m_LightDarkChangeMaterialColor.m_Material = mainSlope.m_SlopeSettings.slopeParams[0].m_SharedMaterialShadeAbove;
		background.m_LevelChangeAudioFx = Audio(backgroundObject, "LevelChange", 1.5f);

		// Rotating elements, hidden last to first and shown first to last.
		GameObject mountains = Make("RotMountains", backgroundObject.transform);
		Add<RotatingElement>(mountains);
		GameObject mountainLayer = Make("Mountains", mountains.transform);
		mountainLayer.transform.position = new Vector3(0.0f, -5.0f, 60.0f);
		BackgroundLayer_Sprites sprites = Add<BackgroundLayer_Sprites>(mountainLayer);
		// A pivot x of 0 puts each sprite's origin at its left edge. At 100 pixels per unit, they
		// are 30 by 15, 24 by 12 and 36 by 14 units.
		sprites.m_Settings.m_Sprites.AddRange(new[] { MakeSprite("Mountain1", 3000, 1500, 100.0f, 0.0f), MakeSprite("Mountain2", 2400, 1200, 100.0f, 0.0f), MakeSprite("Mountain3", 3600, 1400, 100.0f, 0.0f) });
		sprites.m_Settings.m_TranslateType = eTranslateType.RelToCameraX;
		sprites.m_Settings.m_TranslateCoef = new Vector2(0.85f, 0.0f);
		sprites.m_BackgroundChunkPrefab = s_Prefabs["BackgroundChunk_Sprite"];

		GameObject rotDark = Make("RotSlopeDark", backgroundObject.transform);
		Add<RotatingElement>(rotDark);
		// The dark slope is at y -8 and z 40 with coefficient 0.7. The light slope is at y -4 and
		// z 50 with coefficient 0.5. Each hangs under its own rotating parent.
		background.m_SlopeDark = BuildBackgroundSlope("SlopeDark", rotDark.transform, param.m_SlopeDark, 0.7f, -8.0f, 40.0f);
		GameObject rotLight = Make("RotSlopeLight", backgroundObject.transform);
		Add<RotatingElement>(rotLight);
		background.m_SlopeLight = BuildBackgroundSlope("SlopeLight", rotLight.transform, param.m_SlopeLight, 0.5f, -4.0f, 50.0f);

		// Exactly two dusts. The Watcher reads the start colour of the first one.
		Dust[] dusts = new Dust[2];
		for (int i = 0; i < dusts.Length; ++i)
		{
			GameObject dust = Make("Dust" + (i + 1), backgroundObject.transform);
			Particles(dust);
			dusts[i] = Add<Dust>(dust);
		}
		// Assumes the new BackgroundParam already holds a DustSettings instance.
		param.m_DustSettings.m_DustList = dusts;

		GameObject moonRig = Make("MoonRig", backgroundObject.transform);
		GameObject moon = Make("Moon", moonRig.transform);
		MeshObject(moon, Mat("Moon", Color.white));
		Add<Moon>(moon);
		return backgroundObject;
	}

	/// <summary>
	/// The listener is added only when one is given. Callers that pass null wire their own
	/// component's handler afterwards.
	/// </summary>
	static Button MakeButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
	{
		GameObject go = Make(name, parent);
		Add<Image>(go);
		Button button = Add<Button>(go);
		if (onClick != null)
			button.onClick.AddListener(onClick);
		return button;
	}

	static GameObject BuildUI(bool bMenu)
	{
		GameObject ui = Root("UI");

		GameObject prompts = Make("Prompts", ui.transform);
		GUIPrompt prompt = Add<GUIPrompt>(prompts);
		// The order here is the order of m_Texts. The Watcher drops the first six letters of each
		// name, so "PromptSimple" prints as "Simple".
		prompt.m_Texts = new TextMeshProUGUI[] { Add<TextMeshProUGUI>(Make("PromptSimple", prompts.transform)), Add<TextMeshProUGUI>(Make("PromptCenterScreen", prompts.transform)), Add<TextMeshProUGUI>(Make("PromptTopRight", prompts.transform)) };

		GameObject popup = Make("AchievementPopup", ui.transform);
		GUIAchievementUnlocked achievementUnlocked = Add<GUIAchievementUnlocked>(popup);
		achievementUnlocked.m_Background = Add<Image>(popup);
		achievementUnlocked.m_Text = Add<Text>(Make("AchievementText", popup.transform));
		achievementUnlocked.m_Icon = Add<Image>(Make("AchievementIcon", popup.transform));
		achievementUnlocked.m_Animator = Add<Animator>(popup);
		// An OnShown event 2.0 into the Show animation. LegacyMenu uses 0.5 for its menus.
		achievementUnlocked.m_Animator.AddEvent("Show", "OnShown", 2.0f);

		Add<Text>(Make("TimeLeft", ui.transform)).gameObject.AddComponent<GUIDeactivateOnFreeRun>();
		Add<UIConditional>(MakeButton("HelpBtn", ui.transform, null).gameObject).m_Mask = "NoHelpBtn";

		if (bMenu)
		{
			BuildMenus(ui);
		}
		else
		{
			// Wired after creation because the handler belongs to a component added after the
			// button exists.
			GUIPauseMenuBtn toMenu = Add<GUIPauseMenuBtn>(MakeButton("PauseMenuBtn", ui.transform, null).gameObject);
			toMenu.GetComponent<Button>().onClick.AddListener(toMenu.OnPress);
			GUIPauseRestartBtn restart = Add<GUIPauseRestartBtn>(MakeButton("PauseRestartBtn", ui.transform, null).gameObject);
			restart.GetComponent<Button>().onClick.AddListener(restart.OnPress);
			Add<Twitter>(MakeButton("TwitterBtn", ui.transform, null).gameObject);
		}
		return ui;
	}

	/// <summary>
	/// The position is in screen fractions, so x 0.5 is the horizontal centre. The pixel inset
	/// makes a 200 by 50 pixel rectangle centred on that point.
	/// </summary>
	static GUITexture LegacyButton(string name, Transform parent, float y)
	{
		GameObject go = Make(name, parent);
		go.transform.position = new Vector3(0.5f, y, 1.0f);
		GUITexture texture = Add<GUITexture>(go);
		texture.pixelInset = new Rect(-100, -25, 200, 50);
		Add<GUIButton>(go);
		return texture;
	}

	/// <summary>
	/// Each menu gets Show and Hide events that fire 0.5 into their animations.
	/// </summary>
	static GUIMenu LegacyMenu(string name, GUIMajorMenu majorMenu)
	{
		GameObject go = Make(name, majorMenu.transform);
		GUIMenu menu = Add<GUIMenu>(go);
		menu.m_MajorMenu = majorMenu;
		Animator animator = Add<Animator>(go);
		animator.AddEvent("Show", "OnShown", 0.5f);
		animator.AddEvent("Hide", "OnHidden", 0.5f);
		return menu;
	}

	static void ShopButton<T>(string name, Transform parent, string productId) where T : IAPPurchaser
	{
		GameObject shop = MakeButton(name, parent, null).gameObject;
		T purchaser = Add<T>(shop);
		purchaser.m_ProductId = productId;
		purchaser.m_EventPurchaseSucceed = new UnityEngine.Events.UnityEvent();
		// Both events only log the product id. The lambdas capture purchaser, so the id is read at
		// the time the event fires.
		purchaser.m_EventPurchaseSucceed.AddListener(() => Debug.Log("[Shop] purchase succeeded: " + purchaser.m_ProductId));
		purchaser.m_EventPurchaseFail = new UnityEngine.Events.UnityEvent();
		purchaser.m_EventPurchaseFail.AddListener(() => Debug.Log("[Shop] purchase failed: " + purchaser.m_ProductId));
		shop.GetComponent<Button>().onClick.AddListener(() => purchaser.Purchase());
	}

	static void BuildMenus(GameObject ui)
	{
		// Settings toggles, sign-in rank and shop
		GUIMusic music = Add<GUIMusic>(MakeButton("MusicBtn", ui.transform, null).gameObject);
		music.m_SpriteAudioOn = MakeSprite("MusicOn", 64, 64);
		music.m_SpriteAudioOff = MakeSprite("MusicOff", 64, 64);
		// The same pattern repeats for all three toggles: two sprites, then OnPress wired to the
		// button.
		music.GetComponent<Button>().onClick.AddListener(music.OnPress);
		GUIAmbientSound ambient = Add<GUIAmbientSound>(MakeButton("AmbientBtn", ui.transform, null).gameObject);
		ambient.m_SpriteAudioOn = MakeSprite("AmbientOn", 64, 64);
		ambient.m_SpriteAudioOff = MakeSprite("AmbientOff", 64, 64);
		ambient.GetComponent<Button>().onClick.AddListener(ambient.OnPress);
		GUIAudioEffect audioEffect = Add<GUIAudioEffect>(MakeButton("AudioEffectBtn", ui.transform, null).gameObject);
		audioEffect.m_SpriteAudioOn = MakeSprite("AudioEffectOn", 64, 64);
		audioEffect.m_SpriteAudioOff = MakeSprite("AudioEffectOff", 64, 64);
		audioEffect.GetComponent<Button>().onClick.AddListener(audioEffect.OnPress);

		// The Watcher finds the rank through the Text that sits on the same object as this
		// RankFinder.
		Add<RankFinder>(Add<Text>(Make("RankText", ui.transform)).gameObject);

		// The mode buttons reach the modes through listeners kept in the scene.
		MakeButton("TimeRunBtn", ui.transform, () => GameModeManager.Singleton.GoToTimeRun());
		// No sibling code: each lambda goes through GameModeManager.Singleton at click time, so it
		// reaches whichever manager exists then.
		MakeButton("InfiniteRunBtn", ui.transform, () => GameModeManager.Singleton.GoToInfiniteRun());
		MakeButton("TutoBtn", ui.transform, () => GameModeManager.Singleton.GoToTuto());

		ShopButton<IAPPurchaserBtnShop>("ShopBtn", ui.transform, "full_game");
		ShopButton<IAPPurchaserSimple>("SimpleShopBtn", ui.transform, "remove_ads");

		// Legacy GUI menus, driven by the InputManager through the camera's GUILayer.
		Add<InputManager>(Make("InputManager", ui.transform));
		// The InputManager is a sibling of the menus, not a child of them.
		GameObject legacy = Make("LegacyMenus", ui.transform);
		Add<GUITextDpiAdjust>(legacy);
		GameObject major = Make("MajorMenu", legacy.transform);
		GUIMajorMenu majorMenu = Add<GUIMajorMenu>(major);
		majorMenu.m_GuiAnimator = Add<Animator>(major);
		GUIMenu mainMenu = LegacyMenu("MainMenu", majorMenu);
		GUIMenu optionsMenu = LegacyMenu("OptionsMenu", majorMenu);

		// The options button sits at y 0.4 in the main menu, and the back button at y 0.2 in the
		// options menu. Each swaps one menu for the other.
		GUITexture options = LegacyButton("OptionsBtn", mainMenu.transform, 0.4f);
		GUISwapMenu toOptions = Add<GUISwapMenu>(options.gameObject);
		toOptions.m_ShowMenus = optionsMenu;
		toOptions.m_HideMenus = mainMenu;
		GUITexture back = LegacyButton("BackBtn", optionsMenu.transform, 0.2f);
		GUISwapMenu toMain = Add<GUISwapMenu>(back.gameObject);
		toMain.m_ShowMenus = mainMenu;
		toMain.m_HideMenus = optionsMenu;
		// Only the back button has m_bShowOnStart set. It names mainMenu to show, while the
		// options button leaves the flag at its default.
		toMain.m_bShowOnStart = true;

		GameObject title = Make("PlayText", mainMenu.transform);
		title.transform.position = new Vector3(0.5f, 0.7f, 2.0f);
		GUIText text = Add<GUIText>(title);
		text.text = "Play";
		text.fontSize = 40;
		Add<GUIAnimatedText>(title);

		Add<GUIHideOnStart>(Make("Loading", legacy.transform));
	}

	#endregion
}
