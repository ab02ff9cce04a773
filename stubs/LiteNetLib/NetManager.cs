// Part of the replacement for the missing part of the game's modified LiteNetLib copy;
// the transport is handed to the LiteNetLib 2.1.5 package (alias LNL).
extern alias LNL;

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using LiteNetLib.Utils;
using LnlConnectionRequest = LNL::LiteNetLib.ConnectionRequest;
using LnlDeliveryMethod = LNL::LiteNetLib.DeliveryMethod;
using LnlDisconnectInfo = LNL::LiteNetLib.DisconnectInfo;
using LnlListener = LNL::LiteNetLib.INetEventListener;
using LnlManager = LNL::LiteNetLib.NetManager;
using LnlPacketReader = LNL::LiteNetLib.NetPacketReader;
using LnlPeer = LNL::LiteNetLib.NetPeer;
using LnlUnconnectedMessageType = LNL::LiteNetLib.UnconnectedMessageType;
using LnlWriter = LNL::LiteNetLib.Utils.NetDataWriter;

namespace LiteNetLib
{
	public class NetManager
	{
		private readonly LnlManager manager;
		private readonly Dictionary<LnlPeer, NetPeer> peers = new Dictionary<LnlPeer, NetPeer>(ReferenceEqualityComparer.Instance);
		private readonly int maxConnections;

		public NetManager(INetEventListener listener) : this(listener, 1)
		{
		}

		public NetManager(INetEventListener listener, int maxConnections)
		{
			// The count is only stored, and no peer is turned away for it in this stub, whereas
			// LiteNetLib's NetManager refuses connections beyond the maximum it was given.
			this.maxConnections = maxConnections;
			//Events stay queued until PollEvents (UnsyncedEvents is off); LNL recycles its readers after each event
			manager = new LnlManager(new Listener(this, listener));
			manager.AutoRecycle = true;
			manager.EnableStatistics = true;
			manager.IPv6Enabled = false;
		}

		public bool Start(int port)
		{
			return manager.Start(port);
		}

		public NetPeer Connect(string address, int port, NetDataWriter connectData)
		{
			LnlPeer peer = manager.Connect(address, port, LnlWriter.FromBytes(connectData.Data, 0, connectData.Length));
			return peer == null ? null : Wrap(peer);
		}

		public void PollEvents()
		{
			manager.PollEvents();
		}

		public void Stop()
		{
			manager.Stop();
		}

		internal NetPeer Wrap(LnlPeer peer)
		{
			lock (peers)
			{
				NetPeer wrapper;
				if (!peers.TryGetValue(peer, out wrapper))
				{
					wrapper = new NetPeer(peer);
					peers.Add(peer, wrapper);
				}
				return wrapper;
			}
		}

		private NetPeer Unwrap(LnlPeer peer)
		{
			NetPeer wrapper = Wrap(peer);
			lock (peers)
			{
				peers.Remove(peer);
			}
			return wrapper;
		}

		private static NetDataReader CopyRemaining(LnlPacketReader reader)
		{
			return new NetDataReader(reader == null || reader.AvailableBytes <= 0 ? new byte[0] : reader.GetRemainingBytes());
		}

		private class Listener : LnlListener
		{
			private readonly NetManager owner;
			private readonly INetEventListener listener;

			public Listener(NetManager owner, INetEventListener listener)
			{
				this.owner = owner;
				this.listener = listener;
			}

			public void OnPeerConnected(LnlPeer peer)
			{
				listener.OnPeerConnected(owner.Wrap(peer));
			}

			public void OnPeerDisconnected(LnlPeer peer, LnlDisconnectInfo info)
			{
				DisconnectReason reason;
				if (!Enum.TryParse(info.Reason.ToString(), out reason))
				{
					reason = info.SocketErrorCode != SocketError.Success ? DisconnectReason.SocketReceiveError : DisconnectReason.ConnectionFailed;
				}
				DisconnectInfo disconnectInfo = new DisconnectInfo();
				disconnectInfo.Reason = reason;
				disconnectInfo.SocketErrorCode = (int)info.SocketErrorCode;
				disconnectInfo.AdditionalData = CopyRemaining(info.AdditionalData);
				listener.OnPeerDisconnected(owner.Unwrap(peer), disconnectInfo);
			}

			public void OnNetworkError(IPEndPoint endPoint, SocketError socketError)
			{
				listener.OnNetworkError(new NetEndPoint(endPoint), (int)socketError);
			}

			public void OnNetworkReceive(LnlPeer peer, LnlPacketReader reader, byte channelNumber, LnlDeliveryMethod deliveryMethod)
			{
				DeliveryMethod method;
				if (!Enum.TryParse(deliveryMethod.ToString(), out method))
				{
					method = DeliveryMethod.ReliableOrdered;
				}
				listener.OnNetworkReceive(owner.Wrap(peer), CopyRemaining(reader), method);
			}

			public void OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, LnlPacketReader reader, LnlUnconnectedMessageType messageType)
			{
				UnconnectedMessageType type = messageType == LnlUnconnectedMessageType.Broadcast ? UnconnectedMessageType.Broadcast : UnconnectedMessageType.BasicMessage;
				listener.OnNetworkReceiveUnconnected(new NetEndPoint(remoteEndPoint), CopyRemaining(reader), type);
			}

			public void OnNetworkLatencyUpdate(LnlPeer peer, int latency)
			{
				listener.OnNetworkLatencyUpdate(owner.Wrap(peer), latency);
			}

			public void OnConnectionRequest(LnlConnectionRequest request)
			{
				listener.OnConnectionRequest(new ConnectionRequest(owner, request));
			}
		}
	}
}
