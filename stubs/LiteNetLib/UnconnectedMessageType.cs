// Part of the replacement for the missing part of the game's modified LiteNetLib copy;
// the transport is handed to the LiteNetLib 2.1.5 package (alias LNL).
namespace LiteNetLib
{
	public enum UnconnectedMessageType
	{
		BasicMessage,
		Broadcast
	}
}
