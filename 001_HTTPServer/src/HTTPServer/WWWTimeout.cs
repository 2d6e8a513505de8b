/*
 * A wait condition for a WWW request that gives up after a set number of seconds, timed from
 * construction with DateTime.Now. As an SMYieldInstruction it can be polled by
 * SMEnumerator.Create, and afterwards IsTimeoutEnd tells a timeout apart from a finished request.
 */
using System;

using UnityEngine;

namespace HTTPServer {
	public class WWWTimeout : SMYieldInstruction {
		private WWW m_www;
		private float m_timeout;
		private DateTime m_startConnectionTime;
		private bool m_isTimeOutEnd;
		
		/// <summary>
		/// The clock starts here, not when the passed WWW was created.
		/// </summary>
		public WWWTimeout(WWW www, float timeout) {
			m_www = www;
			m_timeout = timeout;
			m_startConnectionTime = DateTime.Now;
		}
		
		public WWWTimeout(string url, WWWForm form, float timeout) {
			m_www = new WWW(url, form);
			m_timeout = timeout;
			m_startConnectionTime = DateTime.Now;
		}
		
		public WWWTimeout(string url, float timeout) {
			m_www = new WWW(url);
			m_timeout = timeout;
			m_startConnectionTime = DateTime.Now;
		}
		
		public bool IsDone { 
			get {
				// The deadline is checked before isDone, so polling after the deadline reports a
				// timeout even if the request finished; the flag is only set when IsDone is read.
				if((DateTime.Now - m_startConnectionTime).TotalSeconds > m_timeout) {
					m_isTimeOutEnd = true;
					return true;
				}
				return m_www.isDone; 
			} 
		}
		
		public WWW WWW { 
			get {return m_www; } 
		}
		
		public bool IsTimeoutEnd { 
			get {return m_isTimeOutEnd; } 
		}
		
		public static explicit operator WWW(WWWTimeout val)
		{
			return val.m_www;
		}
	}
}
