/*
 * Serializable per-unit collection of daily distance records. The constructor starts an empty
 * list, and AddDailyDistance appends records in call order without checking for duplicate days.
 */
using System.Collections.Generic;

using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(Namespace = "")]
    public class NVCAPIUnitDistanceByDay
    {
        [DataMember]
        public NVCAPIUnit Unit;

        [DataMember]
        public List<NVCAPIDailyDistance> Distances;

        public NVCAPIUnitDistanceByDay(NVCAPIUnit unit)
        {
            Unit = unit;
            Distances = new List<NVCAPIDailyDistance>();
        }

        public void AddDailyDistance(NVCAPIDailyDistance distance)
        {
            Distances.Add(distance);
        }
    }
}
