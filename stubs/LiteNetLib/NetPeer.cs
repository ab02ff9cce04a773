// Part of the replacement for the missing part of the game's modified LiteNetLib copy;
// the transport is handed to the LiteNetLib 2.1.5 package (alias LNL).
extern alias LNL;

using System;
using System.Threading;
using LiteNetLib.Utils;
using LnlConnectionState = LNL::LiteNetLib.ConnectionState;
using LnlDeliveryMethod = LNL::LiteNetLib.DeliveryMethod;
using LnlPeer = LNL::LiteNetLib.NetPeer;

namespace LiteNetLib
{
	public class NetPeer
	{
		private static long lastConnectId;
		private readonly LnlPeer peer;

		public long ConnectId { get; }
		public NetEndPoint EndPoint { get; }
		public NetStatistics Statistics { get; }

		internal NetPeer(LnlPeer peer)
		{
			this.peer = peer;
			ConnectId = Interlocked.Increment(ref lastConnectId);
			EndPoint = new NetEndPoint(peer);
			Statistics = new NetStatistics(peer.Statistics);
		}

		//Read live from the LNL peer, whose state its own threads update (no PollEvents needed)
		public ConnectionState ConnectionState
		{
			get
			{
				switch (peer.ConnectionState)
				{
					case LnlConnectionState.Outgoing:
						return ConnectionState.InProgress;
					case LnlConnectionState.Connected:
					case LnlConnectionState.EndPointChange:
						return ConnectionState.Connected;
					case LnlConnectionState.ShutdownRequested:
						return ConnectionState.ShutdownRequested;
					default:
						return ConnectionState.Disconnected;
				}
			}
		}

		public void Send(NetDataWriter writer, DeliveryMethod method)
		{
			peer.Send(writer.Data, 0, writer.Length, ToLnl(method));
		}

		public void Send(byte[] data, DeliveryMethod method)
		{
			peer.Send(data, ToLnl(method));
		}

		private static LnlDeliveryMethod ToLnl(DeliveryMethod method)
		{
			return Enum.Parse<LnlDeliveryMethod>(method.ToString());
		}
	}
}
