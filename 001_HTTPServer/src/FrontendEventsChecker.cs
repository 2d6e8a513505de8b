/*
 * Reports, through registered callbacks, whether the current local time lies strictly between a
 * configured start and finish date. Init and DeInit add and remove handlers on one multicast
 * delegate, and each Check call evaluates the window and passes the result to all of them.
 */
using System;
using UnityEngine;

[Serializable]
public class FrontendEventsChecker
{
	[Serializable]
	public class FrontendData
	{
		[SerializeField]
		private int m_year = 2013;

		[SerializeField]
		private int m_month = 1;

		[SerializeField]
		private int m_day = 1;

		[SerializeField]
		private bool m_everyYearEvent = true;

		public FrontendData(int year, int month, int day)
		{
			this.m_year = year;
			this.m_month = month;
			this.m_day = day;
		}

		/// <summary>
		/// An every-year event uses the current year, so the same month-and-day window repeats
		/// yearly; the DateTime constructor throws if that day does not exist in the chosen year.
		/// </summary>
		public DateTime GetDataTime()
		{
			if (this.m_everyYearEvent)
			{
				return new DateTime(DateTime.Now.Year, this.m_month, this.m_day);
			}
			return new DateTime(this.m_year, this.m_month, this.m_day);
		}
	}

	[SerializeField]
	private FrontendEventsChecker.FrontendData m_eventDataStart = new FrontendEventsChecker.FrontendData(2013, 10, 15);

	[SerializeField]
	private FrontendEventsChecker.FrontendData m_eventDataFinish = new FrontendEventsChecker.FrontendData(2013, 11, 5);

	private Action<bool> m_callback;

	public void Init(Action<bool> callback)
	{
		m_callback += callback;
	}

	public void Check()
	{
		bool state = DateTime.Now > this.m_eventDataStart.GetDataTime() && DateTime.Now < this.m_eventDataFinish.GetDataTime();
		ActionExt.SafeInvoke<bool>(this.m_callback, state);
	}

	public void DeInit(Action<bool> callback)
	{
		m_callback -= callback;
	}
}
