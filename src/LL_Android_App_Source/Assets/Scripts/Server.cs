/*
 * This runs the host side of a LiteNetLib session. It accepts client connections, uses each
 * ConnectId as a player ID, records spawned players and objects in NetData, and relays state
 * updates between peers. Client state that arrives is applied locally, and the bytes for each
 * object are queued per recipient in a three-level ServerStateUpdateQueue (player, object type,
 * object ID), where a newer update replaces the older one. SendStateUpdates adds this host's own
 * object states, sends each player its batch and then clears that player's queue. multiplayer must
 * be assigned before Init, and Init must run before Startup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using LiteNetLib;
using LiteNetLib.Utils;

[RequireComponent(typeof(Multiplayer))]
public class Server : MonoBehaviour {
	/// <summary>
	/// This is passed to the NetManager constructor.
	/// </summary>
	public const int MAX_PLAYER_CONNECTIONS = 2048;
	public int TickRate = 16;
	public GameObject observerCam;

	/// <summary>
	/// PlayerIDs gains an entry in OnConnectionRequest and ConnectedPeers in SendSetPlayerID, both
	/// keyed by ConnectId. RemoveConnection drops the ID from both.
	/// </summary>
	HashSet<long> PlayerIDs = new HashSet<long>();
	Dictionary<long,NetPeer> ConnectedPeers = new Dictionary<long, NetPeer>();
	LevelController levelControl;
	int MyPort;
	int TargetPort;
	[NonSerialized]
	public Multiplayer multiplayer;
	Client client;
	ObserverCam observerCamInstance;
	ServerStateUpdateQueue stateUpdateQueue;

	/// <summary>
	/// This instance listens on ServerPort and connects outward to ClientPort.
	/// </summary>
	public void Init() {
		levelControl = GameObject.FindWithTag("LevelControl").GetComponent<LevelController>();
		client = multiplayer.client;

		MyPort = multiplayer.ServerPort;
		TargetPort = multiplayer.ClientPort;

		stateUpdateQueue = new ServerStateUpdateQueue(); 
	}

	public void Startup(){
		// The local client takes −1 as its player ID. Spawn code compares owners against this
		// value to decide which objects belong to this host.
		client.MyPlayerID = -1;

		multiplayer.netManager = new NetManager(multiplayer, MAX_PLAYER_CONNECTIONS);
		// A failed Start is only logged; the camera setup below still runs.
		if(multiplayer.netManager.Start(MyPort))	Logger.Log("Server socket open. Port " + MyPort,Log_Channel.NETWORKING);
		else	Logger.LogError("Server failed to open socket! Port " + MyPort,Log_Channel.NETWORKING);

		// The observer camera is created only once, even if Startup runs again. The main camera is
		// parented under it with no offset, so it follows it.
		if(observerCamInstance == null) {
			var cam = Instantiate(observerCam);
			cam.transform.position = levelControl.MainCameraTransform.position;
			cam.transform.rotation = levelControl.MainCameraTransform.rotation;
			observerCamInstance = cam.GetComponent<ObserverCam>();

			levelControl.MainCameraTransform.SetParent(observerCamInstance.transform);
			levelControl.MainCameraTransform.localPosition = Vector3.zero;
			levelControl.MainCameraTransform.localRotation = Quaternion.identity;
		}
	}

	public void ThreadStart() {
	}

	private void Update() {
		if(Input.GetKeyDown("1")) {
			foreach(long keyID in PlayerIDs) {
				Logger.Log("Sending message to " + keyID,Log_Channel.NETWORKING);
				multiplayer.SendSocketMessage((byte)ClientMessageTypes.STRING,"Hello Client " + keyID + "!", ConnectedPeers[keyID]);
			}
		}
	}

	/// <summary>
	/// QUIT, INT and FLOAT are accepted but do nothing here.
	/// </summary>
	public void HandleData(ServerMessageTypes messageType,NetPeer Source,NetDataReader reader) {
		Logger.Log("Server data size " + reader.AvailableBytes + " message " + messageType + " from " + Source.ConnectId,Log_Channel.NETWORKING,Log_Priority.LOW);

		switch(messageType) {
			case ServerMessageTypes.GOT_ID:
				Logger.Log("follow up connection event received",Log_Channel.NETWORKING);

				// The order matters here. The spawn call registers the newcomer's root object
				// first, so the game state package it then receives already includes its own
				// player.
				SendSpawnPlayerToAllButID(Source.ConnectId);
				SendGameStatePackageTo(Source.ConnectId);

				break;
			case ServerMessageTypes.QUIT:
				break;
			case ServerMessageTypes.STRING:
				Logger.Log(reader.GetString());
				break;
			case ServerMessageTypes.INT:

				break;
			case ServerMessageTypes.FLOAT:

				break;
			case ServerMessageTypes.OBJECT_TO_SPAWN:
				NetworkObjectType objType= (NetworkObjectType)reader.GetByte();

				foreach(long playerID in PlayerIDs) {
					Logger.Log("Sending " + objType + " spawn request to " + playerID,Log_Channel.NETWORKING);
				}

				break;
			case ServerMessageTypes.STATE_UPDATE:
				HandleStateUpdate(ref reader);
				break;
		}
	}

	/// <summary>
	/// An unknown ID returns false and touches nothing. A known ID also loses all of its pending
	/// updates.
	/// </summary>
	public bool RemoveConnection(long id) {
		if(!PlayerIDs.Remove(id)) {
			Logger.LogError("Tried to remove a connection ID that does not exist! ID:" + id,Log_Channel.NETWORKING);
			return false;
		}

		ConnectedPeers.Remove(id);
		Logger.Log("Removed connection " + id,Log_Channel.NETWORKING);
		stateUpdateQueue.RemoveUpdates_ForId(id);

		return true;
	}

	/// <summary>
	/// This blocks the calling thread, polling every 200 ms until the handshake leaves InProgress.
	/// It returns the ConnectId, or −1 on failure.
	/// </summary>
	public long Connect(string ip) {
		Logger.Log("Attempting to connect to " + ip,Log_Channel.NETWORKING);
		var connectData = new NetDataWriter();
		var peer = multiplayer.netManager.Connect(ip,TargetPort,connectData);
		while(peer.ConnectionState == ConnectionState.InProgress)	Thread.Sleep(200);

		if(peer.ConnectionState == ConnectionState.Connected) {
			Logger.Log("Connected to client. ConnectionId " + peer.ConnectId + " IP " + ip + " Port " + TargetPort,Log_Channel.NETWORKING);

			return peer.ConnectId;
		} else {
			Logger.LogError("Failed to connect to server. ConnectionId " + peer.ConnectId + " IP " + ip + " Port " + TargetPort + " State " + peer.ConnectionState,Log_Channel.NETWORKING);
		}

		return -1;
	}
	/// <summary>
	/// Every request is accepted, and the peer's ConnectId becomes its player ID.
	/// </summary>
	public void OnConnectionRequest (ConnectionRequest request) {
		var peer = request.Accept();
		var playerID = peer.ConnectId;
		PlayerIDs.Add(playerID);

		Logger.Log("Player connected. Adding player id " + playerID,Log_Channel.NETWORKING);

		SendSetPlayerID(peer,playerID);
	}

	public void SendSetPlayerID(NetPeer Target, long id) {
		var writer = new NetDataWriter(9, true);

		// The message is one type byte followed by the 8-byte ID.
		writer.Put((byte)ClientMessageTypes.SET_PLAYER_ID);
		writer.Put(id);

		// Dictionary.Add throws if this ID is already registered.
		ConnectedPeers.Add(id,Target);
		Target.Send(writer,DeliveryMethod.ReliableUnordered);
	}
	/// <summary>
	/// This reserves numPlayerNetSyncs unique object IDs for the player and registers them as a
	/// PEASANT root keyed by the first ID. It then spawns the player locally and sends the spawn to
	/// every other peer.
	/// </summary>
	public void SendSpawnPlayerToAllButID(long PlayerID) {

		Logger.Log("SendSpawnPlayerToAllButID  " + PlayerID,Log_Channel.NETWORKING);
		var writer = new NetDataWriter();

		writer.Put((byte)ClientMessageTypes.SPAWN_PLAYER);
		writer.Put(PlayerID);

		NetRootObjData obj = new NetRootObjData() {
			Owner = PlayerID,
			ObjIDs = new long[multiplayer.numPlayerNetSyncs]
		};

		// Holding UniqueIDLock through both the ContainsKey check and the reservation means no
		// other holder of the lock can take the same ID in between. The null entry only reserves
		// the slot.
		lock(NetData.UniqueIDLock) {
			for(int i=0;i<multiplayer.numPlayerNetSyncs;i++) {
				obj.ObjIDs[i] = multiplayer.GetUniqueID(NetData.Objects.ContainsKey);
				NetData.TryAddObject(obj.ObjIDs[i],null);
			}
		}

		// Indexing ObjIDs[0] needs numPlayerNetSyncs to be at least 1.
		NetData.TryAddRootObject(NetworkObjectType.PEASANT,obj.ObjIDs[0],obj);

		// A root owned by the local client also goes into MyRootObjects, which is where
		// SendStateUpdates gets this host's own updates.
		if(PlayerID == client.MyPlayerID) {
			NetData.AddOrUpdateMyRootObject(NetworkObjectType.PEASANT,obj.ObjIDs[0],obj);
		}

		
		
		// The wire layout is a type byte, the player ID, then the ID array.
		writer.PutArray(obj.ObjIDs);

		client.SpawnPlayer(PlayerID,obj.ObjIDs);

		Logger.Log("Generated " + multiplayer.numPlayerNetSyncs + " obj ids",Log_Channel.NETWORKING);
		Logger.Log("There are " + obj.ObjIDs.Length + " obj ids",Log_Channel.NETWORKING);

		foreach(KeyValuePair<long,NetPeer> pairs in ConnectedPeers) {
			var peer = pairs.Value;
			var keyID = pairs.Key;
			// The joining player is skipped; it gets its own player through the game state package
			// instead.
			if(keyID == PlayerID)	continue;

			Logger.Log("Sending player spawn request to " + keyID,Log_Channel.NETWORKING);
			peer.Send(writer,DeliveryMethod.ReliableUnordered);
		}
	}

	/// <summary>
	/// The layout is a type byte and the player count, then for each NetworkObjectType in enum
	/// order: a root count, followed by each root's owner and ID array.
	/// </summary>
	void SendGameStatePackageTo(long PlayerID) {
		var writer = new NetDataWriter();

		writer.Put((byte)ClientMessageTypes.GAMESTATEPACKAGE);
		writer.Put(PlayerIDs.Count);

		foreach(NetworkObjectType type in Enum.GetValues(typeof(NetworkObjectType))) {
			writer.Put(NetData.RootObjects[(byte)type].Count);
			
			foreach(KeyValuePair<long,NetRootObjData> root in NetData.RootObjects[(byte)type]) {
				var netObjData = root.Value;
				
				writer.Put(netObjData.Owner);
				writer.PutArray(netObjData.ObjIDs);
			}
		}

		Logger.Log("Sending gamestatepackage to " + PlayerID + ". There are " + writer.Length + " bytes",Log_Channel.NETWORKING);
		ConnectedPeers[PlayerID].Send(writer,DeliveryMethod.ReliableOrdered);
	}

	/// <summary>
	/// The body is the source player ID, and every remaining byte is copied out and processed as
	/// one state block.
	/// </summary>
	void HandleStateUpdate(ref NetDataReader reader) {
		long SourceID = reader.GetLong();

		var restOfData = new byte[reader.AvailableBytes];
		reader.GetBytes(restOfData,reader.AvailableBytes);
		ProcessIndividualStateUpdate(SourceID,ref restOfData);
	}

	/// <summary>
	/// This serializes each of this host's own roots of the given type into the recipient's queue,
	/// keyed by the root's first object ID; roots without a netSync are skipped. A null queue is
	/// fetched or created, and handed back through ref.
	/// </summary>
	void GenerateServerObjectUpdates(long PlayerId,NetworkObjectType typ,ref ServerStateUpdateQueue_WithID_WithType queue) {
		if(queue == null) {
			queue = stateUpdateQueue.GetStateUpdates_ForId_WithType(PlayerId,typ);
		}

		NetDataWriter output = new NetDataWriter();
		foreach(KeyValuePair<long,NetRootObjData> pairs in NetData.MyRootObjects[(byte)typ]) {
			var objdata= pairs.Value;

			var sync = objdata.netSync;
			if(sync == null)	continue;
			// Each entry is the object ID followed by whatever the sync writes, which is the
			// layout ProcessIndividualStateUpdate reads back.
			output.Put(objdata.ObjIDs[0]);
			sync.GetData(ref output);

			// A copy is needed because output.Data is the writer's own buffer, which Reset reuses.
			var bytes = new byte[output.Length];
			Buffer.BlockCopy(output.Data,0,bytes,0,output.Length);
			queue.Add(objdata.ObjIDs[0],bytes);
			output.Reset();

			Logger.Log("Generating update for server object " + sync.name + " id " + objdata.ObjIDs[0],Log_Channel.NETWORKING,Log_Priority.LOW);
		}
	}

	/// <summary>
	/// This builds one message per player, containing a type byte and then, for each object type in
	/// enum order, a short count followed by the entries concatenated without lengths.
	/// </summary>
	public void SendStateUpdates() {
		//Setup client updates

		foreach(long id in PlayerIDs) {
			var playerQueue = stateUpdateQueue.GetStateUpdates_ForId(id);
			// A player is skipped only when nothing is queued for them and this host owns no
			// roots. Size counts object types, not updates.
			if(playerQueue.Size() <= 0 && NetData.MyRootObjects.All(objs => objs.IsEmpty))	continue;

			NetDataWriter updates = new NetDataWriter();
			updates.Put((byte)ClientMessageTypes.STATE_UPDATE);
			
			//Do your own generation of ServerObject updates first
			foreach(NetworkObjectType typ in Enum.GetValues(typeof(NetworkObjectType))) {
				// Get returns null for a type with nothing queued; the next call creates that
				// queue.
				var queue = playerQueue.Get(typ);
				GenerateServerObjectUpdates(id,typ,ref queue);

				// For example, with one update of the first type and none of the second, the
				// message holds 1, that entry's bytes, then 0.
				updates.Put((short)queue.Size());
				foreach(var updatepair in queue.raw) {
					updates.Put(updatepair.Value);
				}
			}

			Logger.Log("Sending state update with " + updates.Length + " bytes to " + id,Log_Channel.NETWORKING,Log_Priority.LOW);
			ConnectedPeers[id].Send(updates,DeliveryMethod.ReliableOrdered);
			// Clearing the player's queue after sending means each queued update goes out once.
			stateUpdateQueue.RemoveUpdates_ForId(id);
		}
	}

	/// <summary>
	/// For each type in enum order, this reads a short count and then that many entries. Each entry
	/// is applied to the local object through its netSync, and the exact bytes it used are queued
	/// for every other player, replacing any older update for that object.
	/// </summary>
	public void ProcessIndividualStateUpdate(long sourceID,ref byte[] data) {
		Logger.Log("Got state from " + sourceID + ", " + data.Length + " bytes",Log_Channel.NETWORKING,Log_Priority.LOW);
		NetDataReader reader = new NetDataReader(data);

		
		foreach(int typint in Enum.GetValues(typeof(NetworkObjectType))) {			
			short numObjs = reader.GetShort();

			for(int i=0;i<numObjs;i++) {
				int startPosition = reader.Position;

				var objid = reader.GetLong();

				var obj = NetData.GetObjFromID(objid);
				// Entries carry no length, so once an ID is unknown the rest of the block can't be
				// skipped past, and reading stops.
				if(obj == null) {
					Logger.LogError("Object to update with id " + objid + " does not exist?",Log_Channel.NETWORKING);
					return;
				}

				obj.netSync.SetData(ref reader);

				
				// This is the 8-byte ID plus whatever SetData consumed, a length known only after
				// SetData returns.
				var bytesRead = reader.Position-startPosition;

				var nbuffer = new byte[bytesRead];
				Buffer.BlockCopy(data,startPosition,nbuffer,0,bytesRead);

				foreach(long key in PlayerIDs) {
					if(key == sourceID)	continue;

					stateUpdateQueue.ReplaceUpdates_ForId_WithType_AndObjId(key,(NetworkObjectType)typint,objid,nbuffer);
				}
			}
		}
	}

	/// <summary>
	/// This reserves one unique ID and records the root, then spawns the object locally by
	/// replaying the same message bytes, and finally sends the message to every connected peer, the
	/// owner included.
	/// </summary>
	public void SendSpawnObject(long Owner,NetworkObjectType ObjType, byte secondaryType) {
		Logger.Log("Spawning " + ObjType + ", second type " + secondaryType + ", Owner " + Owner);

		var writer = new NetDataWriter();
		
		long id;
		lock(NetData.UniqueIDLock) {
			id = multiplayer.GetUniqueID(NetData.Objects.ContainsKey);
			NetData.TryAddObject(id,null);
		}

		var obj = new NetRootObjData() {
			Owner = Owner,
			ObjIDs = new long[] {id}
		};

		NetData.TryAddRootObject(ObjType,id,obj);

		if(Owner == client.MyPlayerID) {
			NetData.TryAddMyRootObject(ObjType,id,obj);
		}

		writer.Put((byte)ClientMessageTypes.OBJECT_TO_SPAWN);
		writer.Put((byte)ObjType);
		writer.Put(Owner);
		writer.PutArray(new long[] {id});

		writer.Put(secondaryType);
		
		// Copying from offset 1 drops the message type byte, so SpawnSingle starts reading at the
		// object type.
		var spawnData = new byte[writer.Length - 1];
		Buffer.BlockCopy(writer.Data,1,spawnData,0,writer.Length - 1);
		var reader = new NetDataReader(spawnData);

		client.SpawnSingle(reader);

		foreach(long key in ConnectedPeers.Keys) {
			ConnectedPeers[key].Send(writer,DeliveryMethod.ReliableUnordered);
		}
	}
}

/// <summary>
/// This holds pending updates per recipient player. The GetStateUpdates getters create missing
/// levels on demand, so even a lookup adds entries.
/// </summary>
public class ServerStateUpdateQueue {
	private Dictionary<long,ServerStateUpdateQueue_WithID> stateUpdateQueue = new Dictionary<long, ServerStateUpdateQueue_WithID>();

	public ServerStateUpdateQueue() {

	}

	public ServerStateUpdateQueue_WithID GetStateUpdates_ForId(long to) {
		ServerStateUpdateQueue_WithID res;

		if(!stateUpdateQueue.TryGetValue(to,out res)) {
			res = new ServerStateUpdateQueue_WithID();
			stateUpdateQueue.Add(to,res);
		}

		return res;
	}

	public ServerStateUpdateQueue_WithID_WithType GetStateUpdates_ForId_WithType(long to, NetworkObjectType ObjType) {
		var withId = GetStateUpdates_ForId(to);
		ServerStateUpdateQueue_WithID_WithType res;

		if(!withId.TryGetValue(ObjType,out res)) {
			res = new ServerStateUpdateQueue_WithID_WithType();
			withId.Add(ObjType,res);
		}

		return res;
	}

	/// <summary>
	/// This returns null when no update exists for the object, but it still creates the player and
	/// type levels.
	/// </summary>
	public byte[] GetStateUpdate_ForId_WithType_AndObjId(long to, NetworkObjectType ObjType, long objid) {
		ServerStateUpdateQueue_WithID_WithType withId = GetStateUpdates_ForId_WithType(to,ObjType);

		byte[] res;
		withId.TryGetValue(objid,out res);
		return res;
	}

	public bool RemoveUpdates_ForId(long to) {
		return stateUpdateQueue.Remove(to);
	}

	/// <summary>
	/// If the player has no entry, this creates one before removing the type.
	/// </summary>
	public bool RemoveUpdates_ForId_WithType(long to, NetworkObjectType ObjType) {
		var withID = GetStateUpdates_ForId(to);
		return withID.Remove(ObjType);
	}

	public bool RemoveUpdates_ForId_WithType_AndObjId(long to, NetworkObjectType ObjType, long objid) {
		var withType = GetStateUpdates_ForId_WithType(to,ObjType);
		return withType.Remove(objid);
	}

	/// <summary>
	/// The Remove comes first so the newest bytes win; without it, Add would throw on a repeat ID.
	/// </summary>
	public void ReplaceUpdates_ForId_WithType_AndObjId(long to, NetworkObjectType ObjType, long objid, byte[] data) {
		var withType = GetStateUpdates_ForId_WithType(to,ObjType);

		withType.Remove(objid);
		withType.Add(objid,data);
	}

	/// <summary>
	/// This counts recipients, not updates.
	/// </summary>
	public int Size() {
		return stateUpdateQueue.Count;
	}

}

/// <summary>
/// This holds one player's pending updates, grouped by object type.
/// </summary>
public class ServerStateUpdateQueue_WithID {
	public Dictionary<NetworkObjectType,ServerStateUpdateQueue_WithID_WithType> raw;

	public ServerStateUpdateQueue_WithID() {
		raw = new Dictionary<NetworkObjectType, ServerStateUpdateQueue_WithID_WithType>();
	}

	/// <summary>
	/// This keeps the given dictionary itself, not a copy.
	/// </summary>
	public ServerStateUpdateQueue_WithID(Dictionary<NetworkObjectType,ServerStateUpdateQueue_WithID_WithType> source) {
		raw = source;
	}

	public bool TryGetValue (NetworkObjectType typ, out ServerStateUpdateQueue_WithID_WithType result) {
		return raw.TryGetValue(typ,out result);
	}

	public void Add(NetworkObjectType typ,ServerStateUpdateQueue_WithID_WithType val) {
		raw.Add(typ,val);
	}

	/// <summary>
	/// The type level is created if it is missing; a repeat object ID makes Add throw.
	/// </summary>
	public void Add(NetworkObjectType typ, long objid, byte[] data) {
		ServerStateUpdateQueue_WithID_WithType result;

		if(!TryGetValue(typ,out result)) {
			result = new ServerStateUpdateQueue_WithID_WithType();
			raw.Add(typ,result);
		}

		result.Add(objid,data);
	}

	public bool Remove(NetworkObjectType key) {
		return raw.Remove(key);
	}

	/// <summary>
	/// Unlike the outer queue's getters, this returns null for an absent type and does not create
	/// it.
	/// </summary>
	public ServerStateUpdateQueue_WithID_WithType Get(NetworkObjectType typ) {
		ServerStateUpdateQueue_WithID_WithType res;

		raw.TryGetValue(typ,out res);
		return res;
	}

	public int Size() {
		return raw.Count;
	}
}


/// <summary>
/// This maps each object ID to its single serialized update.
/// </summary>
public class ServerStateUpdateQueue_WithID_WithType {
	public Dictionary<long,byte[]> raw;

	public ServerStateUpdateQueue_WithID_WithType() {
		raw = new Dictionary<long, byte[]>();
	}

	public ServerStateUpdateQueue_WithID_WithType(Dictionary<long,byte[]> source) {
		raw = source;
	}

	public bool TryGetValue (long id, out byte[] result) {
		return raw.TryGetValue(id,out result);
	}

	/// <summary>
	/// Dictionary.Add throws if the key is already present.
	/// </summary>
	public void Add(long key,byte[] val) {
		raw.Add(key,val);
	}

	public bool Remove(long key) {
		return raw.Remove(key);
	}

	public byte[] Get(long id) {
		byte[] res;

		raw.TryGetValue(id,out res);
		return res;
	}

	public int Size() {
		return raw.Count;
	}
}
