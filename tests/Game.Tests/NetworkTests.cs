/*
 * Exercises the example's networking end to end. Each test loads the scene in this process through
 * World, starts the example as one or two Peer processes, and joins them as server or client by
 * sending arrow keys. It then waits on frames or on log files until the expected players, props or
 * log lines appear. Players reads the peasant root objects whose synced object exists, so it
 * counts only players that have finished spawning. The last two tests start no other process: one
 * calls a private update method by reflection, and one uses the update queue alone.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using LiteNetLib.Utils;
using UnityEngine;
using Xunit;

public class NetworkTests
{
	/// <summary>
	/// Entries whose netSync is still null are skipped. The array is rebuilt on each call, which is
	/// why the tests call it inside their wait conditions.
	/// </summary>
	static PlayerData[] Players()
	{
		return NetData.RootObjects[(int)NetworkObjectType.PEASANT].Values.Where(r => r.netSync != null).Select(r => r.netSync.GetComponent<PlayerData>()).ToArray();
	}

	// The example as a server in another process, with this process's scene joined to it as a client
	// (the keys are pressed before the server has answered).
	static Peer JoinServer(World world, params string[] keys)
	{
		Peer server = new Peer(world.Port, true);
		return server.Check(() =>
		{
			// Waiting for the other process to log its open socket means the client started below
			// has a port to connect to.
			Assert.True(server.Logged("Server socket open"));
			// RightArrow makes this scene a client. Each key runs one frame, so the extra keys are
			// pressed before any answer can arrive.
			world.Key("RightArrow");
			foreach (string key in keys) world.Key(key);
			Assert.True(world.Until(() => Players().Any(p => p.IsMine)));
		});
	}

	// This process's scene as the server, with the example joined to it as a client in another process.
	static Peer JoinClient(World world)
	{
		// LeftArrow makes this scene the server before the client process starts, so its socket is
		// already open.
		world.Key("LeftArrow");
		Peer client = new Peer(world.Port, false);
		return client.Check(() =>
		{
			client.Send("RightArrow");
			// Once the client logs its assigned id, the server here should hold exactly one
			// spawned player.
			Assert.True(client.Logged("has been assigned to me!"));
			Assert.True(world.Until(() => Players().Length == 1));
		});
	}

	// Another client joins the same server, as another process.
	static Peer JoinOther(World world)
	{
		Peer other = new Peer(world.Port, false);
		return other.Check(() =>
		{
			other.Send("RightArrow");
			// With this scene as a client, a count of two means both its own player and the
			// newcomer have spawned.
			Assert.True(world.Until(() => Players().Length == 2));
		});
	}

	[Fact]
	public void JoinGetsAnIdAndSpawnsItsOwnControllablePlayer()
	{
		// Console output is captured for the whole test, so an exception printed after key 1 can
		// still be found once the scene is disposed. The finally restores it even when an
		// assertion fails.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			using (World world = new World())
			using (Peer server = JoinServer(world, "1"))
			{
				// Single also asserts that exactly one player here is this client's own.
				PlayerData mine = Players().Single(p => p.IsMine);
				Assert.True(world.Net.IsConnected);
				Assert.Equal(world.Net.client.MyPlayerID, mine.id);
				Assert.True(mine.playerControl.enabled);
				Assert.True(world.Logged("Player id " + mine.id + " has been assigned to me!"));
				Assert.True(server.Logged("follow up connection event received"));
			}
		}
		finally
		{
			Console.SetOut(console);
		}
		// Key 1 before the server answered sent nothing and threw nothing.
		Assert.DoesNotContain("NullReferenceException", output.ToString());
	}

	[Fact]
	public void OthersSeeAJoinAtTheSpawnPoint()
	{
		using (World world = new World())
		using (Peer server = JoinServer(world))
		using (Peer other = JoinOther(world))
		{
			// The other process's player is the only one not IsMine, and on this client its
			// control stays disabled.
			PlayerData joined = Players().Single(p => !p.IsMine);
			Assert.False(joined.playerControl.enabled);
			Assert.Equal(world.Net.SpawnPoints[0].position, joined.transform.position);
			Assert.True(world.Logged("Spawn complete for id " + joined.id));
		}
	}

	[Fact]
	public void StateOfAMovingPlayerReachesTheOtherClients()
	{
		using (World world = new World())
		using (Peer server = JoinServer(world))
		using (Peer other = JoinOther(world))
		{
			Transform copy = Players().Single(p => !p.IsMine).transform;
			// The other client gets a forward axis. Its copy here can pass z 2 only through state
			// relayed by the server, within Until's 15 seconds.
			other.Send("axis Vertical Movement 1");
			Assert.True(world.Until(() => copy.position.z > 2f));
			Assert.True(server.Logged("Got state from"));
		}
	}

	[Fact]
	public void TextGoesBothWays()
	{
		using (World world = new World())
		using (Peer client = JoinClient(world))
		{
			// Key 1 on the client greets this server. Key 1 here answers with the client's id,
			// read from the only spawned player.
			client.Send("1");
			Assert.True(world.Logged("Hello Server!"));
			long id = Players()[0].id;
			world.Key("1");
			Assert.True(client.Logged("Hello Client " + id + "!"));
		}
	}

	[Fact]
	public void ServerDropsAQuittingClientAndItsPlayer()
	{
		using (World world = new World())
		using (Peer client = JoinClient(world))
		{
			PlayerData player = Players()[0];
			// Quit sends "quit" and waits up to ten seconds for the process to exit.
			client.Quit();
			Assert.True(world.Logged("remote client " + player.id + " disconnected"));
			string log = world.Log("ALL.log");
			Assert.Contains("Reason for disconnect: ", log);
			Assert.Contains("Removed connection " + player.id, log);
			// A destroyed Unity object converts to false, so this checks that the player's object
			// is gone.
			Assert.False(player);
			// The server's private ConnectedPeers dictionary is read by reflection and must hold
			// no entries.
			Assert.Empty((IDictionary)typeof(Server).GetField("ConnectedPeers", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(world.Net.server));
		}
	}

	[Fact]
	public void ClientWhoseServerQuitsIsNoLongerConnected()
	{
		using (World world = new World())
		using (Peer server = JoinServer(world))
		{
			server.Quit();
			Assert.True(world.Until(() => !world.Net.IsConnected));
		}
	}

	[Fact]
	public void SpawnObjectSpawnsOnTheServerAndEachClient()
	{
		using (World world = new World())
		using (Peer client = JoinClient(world))
		{
			world.Net.server.SendSpawnObject(-1, NetworkObjectType.PHYSICS_OBJECT, (byte)PhysicsPropType.SPHERE);
			NetRootObjData prop = null;
			// Waits until the prop's synced object exists, keeping the entry in prop for the
			// checks below. Single also requires it to be the only physics object.
			Assert.True(world.Until(() => (prop = NetData.RootObjects[(int)NetworkObjectType.PHYSICS_OBJECT].Values.Single()).netSync != null));
			Assert.Equal(PhysicsPropType.SPHERE, ((PhysicsPropSync)prop.netSync).propType);
			// The server's own copy reads the message past its type byte and no further: type, owner, ids, prop type.
			Assert.True(world.Logged("Queueing SpawnSingleAction package size " + (1 + 8 + 4 + 8 + 1)));
			Assert.True(client.Logged("ID " + prop.ObjIDs[0] + " registered"));
			// The server's own prop is sent to its only client, though no other client relays updates.
			Assert.True(client.Logged("message STATE_UPDATE"));
		}
	}

	[Fact]
	public void ServerConnectWaitsForTheConnectionAndReturnsItsId()
	{
		using (World world = new World())
		{
			// The listener takes a port 20000 above the scene's, for example 23456 becomes 43456,
			// so it does not clash with the server socket that LeftArrow opens here.
			world.Net.ClientPort = world.Port + 20000;
			world.Key("LeftArrow");
			using (Peer listener = new Peer(world.Net.ClientPort, true))
			{
				Assert.True(listener.Logged("Server socket open"));
				// A positive result is taken as the id of the new connection.
				Assert.True(world.Net.server.Connect("127.0.0.1") > 0);
				Assert.True(listener.Logged("Player connected"));
			}
		}
	}

	[Fact]
	public void ServerObjectUpdatesStartWithTheObjectIdAsTheClientReadsThem()
	{
		using (World world = new World())
		{
			world.Key("LeftArrow");
			world.Net.server.SendSpawnObject(-1, NetworkObjectType.PHYSICS_OBJECT, 0);
			// One frame lets the spawned prop register among this server's own root objects.
			world.Frames(1);
			NetRootObjData prop = NetData.MyRootObjects[(int)NetworkObjectType.PHYSICS_OBJECT].Values.Single();
			ServerStateUpdateQueue_WithID_WithType queue = null;
			// Invoke writes by-reference arguments back into args, so the filled queue is read
			// from args[2] and not from queue.
			object[] args = { 7L, NetworkObjectType.PHYSICS_OBJECT, queue };
			typeof(Server).GetMethod("GenerateServerObjectUpdates", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(world.Net.server, args);
			byte[] update = ((ServerStateUpdateQueue_WithID_WithType)args[2]).Get(prop.ObjIDs[0]);
			// The first eight bytes of the update are the object id.
			Assert.Equal(prop.ObjIDs[0], BitConverter.ToInt64(update, 0));

			NetDataWriter message = new NetDataWriter();
			// The message is built the way the client reads it: for each object type in enum
			// order, a short count, followed by the update only for the physics type.
			foreach (NetworkObjectType typ in Enum.GetValues(typeof(NetworkObjectType)))
			{
				message.Put((short)(typ == NetworkObjectType.PHYSICS_OBJECT ? 1 : 0));
				if (typ == NetworkObjectType.PHYSICS_OBJECT) message.Put(update);
			}
			NetDataReader reader = new NetDataReader(message.Data);
			reader.SetPositionAsStart(message.Length);
			world.Net.client.HandleStateUpdate(ref reader);
			// No bytes left means the client consumed exactly what the server wrote.
			Assert.Equal(0, reader.AvailableBytes);
		}
	}

	[Fact]
	public void StateUpdateQueueKeepsTheLatestUpdateAnObjectAndForgetsAPlayer()
	{
		ServerStateUpdateQueue queue = new ServerStateUpdateQueue();
		// Later updates for the same player, type and object replace earlier ones. Object 10 of
		// player 1 ends with {2}, and player 1 holds two objects, 10 and 11.
		queue.ReplaceUpdates_ForId_WithType_AndObjId(1, NetworkObjectType.PEASANT, 10, new byte[] { 1 });
		queue.ReplaceUpdates_ForId_WithType_AndObjId(1, NetworkObjectType.PEASANT, 10, new byte[] { 2 });
		queue.ReplaceUpdates_ForId_WithType_AndObjId(1, NetworkObjectType.PEASANT, 11, new byte[] { 3 });
		queue.ReplaceUpdates_ForId_WithType_AndObjId(2, NetworkObjectType.PEASANT, 10, new byte[] { 4 });
		Assert.Equal(new byte[] { 2 }, queue.GetStateUpdate_ForId_WithType_AndObjId(1, NetworkObjectType.PEASANT, 10));
		Assert.Equal(2, queue.GetStateUpdates_ForId_WithType(1, NetworkObjectType.PEASANT).Size());
		// Removing player 1 returns true and keeps player 2's update. An unknown player 3 gives an
		// empty set.
		Assert.True(queue.RemoveUpdates_ForId(1));
		Assert.Null(queue.GetStateUpdate_ForId_WithType_AndObjId(1, NetworkObjectType.PEASANT, 10));
		Assert.Equal(new byte[] { 4 }, queue.GetStateUpdate_ForId_WithType_AndObjId(2, NetworkObjectType.PEASANT, 10));
		Assert.Equal(0, queue.GetStateUpdates_ForId(3).Size());
	}
}
