/*
 * Coordinates networking for both roles and serves as the LiteNetLib event listener. Awake maps
 * each NetworkObjectType to its prefab and links the Server and Client components back to this
 * object. Start initializes both and hosts when IsServer is set or the process runs with
 * -batchmode; otherwise the arrow keys pick a role. Each role gets a background thread running
 * NetProcess, which connects a client, then loops polling events and sending state updates. Polled
 * events return through the listener methods on that thread, and HandleMessages routes each
 * message by its first byte.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LiteNetLib;
using LiteNetLib.Utils;
using System.Threading;

public class Multiplayer : MonoBehaviour, INetEventListener
{
    /// <summary>
    /// SendSocketMessage drops strings longer than this many characters.
    /// </summary>
    public const int MAX_STRING_MESSAGE_SIZE = 128;
    /// <summary>
    /// Address that the client's network thread keeps trying to connect to.
    /// </summary>
    public string HostIP = "127.0.0.0";
    public int MaxConnections = 2000;
    public int ServerPort = 8000;
    public int ClientPort = 6000;
    public bool SimulateNetwork;
    public int SimulatedLatency = 150;
    public float SimulatedPackageLoss = 0.1f;
    /// <summary>
    /// Client places newly spawned players at the first entry, so it must not be empty.
    /// </summary>
    public Transform[] SpawnPoints;
    public GameObject PlayerPrefab;
    [NonSerialized]
    public int numPlayerNetSyncs;
    public bool IsServer = false;
    public bool IsClient = false;
    /// <summary>
    /// Set by OnPeerConnected and by the client's connect loop, cleared when a client loses its
    /// connection; read by both the main and network threads.
    /// </summary>
    public bool IsConnected = false;

    /// <summary>
    /// Threads started by StartServer and StartClient; OnDisable aborts the ones still alive.
    /// </summary>
    private List<Thread> NetworkThreads = new List<Thread>();
    /// <summary>
    /// Filled from Spawnables in Awake; Dictionary.Add throws on a repeated type.
    /// </summary>
    private Dictionary<NetworkObjectType, GameObject> TypeToPrefabDict = new Dictionary<NetworkObjectType, GameObject>();
    public NetworkObjectTypePair[] Spawnables;

    [NonSerialized]
    public Server server;
    [NonSerialized]
    public Client client;
    public NetManager netManager;
    private LevelController levelControl;


    /// <summary>
    /// A mismatch between Spawnables and the enum only logs a warning; a type without a pair makes
    /// GetPrefabFromNetType return false. The multiplayer back-references are set here so
    /// Client.Init and Server.Init, called from Start, can use them.
    /// </summary>
    private void Awake()
    {
        levelControl = GameObject.FindWithTag("LevelControl").GetComponent<LevelController>();

        if(Spawnables.Length != Enum.GetNames(typeof(NetworkObjectType)).Length)
        {
            Logger.LogWarning("Some network object types were not defined!", Log_Channel.DEFAULT);
        }

        foreach(NetworkObjectTypePair pair in Spawnables)
        {
            TypeToPrefabDict.Add(pair.Typ, pair.obj);
        }
        numPlayerNetSyncs = PlayerPrefab.GetComponentsInChildren<NetworkSync>().Length;
        server = GetComponent<Server>();
        client = GetComponent<Client>();
        server.multiplayer = this;
        client.multiplayer = this;
    }
    private void Start()
    {
        client.Init();
        server.Init();

        // -batchmode is Unity's headless command-line flag, so a process started that way hosts
        // without input.
        string commands = Environment.CommandLine;
        if (IsServer || commands.Contains("-batchmode"))
        {
            StartServer();
        }
    }

    private void OnDisable()
    {
        for(int i = 0; i < NetworkThreads.Count; i++)
        {
            if(NetworkThreads[i].IsAlive)
            {
                // Thread.Abort is used because the NetProcess loop has no exit condition.
                NetworkThreads[i].Abort();
                Logger.Log("Networked thread " + (i + 1) + " aborted", Log_Channel.NETWORKING);
            }
        }
        NetworkThreads.Clear();
    }

    public void StartServer()
    {
        // IsServer is set before the thread starts so HandleMessages routes messages as server.
        IsServer = true;
        server.enabled = true;
        server.Startup();
        ParameterizedThreadStart start = new ParameterizedThreadStart(NetProcess);
        Thread netThread = new Thread(start);
        netThread.Name = "NET PROCESS";
        // The tick rate is boxed for ParameterizedThreadStart and unboxed in NetProcess.
        netThread.Start(server.TickRate);
        NetworkThreads.Add(netThread);
    }

    public void StartClient()
    {
        IsClient = true;
        client.enabled = true;
        // The socket opens here on the main thread; connecting happens on the new thread.
        client.Startup();
        ParameterizedThreadStart start = new ParameterizedThreadStart(NetProcess);
        Thread netThread = new Thread(start);
        netThread.Name = "NET PROCESS";
        netThread.Start(client.TickRate);
        NetworkThreads.Add(netThread);
    }

    private void Update()
    {
        // Both checks require that no role is active, so the keys start at most one role; pressing
        // both in one frame starts only the server.
        if(Input.GetKeyDown(KeyCode.LeftArrow) && !IsServer && !IsClient)
        {
            Logger.Log("Starting Server...", Log_Channel.NETWORKING);
            StartServer();
        }

        if (Input.GetKeyDown(KeyCode.RightArrow) && !IsServer && !IsClient)
        {
            Logger.Log("Starting Client...", Log_Channel.NETWORKING);
            StartClient();
        }
    }

    /// <summary>
    /// Runs for the lifetime of a role on its own thread. A client first loops until connected,
    /// sleeping TickRate ms between blocking Connect attempts; a server calls server.ThreadStart.
    /// Each following iteration polls events, sends state updates for the active role, logs how
    /// long each half took, and sleeps TickRate ms, so an iteration lasts about TickRate ms plus
    /// the work.
    /// </summary>
    private void NetProcess(object tickRateObj)
    {
        int TickRate = (int)tickRateObj;
        Logger.Log("Starting Network Thread...", Log_Channel.NETWORKING);
        if (IsClient)
        {
            while(!IsConnected)
            {
                Thread.Sleep(TickRate);
                // Connect returns -1 on failure, so only a positive id ends the loop.
                IsConnected = client.Connect(HostIP) > 0;
            }
        }
        else
        {
            server.ThreadStart();
        }

        long rcvStartTime, rcvEndTime, rcvTimeDelta;
        
        while (true)
        {
            rcvStartTime = DateTime.Now.Ticks;
            try
            {
                // PollEvents delivers queued events to this listener's methods on this thread; an
                // exception from any handler is logged and the loop continues.
                netManager.PollEvents();
            }
            catch(Exception e)
            {
                Logger.LogError(e.ToString());
            }
            rcvEndTime = DateTime.Now.Ticks;
            // When the end reading is below the start, the delta is taken as long.MaxValue minus
            // start plus end instead of a negative difference.
            if(rcvStartTime > rcvEndTime)
            {
                rcvTimeDelta = long.MaxValue - rcvStartTime;
                rcvTimeDelta += rcvEndTime;
            }
            else
            {
                rcvTimeDelta = rcvEndTime - rcvStartTime;
            }
            Logger.Log("Net Recieve Time " + TimeSpan.FromTicks(rcvTimeDelta).TotalMilliseconds, Log_Channel.PERFORMANCE, Log_Priority.NORMAL);

            rcvStartTime = DateTime.Now.Ticks;
            if (IsServer)
            {
                server.SendStateUpdates();
            }
            if(IsClient)
            {
                client.SendStateUpdates();
            }
            rcvEndTime = DateTime.Now.Ticks;
            if (rcvStartTime > rcvEndTime)
            {
                rcvTimeDelta = long.MaxValue - rcvStartTime;
                rcvTimeDelta += rcvEndTime;
            }
            else
            {
                rcvTimeDelta = rcvEndTime - rcvStartTime;
            }
            Logger.Log("Net Send Time " + TimeSpan.FromTicks(rcvTimeDelta).TotalMilliseconds, Log_Channel.PERFORMANCE, Log_Priority.NORMAL);

            Thread.Sleep(TickRate);
        }
    }

    /// <summary>
    /// The first byte is the message type; it is cast to the server or client enum by role, and the
    /// reader is passed on positioned after it. The server role is checked first.
    /// </summary>
    private void HandleMessages(NetPeer peer, NetDataReader reader)
    {
        long rcvStartTime, rcvEndTime, rcvTimeDelta;
        rcvStartTime = DateTime.Now.Ticks;
        byte t = reader.GetByte();
        if (IsServer)
        {
            ServerMessageTypes messageType = (ServerMessageTypes)t;
            server.HandleData(messageType, peer, reader);
        }
        else if(IsClient)
        {
            ClientMessageTypes messageType = (ClientMessageTypes)t;
            client.HandleData(messageType, peer, reader);
        }
        rcvEndTime = DateTime.Now.Ticks;
        if (rcvStartTime > rcvEndTime)
        {
            rcvTimeDelta = long.MaxValue - rcvStartTime;
            rcvTimeDelta += rcvEndTime;
        }
        else
        {
            rcvTimeDelta = rcvEndTime - rcvStartTime;
        }
        Logger.Log("Handle Message Time " + TimeSpan.FromTicks(rcvTimeDelta).TotalMilliseconds, Log_Channel.PERFORMANCE, Log_Priority.NORMAL);
    }

    private void HandleDisconnect(NetPeer peer, DisconnectInfo disconnectInfo)
    {
        Logger.Log("Connection Lost for " + peer.EndPoint.Host + ", port " + peer.EndPoint.Port + ", id " + peer.ConnectId);
        switch (disconnectInfo.Reason)
        {
            case DisconnectReason.RemoteConnectionClose:
                Logger.Log("Reason for disconnect: " + disconnectInfo.Reason + " : " + disconnectInfo.AdditionalData.ToString());
                break;
            case DisconnectReason.SocketReceiveError:
            case DisconnectReason.SocketSendError:
                Logger.LogWarning("Reason for disconnect: " + disconnectInfo.Reason + " : " + disconnectInfo.SocketErrorCode.ToString());
                break;
            default:
                Logger.Log("Reason for disconnect: " + disconnectInfo.Reason);
                break;
        }
        // On the server, the connection is removed and the departed peer's players are queued for
        // destruction through this object's Client component, keyed by connection id.
        if (IsServer)
        {
            server.RemoveConnection(peer.ConnectId);
            client.DestroyPlayer(peer.ConnectId);
        }
        else
        {
            IsConnected = false;
        }
    }

    #region Implement INetEventListener
    public void OnPeerConnected(NetPeer peer)
    {
        Logger.Log("Connection Successful");
        IsConnected = true;
        if(IsServer)
        {
            
        }
    }

    public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
        HandleDisconnect(peer, disconnectInfo);
    }

    public void OnNetworkError(NetEndPoint endPoint, int socketErrorCode)
    {
        // The integer code is cast to SocketError so the log shows its name.
        Logger.LogError("Network Error for " + endPoint.Host + ", port " + endPoint.Port + ", error code " + (System.Net.Sockets.SocketError)socketErrorCode);
    }

    public void OnNetworkReceive(NetPeer peer, NetDataReader reader, DeliveryMethod deliveryMethod)
    {
        HandleMessages(peer, reader);
    }

    public void OnNetworkReceiveUnconnected(NetEndPoint remoteEndPoint, NetDataReader reader, UnconnectedMessageType messageType)
    {
        //Is a connectionless data packet
        Logger.Log("Unconnected data recieved.");
    }

    public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
    {
        Logger.Log("Latency " + latency + " for " + peer.ConnectId, Log_Channel.PERFORMANCE, Log_Priority.LOW);
        Logger.Log("Stats:\n" + peer.Statistics.ToString(), Log_Channel.PERFORMANCE, Log_Priority.LOW);
    }

    public void OnConnectionRequest(ConnectionRequest request)
    {
        Logger.Log("Connection Request from " + request.RemoteEndPoint.Host + " port " + request.RemoteEndPoint.Port);
        if (IsServer)
        {
            server.OnConnectionRequest(request);
        }
        if(IsClient)
        {
            client.OnConnectionRequest(request);
        }
    }
    #endregion 

    public bool GetPrefabFromNetType(NetworkObjectType typ, out GameObject obj)
    {
        // Returns false and a null prefab when the type has no Spawnables entry.
        return TypeToPrefabDict.TryGetValue(typ, out obj);
    }
    /// <summary>
    /// Adds two random ints, each in [int.MinValue, int.MaxValue), giving a long that may be
    /// negative or zero; e.g. -5 and 12 give 7. It draws again while ContainsKey reports the value
    /// as taken.
    /// </summary>
    public long GetUniqueID(Func<long, bool> ContainsKey)
    {
        long result = levelControl.random.Next(int.MinValue, int.MaxValue);
        result += levelControl.random.Next(int.MinValue, int.MaxValue);
        while (ContainsKey(result))
        {
            result = levelControl.random.Next(int.MinValue, int.MaxValue);
            result += levelControl.random.Next(int.MinValue, int.MaxValue);

            //if we belabor the connections by going through them all twice or four times, thats okay. There probably won't
            //be billions of connections and if the tick rate is high enough, by the second loop the connection will have been removed.
        }
        return result;
    }

    public void SendSocketMessage(byte enumval, string str, NetPeer Target)
    {
        if (str.Length > MAX_STRING_MESSAGE_SIZE)
        {
            // This branch only runs for strings over 128 characters, so the 10-character preview
            // always exists.
            Logger.LogWarning("Max string message size exceeded. Size was " + str.Length + ", first 10 characters were '" + str.Substring(0, 10) + "'" );
            return;
        }
        NetDataWriter writer = new NetDataWriter(64, true);
        writer.Put(enumval);
        writer.Put(str);
        // Layout is the type byte then the string, matching the STRING cases that read it with
        // GetString.
        Target.Send(writer, DeliveryMethod.ReliableUnordered);
    }

    public void SendSimpleCommand(byte message, NetPeer Target)
    {
        byte[] data = new byte[] { message };
        // Only the command byte is sent, so the receiver's HandleData gets a reader with no
        // payload after the type.
        Target.Send(data, DeliveryMethod.ReliableOrdered);
    }
}
