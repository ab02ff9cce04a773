/*
 * Runs the client side of the networking: Init picks a random local port, Startup opens a
 * LiteNetLib socket on it, and Connect blocks until the server connection settles. Messages reach
 * HandleData on the network thread that polls the NetManager. State updates are applied there at
 * once, while spawns, full game states and player removals go as byte arrays to
 * MainThreadDispatcher, and the private *Action methods later create or destroy the GameObjects.
 * Spawned objects are registered in NetData by id, and roots owned by MyPlayerID are also kept as
 * this client's own roots, which SendStateUpdates sends every tick.
 */
using UnityEngine;
using LiteNetLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LiteNetLib.Utils;

[RequireComponent(typeof(Multiplayer))]
public class Client : MonoBehaviour
{
    /// <summary>
    /// Exclusive upper bound for the random local port; Random.Next never returns it, so ports
    /// range from ClientPort up to 65534.
    /// </summary>
    public const int MaxPort = 65535;
    /// <summary>
    /// Stays 0 until a SET_PLAYER_ID message arrives; owners equal to it are treated as this
    /// client's, so an owner of 0 counts as mine before an id is assigned.
    /// </summary>
    public long MyPlayerID = 0;
    
    private LevelController levelControl;
    private int MyPort;
    private int TargetPort;

    [NonSerialized]
    public Multiplayer multiplayer;
    /// <summary>
    /// Passed by Multiplayer.StartClient to the network thread, which sleeps this many milliseconds
    /// between poll-and-send iterations.
    /// </summary>
    public int TickRate = 16;
    /// <summary>
    /// Set by Connect even while the connection is still in progress; SendGotID and
    /// SendStateUpdates need it non-null.
    /// </summary>
    public NetPeer GameServer = null;

    public void Init()
    {
        levelControl = GameObject.FindWithTag("LevelControl").GetComponent<LevelController>();
        // Needs multiplayer already assigned, which Multiplayer.Awake does before its Start calls
        // Init; e.g. with ClientPort 6000 the port falls between 6000 and 65534.
        MyPort = levelControl.random.Next(multiplayer.ClientPort, Client.MaxPort);
        TargetPort = multiplayer.ServerPort;
    }

    public void Startup()
    {
        // The manager is stored on Multiplayer, which is its event listener and whose network
        // thread polls it.
        multiplayer.netManager = new NetManager(multiplayer);
        if (multiplayer.netManager.Start(MyPort))
        {
            Logger.Log("Client socket open. Port " + MyPort, Log_Channel.NETWORKING);
        }
        else
        {
            // A failed start is only logged; nothing stops a later Connect.
            Logger.LogError("Client failed to open socket. Port " + MyPort, Log_Channel.NETWORKING);
        }
    }

    /// <summary>
    /// Blocks the calling thread, rechecking the state every 200 ms while InProgress; returns the
    /// connection id once Connected, and -1 for any other state or a null peer. NetProcess counts
    /// only results above 0 as success.
    /// </summary>
    public long Connect(string ip)
    {
        Logger.Log("Attempting to connect to " + ip + " on port " + TargetPort, Log_Channel.NETWORKING);
        NetDataWriter hailMessage = new NetDataWriter(64, true);
        GameServer = multiplayer.netManager.Connect(ip, TargetPort, hailMessage);

        while (GameServer != null)
        {
            switch (GameServer.ConnectionState)
            {
                case ConnectionState.InProgress:
                    Thread.Sleep(200);
                    break;
                case ConnectionState.Connected:
                    Logger.Log("Connected to server." + ip + ", port " + TargetPort + ", id " + GameServer.ConnectId, Log_Channel.NETWORKING);
                    return GameServer.ConnectId;
                default:
                    Logger.LogError("Failed to connect to server. IP " + ip + ", Port " + TargetPort + ", State " + GameServer.ConnectionState, Log_Channel.NETWORKING);
                    return -1;
            }
        }
        Logger.LogError("Failed to connect to server.  IP " + ip + " Port " + TargetPort, Log_Channel.NETWORKING);
        return -1;
    }

    private void Update()
    {
        // Main-thread debug hook: key 1 sends a greeting string once a server peer exists, which
        // includes a peer still connecting.
        if (Input.GetKeyDown("1") && GameServer != null)
        {
            Logger.Log("Sending message to server. SocketID " + GameServer.ConnectId, Log_Channel.NETWORKING);
            multiplayer.SendSocketMessage((byte)ServerMessageTypes.STRING, "Hello Server!", GameServer);
        }
    }

