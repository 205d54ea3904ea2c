/*
 * Base record for one reported vehicle position, serialized through DataContract with its raw
 * fields: time, coordinates, speed, heading, ignition code, packed GeoInfo byte, supply voltage
 * and address texts. Properties without DataMember are not serialized; they derive display text,
 * colors and checks from those fields on every read. WELNOLIOGeoInfo unpacks the GeoInfo byte
 * through GeoInfo.Init(byte), and the two heading properties map degrees onto eight compass
 * sectors.
 */
using System;
using System.Runtime.Serialization;
using WelreNix.Style;
using Xamarin.Forms;

namespace WelreNix.API
{
    [DataContract(Namespace = "")]
    public abstract class NVCAPIPosition
    {
        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public double Lon { get; set; }

        [DataMember]
        public double Lat { get; set; }

        [DataMember]
        public double Alt { get; set; }

        [DataMember]
        public bool Valid { get; set; }

        /// <summary>
        /// Packed country and in-city byte in the layout GeoInfo.Init writes; WELNOLIOGeoInfo
        /// decodes it.
        /// </summary>
        [DataMember]
        public byte GeoInfo { get; set; }

        [DataMember]
        public int Speed { get; set; }

        [DataMember]
        public int Heading { get; set; }

        [DataMember]
        public int Ignition { get; set; }

        [DataMember]
        public string DigitState { get; set; }

        [DataMember]
        public double ExternalPower { get; set; }

        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public string GlobalObjects { get; set; }

        public string SpeedText
        {
            get
            {
                return string.Format("{0} km/h", Speed);
            }
        }

        public string AltitudeText
        {
            get
            {
                // Alt is a double and is formatted with the current culture, so the decimal
                // separator varies by device, e.g. "123,5 m" or "123.5 m"; ExternalPowerText
                // behaves the same way.
                return string.Format("{0} m", Alt);
            }
        }

        public string ExternalPowerText
        {
            get
            {
                return string.Format("{0} V", ExternalPower);
            }
        }

        public string ShortHeadingString
        {
            get
            {
                // Eight 45-degree sectors with boundaries at 23, 68, 113 and so on up to 338;
                // north covers 0 to 22 and 338 to 360, e.g. 100 gives east. Values below 0 or
                // above 360 match no sector and give an empty string. HeadingString uses the same
                // bounds, so change both together.
                if ((Heading >= 0 && Heading < 23) || (Heading >= 338 && Heading <= 360))
                {
                    return AppResources.ShortNorth;
                }
                else if (Heading >= 23 && Heading < 68)
                {
                    return AppResources.ShortNorthEast;
                }
                else if (Heading >= 68 && Heading < 113)
                {
                    return AppResources.ShortEast;
                }
                else if (Heading >= 113 && Heading < 158)
                {
                    return AppResources.ShortSouthEast;
                }
                else if (Heading >= 158 && Heading < 203)
                {
                    return AppResources.ShortSouth;
                }
                else if (Heading >= 203 && Heading < 248)
                {
                    return AppResources.ShortSouthWest;
                }
                else if (Heading >= 248 && Heading < 293)
                {
                    return AppResources.ShortWest;
                }
                else if (Heading >= 293 && Heading < 338)
                {
                    return AppResources.ShortNorthWest;
                }
                return string.Empty;
            }
        }

        public string HeadingString
        {
            get
            {
                if ((Heading >= 0 && Heading < 23) || (Heading >= 338 && Heading <= 360))
                {
                    return AppResources.North;
                }
                else if (Heading >= 23 && Heading < 68)
                {
                    return AppResources.NorthEast;
                }
                else if (Heading >= 68 && Heading < 113)
                {
                    return AppResources.East;
                }
                else if (Heading >= 113 && Heading < 158)
                {
                    return AppResources.SouthEast;
                }
                else if (Heading >= 158 && Heading < 203)
                {
                    return AppResources.South;
                }
                else if (Heading >= 203 && Heading < 248)
                {
                    return AppResources.SouthWest;
                }
                else if (Heading >= 248 && Heading < 293)
                {
                    return AppResources.West;
                }
                else if (Heading >= 293 && Heading < 338)
                {
                    return AppResources.NorthWest;
                }
                return string.Empty;
            }
        }

        public string DateHeading
        {
            get
            {
                // Date.ToString() uses the current culture's format, so this text differs between
                // devices.
                return string.Format("{0} | {1}: {2}", Date.ToString(), AppResources.Heading, ShortHeadingString);
            }
        }

        /// <summary>
        /// Builds a new GeoInfo on every read and ignores Init's result, so a failed decode still
        /// returns an object holding whatever Init managed to set.
        /// </summary>
        public GeoInfo WELNOLIOGeoInfo
        {
            get
            {
                GeoInfo result = new GeoInfo();
                result.Init(GeoInfo);
                return result;
            }
        }

        public bool ValidByGPSAndCoordinates
        {
            get
            {
                // Only the exact point 0,0 is rejected; a zero latitude with a nonzero longitude
                // falls through to Valid.
                if (Lat == 0)
                {
                    if (Lon == 0)
                    {
                        return false;
                    }
                }
                return Valid;
            }
        }

        public string IgnitionString
        {
            get
            {
                // Code 0 means on and 1 means off; 2 and any other value show "N.A.", while
                // IgnitionColor separates 2 (orange) from unknown codes (problem color).
                switch (Ignition)
                {
                    case 0:
                        return AppResources.IgnitionOn;
                    case 1:
                        return AppResources.IgnitionOff;
                    case 2:
                        return "N.A.";
                    default:
                        return "N.A.";
                }
            }
        }

        public Color IgnitionColor
        {
            get
            {
                switch (Ignition)
                {
                    case 0:
                        return WELNOLIOColors.IgnitionOnColor;
                    case 1:
                        return WELNOLIOColors.IgnitionOffColor;
                    case 2:
                        return Color.Orange;
                    default:
                        return WELNOLIOColors.ProblemColor;
                }
            }
        }

        public bool ExternalPowerValid
        {
            get
            {
                // The two ranges join into one open interval, true above 12.0 and below 24.0: 13.8
                // and 16.0 pass, while 12.0 and 24.0 fail.
                return (ExternalPower > 12.0 && ExternalPower <= 16.0) || (ExternalPower > 16.0 && ExternalPower < 24.0);
            }
        }

        public string AddressOrObject
        {
            get
            {
                // GlobalObjects wins whenever it is non-empty, even if it is only whitespace;
                // otherwise Address is returned and may be null.
                if(!string.IsNullOrEmpty(GlobalObjects))
                {
                    return GlobalObjects;
                }
                return Address;
            }
        }
    }
}
