/*
 * Builds the title and game scenes in code and registers the builders under indices 0 and 1, so
 * the engine calls them on load. The game builder wires a GameManager to the player, the UI, two
 * lists of section templates, a checkpoint section and a deadzone. Sections, bullets and the
 * effect are made with Engine.CreatePrefab, so they stay out of the scene until something
 * instantiates them. Small helpers create nodes, box colliders, bodies, animators, blank clips and
 * short silent sounds. Every position is in pixels, and each object is placed so that its box
 * rests on the platform top it names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The two scenes as the engine's scene files would hold them, built from the project's classes:
/// 0 is the title, 1 the game. Art is blank, so objects are boxes of a size. Units are pixels.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Walls are 20 wide and centred 10 beyond this, so their inner faces sit at x = ±200, both in
	/// the start room and in every section.
	/// </summary>
	const float SectionHalfWidth = 200;

	public static void Register()
	{
		// Application.LoadLevel(string) finds the index by these names, so a rename here changes
		// which scene a load by name reaches.
		Engine.RegisterScene(0, "Title", BuildTitle);
		Engine.RegisterScene(1, "Game", BuildGame);
	}

	static void BuildTitle()
	{
		Camera();
		var title = Node("TitlePanel").AddComponent<TitlePanel>();
		title.fadePanel = Node("FadePanel", title.transform).AddComponent<CanvasGroup>();

		var audio = Node("AudioManager");
		var manager = audio.AddComponent<AudioManager>();
		// Two looping sources are for music, and a separate non-looping one is for sounds.
		manager.musicSources = new[] { audio.AddComponent<AudioSource>(), audio.AddComponent<AudioSource>() };
		foreach (var source in manager.musicSources) source.loop = true;
		manager.soundSource = audio.AddComponent<AudioSource>();
		Node("Music").AddComponent<BackgroundMusicController>().musicClipName = "Title";
	}

	static void BuildGame()
	{
		Camera();
		// One effect prefab is shared by every dust, burst and projectile effect in the scene.
		var effect = Effect();
		var ui = BuildInterface();
		var player = BuildPlayer(effect);

		var manager = Node("GameManager").AddComponent<GameManager>();
		manager.player = player;
		manager.levelContainer = Node("Level").transform;
		// The first group holds sections A and B and the second holds C. Each section is built
		// once as a prefab here.
		manager.levelTemplateDataset = new List<LevelTemplateData>
		{
			new LevelTemplateData { levelTemplates = new List<Transform> { SectionA(effect), SectionB(effect) } },
			new LevelTemplateData { levelTemplates = new List<Transform> { SectionC(effect) } },
		};
		// The checkpoint is a plain section with walls and platforms but no chests or enemies.
		manager.checkpointTemplate = Section("Checkpoint");

		var deadzone = Node("Deadzone");
		// A 4000-wide trigger carrying Spike, so touching it acts like touching a spike.
		Box(deadzone, 4000, 100, true);
		deadzone.AddComponent<Spike>();
		manager.deadzone = deadzone.transform;

		// The floor is centred at y -100 and is 20 tall, so its top is at -90, where the player's
		// feet start.
		Box(Node("StartFloor", null, 0, -100), 2 * SectionHalfWidth, 20);
		Box(Node("StartWallLeft", null, -SectionHalfWidth - 10, -200), 20, 200);
		Box(Node("StartWallRight", null, SectionHalfWidth + 10, -200), 20, 200);

		var gameJolt = Node("GameJoltAPI");
		gameJolt.AddComponent<GameJolt.API.Manager>();
		var window = Node("SignInWindow", gameJolt.transform);
		gameJolt.AddComponent<GameJolt.UI.Manager>().signinWindow = window.AddComponent<GameJolt.UI.SignInWindow>();
		// Awake is deferred while a scene builds, and pending components are woken only if active.
		// Switching the window off here therefore delays its Awake until it is first shown.
		window.SetActive(false);
	}

	static UIManager BuildInterface()
	{
		var root = Node("UI");
		var ui = root.AddComponent<UIManager>();
		ui.textLife = Double("Life", root.transform);
		ui.textTime = Double("Time", root.transform);
		ui.textCoin = Double("Coin", root.transform);
		ui.textScore = Double("Score", root.transform);
		ui.textBestScore = Double("BestScore", root.transform);
		ui.fadePanel = Node("FadePanel", root.transform).AddComponent<CanvasGroup>();

		var panel = Node("GameOverPanel", root.transform);
		var gameOver = panel.AddComponent<GameOverPanel>();
		gameOver.animator = panel.AddComponent<Animator>();
		// The panel animator has one looping one-second "Ready" state.
		gameOver.animator.AddState("Ready", Clip("Ready", 1));
		var group = panel.AddComponent<ToggleGroup>();
		gameOver.buttonRetry = Toggle("Retry", panel.transform, group);
		gameOver.buttonLogin = Toggle("Login", panel.transform, group);
		// Retry starts selected; both toggles share one ToggleGroup with Login.
		gameOver.buttonRetry.isOn = true;
		gameOver.buttons = new[] { gameOver.buttonRetry, gameOver.buttonLogin };
		gameOver.textUserName = Double("UserName", panel.transform);
		gameOver.buttonSelectSound = Sound("select");
		gameOver.buttonClickSound = Sound("click");
		ui.gameOverPanel = panel;
		// Like the sign-in window, this is inactive at load, so its components wake only when it
		// is first activated.
		panel.SetActive(false);
		return ui;
	}

	static Player BuildPlayer(Transform effect)
	{
		// The body is 32 tall and centred at y -74, so its bottom is at -90, exactly on the start
		// floor's top.
		var body = Node("Player", null, 0, -74);
		body.tag = "Player";
		Box(body, 24, 32);
		var player = body.AddComponent<Player>();
		// The controller is fetched, not added, so it must already be on the body once Player is
		// added.
		var control = body.GetComponent<PlayerController>();
		player.playerController = control;
		player.hpMax = 3;
		player.hurtSound = Sound("hurt");
		player.destructionEffectPrefab = effect;

		// Each of the four states gets a looping clip of 0.5 s.
		control.animator = Animator(body, "Idle", "Run", "Jump", "Fall");
		control.gravity = -1200;
		control.drag = 10;
		control.runSpeed = 1500;
		control.inAirRunSpeed = 2000;
		control.maxJumpCount = 1;
		control.jumpSpeed = 420;
		control.extendedJumpSpeed = 1000;
		control.canWallJump = false;
		control.wallJumpSpeed = 300;
		control.wallDrag = 10;
		// The three sword prefabs differ only in damage (1, 2, 3), speed (400, 400, 500) and
		// lifetime (0.5, 0.6, 0.7 s).
		control.projectilePrefab = Bullet("Sword", 1, 400, 0.5f, effect);
		control.projectilePrefabLv2 = Bullet("Sword LV2", 2, 400, 0.6f, effect);
		control.projectilePrefabLv3 = Bullet("Sword LV3", 3, 500, 0.7f, effect);
		control.projectileFiringPointSide = Node("FiringPointSide", body.transform, 16, 0).transform;
		// The up and down points are turned ±90 degrees about z, so a shot fired along their local
		// x goes vertically.
		control.projectileFiringPointUp = Node("FiringPointUp", body.transform, 0, 20, 90).transform;
		control.projectileFiringPointDown = Node("FiringPointDown", body.transform, 0, -20, -90).transform;
		control.jumpDustPrefab = control.landDustPrefab = control.wallDustPrefab = effect;
		return player;
	}

	/// <summary>
	/// A section 800 tall between two walls, with a platform every 100 units, on the left and the
	/// right in turn, leaving a gap in the middle to jump up through.
	/// </summary>
	static Transform Section(string name)
	{
		// The section is a prefab root, so its whole tree stays out of the scene until
		// instantiated.
		var root = Engine.CreatePrefab(name);
		// Each wall is centred at y 400 and is 800 tall, so it spans 0 to 800 in section units.
		Box(Node("WallLeft", root.transform, -SectionHalfWidth - 10, 400), 20, 800);
		Box(Node("WallRight", root.transform, SectionHalfWidth + 10, 400), 20, 800);
		for (int k = 0; k < 8; k++)
		{
			// Even k places the platform on the left and odd k on the right.
			float side = k % 2 == 0 ? -1 : 1;
			// The centre x is ±107 and the width is 186, so a platform spans 14 to 200 on one side
			// and leaves a gap from -14 to 14. For k = 0, the platform is centred at (-107, 5) and
			// its top is at 10.
			Box(Node("Platform" + k, root.transform, side * (SectionHalfWidth + 14) / 2, Top(k) - 5), SectionHalfWidth - 14, 10);
		}
		return root.transform;
	}

	/// <summary>
	/// The top of a section's platform k, in the section's own units.
	/// </summary>
	static float Top(int k)
	{
		// k = 0 gives 10 and k = 7 gives 710; the steps are 100 apart.
		return 10 + 100 * k;
	}

	static Transform SectionA(Transform effect)
	{
		var root = Section("Section A");
		// The first chest sits on platform 1, on the right at x 170, and costs 0 coins.
		Treasure(root, "Life", 0, 170, Top(1));
		Treasure(root, "Triple Jump", 30, 170, Top(3));
		// This Lavamon stands on the left-hand platform 2.
		Lavamon(root, effect, -170, Top(2));
		Props(root, effect, 170, Top(5));
		// The winger's box is 24 tall and centred 16 above the top of platform 0.
		var winger = Node("Winger", root, -170, Top(0) + 16);
		Box(winger, 24, 24, true);
		winger.AddComponent<Winger>().flyEffectPrefab = effect.gameObject;
		return root;
	}

	static Transform SectionB(Transform effect)
	{
		var root = Section("Section B");
		Treasure(root, "Double Jump", 0, 170, Top(1));
		Treasure(root, "Sword LV2", 50, 170, Top(3));
		// At Top(3)+60 = 370 and x 180, near the right wall. A facing of -1 mirrors it through the
		// x scale, so its firing point lands at x 168.
		WallFace(root, effect, false, 180, Top(3) + 60, -1);
		// The spike is 8 tall, so a centre of Top(4)+4 = 414 rests it on the left-hand platform 4.
		var spike = Node("Spike", root, -170, Top(4) + 4);
		Box(spike, 30, 8, true);
		spike.AddComponent<Spike>();
		// Centred at y 210, halfway between the right-hand platforms 1 (top 110) and 3 (top 310).
		var moving = Node("MovingPlatform", root, 160, Top(1) + 100);
		Box(moving, 60, 10);
		var platform = moving.AddComponent<MovingPlatform>();
		platform.range = 60;
		platform.speed = 40;
		var ghost = Node("GhostBomb", root, 150, Top(7) + 30);
		ghost.tag = "Enemy";
		Box(ghost, 20, 20);
		// A gravity scale of 0 keeps the ghost floating at its start height near the section top,
		// y 740.
		Body(ghost, 0);
		var bomb = ghost.AddComponent<GhostBomb>();
		bomb.damage = 1;
		bomb.damageForce = 300;
		bomb.attackDistance = 100;
		bomb.followSpeed = 200;
		bomb.hpMax = 2;
		bomb.destructionEffectPrefab = effect;
		return root;
	}

	static Transform SectionC(Transform effect)
	{
		var root = Section("Section C");
		Treasure(root, "Wall Jump", 80, 170, Top(1));
		Treasure(root, "Sword LV3", 120, 170, Top(3));
		// This face aims at the player and sits at y 470 on the left wall, with facing 1.
		WallFace(root, effect, true, -180, Top(4) + 60, 1);
		Lavamon(root, effect, 170, Top(5));
		Props(root, effect, -170, Top(6));
		return root;
	}

	static void Treasure(Transform section, string key, int price, float x, float top)
	{
		// The box is 32 tall, so a centre at top + 16 puts its bottom on the platform. The same
		// rule gives +12 for the 24-tall creatures and crates.
		var chest = Node("Treasure " + key, section, x, top + 16);
		Box(chest, 32, 32, true);
		var treasure = chest.AddComponent<Treasure>();
		treasure.key = key;
		treasure.price = price;
		// The price text floats 24 above the chest centre and the name 40 above it. The name shows
		// the key in upper case.
		treasure.textPrice = Node("Price", chest.transform, 0, 24).AddComponent<TextMesh>();
		treasure.textName = Node("Name", chest.transform, 0, 40).AddComponent<TextMesh>();
		treasure.textName.text = key.ToUpperInvariant();
	}

	static void Lavamon(Transform section, Transform effect, float x, float top)
	{
		var go = Node("Lavamon", section, x, top + 12);
		go.tag = "Enemy";
		Box(go, 24, 24);
		Body(go, 60);
		Animator(go, "Idle", "Jump");
		var lavamon = go.AddComponent<Lavamon>();
		lavamon.damage = 1;
		lavamon.damageForce = 300;
		lavamon.jumpForce = 300;
		lavamon.attackDistance = 100;
		lavamon.hpMax = 2;
		lavamon.destructionEffectPrefab = effect;
	}

	static void Props(Transform section, Transform effect, float x, float top)
	{
		var go = Node("Crate", section, x, top + 12);
		Box(go, 24, 24);
		var props = go.AddComponent<Props>();
		props.hpMax = 2;
		props.destructionEffectPrefab = effect;
	}

	static void WallFace(Transform section, Transform effect, bool aimPlayer, float x, float y, float facing)
	{
		var go = Node("WallFace", section, x, y);
		go.tag = "Enemy";
		// A negative x scale mirrors the face and its child firing point to the other side.
		go.transform.localScale = new Vector3(facing, 1, 1);
		Box(go, 16, 24);
		var face = go.AddComponent<WallFace>();
		face.aimPlayer = aimPlayer;
		face.firingInterval = 1.5f;
		face.attackDistance = 120;
		face.firingPoint = Node("FiringPoint", go.transform, 12, 0).transform;
		face.projectilePrefab = Bullet("Fireball", 1, 250, 2, effect);
	}

	static Projectile Bullet(string name, int damage, float speed, float life, Transform effect)
	{
		var go = Engine.CreatePrefab(name);
		Box(go, 8, 8, true);
		// The body is kinematic, so the bullet moves by its own velocity rather than by gravity.
		Body(go, 0).isKinematic = true;
		var bullet = go.AddComponent<Projectile>();
		// The velocity is along +x only.
		bullet.velocity = new Vector3(speed, 0, 0);
		bullet.life = life;
		bullet.damage = damage;
		bullet.damageForce = 200;
		bullet.hitSound = Sound("hit");
		bullet.creationEffectPrefab = bullet.destructionEffectPrefab = effect;
		return bullet;
	}

	/// <summary>
	/// Dust, sparks and bursts: a short particle system that removes itself.
	/// </summary>
	static Transform Effect()
	{
		var go = Engine.CreatePrefab("Effect");
		var particles = go.AddComponent<ParticleSystem>();
		particles.duration = 0.3f;
		particles.loop = false;
		go.AddComponent<AutoDestroyParticleSystem>();
		return go.transform;
	}

	static void Camera()
	{
		var go = Node("Main Camera", null, 0, 0);
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0, 0, -10);
		var camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		// A half-height of 480 shows 960 units top to bottom, which matches the screen's default
		// height of 960.
		camera.orthographicSize = 480;
	}

	/// <summary>
	/// A child made under a prefab stays out of the scene with it.
	/// </summary>
	static GameObject Node(string name, Transform parent = null, float x = 0, float y = 0, float angle = 0)
	{
		var go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent;
		}
		go.transform.localPosition = new Vector3(x, y, 0);
		// The angle is in degrees about z. The firing points use 90 and -90.
		go.transform.localEulerAngles = new Vector3(0, 0, angle);
		return go;
	}

	static BoxCollider2D Box(GameObject go, float width, float height, bool trigger = false)
	{
		var box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = trigger;
		return box;
	}

	static Rigidbody2D Body(GameObject go, float gravityScale)
	{
		var body = go.AddComponent<Rigidbody2D>();
		body.gravityScale = gravityScale;
		return body;
	}

	static Animator Animator(GameObject go, params string[] states)
	{
		var animator = go.AddComponent<Animator>();
		foreach (var state in states)
		{
			animator.AddState(state, Clip(state, 0.5f));
		}
		return animator;
	}

	static AnimationClip Clip(string name, float length)
	{
		return new AnimationClip { name = name, length = length, wrapMode = WrapMode.Loop };
	}

	static AudioClip Sound(string name)
	{
		// 4410 samples at 44100 Hz in one channel give a clip of 0.1 s.
		return AudioClip.Create(name, 4410, 1, 44100, false);
	}

	static DoubleText Double(string name, Transform parent)
	{
		var go = Node(name, parent);
		var text = go.AddComponent<DoubleText>();
		// The shadow text is created before the front text, so it comes first among the children.
		text.shadowText = Node("Shadow", go.transform).AddComponent<Text>();
		text.frontText = Node("Front", go.transform).AddComponent<Text>();
		return text;
	}

	static Toggle Toggle(string name, Transform parent, ToggleGroup group)
	{
		var toggle = Node(name, parent).AddComponent<Toggle>();
		toggle.group = group;
		return toggle;
	}
}
