/*
 * Serializable track containers that pair a unit with its ordered positions. There is a plain form
 * and an analysed form whose positions carry attribute lists. Both offer a parameterless
 * constructor and one that stores references to the unit and list passed in.
 */
using System.Collections.Generic;

using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(
        Namespace = ""
        )]
    public class NVCAPITrack
    {
        [DataMember]
        public NVCAPIUnit Unit;

        [DataMember]
        public List<NVCAPITrackPosition> TrackPositions;

        /// <summary>
        /// Leaves Unit and TrackPositions null until they are set.
        /// </summary>
        public NVCAPITrack()
        {
        }

        public NVCAPITrack(NVCAPIUnit unit, List<NVCAPITrackPosition>trackPositions )
        {
            Unit = unit;
            TrackPositions = trackPositions;
        }
    }

    /// <summary>
    /// The known-type list lets the serializer resolve the concrete PositionAttribute subclasses
    /// found inside each position's attribute list.
    /// </summary>
    [DataContract(
        Namespace = ""
        )]
    [KnownType(typeof(PositionAttribute))]
    [KnownType(typeof(DailyFirstPosAttribute))]
    [KnownType(typeof(DailyLastPosAttribute))]
    [KnownType(typeof(ParkingPosAttribute))]
    [KnownType(typeof(DigitChangePosAttribute))]
    public class NVCAPIAnalyzedTrack
    {
        [DataMember]
        public NVCAPIUnit Unit;

        [DataMember]
        public List<NVCAPIAnalyzedTrackPosition> TrackPositions;

        public NVCAPIAnalyzedTrack()
        {
        }

        public NVCAPIAnalyzedTrack(NVCAPIUnit unit, List<NVCAPIAnalyzedTrackPosition> trackPositions)
        {
            Unit = unit;
            TrackPositions = trackPositions;
        }
    }
}
