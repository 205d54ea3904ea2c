/*
 * Serializable per-day record of distance and odometer. Its display helpers divide Distance by
 * 1000 and show it as kilometres with one decimal, while Odometer is printed without conversion.
 */
using System;

using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(
      Namespace = ""
      )]
    public class NVCAPIDailyDistance
    {
        [DataMember]
        public DateTime Day;
        [DataMember]
        public Double Distance;
        [DataMember]
        public Double Odometer;

        public NVCAPIDailyDistance(DateTime day, Double distance, Double odometer)
        {
            Day = day;
            Distance = distance;
            Odometer = odometer;
        }

        public Double DistanceKm
        {
            get
            {
                // Example: a Distance of 12345 becomes 12.345, which rounds to 12.3.
                return Math.Round(Distance / 1000, 1);
            }
        }

        public string DistanceKmString
        {
            get
            {
                return String.Format("{0} km", DistanceKm);
            }
        }

        public string OdometerString
        {
            get
            {
                return String.Format("{0} km", Odometer);
            }
        }
    }
}
