using System;

namespace LiteNetLib
{
	/// <summary>
	/// Reason why client was disconnected
	/// </summary>
	public enum DisconnectReason
	{
		SocketReceiveError,
		ConnectionFailed,
		Timeout,
		SocketSendError,
		RemoteConnectionClose,
		DisconnectPeerCalled
	}

	/// <summary>
	/// Network send options
	/// </summary>
	public enum DeliveryMethod
	{
		Unreliable,
		ReliableUnordered,
		Sequenced,
		ReliableOrdered
	}

	/// <summary>
	/// Flags let states be tested as a set: Any is 7 and excludes Disconnected (8), so (state &amp;
	/// Any) != 0 only while connected or connecting.
	/// </summary>
	[Flags]
	public enum ConnectionState
	{
		/// <summary>
		/// First peer initialization and connection is in progress
		/// </summary>
		InProgress = 1 << 0,
		/// <summary>
		/// Connection successfully established
		/// </summary>
		Connected = 1 << 1,
		/// <summary>
		/// Peer requested disconnect, waiting for current packets to be sent
		/// </summary>
		ShutdownRequested = 1 << 2,
		/// <summary>
		/// Peer is disconnected, but still holds resources for some time
		/// </summary>
		Disconnected = 1 << 3,

		/// <summary>
		/// All connected peer states
		/// </summary>
		Any = InProgress | Connected | ShutdownRequested
	}

	/// <summary>
	/// Available flags to choose what type of local addresses should and should not be included in discovery.
	/// </summary>
	[Flags]
	public enum LocalAddrType
	{
		IPv4 = 1 << 0,
		IPv6 = 1 << 1,
		/// <summary>
		/// 3, selecting both address families.
		/// </summary>
		All = IPv4 | IPv6
	}

	/// <summary> 
	/// Action that should be done with received connection request
	/// </summary>
	public enum ConnectionRequestResult
	{
		/// <summary>
		/// Delayed processing, waiting for accept or reject
		/// </summary>
		None,
		/// <summary>
		/// Accept connection
		/// </summary>
		Accept,
		/// <summary>
		/// Reject connection
		/// </summary>
		Reject,
    }
}
