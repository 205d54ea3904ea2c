/*
 * Defines the data contract shapes for driver log events: border crossings, ignition changes and
 * digital input changes. Each event inherits its time span, position, distance, odometer, address
 * and nearby points of interest from DriverLogPointBase. Each list of events is wrapped together
 * with the NVCAPIUnit it belongs to.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WelreNix.API
{
    /// <summary>
    /// Abstract, so only the derived event types are instantiated. Their own DataMember fields are
    /// serialized together with these inherited ones.
    /// </summary>
    [DataContract(Namespace = "")]
    public abstract class DriverLogPointBase
    {
        [DataMember]
        public System.DateTime FromDate;

        [DataMember]
        public System.DateTime ToDate;

        [DataMember]
        public double Lon;

        [DataMember]
        public double Lat;

        [DataMember]
        public double Distance;

        [DataMember]
        public double Odometer;

        [DataMember]
        public string Address;

        [DataMember]
        public string GlobalObjects;

        /// <summary>
        /// Null unless the XML or the caller supplies it, because no constructor creates the list.
        /// </summary>
        [DataMember]
        public List<NVCAPIPOI> POIList;
    }

    [DataContract(Namespace = "")]
    public class NVCAPIBorderCrossing : DriverLogPointBase
    {
        [DataMember]
        public int FromGeoInfo;

        [DataMember]
        public int ToGeoInfo;
    }

    /// <summary>
    /// Pairs one unit with its crossings. No constructor creates BorderCrossingList, so it is null
    /// unless it is filled or present in the XML.
    /// </summary>
    [DataContract(Namespace = "")]
    public class NVCAPIBorderCrossings
    {
        [DataMember]
        public NVCAPIUnit Unit;

        [DataMember]
        public List<NVCAPIBorderCrossing> BorderCrossingList;
    }

    [DataContract(Namespace = "")]
    public class NVCAPIIgnitionChange : DriverLogPointBase
    {
        [DataMember]
        public int FromValue;

        [DataMember]
        public int ToValue;
    }

    [DataContract(Namespace = "")]
    public class NVCAPIIgnitionChanges
    {
        [DataMember]
        public NVCAPIUnit Unit;

        [DataMember]
        public List<NVCAPIIgnitionChange> IgnitionChangeList;
    }

    /// <summary>
    /// Stores each state twice, as a number and as text, for the input identified by DigitType and
    /// Digit.
    /// </summary>
    [DataContract(Namespace = "")]
    public class NVCAPIDigitChange : DriverLogPointBase
    {
        [DataMember]
        public int DigitType;

        [DataMember]
        public int Digit;

        [DataMember]
        public int FromValue;

        [DataMember]
        public int ToValue;

        [DataMember]
        public string FromText;

        [DataMember]
        public string ToText;
    }

    [DataContract(Namespace = "")]
    public class NVCAPIDigitChanges
    {
        [DataMember]
        public NVCAPIUnit Unit;

        [DataMember]
        public List<NVCAPIDigitChange> DigitChangeList;
    }

    [DataContract(Namespace = "")]
    public class NVCAPIPOI
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string URL { get; set; }

        /// <summary>
        /// Explicit empty constructor for code that creates points of interest directly; all three
        /// properties stay null until they are set.
        /// </summary>
        public NVCAPIPOI()
        {
        }
    }
}
