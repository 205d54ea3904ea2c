// Replacement of the NavCenter web API ("velriza3"): the server's state, made of the app's API models, kept in a DataContract XML file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using WelreNix.API;

namespace WelreNix.Server
{
    [DataContract(Namespace = "")]
    public class ServerApiKey
    {
        [DataMember] public string Key;
        [DataMember] public string Code;
    }

    [DataContract(Namespace = "")]
    public class ServerUser
    {
        [DataMember] public NVCAPIUser User;
        [DataMember] public string Password;
        [DataMember] public List<string> DeviceTokens;
    }

    [DataContract(Namespace = "")]
    public class ServerParkingZone
    {
        [DataMember] public NVCAPIParkingZone Zone;
        [DataMember] public double Lat;
        [DataMember] public double Lon;
        [DataMember] public double Radius;
    }

    [DataContract(Namespace = "")]
    public class ServerUnit
    {
        [DataMember] public NVCAPIOnlinePosition OnlinePosition;
        [DataMember] public List<NVCAPITrackPosition> Track;
        [DataMember] public List<NVCAPIParking> Parkings;
        [DataMember] public NVCAPIUnitAlertInfo AlertInfo;
        [DataMember] public List<NVCAPIDataPoints> DataPoints;
        [DataMember] public List<NVCAPIDriverActivity> DriverActivities;
        [DataMember] public List<NVCAPIOdeometerValue> OdometerValues;
        [DataMember] public List<NVCAPIMobileParking> MobileParkings;
        [DataMember] public bool Blockable;
        [DataMember] public int BlockState;

        public NVCAPIUnit Unit { get { return OnlinePosition.Unit; } }
    }

    [DataContract(Namespace = "")]
    public class ServerData
    {
        [DataMember] public DateTime ReferenceDate;
        [DataMember] public List<ServerApiKey> ApiKeys;
        [DataMember] public List<ServerUser> Users;
        [DataMember] public List<NVCAPIDriver> Drivers;
        [DataMember] public List<ServerUnit> Units;
        [DataMember] public List<NVCAPISmartAlertLog> SmartAlerts;
        [DataMember] public List<ServerParkingZone> ParkingZones;

        public static ServerData Load(string file)
        {
            using (var reader = XmlReader.Create(file, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                var data = (ServerData)new DataContractSerializer(typeof(ServerData)).ReadObject(reader);
                data.ShiftToToday();
                return data;
            }
        }

        // The file's dates are moved by whole days so that ReferenceDate falls on today.
        void ShiftToToday()
        {
            if (ReferenceDate == default(DateTime))
            {
                return;
            }

            int days = (DateTime.Today - ReferenceDate.Date).Days;
            Func<DateTime, DateTime> shift = d => d == DateTime.MinValue || d == DateTime.MaxValue ? d : d.AddDays(days);

            ReferenceDate = shift(ReferenceDate);
            foreach (var alert in SmartAlerts)
            {
                alert.Date_Time = shift(alert.Date_Time);
            }
            foreach (var unit in Units)
            {
                unit.OnlinePosition.Date = shift(unit.OnlinePosition.Date);
                foreach (var p in unit.Track)
                {
                    p.Date = shift(p.Date);
                }
                foreach (var p in unit.Parkings)
                {
                    p.FromDate = shift(p.FromDate);
                    p.ToDate = shift(p.ToDate);
                }
                foreach (var p in unit.DataPoints.SelectMany(d => d.Points))
                {
                    p.Date = shift(p.Date);
                }
                foreach (var a in unit.DriverActivities)
                {
                    a.Date = shift(a.Date);
                }
                foreach (var o in unit.OdometerValues)
                {
                    o.Date = shift(o.Date);
                }
                foreach (var m in unit.MobileParkings)
                {
                    m.FromDate = shift(m.FromDate);
                    m.ToDate = shift(m.ToDate);
                }
            }
        }
    }
}
