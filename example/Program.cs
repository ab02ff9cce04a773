// The start: does the host's part, as Unity and the game's scene would, and no more. It builds the scene with the
// game's own components and inspector values, then runs the stand-in host's loop on the input lines.
// `-batchmode` makes a server (Multiplayer's own check); `-port N` sets the server port (default 8000).
using System;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		// Build must run before Load: objects created while the host is not loaded stay asleep,
		// and Load then wakes them together, as a loaded scene would.
		Scene.Build(args);
		Host.Load();
		// Run never returns; the `quit` command shuts the scene down and ends the process.
		Host.Run(Console.In);
	}
}

public static class Scene
{
	public static LevelController Build(string[] args)
	{
		// The stand-in's physics has no contact response, so nothing would hold a player up.
		Physics.gravity = Vector3.zero;
		Material material = new Material(Shader.Find("Standard")) { name = "Default" };

		// One object carries the controller, networking and UI parts, and its tag is what a lookup
		// by tag finds.
		GameObject level = new GameObject("LevelControl", typeof(LevelController), typeof(Multiplayer), typeof(Server), typeof(Client), typeof(UIManager));
		level.tag = "LevelControl";
		LevelController levelControl = level.GetComponent<LevelController>();
		levelControl.Scene = new GameObject("Scene").transform;
		levelControl.Temporary = new GameObject("Temporary").transform;
		levelControl.PooledObjects = new GameObject("PooledObjects").transform;
		levelControl.CollidableLayers = 1;
		levelControl.StaticLayers = 0;
		levelControl.uiManager = level.GetComponent<UIManager>();
		levelControl.multiplayer = level.GetComponent<Multiplayer>();
		level.GetComponent<DeveloperTools>().DefaultMaterial = material;
		// Left disabled, Server and Client get only Awake when Load runs; OnEnable, Start and the
		// per-frame messages wait until they are enabled.
		level.GetComponent<Server>().enabled = false;
		level.GetComponent<Client>().enabled = false;

		GameObject mainCamera = new GameObject("Main Camera", typeof(Camera));
		mainCamera.tag = "MainCamera";
		mainCamera.transform.position = new Vector3(0f, 1f, -10f);
		levelControl.ReflectionCamera = new GameObject("Reflection Camera", typeof(Camera), typeof(RenderMirrored)).GetComponent<Camera>();
		levelControl.ReflectionCamera.GetComponent<RenderMirrored>().FlipHorizontally = true;
		levelControl.DistortionCamera = new GameObject("Distortion Camera", typeof(Camera)).GetComponent<Camera>();

		GameObject spawn = new GameObject("SpawnPoint");
		spawn.transform.SetParent(levelControl.Scene);
		spawn.transform.position = new Vector3(0f, 1f, 0f);
		// The wall's centre is at z 10, straight ahead of the spawn point at (0, 1, 0), and it
		// spans 8 by 4 by 1.
		Solid("Wall", new Vector3(0f, 1f, 10f), new Vector3(8f, 4f, 1f), material).transform.SetParent(levelControl.Scene);

		Multiplayer multiplayer = levelControl.multiplayer;
		multiplayer.HostIP = "127.0.0.1";
		multiplayer.ServerPort = 8000;
		multiplayer.ClientPort = 6000;
		// IndexOf gives -1 when the flag is absent, and the value must follow it: with args
		// `-batchmode -port 8100` the index is 1 and ServerPort becomes 8100, while a trailing
		// `-port` keeps 8000; a non-numeric value makes int.Parse throw.
		int port = Array.IndexOf(args, "-port");
		if (port >= 0 && port + 1 < args.Length) multiplayer.ServerPort = int.Parse(args[port + 1]);
		multiplayer.SpawnPoints = new Transform[] { spawn.transform };
		// Player and Prop register their objects as prefabs with the host, so the loop never runs
		// them; only copies made by Instantiate come alive.
		multiplayer.PlayerPrefab = Player(material);
		multiplayer.Spawnables = new NetworkObjectTypePair[]
		{
			new NetworkObjectTypePair { Typ = NetworkObjectType.PEASANT, obj = multiplayer.PlayerPrefab },
			new NetworkObjectTypePair { Typ = NetworkObjectType.PHYSICS_OBJECT, obj = Prop(material) }
		};

		// ObserverCam and Picker sit on an asset that the server holds, so they run only in copies
		// of it.
		GameObject observer = new GameObject("ObserverCam", typeof(ObserverCam), typeof(Picker));
		observer.GetComponent<Picker>().mat = material;
		Host.Prefab(observer);
		level.GetComponent<Server>().observerCam = observer;
		return levelControl;
	}

