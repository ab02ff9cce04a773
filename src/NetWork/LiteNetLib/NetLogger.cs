/*
 * Declares a logging callback taking a console color, format string and arguments.
 */
using System;

namespace LiteNetLib
{
	public interface INetLogger
	{
		void WriteNet(ConsoleColor color, string str, params object[] args);
	}
}
