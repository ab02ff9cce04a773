// Part of the replacement for the missing part of the game's modified LiteNetLib copy;
// the transport is handed to the LiteNetLib 2.1.5 package (alias LNL).
extern alias LNL;

using LnlStatistics = LNL::LiteNetLib.NetStatistics;

namespace LiteNetLib
{
	public class NetStatistics
	{
		private readonly LnlStatistics statistics;

		internal NetStatistics(LnlStatistics statistics)
		{
			this.statistics = statistics;
		}

		public override string ToString()
		{
			return statistics.ToString();
		}
	}
}
