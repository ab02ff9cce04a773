using LiteNetLib.Utils;

namespace LiteNetLib
{
	//Additional information about peer disconnection
	public struct DisconnectInfo
	{
		//Additional information about reason.
		public DisconnectReason Reason;

		//Error code from socketerrorcode for better understanding
		public int SocketErrorCode;

		//Additional data
		public NetDataReader AdditionalData;
	}
}
