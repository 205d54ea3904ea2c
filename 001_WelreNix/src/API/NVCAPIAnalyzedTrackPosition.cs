/*
 * Defines data-contract types for a track position that carries a list of attributes. Each
 * attribute is an abstract PositionAttribute subclass whose constructor sets the integer
 * PositionAttributeType discriminator to a fixed constant from 0 to 3. The discriminator is itself
 * a data member, so it travels in the serialized data alongside subclass fields such as
 * ParkingPosAttribute.ToDate or DigitChangePosAttribute.PreviousDigitState.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(
        Namespace = ""
        )]
    public class NVCAPIAnalyzedTrackPosition : NVCAPITrackPosition
    {
        [DataMember]
        public List<PositionAttribute> PositionAttributes;
    }


    [DataContract(Namespace = "")]
    public abstract class PositionAttribute
    {
        /// <summary>
        /// Readers can switch on this value instead of the runtime type, because each subclass
        /// constructor below writes a different constant.
        /// </summary>
        [DataMember]
        public Int32 PositionAttributeType;
    }

    [DataContract(Namespace = "")]
    public class DailyFirstPosAttribute : PositionAttribute
    {

        public DailyFirstPosAttribute()
        {
            PositionAttributeType = 0;
        }
    }

    [DataContract(Namespace = "")]
    public class DailyLastPosAttribute : PositionAttribute
    {
        public DailyLastPosAttribute()
        {
            PositionAttributeType = 1;
        }
    }

    [DataContract(Namespace = "")]
    public class ParkingPosAttribute : PositionAttribute
    {
        [DataMember]
        public DateTime ToDate;

        public ParkingPosAttribute()
        {
            PositionAttributeType = 2;
        }
    }

    [DataContract(Namespace = "")]
    public class DigitChangePosAttribute : PositionAttribute
    {
        [DataMember]
        public String PreviousDigitState;

        public DigitChangePosAttribute()
        {
            PositionAttributeType = 3;
        }
    }
}
