// Part of the replacement for the missing part of the game's modified LiteNetLib copy;
// the transport is handed to the LiteNetLib 2.1.5 package (alias LNL).
using System.Net;

namespace LiteNetLib
{
	public class NetEndPoint
	{
		public string Host { get; }
		public int Port { get; }

		internal NetEndPoint(IPEndPoint endPoint)
		{
			Host = endPoint == null ? "" : endPoint.Address.ToString();
			Port = endPoint == null ? 0 : endPoint.Port;
		}
	}
}
