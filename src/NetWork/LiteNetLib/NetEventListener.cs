using LiteNetLib.Utils;

namespace LiteNetLib
{
	/// <summary>
	/// Network event listener
	/// </summary>
	public interface INetEventListener
	{
		/// <summary>
		/// New remote peer connected to host, or client connected to remote host
		/// </summary>
		/// <param name="peer">Connected peer object</param>
		void OnPeerConnected(NetPeer peer);

		/// <summary>
		/// Peer disconnected
		/// </summary>
		/// <param name="peer">Disconnected peer</param>
		/// <param name="disconnectInfo">Additional information about disconnection</param>
		void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo);

		/// <summary>
		/// Network error (on send or receive)
		/// </summary>
		/// <param name="endPoint"></param>
		/// <param name="socketErrorCode"></param>
		void OnNetworkError(NetEndPoint endPoint, int socketErrorCode);

		/// <summary>
		/// Received some data
		/// </summary>
		/// <param name="peer">From peer</param>
		/// <param name="reader">DataReader containing all received data</param>
		/// <param name="deliveryMethod">Type of received message</param>
		void OnNetworkReceive(NetPeer peer, NetDataReader reader, DeliveryMethod deliveryMethod);

		/// <summary>
		/// Received unconnected message
		/// </summary>
		/// <param name="remoteEndPoint">Address of message sender</param>
		/// <param name="reader">DataReader containing all received data</param>
		/// <param name="messageType">Type of received message</param>
		void OnNetworkReceiveUnconnected(NetEndPoint remoteEndPoint, NetDataReader reader, UnconnectedMessageType messageType);

		/// <summary>
		/// On peer ping or rtt packet received
		/// </summary>
		/// <param name="peer">Peer</param>
		/// <param name="latency">Current ping time</param>
		void OnNetworkLatencyUpdate(NetPeer peer, int latency);

		/// <summary>
		/// On connection request received
		/// </summary>
		/// <param name="request">You can accept or disconnect connection from this object</param>
		void OnConnectionRequest(ConnectionRequest request);
	}

	/// <summary>
	/// Callbacks for NAT introduction; each carries the token string given with that introduction.
	/// </summary>
	public interface INatPunchListener
	{
		void OnNatIntroductionRequest(NetEndPoint localEndPoint, NetEndPoint remoteEndPoint, string token);
		/// <summary>
		/// Only the target endpoint is reported on success.
		/// </summary>
		void OnNatIntroductionSuccess(NetEndPoint targetEndPoint, string token);
    }
}
