/*
 * Stores a game time as a day plus ticks within that day, 1440 per day, and compares times by
 * flattening them to one tick count. Now and OffsetFromNow build fresh instances from
 * GameManager's clock, so callers can shift them without touching game state.
 */
using UnityEngine;

[System.Serializable]
	public class OobletsTime : SaveableClass
	{
		public int day;
		public int time;

		public OobletsTime()
		{

		}

		public OobletsTime(int _day, int _time)
		{
			day = _day;
			time = _time;
		}
	
			
		/// <summary>
		/// Keeps time within 0–1439 by carrying into the day; for example, time 1430 plus 20
		/// becomes the next day at 10.
		/// </summary>
		public void OffsetBy(int ticks)
		{
			time += ticks;
			while (time < 0 || time >= (60 * 24))
			{
				if (time < 0)
				{
					time += (60 * 24);
					day--;
				}

				if (time >= (60 * 24))
				{
					time -= (60 * 24);
					day++;
				}
			}
		}

		/// <summary>
		/// Steps one tick at a time, so a target earlier than the current time rolls over into the
		/// next day.
		/// </summary>
		public void FastForwardUntilTime(int timeInTicks)
		{
			while(time != timeInTicks)
			{
				OffsetBy(1);
			}
		}

		public static OobletsTime Now()
		{
			var copy = new OobletsTime
			{
				time = GameManager.I().timeOfDayInTicks,
				day = GameManager.I().day,
			};

			return copy;
		}

		public static OobletsTime OffsetFromNow(int ticks)
		{
			var now = Now();
			now.OffsetBy(ticks);
			return now;
		}

		public bool IsAfter (OobletsTime other)
		{
			return AsTicks() > other.AsTicks();
		}
    	
		public int AsTicks()
		{
			return day * 24 * 60 + time;
		}

		public bool DateIsSame(OobletsTime date)
		{
			// Both day and time must match, unlike a time-of-day check alone.
			return date.day == this.day && date.time == this.time;
		}

		public bool IsBefore(OobletsTime other)
		{
			return this.AsTicks() < other.AsTicks();
		}

		public static bool OnTheHour()
		{
			return GameManager.I().timeOfDayInTicks % 60 == 0;
		}

		public bool HasPassed()
		{
			return IsBefore(Now());
		}

		public bool HasPassedOrNow()
		{
			return HasPassed() || DateIsSame(Now());
		}
	public int savedIndex { get; set; }

	public bool isSaved { get; set; }

	public void Save()
	{
		new OobSave.OobletsTime_Save().Save(this);
	}

}
