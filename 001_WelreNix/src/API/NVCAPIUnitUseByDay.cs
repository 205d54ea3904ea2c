/*
 * Extends the daily distance record with a count of working periods and a working time in seconds,
 * and adds day-name and hours display strings. A per-unit container groups these records in a list
 * that AddDailyUnitUse fills in call order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Globalization;
using NavCenterCore.Utils;

namespace WelreNix.API
{
    [DataContract(
      Namespace = ""
      )]
    public class NVCAPIDailyUnitUse: NVCAPIDailyDistance
    {
        [DataMember]
        public Int32 WorkingPeriods;
        /// <summary>
        /// Working time in seconds, as read by WorkingHoursString.
        /// </summary>
        [DataMember]
        public Int32 WorkingTime;

        public NVCAPIDailyUnitUse(DateTime day, Double distance, Double odometer, Int32 workingPeriods, Int32 workingTime) :
                      base(day, distance, odometer)

        {
            WorkingPeriods = workingPeriods;
            WorkingTime = workingTime;
        }

        public string DayDateString
        {
            get
            {
                return Date.GetLongDateWithDayString(Day);
            }
        }

        public string StortDateDayString
        {
            get
            {
                return Date.GetShortDateWithDayString(Day);
            }
        }




        public string ShortDayNameString
        {
            get
            {
                // DayOfWeek counts from Sunday as 0, which matches the index order of the
                // culture's abbreviated day names.
                return DateTimeFormatInfo.CurrentInfo.AbbreviatedDayNames[(int)Day.DayOfWeek];
            }
        }


        public string WorkingHoursString
        {
            get
            {
                TimeSpan timeSpan = new TimeSpan(0, 0, WorkingTime);
                // Example: 90061 seconds is 25 h 1 min 1 s and prints "25:01:01", because hours
                // come from TotalHours and not from the day-limited Hours field.
                return String.Format("{0}{1}", (int)timeSpan.TotalHours, timeSpan.ToString(@"\:mm\:ss"));
            }
        }
    }

    [DataContract(Namespace = "")]
    public class NVCAPIUnitUseByDay
    {
        [DataMember]
        public NVCAPIUnit Unit;

        [DataMember]
        public List<NVCAPIDailyUnitUse> UnitUses;

        public NVCAPIUnitUseByDay(NVCAPIUnit unit)
        {
            Unit = unit;
            UnitUses = new List<NVCAPIDailyUnitUse>();
        }

        public void AddDailyUnitUse(NVCAPIDailyUnitUse unitUse)
        {
            UnitUses.Add(unitUse);
        }
    }
}
