/*
 * Collects one player connection's ping samples and creation time, and works out average, minimum
 * and maximum ping and session length each time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace PlayerModule
{
	public class PlayerConnectionInfo
	{
		public PlayerConnectionInfo ()
		{
			Pings = new List<int>();
		}

		public void UpdatePing(int pingValue)
		{
			Pings.Add(pingValue);
		}

		public int Id { get; set; }
		public List<int> Pings { get; set; }
		/// <summary>
		/// Each ping statistic returns -1 when there are no samples. The cast truncates the
		/// average, so samples 10 and 15 give 12.
		/// </summary>
		public int AvgPing { get { return Pings == null || Pings.Count == 0 ? -1 : (int)Pings.Average(); } }
		public int MinPing { get { return Pings == null || Pings.Count == 0 ? -1 : Pings.Min(); } }
		public int MaxPing { get { return Pings == null || Pings.Count == 0 ? -1 : Pings.Max(); } }
		public DateTime CreateTime { get; set; }
		public TimeSpan SessionDuration { get { return DateTime.Now - CreateTime; } }
	}
}
