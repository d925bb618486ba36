// The build's two scenes, built in code: they stand in for the scene files, which are not written.
// Each object is set as the Inspector would set it. Missing art (models, textures, clips) is a blank
// placeholder with a name.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds everything in code: Register sets the physics settings and lists the scenes, and each
/// Level call runs inside SceneManager's load, after the old scene's objects are removed and before
/// the new ones are woken.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		// The project's settings: a bomb thrown 20 u/s upward lands 1 s later.
		Physics.gravity = new Vector3(0f, -40f, 0f);
		// The player's bullets, on layer 8, pass through each other.
		Physics.IgnoreLayerCollision(8, 8);
		// Scene 0 ends at the King, scene 1 at Krampus.
		SceneManager.AddScene(() => Level(true));
		// Scene 1 has the same layout, with Krampus in the King's place.
		SceneManager.AddScene(() => Level(false));
	}

	/// <summary>
	/// Offsets are added to the parent's position at creation time, so x, y and z are relative to
	/// the parent, or world coordinates without one: Make("gun_barrel", player, 0, 1.5, 2) with the
	/// player at the origin sits at (0, 1.5, 2).
	/// </summary>
	static GameObject Make(string name, GameObject parent = null, float x = 0f, float y = 0f, float z = 0f)
	{
		var o = new GameObject(name);
		o.transform.parent = parent?.transform;
		o.transform.position = (parent != null ? parent.transform.position : Vector3.zero) + new Vector3(x, y, z);
		return o;
	}

	/// <summary>
	/// An object hidden before the scene wakes gets no Awake, since Wake skips objects that are not
	/// active in the hierarchy.
	/// </summary>
	static GameObject Hidden(GameObject o)
	{
		o.SetActive(false);
		return o;
	}

	// A box standing on the object's feet, or centred on it.
	static BoxCollider Box(GameObject o, float x, float y, float z, bool trigger = false, bool centred = false)
	{
		var box = o.AddComponent<BoxCollider>();
		box.size = new Vector3(x, y, z);
		// A standing box's centre is half its height up, so its bottom sits at the object's
		// origin: a box 4 high spans y 0 to 4.
		box.center = new Vector3(0f, centred ? 0f : y * 0.5f, 0f);
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// Left to its defaults, a body is dynamic and falls under gravity.
	/// </summary>
	static Rigidbody Body(GameObject o, bool kinematic = false, bool gravity = true)
	{
		var body = o.AddComponent<Rigidbody>();
		body.isKinematic = kinematic;
		body.useGravity = gravity;
		return body;
	}

	/// <summary>
	/// The clip's name is what the status line lists under clips.
	/// </summary>
	static AudioClip Clip(string name) { return new AudioClip { name = name }; }

	/// <summary>
	/// Names are numbered from 1: Clips("step", 4) gives step1 to step4.
	/// </summary>
	static AudioClip[] Clips(string name, int count) { return Enumerable.Range(1, count).Select(i => Clip(name + i)).ToArray(); }

	static AudioSource Source(GameObject o, string clip)
	{
		var source = o.AddComponent<AudioSource>();
		source.clip = Clip(clip);
		return source;
	}

	static Animator Animate(GameObject o, RuntimeAnimatorController table)
	{
		var animator = o.AddComponent<Animator>();
		animator.runtimeAnimatorController = table;
		return animator;
	}

	/// <summary>
	/// The object's name is what the host's click command matches.
	/// </summary>
	static GameObject Button(GameObject parent, string name, Action click)
	{
		var o = Make(name, parent);
		o.AddComponent<Button>().onClick.AddListener(click);
		return o;
	}

	/// <summary>
	/// The shot is a prefab, so it serves only as a template for copies; its body has no gravity,
	/// and its cube collider is centred on it.
	/// </summary>
	static GameObject Shot(string name, string tag, float speed, float size, GameObject muzzle, GameObject hit)
	{
		var o = Engine.Prefab(Make(name));
		o.tag = tag;
		var bullet = o.AddComponent<Bullet>();
		bullet.rigid_body = Body(o, false, false);
		Box(o, size, size, size, false, true);
		bullet.speed = speed;
		bullet.muzzle_flash = muzzle;
		bullet.hit_effect = hit;
		// Only the player's shots go on layer 8, where they pass through each other; Krampus's
		// shots stay on layer 0.
		o.layer = tag == "bullet" ? 8 : 0;
		return o;
	}

	static GameObject Cinematic(string name, Vector3 at, Vector3 look, GameObject main_camera)
	{
		var o = Make(name, null, at.x, at.y, at.z);
		// The camera is turned to face the look point before it is hidden.
		o.transform.LookAt(look, Vector3.up);
		var cinematic = o.AddComponent<CinematicCamera>();
		cinematic.main_camera_transform = main_camera.transform;
		// The curve eases from 0 to 1 over one second: at 0.25 s it gives 0.25 × 0.25 × 2.5 ≈
		// 0.156.
		cinematic.timer_curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
		return Hidden(o);
	}

	static Snowman Snowman(string name, GameObject parent, float x, float z, RuntimeAnimatorController table, GameObject particles)
	{
		// The root holds the body, box, audio and Snowman script; the Animator sits on a model
		// child together with Snowman_Actions, so the animation events it sends to its own object
		// reach that component.
		var o = Make(name, parent, x, 0f, z);
		o.tag = "Enemy";
		Body(o);
		Box(o, 3f, 4f, 3f);
		o.AddComponent<AudioSource>();
		var snowman = o.AddComponent<Snowman>();
		var model = Make("snowman_model", o);
		snowman.animator = Animate(model, table);
		model.AddComponent<Snowman_Actions>().snowman = snowman;
		snowman.alive_body = Make("snowman_alive", model);
		snowman.dead_body = Make("snowman_dead", o);
		// The dead body is three parts stacked at heights 0, 1.5 and 3, and parts_rigidbodies and
		// parts_colliders follow that same order.
		var parts = new[] { 0f, 1.5f, 3f }.Select(y => Make("snowman_part", snowman.dead_body, 0f, y, 0f)).ToArray();
		snowman.parts_rigidbodies = parts.Select(p => Body(p)).ToArray();
		snowman.parts_colliders = parts.Select(p => Box(p, 1f, 1f, 1f)).ToArray();
		snowman.disapear_particles = particles;
		snowman.appear_sounds = Clips("appear", 2);
		snowman.scream_sounds = Clips("scream", 2);
		snowman.death_sounds = Clips("snow_death", 2);
		return snowman;
	}

	static PowerUp PowerUp(string name, GameObject parent, float x, float z)
	{
		var o = Make(name, parent, x, 0f, z);
		Box(o, 2f, 2f, 2f);
		var power_up = o.AddComponent<PowerUp>();
		// The letters are built in the order A, P, R, S, each stored in its own field and placed
		// in all_letters.
		power_up.all_letters = new[] { power_up.A = Make("A", o), power_up.P = Make("P", o), power_up.R = Make("R", o), power_up.S = Make("S", o) };
		power_up.collect_sound = Clip("collect");
		return power_up;
	}

	static void Level(bool king_level)
	{
		// A snowman starts in Hide, which has no state entry, so its animator does not advance
		// until a trigger moves it. "play" gives Appear, then Roar after 1 s and Idle after 1 s
		// more. Attack sends "Attack" at 0.5 s and returns to Idle at 1 s.
		var snowman_table = new RuntimeAnimatorController("Hide").On("play", "Appear").On("idle", "Idle").On("run", "Run").On("attack", "Attack").On("win", "Win")
			.State("Appear", 1f, "Roar").State("Roar", 1f, "Idle").State("Attack", 1f, "Idle", 0.5f, "Attack");

		// The ground, on layer 10, ends at an edge on every side.
		var ground = Make("ground", null, 170f, 0f, 0f);
		ground.layer = 10;
		// The centre is moved to y = -1, so the box, 2 high, spans y -2 to 0 and its top is at
		// ground level; it runs x -30 to 370 and z -50 to 50.
		Box(ground, 400f, 2f, 100f).center = new Vector3(0f, -1f, 0f);

		// These three are prefabs: the muzzle flash and hit effect are handed to the shots, and
		// the snow particles to the snowmen, as templates.
		var muzzle = Engine.Prefab(Make("muzzle_flash"));
		var hit = Engine.Prefab(Make("hit_effect"));
		// The hit effect plays one of impact1 to impact3 through its own audio source.
		var random_audio = hit.AddComponent<PlayRandomAudio>();
		random_audio.audio_source = hit.AddComponent<AudioSource>();
		random_audio.audio_clips = Clips("impact", 3);
		var particles = Engine.Prefab(Make("snow_particles"));

		// The player, with its bullets and bomb.
		var player = Make("player");
		player.tag = "Player";
		Body(player);
		Box(player, 2f, 4f, 2f);
		var control = player.AddComponent<CharacterControl>();
		control.audio_source = player.AddComponent<AudioSource>();
		control.footsteps_source = player.AddComponent<AudioSource>();
		// The player's animator table has no timed states, so Dead and Win, once triggered, hold
		// until another trigger.
		control.char_animator = Animate(Make("player_model", player), new RuntimeAnimatorController("Idle").On("dead", "Dead").On("win", "Win"));
		// The barrel sits 1.5 up and 2 ahead of the player's origin.
		control.gun_barell = Make("gun_barrel", player, 0f, 1.5f, 2f).transform;
		control.cursor_texture = new Texture2D { name = "cursor" };
		var shot_R = Shot("bullet_R", "bullet", 100f, 0.5f, muzzle, hit);
		shot_R.GetComponent<Bullet>().trail = Make("trail", shot_R);
		// The mode bullets come in the order P, S, A, R; only R is slower (100 against 150) and
		// carries a trail.
		control.modes_bullets = new[] { Shot("bullet_P", "bullet", 150f, 0.5f, muzzle, hit), Shot("bullet_S", "bullet", 150f, 0.5f, muzzle, hit), Shot("bullet_A", "bullet", 150f, 0.5f, muzzle, hit), shot_R };
		control.modes_sounds = Clips("mode_shot", 4);
		control.P_sounds = Clips("P_shot", 3);
		control.A_sounds = Clips("A_shot", 3);
		control.throw_sound = Clip("throw");
		control.dead_sound = Clip("dead");
		control.foot_sounds = Clips("step", 4);
		var bomb = Engine.Prefab(Make("bomb"));
		Body(bomb);
		Box(bomb, 0.5f, 0.5f, 0.5f, false, true);
		var explosion = Engine.Prefab(Make("explosion"));
		explosion.tag = "boom";
		// The explosion is a kinematic trigger, an 8-unit cube centred on it and tagged "boom".
		Body(explosion, true);
		Box(explosion, 8f, 8f, 8f, true, true);
		bomb.AddComponent<Bomb>().explotion = explosion;
		control.bomb = bomb;

		// The main camera, kept at CameraControl's offset from the player and looking at it.
		var offset = new Vector3(70.7f, -73.8f, 94.5f);
		// With the player at the origin, the camera starts at (-70.7, 73.8, -94.5), and facing
		// along offset points it at the player.
		var main_camera = Make("main_camera", null, -offset.x, -offset.y, -offset.z);
		main_camera.tag = "MainCamera";
		main_camera.transform.forward = offset;
		// A 30-degree field of view makes each pixel tan(15°)/300 of a unit wide at one unit of
		// depth in the stub camera.
		main_camera.AddComponent<Camera>().fieldOfView = 30f;
		control.camera_control = main_camera.AddComponent<CameraControl>();
		control.camera_control.target = player.GetComponent<Rigidbody>();
		// Shake and Hit each play for 0.3 s and return to Idle.
		control.camera_control.animator = Animate(main_camera, new RuntimeAnimatorController("Idle").On("shake", "Shake").On("hit", "Hit").State("Shake", 0.3f, "Idle").State("Hit", 0.3f, "Idle"));

		// The menu, the transition and the music.
		var manager = Make("game_manager").AddComponent<GameManager>();
		manager.ui = Make("ui");
		manager.start_screen = Make("start_screen", manager.ui);
		manager.main_buttons = Make("main_buttons", manager.start_screen);
		// Play and Continue call the same PlayGame; only Continue is kept on the manager.
		Button(manager.main_buttons, "Play", manager.PlayGame);
		manager.continue_btn = Button(manager.main_buttons, "Continue", manager.PlayGame);
		Button(manager.main_buttons, "Restart", manager.Restart);
		Button(manager.main_buttons, "Credits", manager.ShowCredits);
		Button(manager.main_buttons, "Exit", manager.ExitGame);
		// The credits start hidden, with their Back button inside them.
		manager.credits = Hidden(Make("credits", manager.start_screen));
		Button(manager.credits, "Back", manager.HideCredits);
		// "play" starts trans_in, which after 0.5 s gives trans_on, a state with no entry that
		// then holds.
		manager.transition_animator = Animate(Make("transition", manager.ui), new RuntimeAnimatorController("trans_off").On("play", "trans_in").State("trans_in", 0.5f, "trans_on"));
		var sound = Make("sound_manager").AddComponent<SoundManager>();
		// All three sources share the sound manager's object; the boss theme is only a clip, with
		// no source of its own.
		sound.ambient_source = Source(sound.gameObject, "ambient");
		sound.music_source = Source(sound.gameObject, "music");
		sound.menu_source = Source(sound.gameObject, "menu_music");
		sound.boss_music = Clip("boss_theme");

		// A checkpoint, and the enemies near it.
		var fire = Make("fireplace", null, 60f, 0f, 20f);
		// A 4-unit trigger box at (60, 0, 20); its flame starts hidden.
		Box(fire, 4f, 4f, 4f, true);
		var fire_place = fire.AddComponent<FirePlace>();
		fire_place.flame = Hidden(Make("flame", fire));
		fire_place.enemies_nearby = Make("fire_enemies", null, 80f, 0f, 20f);
		// The group sits at (80, 0, 20), and this snowman sits at the group's own position.
		Snowman("snowman_idle", fire_place.enemies_nearby, 0f, 0f, snowman_table, particles).start_at_idle = true;

		// Snowmen: one behind the way in, a leader with its camera and followers, and one that
		// waits until the leader is gone.
		Snowman("snowman_back", null, 30f, -20f, snowman_table, particles).start_at_back = true;
		var leader = Snowman("snowman_leader", null, 130f, 0f, snowman_table, particles);
		// The leader's camera stands at (112, 8, -12) and looks at the leader at (130, 0, 0).
		leader.cinematic_camera = Cinematic("leader_camera", new Vector3(112f, 8f, -12f), leader.transform.position, main_camera);
		// Both followers share a name, so the status line lists that name twice.
		Snowman("snowman_follower", null, 160f, 20f, snowman_table, particles).leader = leader;
		Snowman("snowman_follower", null, 160f, -20f, snowman_table, particles).leader = leader;
		// The waiting snowman is given the leader's GameObject.
		Snowman("snowman_waiting", null, 190f, 0f, snowman_table, particles).init_object = leader.gameObject;

		// A gift box holding a power-up, a power-up of its own letter, a fence and the easter egg.
		var gift = Make("gift_box", null, 20f, 0f, 12f);
		var gift_box = gift.AddComponent<GiftBox>();
		gift_box.rigid_body = Body(gift);
		gift_box.box_collider = Box(gift, 3f, 3f, 3f);
		// Four parts sit at the corners (±0.8, 0, ±0.8), with x -0.8 first; the kinematic bodies
		// and the colliders line up with them by index.
		var gift_parts = new[] { -0.8f, 0.8f }.SelectMany(x => new[] { -0.8f, 0.8f }.Select(z => Make("gift_part", gift, x, 0f, z))).ToArray();
		gift_box.parts_rigidbodies = gift_parts.Select(p => Body(p, true)).ToArray();
		gift_box.parts_colliders = gift_parts.Select(p => Box(p, 1.2f, 1.2f, 1.2f)).ToArray();
		gift_box.letters = Make("letters", gift);
		// The power-up inside the box has no active letter set, while power_up_S has S.
		PowerUp("power_up", gift_box.letters, 0f, 0f);
		var power_up_S = PowerUp("power_up_S", null, 10f, -8f);
		power_up_S.active_letter = power_up_S.S;

		var fence = Make("fence", null, 270f, 0f, 0f);
		// A trigger 16 wide in z lies across the way at x 270, before the boss at 300.
		Box(fence, 2f, 5f, 16f, true);
		var block_fence = fence.AddComponent<BlockFence>();
		block_fence.audio_source = Source(fence, "fence_break");
		// Four kinematic parts at z -6, -2, 2 and 6, each 3 deep, together span z -7.5 to 7.5.
		block_fence.parts_rigidbodies = new[] { -6f, -2f, 2f, 6f }.Select(z => Make("fence_part", fence, 0f, 0f, z)).Select(p => { Box(p, 1f, 4f, 3f); return Body(p, true); }).ToArray();

		var egg = Make("easter_egg", null, 15f, 0f, 25f);
		Box(egg, 2f, 2f, 2f);
		var easter_egg = egg.AddComponent<EasterEgg>();
		easter_egg.alive_object = Make("egg_alive", egg);
		easter_egg.dead_object = Make("egg_dead", egg);

		// The boss, with its camera, health bar and win trigger, which the level waits on.
		var bar = Hidden(Make("boss_health", manager.ui));
		// The slide is made on a new GameObject rather than with Make, so it gets no position,
		// only the bar as its parent.
		var slide = new GameObject("health_slide").AddComponent<RectTransform>();
		slide.parent = bar.transform;
		var win = Make("boss_win");
		// The win object is the only entry the manager waits on, and the boss is given the same
		// object as its win_trigger.
		manager.boss_enemies = new[] { win };
		// The camera at (270, 12, -20) looks at (300, 4, 0), near the boss.
		var boss_camera = Cinematic("boss_camera", new Vector3(270f, 12f, -20f), new Vector3(300f, 4f, 0f), main_camera);
		var boss = Make(king_level ? "king" : "krampus", null, 300f, 0f, 0f);
		boss.AddComponent<AudioSource>();
		var dirt = Hidden(Make("dirt", boss));
		var model = Make(boss.name + "_model", boss);
		if (king_level)
		{
			// A turn of 270° about y makes forward (0, 0, 1) point along -x, back toward the way
			// in.
			boss.transform.rotation = Quaternion.Euler(new Vector3(0f, 270f, 0f));
			// The King has a box but no Rigidbody; Krampus below gets both.
			Box(boss, 8f, 10f, 8f);
			var king = boss.AddComponent<King>();
			king.look_transform = Make("king_look", boss).transform;
			// Tount sends TountEnd at 2.9 s of 3; Spawn sends SpawnSnowman at 1 s and SpawnEnd at
			// 1.9 s of 2; Jump sends GroundHit at 0.8 s of 1.5. An event fires in the frame whose
			// step crosses its time.
			king.animator = Animate(model, new RuntimeAnimatorController("Idle").On("tount", "Tount").On("spawn", "Spawn").On("right", "TurnRight").On("left", "TurnLeft").On("jump", "Jump").On("dead", "Dead")
				.State("Tount", 3f, "Idle", 2.9f, "TountEnd").State("Spawn", 2f, "Idle", 1f, "SpawnSnowman", 1.9f, "SpawnEnd")
				.State("TurnRight", 2f, "Idle").State("TurnLeft", 2f, "Idle").State("Jump", 1.5f, "Idle", 0.8f, "GroundHit"));
			// King_Actions is on the model with the Animator, so it receives those messages.
			model.AddComponent<King_Actions>().king = king;
			var spawned = Snowman("king_snowman", null, 285f, 20f, snowman_table, particles);
			spawned.start_at_idle = true;
			// The spawned snowman is built in the scene at (285, 0, 20) and then made a prefab, so
			// it is never run itself, only copied.
			king.snow_man_prefab = Engine.Prefab(spawned.gameObject);
			king.dirt_particles = dirt;
			king.cinematic_camera = boss_camera;
			king.win_trigger = win;
			king.Health_Bar = bar;
			king.health_slide = slide;
			king.ground_sound = Clip("ground_hit");
			king.spell_sound = Clip("spell");
		}
		else
		{
			boss.tag = "Krampus";
			Body(boss);
			Box(boss, 4f, 6f, 4f);
			var krampus = boss.AddComponent<Krampus>();
			// Jump, Area and Forward each send a hit event (at 0.8 s, 0.5 s and 0.5 s), then
			// JumpEnd at 1.4 s, before returning to Idle at 1.5 s.
			Animate(model, new RuntimeAnimatorController("Idle").On("fight", "Fight").On("idle", "Idle").On("run", "Run").On("jump", "Jump").On("area", "Area").On("forward", "Forward").On("dead", "Dead")
				.State("Fight", 3f, "Idle").State("Jump", 1.5f, "Idle", 0.8f, "JumpHit", 1.4f, "JumpEnd")
				.State("Area", 1.5f, "Idle", 0.5f, "AreaHit", 1.4f, "JumpEnd").State("Forward", 1.5f, "Idle", 0.5f, "ForwardHit", 1.4f, "JumpEnd"));
			model.AddComponent<KrampusActions>().krampus = krampus;
			// The area attack does not move (speed 0) and is a 16-unit cube; the fireball moves at
			// 40 and is 1 across.
			krampus.area_attack = Shot("area_attack", "krampus_bullet", 0f, 16f, muzzle, hit);
			krampus.forward_attack = Shot("fireball", "krampus_bullet", 40f, 1f, muzzle, hit);
			krampus.dirt_particles = dirt;
			krampus.cinematic_camera = boss_camera;
			krampus.win_trigger = win;
			krampus.Health_Bar = bar;
			krampus.health_slide = slide;
			krampus.ground_sound = Clip("ground_hit");
			krampus.fireball_sound = Clip("fireball");
			krampus.areaball_sound = Clip("area_ball");
		}
	}
}