    /// <summary>
    /// Called from Multiplayer.HandleMessages on the network thread after the type byte has been
    /// read, so reader starts at the payload.
    /// </summary>
    public void HandleData(ClientMessageTypes messageType, NetPeer Source, NetDataReader reader)
    {
        Logger.Log("Client data size " + reader.AvailableBytes + " message " + messageType, Log_Channel.NETWORKING, Log_Priority.LOW);
        switch (messageType)
        {
            case ClientMessageTypes.SET_PLAYER_ID:
                MyPlayerID = reader.GetLong();
                Logger.Log("Player id " + MyPlayerID + " has been assigned to me!", Log_Channel.NETWORKING);
                // Acknowledges the assigned id to the server with a GOT_ID message.
                SendGotID();
                break;
            case ClientMessageTypes.GAMESTATEPACKAGE:
                reader.SetPositionAsStart(-1);
                // Applying a game state creates GameObjects, so the raw buffer is queued for
                // ApplyGameState on the main thread instead of being read here.
                MainThreadDispatcher.Add(ApplyGameState, reader.Data);
                break;
            case ClientMessageTypes.SPAWN_PLAYER:
                long id = reader.GetLong();
                long[] ObjIDs = reader.GetLongArray();
                Logger.Log("Spawning a new player with id " + id + "!", Log_Channel.NETWORKING);
                // The id and object ids are re-serialized in SpawnPlayer, in the order
                // SpawnPlayerAction reads them back.
                SpawnPlayer(id, ObjIDs);
                break;
            case ClientMessageTypes.STRING:
                Logger.Log(reader.GetString());
                break;
            case ClientMessageTypes.INT:
                break;
            case ClientMessageTypes.FLOAT:
                break;
            case ClientMessageTypes.OBJECT_TO_SPAWN:
                reader.SetPositionAsStart(-1);
                SpawnSingle(reader);
                break;
            case ClientMessageTypes.STATE_UPDATE:
                // Applied at once on the network thread; SetData overrides such as HumanSync's
                // lock the sync data they share with the main thread.
                HandleStateUpdate(ref reader);
                break;
        }
    }

    public void SendGotID()
    {
        Logger.Log("Attempting to tell the server we have connected to it...");
        // The message is the GOT_ID type byte alone, sent reliably without ordering.
        NetDataWriter writer = new NetDataWriter(sizeof(byte), true);
        writer.Put((byte)ServerMessageTypes.GOT_ID);
        GameServer.Send(writer, DeliveryMethod.ReliableUnordered);
    }

    /// <summary>
    /// Connection requests forwarded by Multiplayer while acting as client get no response here.
    /// </summary>
    public void OnConnectionRequest(ConnectionRequest request) { }

    /// <summary>
    /// Reads, for each NetworkObjectType in enum order, a short count followed by that many
    /// entries. Each entry is a long object id and then whatever that object's SetData consumes. No
    /// per-entry length is written, so the stream can only be walked by letting each object read
    /// its own bytes.
    /// </summary>
    public void HandleStateUpdate(ref NetDataReader reader)
    {
        foreach (int val in Enum.GetValues(typeof(NetworkObjectType)))
        {
            short numRoot = reader.GetShort();
            for (int i = 0; i < numRoot; i++)
            {
                long id = reader.GetLong();
                NetObjData obj = NetData.GetObjFromID(id);
                if(obj == null)
                {
                    Logger.LogWarning("Object to update with id " + id + " does not exist?", Log_Channel.NETWORKING);
                    // An unknown id ends processing of the whole packet, because the following
                    // entries can't be located without that object's SetData reading its part.
                    return;
                }
                obj.netSync.SetData(ref reader);
            }
        }
    }

    /// <summary>
    /// Writes the STATE_UPDATE byte and MyPlayerID, then for each NetworkObjectType in enum order a
    /// short count of own roots followed by each root's RootID and raw state bytes. Runs every tick
    /// on the network thread once connected; e.g. two own PEASANT roots give a count of 2 and then
    /// two id-plus-data blocks. The count is written as a short, so more than 32767 roots of one
    /// type would not fit.
    /// </summary>
    public void SendStateUpdates()
    {
        NetDataWriter writer = new NetDataWriter(64, true);
        writer.Put((byte)ServerMessageTypes.STATE_UPDATE);
        writer.Put(MyPlayerID);

        foreach (int val in Enum.GetValues(typeof(NetworkObjectType)))
        {
            writer.Put((short)NetData.MyRootObjects[val].Count);
            foreach (KeyValuePair<long, NetRootObjData> pair in NetData.MyRootObjects[val])
            {
                NetworkSync sync = pair.Value.netSync;
                StateInfo info = sync.GetState();
                writer.Put(info.RootID);
                writer.Put(info.data, 0, info.data.Length);
            }
        }
        // Reliable ordered delivery keeps updates arriving in the order they were sent.
        GameServer.Send(writer, DeliveryMethod.ReliableOrdered);
    }

