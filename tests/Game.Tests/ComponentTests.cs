/*
 * Unit tests for single game components and helper classes. Most tests follow the same order:
 * Host.Reset, build the objects and set their fields, Host.Load, step with Host.Frame, assert,
 * then Host.Shutdown. One test runs inside a World instead, and the FlatPolygon, Bounds2D and
 * NetworkLOD tests use no host at all. Expected values are worked out from the inputs, so changing
 * a setup number means changing its assertion too.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ComponentTests
{
	/// <summary>
	/// Compares vectors by the distance between them, with a 1e-3 tolerance, and prints both values
	/// when the check fails.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
	}

	/// <summary>
	/// Tagged MainCamera, the tag Unity uses for Camera.main; the yaw turns the camera about world
	/// y only.
	/// </summary>
	static Camera MainCamera(Vector3 position, float yaw)
	{
		GameObject cam = new GameObject("Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		cam.transform.position = position;
		cam.transform.eulerAngles = new Vector3(0f, yaw, 0f);
		return cam.GetComponent<Camera>();
	}

	// A flat mirror at the position, turned so that its mesh's upward normals face along the normal.
	static Transform Mirror(Vector3 position, Vector3 normal)
	{
		GameObject mirror = new GameObject("Mirror", typeof(MeshFilter));
		mirror.transform.position = position;
		mirror.transform.rotation = Quaternion.FromToRotation(Vector3.up, normal);
		// With the rotation above, these up normals point along the given normal in world space; a
		// forward normal, for example, turns up into (0, 0, 1).
		mirror.GetComponent<MeshFilter>().mesh.normals = new[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up };
		return mirror.transform;
	}

	// A world point's depth in the camera's view: -1 on the near plane, 1 on the far plane.
	static float Depth(Camera cam, Vector3 point)
	{
		Vector3 p = cam.worldToCameraMatrix.MultiplyPoint(point);
		Vector4 clip = cam.projectionMatrix * new Vector4(p.x, p.y, p.z, 1f);
		// Below -1 means nearer than the near plane, so the point is clipped; the assertions below
		// depend on this.
		return clip.z / clip.w;
	}

	static Rigidbody Body(string name, params Type[] parts)
	{
		// Parts must include Rigidbody, or body is null; gravity is off so only the component
		// under test changes the velocity.
		Rigidbody body = new GameObject(name, parts).GetComponent<Rigidbody>();
		body.useGravity = false;
		return body;
	}

	// The example's level, for components that look up the LevelControl object.
	static void Level()
	{
		Host.Reset();
		Scene.Build(new string[0]);
	}

	[Fact]
	public void MirrorCamerasTakeTheMirrorImageClipAtTheMirrorAndFlip()
	{
		// The camera at (1, 2, 0) is mirrored in the plane z = 5 to (1, 2, 10), and its forward
		// (sin 30°, 0, cos 30°) becomes (0.5, 0, -0.866). The near clip of 5.1 is just past the 5
		// m from that position to the mirror.
		Host.Reset();
		MainCamera(new Vector3(1f, 2f, 0f), 30f);
		// The mirror's mesh faces away from the player: the scripts turn its normal to their camera's side.
		Transform mirror = Mirror(new Vector3(0f, 0f, 5f), Vector3.forward);
		Camera reflection = new GameObject("Reflection", typeof(MirrorReflectionTransform)).GetComponent<Camera>();
		reflection.GetComponent<MirrorReflectionTransform>().Mirror = mirror;
		Camera clipped = new GameObject("Clipped", typeof(Camera), typeof(PlaneCameraClipping)).GetComponent<Camera>();
		clipped.GetComponent<PlaneCameraClipping>().Mirror = mirror;
		Camera plain = new GameObject("Plain", typeof(Camera)).GetComponent<Camera>();
		Camera flipped = new GameObject("Flipped", typeof(RenderMirrored)).GetComponent<Camera>();
		flipped.GetComponent<RenderMirrored>().FlipHorizontally = flipped.GetComponent<RenderMirrored>().FlipVertically = true;
		Host.Load();
		Host.Frame(0.02f);
		Near(new Vector3(1f, 2f, 10f), reflection.transform.position);
		// The player looks 30 degrees right of the mirror's normal: the image looks back 30 degrees left of it.
		Near(new Vector3(0.5f, 0f, -Mathf.Sqrt(0.75f)), reflection.transform.forward);
		Assert.Equal(5.1f, reflection.nearClipPlane, 3);
		// Near planes on the mirror: the reflection keeps the player's side, the clipped camera what lies beyond.
		Assert.Equal(-1f, Depth(reflection, new Vector3(3f, -1f, 5f)), 3);
		Assert.True(Depth(reflection, new Vector3(1f, 2f, 2f)) > -1f);
		Assert.True(Depth(reflection, new Vector3(1f, 2f, 7f)) < -1f);
		// The clipped camera is the reverse case: z = 3 lies before the mirror and is clipped,
		// while z = 8 beyond it is kept.
		Assert.Equal(-1f, Depth(clipped, new Vector3(2f, 1f, 5f)), 3);
		Assert.True(Depth(clipped, new Vector3(0f, 0f, 3f)) < -1f);
		Assert.True(Depth(clipped, new Vector3(0f, 0f, 8f)) > -1f);
		// The plain camera gives the unflipped projection for the same screen; flipping both ways
		// negates the x and y scale terms.
		Assert.Equal(-plain.projectionMatrix.m00, flipped.projectionMatrix.m00);
		Assert.Equal(-plain.projectionMatrix.m11, flipped.projectionMatrix.m11);
		Host.Shutdown();
	}

	[Fact]
	public void LevelReappliesTheMainFieldOfViewToItsCamerasWhenTheScreenSizeChanges()
	{
		using (World world = new World())
		{
			Camera reflection = world.Level.ReflectionCamera, distortion = world.Level.DistortionCamera;
			world.Frames(1);
			world.Level.MainCamera.fieldOfView = 75f;
			world.Frames(1);
			// Changing the main camera's field of view alone does not reach the reflection camera,
			// which still has 60.
			Assert.Equal(60f, reflection.fieldOfView);
			try
			{
				Screen.SetResolution(800, 600, false);
				world.Frames(1);
				Assert.Equal(75f, reflection.fieldOfView);
				Assert.Equal(75f, distortion.fieldOfView);
				// Both projections are rebuilt for the new aspect; the reflection's is flipped again.
				float width = 1f / (Mathf.Tan(37.5f * Mathf.Deg2Rad) * 800f / 600f);
				Assert.Equal(width, distortion.projectionMatrix.m00, 4);
				Assert.Equal(-width, reflection.projectionMatrix.m00, 4);
			}
			finally
			{
				// Puts the resolution back to 1280x720 even when an assertion fails.
				Screen.SetResolution(1280, 720, false);
			}
		}
	}

	[Fact]
	public void RatesMeasureVelocityAndDragHelpersSlowTheBodyAlongItsOwnAxes()
	{
		Level();
		Rigidbody dragged = Body("Dragged", typeof(Rigidbody), typeof(RelRates), typeof(SelectiveDrag));
		Rigidbody human = Body("Human", typeof(Rigidbody), typeof(NetRates), typeof(HumanPassiveEffects));
		// Both are turned 90 degrees, their forward along world x.
		foreach (Rigidbody body in new[] { dragged, human })
		{
			// Yawed 90°, so the body's forward is world x and the (2, 1, 0) velocity has 2 m/s
			// forward.
			body.transform.eulerAngles = new Vector3(0f, 90f, 0f);
			body.velocity = new Vector3(2f, 1f, 0f);
			body.freezeRotation = true;
		}
		SelectiveDrag drag = dragged.GetComponent<SelectiveDrag>();
		drag.Drag = new Vector3(0f, 0f, 5f);
		drag.AngularDrag = new Vector3(0.5f, 0f, 0f);
		dragged.angularVelocity = new Vector3(2f, 0f, 0f);
		NetRates rates = human.GetComponent<NetRates>();
		Host.Load();
		Host.Frame(0.02f);
		// NetRates samples only when UpdatePos is called, so the test calls it after each frame.
		rates.UpdatePos(human.position);
		Host.Frame(0.02f);
		rates.UpdatePos(human.position);
		// RelRates measured the last step; drag 5 x 2 m/s forward took 0.2 off.
		Near(new Vector3(2f, 1f, 0f), dragged.GetComponent<RelRates>().vel);
		Near(new Vector3(1.8f, 1f, 0f), dragged.velocity);
		Near(new Vector3(0.5f, 0f, 0f), dragged.angularVelocity);
		// HumanPassiveEffects' drag 10 x 2 m/s forward took 0.4 off, as NetRates measured.
		Near(new Vector3(1.6f, 1f, 0f), human.velocity);
		Near(new Vector3(1.6f, 1f, 0f), rates.vel);
		// A second sample in the same frame is ignored.
		human.transform.position += Vector3.right;
		// Moving 1 m without a new frame leaves the measured velocity unchanged.
		rates.UpdatePos(human.position);
		Near(new Vector3(1.6f, 1f, 0f), rates.vel);
		// After a reset against a reference away from the origin, a body at rest measures no velocity.
		Transform reference = new GameObject("Reference").transform;
		reference.position = new Vector3(0f, 0f, 5f);
		rates.RelativeTo = reference;
		human.velocity = Vector3.zero;
		rates.Reset();
		Host.Frame(0.02f);
		rates.UpdatePos(human.position);
		Near(Vector3.zero, rates.vel);
		Host.Shutdown();
	}

	[Fact]
	public void RatesWithoutPhysicsMeasureEachFrameAgainstTheirReference()
	{
		Level();
		Transform reference = new GameObject("Reference").transform;
		RelRates rates = new GameObject("Carried", typeof(RelRates)).GetComponent<RelRates>();
		rates.UsesPhysics = false;
		rates.RelativeTo = reference;
		Host.Load();
		Host.Frame(0.05f);
		rates.transform.position = new Vector3(0.1f, 0f, 0f);
		reference.position = new Vector3(0f, 0.05f, 0f);
		Host.Frame(0.05f);
		// The body moved 0.1 m in x and the reference 0.05 m up in 0.05 s: (0.1, -0.05) / 0.05 =
		// (2, -1).
		Near(new Vector3(2f, -1f, 0f), rates.vel);
		Host.Shutdown();
	}

	[Fact]
	public void BonusDragLastsOneStepAndANanVelocityAddsNoDrag()
	{
		Level();
		Rigidbody dragged = Body("Dragged", typeof(Rigidbody), typeof(RelRates), typeof(SelectiveDrag));
		Rigidbody human = Body("Human", typeof(Rigidbody), typeof(NetRates), typeof(HumanPassiveEffects));
		dragged.velocity = human.velocity = Vector3.forward;
		SelectiveDrag drag = dragged.GetComponent<SelectiveDrag>();
		drag.Drag = new Vector3(0f, 0f, 5f);
		Host.Load();
		Host.Frame(0.02f);
		// The human's NetRates never gets a sample from UpdatePos here, only this NaN, and his
		// velocity stays forward for all three frames.
		human.GetComponent<NetRates>().vel = new Vector3(float.NaN, 0f, 0f);
		// One frame later: (5 + 5) × 1 m/s × 0.02 s = 0.2, giving 0.8. The next frame uses Drag
		// alone: 5 × 0.8 × 0.02 = 0.08, giving 0.72. Drag itself stays (0, 0, 5).
		drag.ApplyBonusDrag(new Vector3(0f, 0f, 5f));
		Host.Frame(0.02f);
		// (5 + 5) x 1 m/s, then 5 x 0.8 m/s.
		Assert.Equal(0.8f, dragged.velocity.z, 4);
		Host.Frame(0.02f);
		Assert.Equal(0.72f, dragged.velocity.z, 4);
		Assert.Equal(new Vector3(0f, 0f, 5f), drag.Drag);
		Assert.Equal(Vector3.forward, human.velocity);
		Host.Shutdown();
	}

	[Fact]
	public void AutoLevelTurnsBackTheTwoAnglesOffItsAxis()
	{
		Host.Reset();
		Quaternion tilt = Quaternion.Euler(350f, 30f, 20f);
		Rigidbody[] bodies = new Rigidbody[3];
		AutoLevel.ChooseAxis[] axes = { AutoLevel.ChooseAxis.X, AutoLevel.ChooseAxis.Y, AutoLevel.ChooseAxis.Z };
		for (int i = 0; i < 3; i++)
		{
			bodies[i] = Body("Level " + axes[i], typeof(Rigidbody), typeof(AutoLevel));
			bodies[i].transform.rotation = tilt;
			bodies[i].GetComponent<AutoLevel>().Axis = axes[i];
			bodies[i].GetComponent<AutoLevel>().ForceScale = 2f;
		}
		Host.Load();
		Host.Frame(0.02f);
		// Torque 2 a degree in the body's frame (350 counts as -10), for one 0.02 s step of 1 kg.
		Vector3[] torques = { new Vector3(0f, -60f, -40f), new Vector3(20f, 0f, -40f), new Vector3(20f, -60f, 0f) };
		for (int i = 0; i < 3; i++) Near(tilt * torques[i] * 0.02f, bodies[i].angularVelocity);
		Host.Shutdown();
	}

	[Fact]
	public void TagForwardsDamageForceAndTorqueToItsHealthCoreUnlessItHasABody()
	{
		Host.Reset();
		Rigidbody core = Body("Core", typeof(Rigidbody), typeof(PlayerData), typeof(Health));
		Health health = core.GetComponent<Health>();
		health.playerData = core.GetComponent<PlayerData>();
		health.playerData.id = 5;
		GameObject arm = new GameObject("Arm", typeof(DamageComponent), typeof(TAG));
		arm.GetComponent<DamageComponent>().HealthCore = health;
		arm.GetComponent<DamageComponent>().DamageMultiplier = 2f;
		Rigidbody shield = Body("Shield", typeof(Rigidbody), typeof(DamageComponent), typeof(TAG));
		shield.GetComponent<DamageComponent>().HealthCore = health;
		Host.Load();
		Host.Frame(0.02f);
		TAG tag = arm.GetComponent<TAG>();
		// The arm has no body, so the damage goes to the core: 100 × multiplier 2 = 200.
		tag.Damage(3, 100f);
		Assert.Equal(Health.maxHealth - 200, health.health);
		// Cmp matches the health core's transform, not the object the TAG sits on.
		Assert.True(tag.Cmp(core.transform));
		Assert.False(tag.Cmp(arm.transform));
		tag.AddForce(new Vector3(0f, 10f, 0f));
		tag.AddTorque(new Vector3(0f, 0f, 5f));
		shield.GetComponent<TAG>().AddForce(new Vector3(10f, 0f, 0f));
		Host.Frame(0.02f);
		// Force 10 on 1 kg for 0.02 s gives 0.2 m/s, and torque 5 gives 0.1 rad/s. The shield has
		// its own body and takes its force itself, so the core gains no x velocity.
		Near(new Vector3(0f, 0.2f, 0f), core.velocity);
		Near(new Vector3(0f, 0f, 0.1f), core.angularVelocity);
		Near(new Vector3(0.2f, 0f, 0f), shield.velocity);
		Host.Shutdown();
	}

	[Fact]
	public void UpdateTagsAddsTheLayerAndTagNamesButNotTheDefaults()
	{
		Host.Reset();
		TAG water = new GameObject("Pool", typeof(TAG)).GetComponent<TAG>();
		water.gameObject.layer = 4;
		water.tag = "Player";
		water.TAGS.Add("Deep");
		TAG plain = new GameObject("Crate", typeof(TAG)).GetComponent<TAG>();
		Host.Load();
		// The second UpdateTags on the same object adds no duplicates.
		water.UpdateTags();
		plain.UpdateTags();
		water.UpdateTags();
		// Layer 4 is Unity's built-in Water layer; all names are lower-cased, the extra tag comes
		// first, then the layer, then the tag.
		Assert.Equal(new[] { "deep", "water", "player" }, water.TAGS);
		// Default layer and Untagged add nothing.
		Assert.Empty(plain.TAGS);
		Host.Shutdown();
	}

	[Fact]
	public void FlatPolygonFansItsPointsIntoAMeshFacingByItsWinding()
	{
		Vector2[] points = { new Vector2(0f, 0f), new Vector2(0f, 2f), new Vector2(1f, 3f), new Vector2(2f, 2f), new Vector2(2f, 0f) };
		FlatPolygon clockwise = new FlatPolygon(null, Matrix4x4.identity, 1f, Vector2.zero, points);
		FlatPolygon counter = new FlatPolygon { Clockwise = false, Depth = 1f };
		counter.FormMesh2D(points);
		// The points fan out from point 0: (0,1,2), (0,2,3), (0,3,4); the counter-clockwise
		// polygon lists the same triangles in reverse.
		Assert.Equal(new[] { 0, 1, 2, 0, 2, 3, 0, 3, 4 }, clockwise.mesh.triangles);
		Assert.Equal(new[] { 0, 4, 3, 0, 3, 2, 0, 2, 1 }, counter.mesh.triangles);
		// Clockwise faces a camera looking down +z.
		Assert.All(clockwise.mesh.normals, n => Assert.Equal(Vector3.back, n));
		Assert.All(counter.mesh.normals, n => Assert.Equal(Vector3.forward, n));
		// UV is the point over the bounds size: (1, 3) / (2, 3) = (0.5, 1).
		Assert.Equal(new Vector2(0.5f, 1f), clockwise.mesh.uv[2]);
		// Depth 1 puts the flat mesh at z = -1; the x and y extents are 0..2 and 0..3.
		Assert.Equal(new Bounds(new Vector3(1f, 1.5f, -1f), new Vector3(2f, 3f, 0f)), clockwise.mesh.bounds);
		// A copy keeps the winding and the depth.
		FlatPolygon copy = new FlatPolygon(counter);
		Assert.Equal(counter.mesh.triangles, copy.mesh.triangles);
		Assert.Equal(counter.mesh.bounds, copy.mesh.bounds);
		// Two points make no mesh.
		Assert.Null(new FlatPolygon(null, Matrix4x4.identity, 0f, Vector2.zero, new[] { Vector2.zero, Vector2.one }).mesh);
	}

	[Fact]
	public void Bounds2DGrowsAroundItsPointsAndContainsOnlyItsInside()
	{
		Bounds2D box = new Bounds2D();
		box.Add(new Vector2(1f, 2f));
		box.Add(new Vector2(-3f, 4f));
		box.Add(new Vector2(0f, -1f));
		// x runs -3..1 and y -1..4, so the centre is (-1, 1.5) and the size, which GetAspect
		// returns, is (4, 5).
		Assert.Equal(new Vector2(-1f, 1.5f), box.GetCenter());
		Assert.Equal(new Vector2(4f, 5f), box.GetAspect());
		Assert.True(box.Contains(Vector2.zero));
		// (1, 0) lies on the right edge, and edges count as outside.
		Assert.False(box.Contains(new Vector2(1f, 0f)));
		box.Reset();
		Assert.False(box.Contains(Vector2.zero));
	}

	[Fact]
	public void InstanceMaterialScalesAndTintsItsOwnCopyAndABillboardFacesTheCamera()
	{
		Host.Reset();
		MainCamera(new Vector3(3f, 4f, 5f), 0f);
		Transform board = new GameObject("Board", typeof(Billboard)).transform;
		Material shared = new Material(Shader.Find("Standard"));
		shared.SetFloat("_Shininess", 0f);
		shared.SetTextureScale("_BumpMap", Vector2.one);
		GameObject wall = new GameObject("Wall", typeof(MeshRenderer), typeof(InstanceMaterial));
		wall.GetComponent<MeshRenderer>().sharedMaterial = shared;
		wall.transform.localScale = new Vector3(2f, 3f, 1f);
		InstanceMaterial look = wall.GetComponent<InstanceMaterial>();
		look.AllScale = new Vector2(1f, 0.5f);
		look.color = Color.red;
		look.Shininess = 0.7f;
		look.KeepTheSameOffset = look.StayTheSameSize = true;
		Host.Load();
		Host.Frame(0.02f);
		// The billboard at the origin points its forward at the camera, along (3, 4, 5).
		Near(new Vector3(3f, 4f, 5f).normalized, board.forward);
		Material own = wall.GetComponent<MeshRenderer>().sharedMaterial;
		// The renderer gets its own copy of the material, and the shared one keeps white.
		Assert.NotSame(shared, own);
		Assert.Equal(Color.white, shared.color);
		Assert.Equal(Color.red, own.color);
		Assert.Equal(Color.red, own.GetColor("_TintColor"));
		Assert.Equal(0.7f, own.GetFloat("_Shininess"));
		// Only properties the shared material already had are set; _Parallax was never defined on
		// it.
		Assert.False(own.HasProperty("_Parallax"));
		foreach (string texture in new[] { "_MainTex", "_BumpMap" })
		{
			// AllScale (1, 0.5) times the object's x and y scale (2, 3) gives (2, 1.5); the offset
			// is minus half of that.
			Assert.Equal(new Vector2(2f, 1.5f), own.GetTextureScale(texture));
			Assert.Equal(new Vector2(-1f, -0.75f), own.GetTextureOffset(texture));
		}
		wall.transform.localScale = new Vector3(4f, 3f, 1f);
		Host.Frame(0.02f);
		// Scale is recomputed each frame, so x = 4 doubles the x tiling.
		Assert.Equal(new Vector2(4f, 1.5f), own.GetTextureScale("_MainTex"));
		Host.Shutdown();
	}

	[Fact]
	public void InstanceMaterialScalesEachTextureOfItsOwnOverXAndZ()
	{
		Host.Reset();
		Material shared = new Material(Shader.Find("Standard"));
		shared.SetTextureScale("_DecalTex", Vector2.one);
		GameObject floor = new GameObject("Floor", typeof(MeshRenderer), typeof(InstanceMaterial));
		floor.GetComponent<MeshRenderer>().sharedMaterial = shared;
		floor.transform.localScale = new Vector3(2f, 5f, 3f);
		InstanceMaterial look = floor.GetComponent<InstanceMaterial>();
		look.ScaleIndividualy = true;
		look.MainScale = new Vector2(2f, 1f);
		look.DecalScale = new Vector2(1f, 3f);
		Host.Load();
		Host.Frame(0.02f);
		Material own = floor.GetComponent<MeshRenderer>().sharedMaterial;
		// ScaleIndividualy uses the object's x and z scale (2, 3): MainScale (2, 1) gives (4, 3),
		// and DecalScale (1, 3) gives (2, 9).
		Assert.Equal(new Vector2(4f, 3f), own.GetTextureScale("_MainTex"));
		Assert.Equal(new Vector2(2f, 9f), own.GetTextureScale("_DecalTex"));
		Assert.False(own.HasProperty("_BumpMap"));
		Host.Shutdown();
	}

	[Fact]
	public void NetworkLodPicksTheNearestLevelThatReachesThePlayer()
	{
		Host.Reset();
		Transform prop = new GameObject("Prop").transform, player = new GameObject("Player").transform;
		NetworkLOD.LODLevel near = new NetworkLOD.LODLevel { MaxDistance = 10f }, far = new NetworkLOD.LODLevel { MaxDistance = 50f }, rest = new NetworkLOD.LODLevel();
		// The levels are given out of order. rest has no MaxDistance set, yet it is picked only
		// when the player is beyond both other limits.
		NetworkLOD lod = new NetworkLOD { levels = new[] { far, rest, near } };
		lod.Init(prop, player);
		Assert.Same(near, lod.CurrentLod);
		// At 30 m, 10 < 30 ≤ 50 picks far; at 5 m, near; at 100 m, rest.
		foreach ((Vector3 at, NetworkLOD.LODLevel level) in new[] { (new Vector3(30f, 0f, 0f), far), (new Vector3(0f, 0f, 5f), near), (new Vector3(0f, 100f, 0f), rest) })
		{
			player.position = at;
			lod.Update();
			Assert.Same(level, lod.CurrentLod);
		}
	}

	[Fact]
	public void PhysicsPropManagerBuildsAnEmptyPoolForEachPropTypeEachTimeItsSceneLoads()
	{
		// PrefabPool is static, so each load is compared with the array from before it.
		object before = PhysicsPropManager.PrefabPool;
		for (int load = 0; load < 2; load++)
		{
			Host.Reset();
			GameObject sphere = new GameObject("Sphere"), box = new GameObject("Box");
			Host.Prefab(sphere);
			Host.Prefab(box);
			PhysicsPropManager manager = new GameObject("Props", typeof(PhysicsPropManager)).GetComponent<PhysicsPropManager>();
			manager.Spawnables = new[]
			{
				new PhysicsPropManager.PropTypePair { Typ = PhysicsPropType.SPHERE, obj = sphere },
				new PhysicsPropManager.PropTypePair { Typ = PhysicsPropType.BOX, obj = box }
			};
			Host.Load();
			Host.Frame(0.02f);
			Assert.NotSame(before, PhysicsPropManager.PrefabPool);
			before = PhysicsPropManager.PrefabPool;
			Assert.Equal(2, PhysicsPropManager.PrefabPool.Length);
			// One pool per prop type, each starting empty.
			Assert.All(PhysicsPropManager.PrefabPool, Assert.Empty);
			Host.Shutdown();
		}
	}

	[Fact]
	public void ButtonLogsItsNameWhenSelected()
	{
		Host.Reset();
		UIElement button = new GameObject("Play", typeof(UIButton)).GetComponent<UIElement>();
		Host.Load();
		Host.Frame(0.02f);
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		// Console output is captured and restored in finally, so a failing OnSelect cannot leave
		// it redirected.
		Console.SetOut(output);
		try
		{
			button.OnSelect();
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Equal("Play" + Environment.NewLine, output.ToString());
		Host.Shutdown();
	}
}
