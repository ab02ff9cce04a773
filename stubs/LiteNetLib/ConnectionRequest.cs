// Part of the replacement for the missing part of the game's modified LiteNetLib copy;
// the transport is handed to the LiteNetLib 2.1.5 package (alias LNL).
extern alias LNL;

using LnlConnectionRequest = LNL::LiteNetLib.ConnectionRequest;
using LnlPeer = LNL::LiteNetLib.NetPeer;

namespace LiteNetLib
{
	public class ConnectionRequest
	{
		private readonly NetManager manager;
		private readonly LnlConnectionRequest request;

		public NetEndPoint RemoteEndPoint { get; }

		internal ConnectionRequest(NetManager manager, LnlConnectionRequest request)
		{
			this.manager = manager;
			this.request = request;
			RemoteEndPoint = new NetEndPoint(request.RemoteEndPoint);
		}

		public NetPeer Accept()
		{
			LnlPeer peer = request.Accept();
			return peer == null ? null : manager.Wrap(peer);
		}
	}
}
