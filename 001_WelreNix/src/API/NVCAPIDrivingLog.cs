/*
 * Serializable types carry one unit's stops grouped by day. NVCAPIDayStops holds a day's first and
 * last positions, its parkings and optional lists of other events, and DrivingLogEntriesForUI
 * flattens them into one ordered list for display. The list starts with the first position, then
 * the chosen event kinds sorted by time, and ends with the last position. NVCAPIStopsByDay pairs a
 * unit with its list of day stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace WelreNix.API
{
    /// <summary>
    /// An empty Namespace means the serialized element names carry no XML namespace; every contract
    /// in these files uses the same setting.
    /// </summary>
    [DataContract (Namespace = "")]
    public class NVCAPIDayStops
    {
        [DataMember]
        public DateTime Day;

        [DataMember]
        public NVCAPIParking DayFirstPosition;

        [DataMember]
        public NVCAPIParking DayLastPosition;

        [DataMember]
        public List<NVCAPIParking> Parkings;

        [DataMember]
        public List<NVCAPIDriverActivity> DriverActivities;

        [DataMember]
        public List<NVCAPIBorderCrossing> BorderCrossings;

        [DataMember]
        public List<NVCAPIIgnitionChange> IgnitionChanges;

        [DataMember]
        public List<NVCAPIDigitChange> DigitChanges;

        /// <summary>
        /// Only Parkings is set here and the other lists stay null. DrivingLogEntriesForUI checks
        /// each of those for null but enumerates Parkings without a check.
        /// </summary>
        public NVCAPIDayStops() 
        {
            Parkings = new List<NVCAPIParking>();
        }

        public NVCAPIDayStops(DateTime day, NVCAPIParking first, NVCAPIParking last, List<NVCAPIParking> parkings) 
        {
            Day = day;
            DayFirstPosition = first;
            DayLastPosition = last;
            Parkings = new List<NVCAPIParking>();
            // A null parkings argument leaves the empty list from the line above, so Parkings is
            // non-null after this constructor.
            if (parkings == null)
                return;
            Parkings = parkings;
        }

        /// <summary>
        /// Builds the display log from DayFirstPosition, the selected event kinds and
        /// DayLastPosition, with the first and last entries added whatever the flags are. The inner
        /// entries are sorted by FromDate, then ToDate. Ties keep insertion order, because OrderBy
        /// is a stable sort, and that order is parkings, ignition changes, digit changes, border
        /// crossings, then activities. For example, two parkings and one ignition change with only
        /// those two flags set give five entries.
        /// </summary>
        public List<NVCAPIDrivingLogEntryForUI> DrivingLogEntriesForUI(bool includeParkings, 
                                                                       bool includeIgnitionChanges, 
                                                                       bool includeDigitChanges, 
                                                                       bool includeBorderCrossings, 
                                                                       bool includeDriverActivities)
        {
            List<NVCAPIDrivingLogEntryForUI> result = new List<NVCAPIDrivingLogEntryForUI> { 
                new NVCAPIDrivingLogEntryForUI(DayFirstPosition, (int)ParkingTypes.DailyFirst) 
            };

            // create the part of the log between DayFirst and DayLast, that contains data of mixed types and therefore has to be sorted
            List<NVCAPIDrivingLogEntryForUI> InnerLogPart = new List<NVCAPIDrivingLogEntryForUI>();

            if (includeParkings)
            {
                // add Parkings
                foreach (NVCAPIParking park in Parkings)
                    InnerLogPart.Add(new NVCAPIDrivingLogEntryForUI(park, (int)ParkingTypes.Parking));
            }

            if (includeIgnitionChanges  &&  IgnitionChanges != null)
            {
                // add IgnitionChanges
                foreach (NVCAPIIgnitionChange ic in IgnitionChanges)
                    InnerLogPart.Add(new NVCAPIDrivingLogEntryForUI(ic));
            }

            if (includeDigitChanges  &&  DigitChanges != null)
            {
                // add DigitChanges
                foreach (NVCAPIDigitChange dc in DigitChanges)
                    InnerLogPart.Add(new NVCAPIDrivingLogEntryForUI(dc));
            }

            if (includeBorderCrossings  &&  BorderCrossings != null)
            {
                // add BorderCrossings
                foreach (NVCAPIBorderCrossing bc in BorderCrossings)
                    InnerLogPart.Add(new NVCAPIDrivingLogEntryForUI(bc));
            }

            // Activities whose ActivityType is 0 are left out of the log.
            if (includeDriverActivities  &&  DriverActivities != null)
            {
                // add DriverActivities
                foreach (NVCAPIDriverActivity da in DriverActivities.Where(d => d.ActivityType != 0))
                    InnerLogPart.Add(new NVCAPIDrivingLogEntryForUI(da));
            }

            // sort InnerLogPart by DateFrom and Date to
            InnerLogPart = InnerLogPart.OrderBy(a => a.FromDate).ThenBy(a => a.ToDate).ToList();

            // add Inner part of the log
            result.AddRange(InnerLogPart);


            // DailyLast is appended after the sorted part, so it stays last even if its time is
            // earlier.
            result.Add(new NVCAPIDrivingLogEntryForUI(DayLastPosition, (int)ParkingTypes.DailyLast));
            return result;
        }
    }

    [DataContract (Namespace = "")]
    public class NVCAPIStopsByDay
    {
        [DataMember]
        public NVCAPIUnit Unit;

        [DataMember]
        public List<NVCAPIDayStops> DayStops;

        /// <summary>
        /// dayStops is stored as given, so a null argument leaves DayStops null.
        /// </summary>
        public NVCAPIStopsByDay(NVCAPIUnit unit, List<NVCAPIDayStops> dayStops)
        {
            Unit = unit;
            DayStops = dayStops;
        }
    }

}
