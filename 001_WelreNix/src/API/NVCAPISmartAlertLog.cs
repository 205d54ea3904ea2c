/*
 * Holds one smart alert log entry received as data contract XML, plus two display strings derived
 * from its timestamp and coordinates.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace WelreNix.API
{
    [DataContract(Namespace = "")]
    public class NVCAPISmartAlertLog
    {
        [DataMember]
        public int SmartAlertlog_id { get; set; }

        [DataMember]
        public int SmartAlert_id { get; set; }

        [DataMember]
        public int Unit_id { get; set; }

        [DataMember]
        public DateTime Date_Time { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public double Lat { get; set; }

        [DataMember]
        public double Lon { get; set; }

        public string DateWithDayString
        {
            get
            {
                return NavCenterCore.Utils.Date.GetLongDateTimeWithDayString(Date_Time);
            }
        }

        /// <summary>
        /// Rounds each coordinate to four decimals with Math.Round's default to-even midpoint rule.
        /// For example, 48.123456 and 17.10768 give "48.1235; 17.1077" under a dot-decimal culture.
        /// </summary>
        public string CoordString
        {
            get
            {
                return string.Format("{0}; {1}", Math.Round(Lat, 4), Math.Round(Lon, 4));
            }
        }
    }
}
