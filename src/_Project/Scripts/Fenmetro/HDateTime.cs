/*
 * Hour-of-day window arithmetic: a window runs from minHour up to but excluding maxHour, and it
 * wraps past midnight when minHour is greater than maxHour. One method tests an hour against a
 * window, and the other measures how much of the rest of a day lies outside the window.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Fenmetro {
	public static class HDateTime {
		/// <summary>
		/// A wrapping window is unrolled onto a 0–48 scale. With 22 to 6, hour 2 becomes 26 against
		/// an end of 30 and passes, while hour 10 fails because 22 &lt;= 10 is false. Equal bounds
		/// count as the whole day.
		/// </summary>
		public static bool HourIsInTimeTranche(int hour, int minHour, int maxHour) {
			int maxHourClamped = maxHour + (minHour > maxHour ? 24 : 0);
			int hourClamped = hour + ((minHour > maxHour && hour < maxHour) ? 24 : 0);
			return (minHour <= hourClamped && hour < maxHourClamped) || (minHour == maxHour);
		}
		
		/// <summary>
		/// Starts from the seconds left until next midnight and subtracts window time from them. At
		/// 20:00 with 22 to 6, 14400 s minus the 7200 s of 22–24 gives 7200.
		/// </summary>
		public static double GetSecondsInOutsideTimeTranche(DateTime date, int minHour, int maxHour) {
			DateTime nightMidnight = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
			nightMidnight = nightMidnight.AddDays(1d);
			
			TimeSpan toCurrentHour = nightMidnight - date;
			double timeSpanInSec = Math.Abs(toCurrentHour.TotalSeconds);
			
			List<MINMAX> tranches = new List<MINMAX>();
			//The tranche crossed midnight
			if(minHour > maxHour) {
				MINMAX tranche1 = new MINMAX();
				tranche1.min = minHour;
				tranche1.max = 24;
				tranches.Add(tranche1);
				
				MINMAX tranche2 = new MINMAX();
				tranche2.min = 0;
				tranche2.max = maxHour;
				tranches.Add(tranche2);
			}
			//The tranche is within 1 day
			else {
				MINMAX tranche = new MINMAX();
				tranche.min = minHour;
				tranche.max = maxHour;
				tranches.Add(tranche);
			}

			for(int i = 0; i < tranches.Count; i++) {
				bool trancheBeginsAfterCurrentTime = date.Hour <= tranches[i].min && date.Hour <= tranches[i].max; 
				bool trancheBeginsBeforeCurrentTime = date.Hour >= tranches[i].min && date.Hour < tranches[i].max;

				
				//if the date is in the tranche remove the time until the end of the tranche
				if(trancheBeginsBeforeCurrentTime) {
					DateTime minTranche; 
					// DateTime hours stop at 23, so an end of 24 maps to the next midnight.
					if(tranches[i].max == 24) {
						minTranche = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
						minTranche = minTranche.AddDays(1d);
					}
					else {
						minTranche = new DateTime(date.Year, date.Month, date.Day, tranches[i].max, 0, 0);
					}
							
					TimeSpan toMinTrancheSpan = minTranche - date;
					double toMinTranche = toMinTrancheSpan.TotalSeconds;
					timeSpanInSec -= toMinTranche;
					
				}
				//if the tranche is still ahead remove the whole tranche from the time span
				else if(trancheBeginsAfterCurrentTime) {
					double sec = (tranches[i].max - tranches[i].min) * 60 * 60;
					timeSpanInSec -= sec;
				}
			}

			tranches = null;
			return timeSpanInSec;
		}
	}

}
