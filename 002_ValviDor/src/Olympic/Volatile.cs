/*
 * Holds the changing state of one Olympic match series, such as its fee, status, join counts and
 * start time.
 */
using System;

namespace Olympic {

	public class Volatile {

		public DateTime StartTime { get; private set; }
		public DateTime StartTime_Accurate { get; private set; }
		public int seriesId;
		public Fee Fee;
		public Status Status;
		public int MinPlayer;
		public int StartSoonCountdown; // Seconds. Not used in API level 3.
		public int EnterCountdown;
		public int[] StartSoonAlerts; // Seconds. Not used in API level 3.
		public int CurrentJoinedCount;
		public bool Joined;
		public int GameID;

		/// <summary>
		/// Shifts the server start time onto the local clock. With server time 1000 and local time
		/// 990 the bias is 10, so a start of 1600 gives StartTime at 1590, while StartTime_Accurate
		/// keeps 1600.
		/// </summary>
		public void SetStartTime(int startTimestamp, int currentServerTimeStamp) {
			int localTimestamp = Helper.DateTimeToTimestamp(DateTime.Now);
			int localServerBias = currentServerTimeStamp - localTimestamp;
			StartTime_Accurate = Helper.TimestampToDateTime(startTimestamp);
			StartTime = Helper.TimestampToDateTime(startTimestamp - localServerBias);
		}
	}
}
