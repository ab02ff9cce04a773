using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests
{
	// Spawned as the client does on SPAWN_PLAYER: through the main-thread dispatcher, at the spawn point.
	static GameObject Spawn(World world, long id)
	{
		// The player's one object gets id * 10 and is looked up by that id after the frame that
		// runs the spawn.
		world.Net.client.SpawnPlayer(id, new long[] { id * 10 });
		world.Frames(1);
		return NetData.GetObjFromID(id * 10).obj;
	}

	static Bullet Shoot(GameObject prefab, int shooter, Vector3 at)
	{
		Bullet bullet = GameObject.Instantiate(prefab, at, Quaternion.identity).GetComponent<Bullet>();
		// Set before any frame runs, so the bullet's first collision already knows its shooter.
		bullet.Shooter = shooter;
		return bullet;
	}

	static void RightClick(World world)
	{
		Host.Command("mouse 1 1");
		world.Frames(2);
		Host.Command("mouse 1 0");
	}

	static TextMesh Panel(World world)
	{
		// Null when no debug panel is shown.
		return world.Level.Temporary.GetComponentsInChildren<TextMesh>().FirstOrDefault(t => t.text != null && t.text.StartsWith("Name: "));
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
	}

	[Fact]
	public void OwnPlayerTakesTheCameraTurnsWithTheMouseAndIsPushedByTheMovementAxes()
	{
		using (World world = new World())
		{
			// This makes player 7 the own one; player 8 must stay untouched by input.
			world.Net.client.MyPlayerID = 7;
			GameObject mine = Spawn(world, 7), other = Spawn(world, 8);
			Transform head = mine.GetComponent<HumanController>().CameraContainer;
			Assert.Same(head, world.Level.MainCameraTransform.parent);
			Host.Command("axis Mouse X 90");
			Host.Command("axis Mouse Y 30");
			world.Frames(1);
			Host.Command("axis Mouse X 0");
			Host.Command("axis Mouse Y 0");
			// The body turns 90 degrees right, the head looks 30 degrees up, and the camera with it.
			Near(new Vector3(Mathf.Sqrt(0.75f), 0.5f, 0f), world.Level.MainCameraTransform.forward);
			// Horizontal 1 is local x, now world -z. Vertical -1 is local -z, now world -x. Jump
			// 0.5 is up. Together: (-20, 10, -20) x 0.02.
			Host.Command("axis Horizontal Movement 1");
			Host.Command("axis Jump 0.5");
			Host.Command("axis Vertical Movement -1");
			world.Frames(1);
			// MoveForce (20, 20, 20) scaled by the axes in the turned body's frame, for one 0.02 s step of 1 kg.
			Near(new Vector3(-0.4f, 0.2f, -0.4f), mine.GetComponent<Rigidbody>().velocity);
			Assert.Equal(Quaternion.identity, other.transform.rotation);
			Assert.Equal(Quaternion.identity, other.GetComponent<HumanController>().CameraContainer.localRotation);
			Assert.Equal(Vector3.zero, other.GetComponent<Rigidbody>().velocity);
		}
	}

	[Fact]
	public void LeftMouseFiresAtTheRefireTimeAndHitsTakeHealthUntilTheTargetRespawns()
	{
		using (World world = new World())
		{
			world.Net.client.MyPlayerID = 7;
			GameObject mine = Spawn(world, 7), target = Spawn(world, 8);
			target.transform.position = new Vector3(0f, 1f, 5f);
			target.GetComponent<DamageComponent>().DamageMultiplier = 2f;
			Health health = target.GetComponent<Health>();
			Stopwatch clock = Stopwatch.StartNew();
			Host.Command("mouse 0 1");
			world.Frames(5);
			// One bullet of 500 damage, doubled; the next round waits for the refire time.
			Assert.Equal(1000, health.health);
			// The second hit takes the remaining 1000, so the target respawns at full health at
			// (0, 1, 0).
			Assert.True(world.Until(() => health.health != 1000));
			// Refire is paced in real seconds, so the wall clock since the first shot must cover
			// it.
			Assert.True(clock.Elapsed.TotalSeconds >= mine.GetComponentsInChildren<InfantryWeapon>()[0].RefireTime);
			Assert.Equal(Health.maxHealth, health.health);
			Assert.Equal(new Vector3(0f, 1f, 0f), target.transform.position);
		}
	}

	[Fact]
	public void OwnShotsDoNoDamageAndAShootersBulletPassesThroughHim()
	{
		using (World world = new World())
		{
			GameObject player = Spawn(world, 8);
			GameObject prefab = player.GetComponentsInChildren<InfantryWeapon>()[0].bulletPrefab;
			Health health = player.GetComponent<Health>();
			// Damage from the player's own id 8 takes nothing.
			player.GetComponent<DamageComponent>().Damage(8, 500f);
			Assert.Equal(Health.maxHealth, health.health);
			Bullet own = Shoot(prefab, 8, new Vector3(0f, 0.3f, 0f));
			Bullet others = Shoot(prefab, 3, new Vector3(0f, 1.7f, 0f));
			Bullet wall = Shoot(prefab, 8, new Vector3(0f, 1f, 9.5f));
			world.Frames(1);
			// Destroyed objects compare false. The own bullet passes through its shooter; the
			// other shooter's bullet and the wall stop theirs.
			Assert.True(own);
			Assert.False(others);
			Assert.False(wall);
			// Only the bullet from shooter 3 hit, taking 500 off.
			Assert.Equal(Health.maxHealth - 500, health.health);
			// Without respawn, health is reset where the player stands.
			health.CanRespawn = false;
			player.transform.position = new Vector3(3f, 1f, 0f);
			// 1500 is exactly what remains, which brings health to 0.
			player.GetComponent<DamageComponent>().Damage(3, 1500f);
			Assert.Equal(Health.maxHealth, health.health);
			Assert.Equal(new Vector3(3f, 1f, 0f), player.transform.position);
		}
	}

	[Fact]
	public void ServerObserverCameraFliesAndItsPickerOutlinesTheWallInView()
	{
		using (World world = new World())
		{
			world.Key("LeftArrow");
			world.Frames(1);
			// The observer starts at (0, 1, -10), looking along +z at the wall.
			Transform cam = world.Level.MainCameraTransform.parent;
			LineRenderer[] lines = world.Level.Temporary.GetComponentsInChildren<LineRenderer>();
			Assert.Equal(15, lines.Length);
			// The wall's bounds: centre (0, 1, 10), size (8, 4, 1); each of the 12 lines is a distinct edge.
			Vector3 lo = new Vector3(-4f, -1f, 9.5f), hi = new Vector3(4f, 3f, 10.5f);
			foreach (LineRenderer edge in lines.Take(12))
			{
				Vector3 a = edge.GetPosition(0), b = edge.GetPosition(1);
				for (int i = 0; i < 3; i++)
				{
					Assert.Contains(a[i], new[] { lo[i], hi[i] });
					Assert.Contains(b[i], new[] { lo[i], hi[i] });
				}
				Assert.Equal(1, Enumerable.Range(0, 3).Count(i => a[i] != b[i]));
			}
			// No two edges share an endpoint sum, that is, a midpoint.
			Assert.Equal(12, lines.Take(12).Select(l => l.GetPosition(0) + l.GetPosition(1)).Distinct().Count());
			// The forward axis: from the centre, as long as the half-diagonal (4.5).
			Near(new Vector3(0f, 1f, 14.5f), lines[12].GetPosition(1));
			Host.Command("axis Mouse X 50");
			Host.Command("axis Vertical Movement 1");
			world.Frames(1);
			// Turned 5 degrees, then 100 units a second for 0.02 s.
			Near(new Vector3(0f, 1f, -10f) + 2f * new Vector3(Mathf.Sin(5f * Mathf.Deg2Rad), 0f, Mathf.Cos(5f * Mathf.Deg2Rad)), cam.position);
			world.Key("P");
			Assert.All(lines, l => Assert.False(l.enabled));
			world.Key("P");
			Assert.All(lines, l => Assert.True(l.enabled));
		}
	}

	[Fact]
	public void ObserverCameraSprintsScrollsToItsSpeedLimitAndRolls()
	{
		using (World world = new World())
		{
			world.Key("LeftArrow");
			Transform cam = world.Level.MainCameraTransform.parent;
			Host.Command("axis Vertical Movement 1");
			Host.Command("axis Sprint 1");
			// 250 x 1.02 x 0.02 s = 5.1 from the start at z -10.
			world.Frames(1);
			// Sprint: 250 x (1 + 0.02 s held) units a second.
			Assert.Equal(-10f + 5.1f, cam.position.z, 3);
			Host.Command("axis Sprint 0");
			Host.Command("axis Mouse ScrollWheel 10");
			// 100 x 2 x 0.02 s = 4.
			world.Frames(1);
			// The wheel adds a tenth of itself to the speed factor (x2), which stops at 4.
			Assert.Equal(-4.9f + 4f, cam.position.z, 3);
			Host.Command("axis Mouse ScrollWheel 100");
			world.Frames(1);
			// Another tenth of 100 would make 12, but the factor is held at 4: 100 x 4 x 0.02 = 8.
			Assert.Equal(-0.9f + 8f, cam.position.z, 3);
			Host.Command("axis Mouse ScrollWheel 0");
			Host.Command("axis Vertical Movement 0");
			world.Key("Minus");
			// Minus rolls 15 degrees one way, read as 345; two presses of Equals bring it to 15.
			Assert.Equal(345f, cam.eulerAngles.z, 2);
			world.Key("Equals");
			world.Key("Equals");
			Assert.Equal(15f, cam.eulerAngles.z, 2);
		}
	}

	[Fact]
	public void RightClickPushesOnlyADamageableBodyAwayFromTheCamera()
	{
		using (World world = new World())
		{
			world.Key("LeftArrow");
			GameObject crate = new GameObject("Crate", typeof(BoxCollider), typeof(Rigidbody), typeof(Health), typeof(DamageComponent));
			// Its box sits on the line of sight at (0, 1, 0); its body is off it.
			crate.transform.position = new Vector3(1f, 2f, 0f);
			crate.GetComponent<BoxCollider>().center = new Vector3(-1f, -1f, 0f);
			GameObject plain = new GameObject("Plain", typeof(BoxCollider), typeof(Rigidbody));
			plain.transform.position = new Vector3(0f, 1f, -5f);
			// The plain box sits on the line of sight in front of the crate. It has no Health and
			// is not pushed, and neither is the crate behind it.
			RightClick(world);
			Assert.Equal(Vector3.zero, plain.GetComponent<Rigidbody>().velocity);
			Assert.Equal(Vector3.zero, crate.GetComponent<Rigidbody>().velocity);
			plain.transform.position = new Vector3(5f, 1f, -5f);
			// The push points from the camera to the crate's body at (1, 2, 0), not to its hit
			// box: (1, 1, 10).
			RightClick(world);
			// 10000 N on 1 kg for a 0.02 s step, away from the camera (0, 1, -10).
			Near(new Vector3(1f, 1f, 10f).normalized * 200f, crate.GetComponent<Rigidbody>().velocity);
		}
	}

	[Fact]
	public void SlashTogglesADebugPanelShowingTheDataOfTheObjectInView()
	{
		using (World world = new World())
		{
			GameObject player = Spawn(world, 8);
			player.AddComponent<RelRates>();
			player.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 1f);
			world.Frames(2);
			world.Key("Slash");
			world.Frames(1);
			Transform t = player.transform;
			Assert.Equal(new[]
			{
				"Name: Player(Clone)", "Health: 2000", "Position: " + t.position, "Rotation: " + t.rotation, "Local Position: " + t.localPosition,
				"Local Rotation: " + t.localRotation, "Velocity: (0.00, 0.00, 1.00)", "Material: Default", "Shader: Standard", "Layer: Default", "Verticies: 8"
			}, Panel(world).text.Split('\n'));
			// The panel stays at the point the view hit: the player's front face, as he moves.
			Near(t.position + new Vector3(0f, 0f, -0.5f), Panel(world).transform.position);
			world.Key("Slash");
			// A second Slash hides the panel, and a third shows it anew.
			Assert.Null(Panel(world));
			world.Key("Slash");
			Assert.StartsWith("Name: Player(Clone)\n", Panel(world).text);
		}
	}
}