    public void SpawnPlayer(long id, long[] objIDs)
    {
        NetDataWriter newWriter = new NetDataWriter(64, true);
        newWriter.Put(id);
        newWriter.PutArray(objIDs);
        MainThreadDispatcher.Add(SpawnPlayerAction, newWriter.Data);
    }

    public void DestroyPlayer(long id)
    {
        NetDataWriter writer = new NetDataWriter(64, true);
        writer.Put(id);
        // Only the owner id is queued; DestroyPlayerAction finds that owner's PEASANT roots on the
        // main thread.
        MainThreadDispatcher.Add(DestroyPlayerAction, writer.Data);
    }

    public void SpawnSingle(NetDataReader reader)
    {
        // The whole underlying buffer is wrapped and queued; SpawnSingleAction expects a type
        // byte, owner, id array and optional PostInit data, in that order.
        NetDataWriter writer = NetDataWriter.FromBytes(reader.Data, false);
        MainThreadDispatcher.Add(SpawnSingleAction, writer.Data);
    }

    /// <summary>
    /// Reads an int player count that is only logged, then for each NetworkObjectType value from 0
    /// upward an int root count and, per root, an owner long and a long array of ids. Each root
    /// gets a fresh instance, and ids pair by index with its SyncList: ObjIDs [10, 11, 12] register
    /// 10, 11 and 12 to the GameObjects of SyncList[0], [1] and [2], and 10 keys the root.
    /// </summary>
    public void ApplyGameState(NetDataReader reader)
    {
        Logger.Log("ReaderSize " + reader.Length);

        int numPlayers = reader.GetInt();
        Logger.Log("Applying gamestatepackage. There are " + numPlayers + " players");

        // Casting j to the enum requires NetworkObjectType values to run from 0 without gaps.
        for (int j = 0; j < Enum.GetValues(typeof(NetworkObjectType)).Length; j++)
        {
            NetworkObjectType typ = (NetworkObjectType)j;
            int numRoot = reader.GetInt();
            GameObject prefab;
            multiplayer.GetPrefabFromNetType(typ, out prefab);

            for (int i = 0; i < numRoot; i++)
            {
                long owner = reader.GetLong();

                GameObject player = GameObject.Instantiate(prefab);
                NetRootObjData rootObj = new NetRootObjData();
                rootObj.Owner = owner;
                
                rootObj.typ = StateUpdateType.LOD_CLOSE;
                rootObj.ObjIDs = reader.GetLongArray();
                rootObj.netSync = player.GetComponent<NetworkSync>();

                NetworkSync[] syncList = rootObj.netSync.SyncList;

                syncList[0].Init(typ, rootObj.Owner, rootObj.ObjIDs[0]);
                switch (typ)
                {
                    case NetworkObjectType.PEASANT:
                        PlayerData data = player.GetComponent<PlayerData>();
                        data.id = owner;
                        // Only this client's own player gets IsMine and an enabled playerControl.
                        if (data.id == MyPlayerID)
                        {
                            data.IsMine = true;
                            data.playerControl.enabled = true;
                        }
                        break;
                }
                NetObjData existingObj = NetData.GetObjFromID(rootObj.ObjIDs[0]);
                // If the root id is already registered, the new instance is destroyed and nothing
                // from this entry is registered, leaving the existing object in place.
                if (existingObj != null)
                {
                    string objName = "null";
                    if(existingObj.obj != null)
                    {
                        objName = existingObj.obj.name;
                    }
                    Logger.LogError("ID " + rootObj.ObjIDs[0] + " has already been registered. Previously registered by " + objName + ". Was attempting to spawn " + typ, Log_Channel.NETWORKING);
                    GameObject.Destroy(player);
                }
                else
                {
                    for (int id = 0; id < rootObj.ObjIDs.Length; id++)
                    {
                        NetData.AddOrUpdateObject(rootObj.ObjIDs[id], new NetObjData(syncList[id].gameObject));
                        Logger.Log("ID " + rootObj.ObjIDs[id] + " registered", Log_Channel.NETWORKING);
                    }
                    NetData.AddOrUpdateRootObject(typ, rootObj.ObjIDs[0], rootObj);
                    // Own roots are also kept separately so SendStateUpdates sends them.
                    if (MyPlayerID == owner)
                    {
                        NetData.AddOrUpdateMyRootObject(typ, rootObj.ObjIDs[0], rootObj);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Main-thread half of SpawnPlayer: spawns a PEASANT, moves it to SpawnPoints[0], and marks it
    /// as mine if the id matches MyPlayerID. GetRootObject finds the root because SpawnNetPrefab
    /// has just registered it under ObjIDs[0].
    /// </summary>
    private void SpawnPlayerAction(NetDataReader reader)
    {
        Logger.Log("ReaderSize " + reader.Length + ", dataisnull " + (reader.Data == null));
        long id = reader.GetLong();
        long[] ObjIDs = reader.GetLongArray();
        GameObject player = SpawnNetPrefab(NetworkObjectType.PEASANT, id, ObjIDs);
        NetRootObjData rootObj = NetData.GetRootObject(NetworkObjectType.PEASANT, ObjIDs[0]);
        rootObj.netSync.MyTransform.position = multiplayer.SpawnPoints[0].position;

        PlayerData data = player.GetComponent<PlayerData>();
        data.id = id;
        if (data.id == MyPlayerID)
        {
            data.IsMine = true;
            data.playerControl.enabled = true;
        }

        Logger.Log("Spawn complete for id " + id, Log_Channel.NETWORKING);
    }

    /// <summary>
    /// On the main thread, destroys the object registered under the key of each PEASANT root whose
    /// Owner equals the given id; a root whose lookup returns null is skipped with a warning.
    /// </summary>
    private void DestroyPlayerAction(NetDataReader reader)
    {
        long id = reader.GetLong();
        foreach (KeyValuePair<long, NetRootObjData> pair in NetData.RootObjects[(int)NetworkObjectType.PEASANT])
        {
            if (pair.Value.Owner == id)
            {
                NetObjData Obj = NetData.GetObjFromID(pair.Key);
                if (Obj == null)
                {
                    Logger.LogWarning("Attempted to destroy a disconnected player's item, but it was already null", Log_Channel.NETWORKING);
                    continue;
                }
                GameObject.Destroy(Obj.obj);
            }
        }
        Logger.Log("remote client " + id + " disconnected", Log_Channel.NETWORKING);
    }

    /// <summary>
    /// Main-thread half of SpawnSingle: reads the type byte, owner and ids, spawns the prefab, and
    /// leaves the reader at any remaining bytes for PostInit.
    /// </summary>
    private void SpawnSingleAction(NetDataReader reader)
    {
        NetworkObjectType typ = (NetworkObjectType)reader.GetByte();
        long owner = reader.GetLong();
        long[] ObjIDs = reader.GetLongArray();
        SpawnNetPrefab(typ, owner, ObjIDs);
        NetRootObjData rootObj = NetData.GetRootObject(typ, ObjIDs[0]);

        //Send the root NetworkSync the rest of the reader, if it has anything; let it post-initialize its members itself
        rootObj.netSync.PostInit(reader);
    }

    public GameObject SpawnNetPrefab(NetworkObjectType typ, long owner, long[] ObjIDs)
    {
        //Spawns a gameobject along with its networkSyncs
        //and adds the root/object to the appropriate NetData lists

        GameObject prefab;
        multiplayer.GetPrefabFromNetType(typ, out prefab);
        // A pooled instance of the type is reused when one is available; Unity's bool conversion
        // treats a null or destroyed object as false, and then a new one is instantiated.
        GameObject player = NetData.GetPooledInstance(typ);
        if (!player)
        {
            player = GameObject.Instantiate(prefab);
        }

        NetRootObjData rootObj = new NetRootObjData();
        rootObj.Owner = owner;
        rootObj.ObjIDs = ObjIDs;
        rootObj.netSync = player.GetComponent<NetworkSync>();

        rootObj.netSync.Init(typ, rootObj.Owner, ObjIDs[0]);
        NetworkSync[] syncList = rootObj.netSync.SyncList;

        // ObjIDs[i] is paired with SyncList[i], so SyncList needs at least as many entries as
        // ObjIDs.
        for (int i = 0; i < rootObj.ObjIDs.Length; i++)
        {
            NetData.AddOrUpdateObject(rootObj.ObjIDs[i], new NetObjData(syncList[i].gameObject));
            Logger.Log("ID " + rootObj.ObjIDs[i] + " registered", Log_Channel.NETWORKING);
        }

        NetData.AddOrUpdateRootObject(typ, rootObj.ObjIDs[0], rootObj);
        // Owned roots also go into the own-root registry that SendStateUpdates reads.
        if (MyPlayerID == rootObj.Owner)
        {
            NetData.AddOrUpdateMyRootObject(typ, rootObj.ObjIDs[0], rootObj);
        }

        return player;
    }
}