	static GameObject Solid(string name, Vector3 position, Vector3 size, Material material)
	{
		GameObject go = new GameObject(name, typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer));
		go.transform.position = position;
		go.GetComponent<BoxCollider>().size = size;
		go.GetComponent<MeshRenderer>().sharedMaterial = material;
		Vector3[] corners = new Vector3[8];
		// Bits 0, 1 and 2 of i pick the minus or plus half of size on x, y and z; for the wall (8,
		// 4, 1), i = 5 (binary 101) gives (4, -2, 0.5).
		for (int i = 0; i < 8; i++) corners[i] = Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
		// Only vertices are set, so the mesh holds the eight corners of the box and no triangles.
		go.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = corners };
		return go;
	}

	static GameObject Player(Material material)
	{
		GameObject player = Solid("Player", Vector3.zero, new Vector3(1f, 2f, 1f), material);
		Type[] parts = { typeof(Rigidbody), typeof(NetRates), typeof(HumanSync), typeof(PlayerData), typeof(PlayerController), typeof(HumanController), typeof(Health), typeof(DamageComponent), typeof(HumanPassiveEffects), typeof(MouseLook) };
		// The player is not live yet, so adding these gives no Awake; they wake only in live
		// copies.
		foreach (Type t in parts) player.AddComponent(t);
		player.GetComponent<Rigidbody>().useGravity = false;
		player.GetComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseX;
		GameObject head = new GameObject("Head", typeof(MouseLook));
		head.transform.SetParent(player.transform);
		head.transform.localPosition = new Vector3(0f, 0.8f, 0f);
		head.GetComponent<MouseLook>().axes = MouseLook.RotationAxes.MouseY;
		GameObject muzzle = new GameObject("Muzzle", typeof(InfantryWeapon));
		muzzle.transform.SetParent(head.transform);
		muzzle.transform.localPosition = new Vector3(0f, 0f, 1.5f);

		GameObject bullet = new GameObject("Bullet", typeof(Rigidbody), typeof(BoxCollider), typeof(Bullet));
		bullet.GetComponent<Rigidbody>().useGravity = false;
		bullet.GetComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
		// The bullet is made and marked as a prefab here, outside the player's tree, so every
		// player copy shares this one bullet asset.
		bullet.GetComponent<Bullet>().DirectDamage = 500f;
		Host.Prefab(bullet);

		PlayerController control = player.GetComponent<PlayerController>();
		control.playerData = player.GetComponent<PlayerData>();
		control.humanControl = player.GetComponent<HumanController>();
		control.NetSync = player.GetComponent<HumanSync>();
		control.enabled = false;
		HumanController human = player.GetComponent<HumanController>();
		human.pc = control;
		human.ForceSource = player.transform;
		human.CameraContainer = head.transform;
		human.MoveForce = new Vector3(20f, 20f, 20f);
		human.enabled = false;
		InfantryWeapon weapon = muzzle.GetComponent<InfantryWeapon>();
		weapon.bulletPrefab = bullet;
		weapon.bulletSpawn = muzzle.transform;
		weapon.playerControl = control;
		player.GetComponent<Health>().playerData = player.GetComponent<PlayerData>();
		player.GetComponent<DamageComponent>().HealthCore = player.GetComponent<Health>();
		// Marked last, after the wiring: Instantiate maps each reference into the copied tree
		// (head, muzzle, these components) to the copy's own part, while the bullet, outside the
		// tree, stays the same asset.
		Host.Prefab(player);
		return player;
	}

	static GameObject Prop(Material material)
	{
		GameObject prop = Solid("PhysicsProp", Vector3.zero, Vector3.one, material);
		prop.AddComponent<Rigidbody>().useGravity = false;
		prop.AddComponent<PhysicsPropSync>().IsPublicDomain = true;
		Host.Prefab(prop);
		return prop;
	}
}
