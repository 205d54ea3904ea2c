/*
 * Serializable types describe mobile parkings. A parking zone carries a pay flag and an SMS code.
 * A mobile parking links a zone to a state, a time period, a position and an address, and one type
 * lists a unit's parkings. A wrapper pairs those parkings with nearby zones. Most constructors
 * start lists empty, but the two-argument unit constructor stores the list it is given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(Namespace="")]
    public class NVCAPIParkingZone
    {
        [DataMember]
        public bool PayZone;
        [DataMember]
        public string SMSCode;

        public NVCAPIParkingZone() {}

        public NVCAPIParkingZone(bool payZone, string smsCode)
        {
            PayZone = payZone;
            SMSCode = smsCode;
        }
    }

    [DataContract(Namespace="")]
    public class NVCAPIMobileParking
    {
        [DataMember]
        public NVCAPIParkingZone ParkingZone;
        [DataMember]
        public int State;
        [DataMember]
        public DateTime FromDate;
        [DataMember]
        public DateTime ToDate;
        [DataMember]
        public double Lat;
        [DataMember]
        public double Lon;
        [DataMember]
        public string Address;

        public NVCAPIMobileParking() {}

        public NVCAPIMobileParking(NVCAPIParkingZone parkingZone, int state, DateTime fromDate, DateTime toDate, double lat, double lon, string address)
        {
            ParkingZone = parkingZone;
            State = state;
            FromDate = fromDate;
            ToDate = toDate;
            Lat = lat;
            Lon = lon;
            Address = address;
        }

        /// <summary>
        /// Reads ParkingZone.SMSCode, so ParkingZone must be non-null; the parameterless
        /// constructor leaves it null. The output is the resource label, a colon, two spaces,
        /// FromDate, a space and the SMS code.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}:  {1} {2}", AppResources.CurrentMobileParking, FromDate, ParkingZone.SMSCode);
        }
    }

    [DataContract(Namespace="")]
    public class NVCAPIUnitMobileParkings
    {
        [DataMember]
        public NVCAPIUnit Unit;
        [DataMember]
        public List<NVCAPIMobileParking> MobileParkings;

        /// <summary>
        /// mobileParkings is stored as given, so a null argument leaves MobileParkings null, unlike
        /// the other two constructors.
        /// </summary>
        public NVCAPIUnitMobileParkings(NVCAPIUnit unit, List<NVCAPIMobileParking> mobileParkings)
        {
            Unit = unit;
            MobileParkings = mobileParkings;
        }

        public NVCAPIUnitMobileParkings(NVCAPIUnit unit)
        {
            Unit = unit;
            MobileParkings = new List<NVCAPIMobileParking>();
        }

        public NVCAPIUnitMobileParkings()
        {
            MobileParkings = new List<NVCAPIMobileParking>();
        }
    }

    [DataContract(Namespace="")]
    public class NVCAPIMobileParkingsWithZonesNearby
    {
        [DataMember]
        public NVCAPIUnitMobileParkings MobileParkings;
        [DataMember]
        public List<NVCAPIParkingZone> ParkingZonesNearby;

        /// <summary>
        /// Both members start non-null, but the inner object has no Unit until one is assigned.
        /// </summary>
        public NVCAPIMobileParkingsWithZonesNearby()
        {
            MobileParkings = new NVCAPIUnitMobileParkings();
            ParkingZonesNearby = new List<NVCAPIParkingZone>();
        }
    }

}
