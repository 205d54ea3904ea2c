/*
 * Serializable parking record holding a time span, coordinates, distance, odometer, address and
 * matched global objects. A UI subclass turns several kinds of driving-log events into uniform
 * list rows. Each UI constructor passes the event's shared fields to the base constructor and
 * fixes the readonly ParkingType, and all but the first also fill a display label. StatusColor and
 * DateWithType then switch on ParkingType to choose the row colour and the time text. The
 * distance, odometer and address properties format the stored values for display.
 */
using System;
using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(
        Namespace = ""
    )]
    public class NVCAPIParking
    {
        [DataMember]
        public DateTime FromDate { set; get; }
        [DataMember]
        public DateTime ToDate { set; get; }
        [DataMember]
        public double Lon { set; get; }
        [DataMember]
        public double Lat { set; get; }
        [DataMember]
        public double Distance { set; get; }
        [DataMember]
        public double Odometer { set; get; }
        [DataMember]
        public String Address { set; get; }
        [DataMember]
        public String GlobalObjects { set; get; }


        /// <summary>
        /// Parameters arrive as lat then lon, the reverse of the property declaration order, so
        /// callers must pass latitude first.
        /// </summary>
        public NVCAPIParking(DateTime fromDate, DateTime toDate, double lat, double lon, double distance, double odometer, string address, string globalObjects)
        {
            FromDate = fromDate;
            ToDate = toDate;
            Lon = lon;
            Lat = lat;
            // Example: a distance of 1234.56789 is stored as 1234.568.
            Distance = Math.Round(distance, 3);// Cut to a low precision to avoid inconsistent string compare between Android and iOS
            Odometer = odometer;
            Address = address;
            GlobalObjects = globalObjects;
        }

        public override string ToString()
        {
            // Dates and numbers use the current culture's default formatting.
            return String.Format("{0} {1} {2} {3}", FromDate, ToDate, Distance, Address);
        }
    }


    public class NVCAPIDrivingLogEntryForUI : NVCAPIParking
    {
        /// <summary>
        /// Set only in constructors; StatusColor and DateWithType switch on this value.
        /// </summary>
        public readonly Int32 ParkingType;
        /// <summary>
        /// The label text is resolved once at construction and returned unchanged by TypeString.
        /// </summary>
        String _typeString;

        /// <summary>
        /// This overload sets neither field, so ParkingType keeps the default 0 and TypeString
        /// returns null.
        /// </summary>
        public NVCAPIDrivingLogEntryForUI(DateTime fromDate, DateTime toDate, double lat, double lon, double distance, double odometer, string address, string globalObjects) :
            base(fromDate, toDate, lat, lon, distance, odometer, address, globalObjects)
        {
        }
        public NVCAPIDrivingLogEntryForUI(NVCAPIParking apiParking, Int32 parkingType) :
                                base(apiParking.FromDate, apiParking.ToDate, apiParking.Lat, apiParking.Lon, apiParking.Distance, apiParking.Odometer, apiParking.Address, apiParking.GlobalObjects)
        {
            ParkingType = parkingType;
            // Only the three parking kinds get a localized label. Any other integer gives an empty
            // label, while ParkingType still keeps the value passed in.
            switch (ParkingType)
            {
                case (int)ParkingTypes.DailyFirst:
                    _typeString = AppResources.DailyFirst;
                    break;
                case (int)ParkingTypes.Parking:
                    _typeString = AppResources.Parking;
                    break;
                case (int)ParkingTypes.DailyLast:
                    _typeString = AppResources.DailyLast;
                    break;
                default:
                    _typeString = String.Empty;
                    break;
            }
        }

        public NVCAPIDrivingLogEntryForUI(NVCAPIIgnitionChange ignitionChange) :
                     base(ignitionChange.FromDate, ignitionChange.ToDate, ignitionChange.Lat, ignitionChange.Lon, ignitionChange.Distance, ignitionChange.Odometer, ignitionChange.Address, ignitionChange.GlobalObjects)
        {
          ParkingType = (int)ParkingTypes.IgnitionChange;
          // The label follows ToValue: 0 picks the IgnitionOn text, 1 picks the IgnitionOff text,
          // and any other value leaves the label empty.
          switch (ignitionChange.ToValue)
          {
              case 0:
                  _typeString = AppResources.IgnitionOn;
                  break;
              case 1:
                  _typeString = AppResources.IgnitionOff;
                  break;
              default:
                  _typeString = String.Empty;
                  break;
          }
        }


        public NVCAPIDrivingLogEntryForUI(NVCAPIDigitChange digitChange) :
                     base(digitChange.FromDate, digitChange.ToDate, digitChange.Lat, digitChange.Lon, digitChange.Distance, digitChange.Odometer, digitChange.Address, digitChange.GlobalObjects)
        {
            ParkingType = (int)ParkingTypes.DigitChange;
            // The event's ToText is shown as is, so if it is null, TypeString is null too.
            _typeString = digitChange.ToText;
        }




        public NVCAPIDrivingLogEntryForUI(NVCAPIBorderCrossing borderCrossing) :
                  base(borderCrossing.FromDate, borderCrossing.ToDate, borderCrossing.Lat, borderCrossing.Lon, borderCrossing.Distance, borderCrossing.Odometer, borderCrossing.Address, borderCrossing.GlobalObjects)
        {
            ParkingType = (int)ParkingTypes.BorderCrossing;

            // Each geo code is cast to a byte and decoded by GeoInfo.Init. The two country names
            // then form a label such as "A -> B".
            var fromGeoInfo = new GeoInfo();
            fromGeoInfo.Init((byte)borderCrossing.FromGeoInfo);

            var toGeoInfo = new GeoInfo();
            toGeoInfo.Init((byte)borderCrossing.ToGeoInfo);

            _typeString = fromGeoInfo.CountryName + " -> " + toGeoInfo.CountryName;
        }


        public NVCAPIDrivingLogEntryForUI(NVCAPIDriverActivity driverActivity) :
                  base(driverActivity.FromDate, driverActivity.ToDate, driverActivity.Lat, driverActivity.Lon, driverActivity.Distance, driverActivity.Odometer, driverActivity.Address, driverActivity.GlobalObjects)
        {
            ParkingType = (int)ParkingTypes.DiverActivity;

            // A missing driver still produces a login label, which ends in a dash instead of a
            // name and drive type.
            if (driverActivity.Driver == null)
            {
                _typeString = AppResources.DriverLogIn + "  -";
            }
            else
            {
                _typeString = AppResources.DriverLogIn + " " + driverActivity.Driver.Name + " [" + driverActivity.DriveTypeShortString + "]";
            }
        }


        // Used for green, red or orange coloring in the list depending on what this parking represents
        public Xamarin.Forms.Color StatusColor
        {
            get
            {
                // Daily-first and parking rows use the ignition-on and ignition-off colours, and
                // daily-last rows are red. The four event kinds share orange, and any other value
                // falls back to light grey.
                switch (ParkingType)
                {
                    case (int)ParkingTypes.DailyFirst:
                        return WelreNix.Style.WELNOLIOColors.IgnitionOnColor;
                    case (int)ParkingTypes.Parking:
                        return WelreNix.Style.WELNOLIOColors.IgnitionOffColor;
                    case (int)ParkingTypes.DailyLast:
                        return Xamarin.Forms.Color.Red;
                    case (int)ParkingTypes.IgnitionChange:
                    case (int)ParkingTypes.DigitChange:
                    case (int)ParkingTypes.BorderCrossing:
                    case (int)ParkingTypes.DiverActivity:
                        return WelreNix.Style.WELNOLIOColors.Orange;
                    default:
                        return WelreNix.Style.WELNOLIOColors.LightGrey;
                }
            }
        }

        public String TypeString
        {
            get 
            {
                return _typeString;
            }
        }

        public String DateWithType
        {
            get
            {
                // Every kind shows FromDate except border crossings, which show ToDate; only
                // parking rows show a time range with a duration.
                switch (ParkingType)
                {
                    case (int)ParkingTypes.DailyFirst:
                        return String.Format("{0} | {1}", NavCenterCore.Utils.Date.GetAsHHMMSS(FromDate), TypeString);
                    case (int)ParkingTypes.Parking:
                        TimeSpan interval = ToDate-FromDate;
                        // Hours come from TotalHours, so spans longer than a day are not wrapped.
                        // For example, 08:00:00 to 10:05:30 on the next day is 26 h 5 min 30 s and
                        // prints "26:05:30".
                        String durationString = String.Format("{0}{1}", (int)interval.TotalHours, interval.ToString(@"\:mm\:ss"));
                        return String.Format("{0} - {1} [{2}] | {3}", NavCenterCore.Utils.Date.GetAsHHMMSS(FromDate), NavCenterCore.Utils.Date.GetAsHHMMSS(ToDate), durationString, TypeString);
                    case (int)ParkingTypes.DailyLast:
                        return String.Format("{0} | {1}", NavCenterCore.Utils.Date.GetAsHHMMSS(FromDate), TypeString);
                    case (int)ParkingTypes.IgnitionChange:
                        return String.Format("{0} | {1}", NavCenterCore.Utils.Date.GetAsHHMMSS(FromDate), TypeString);
                    case (int)ParkingTypes.DigitChange:
                        return String.Format("{0} | {1}", NavCenterCore.Utils.Date.GetAsHHMMSS(FromDate), TypeString);
                    case (int)ParkingTypes.BorderCrossing:
                        return String.Format("{0} | {1}", NavCenterCore.Utils.Date.GetAsHHMMSS(ToDate), TypeString);
                    case (int)ParkingTypes.DiverActivity:
                        return String.Format("{0} | {1}", NavCenterCore.Utils.Date.GetAsHHMMSS(FromDate), TypeString);
                    default:
                        // An unknown ParkingType gives an empty string instead of a date.
                        return "";
                }
            }
        }


        public Double DistanceKm
        {
            get
            {
                // Converts metres to kilometres with one decimal, e.g. 2549 gives 2.5.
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
                // The odometer is printed as stored, without conversion.
                return String.Format("{0} km", Odometer);
            }
        }

        public string AddressOrObject
        {
            get
            {
                // A non-empty global objects string takes priority over the street address; when
                // it is null or empty, Address is used instead.
                if (!String.IsNullOrEmpty(GlobalObjects))
                {
                    return GlobalObjects;
                }
                else
                {
                    return Address;
                }
            }
        }
    }
}
