// Replacement of the NavCenter web API ("velriza3"): the endpoints the app calls through DataFetcher, answered from the state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WelreNix.API;

namespace WelreNix.Server
{
    public partial class NavCenterServer
    {
        // The format of NavCenterCore.Utils DateTime.GetInHUISOFormat().
        const string DateFormat = "yyyy-MM-ddTHH:mm:ss";

        // One entry per type the details pages look up; 5 is the fuel level the unit has (3 %, else 2 l).
        static readonly int[] CurrentDataPointTypes = { 1, 4, 1040, 0, 5, 39, 40, 43, 44, 45 };

        Answer Dispatch(Request r)
        {
            switch (r.Method + " " + r.Endpoint)
            {
                case "GET authenticate":
                    return Body(r.User.User);
                case "GET onlinepositions":
                    return Body(Data.Units.Select(u => u.OnlinePosition).ToList());
                case "GET drivers":
                    return Body(Data.Drivers.ToList());
                case "PUT unitdriver":
                    return PutUnitDriver(r);
                case "PUT unitnewdriver":
                    return PutUnitNewDriver(r);
                case "GET track":
                    return GetTrack(r);
                case "GET unitusebyday":
                    return GetUnitUseByDay(r);
                case "GET stopsbyday":
                    return GetStopsByDay(r);
                case "GET odometervalues":
                    return GetOdometerValues(r);
                case "PUT odometervalue":
                    return PutOdometerValue(r);
                case "GET allalertinfo":
                    return GetAllAlertInfo(r);
                case "PUT ignitionalert":
                case "PUT ignitionoffalert":
                case "PUT autogeofencealert":
                case "PUT bordercrossingalert":
                case "PUT powersupplylowalert":
                case "PUT mobileparkingalert":
                case "PUT jammingalert":
                case "PUT towingalert":
                case "PUT crashalert":
                case "PUT excessiveidlingalert":
                case "PUT panicalert":
                    return PutAlertState(r);
                case "PUT digitalert":
                    return PutDigitAlertState(r);
                case "PUT speedingalert":
                    return PutSpeedingAlertState(r);
                case "GET currentdatapoints":
                    return GetCurrentDataPoints(r);
                case "GET downsampleddatapoints":
                    return GetDownSampledDataPoints(r);
                case "GET allcurrentdatapoints":
                    return GetAllCurrentDataPoints(r);
                case "PUT pwd":
                    return PutPassword(r);
                case "GET pwdreminder":
                    return GetPasswordReminder(r);
                case "PUT pushnotificationdevice":
                    return PutPushNotificationDevice(r);
                case "DELETE pushnotificationdevice":
                    return DeletePushNotificationDevice(r);
                case "GET currentsmartalerts":
                    return Body(Data.SmartAlerts.OrderByDescending(a => a.Date_Time).Take(Int(r, "count")).ToList());
                case "GET activemobileparkings":
                    return GetActiveMobileParkings(r);
                case "PUT blockstate":
                    return PutBlockState(r);
                case "PUT mobileparking":
                    return PutMobileParking(r);
                default:
                    throw new HttpError(404, $"no {r.Method} {r.Endpoint}");
            }
        }

        static Answer Body(object body)
        {
            return new Answer { Body = body };
        }

        static Answer Ok()
        {
            return new Answer();
        }

        // Query values

        static string Text(Request r, string name)
        {
            if (!r.Query.TryGetValue(name, out var value))
            {
                throw new HttpError(400, $"missing {name}");
            }
            return value;
        }

        static int Int(Request r, string name)
        {
            if (!int.TryParse(Text(r, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value))
            {
                throw new HttpError(400, $"bad {name}");
            }
            return value;
        }

        static double Number(Request r, string name)
        {
            if (!double.TryParse(Text(r, name), NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                throw new HttpError(400, $"bad {name}");
            }
            return value;
        }

        static DateTime Date(Request r, string name)
        {
            if (!DateTime.TryParseExact(Text(r, name), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value))
            {
                throw new HttpError(400, $"bad {name}");
            }
            return value;
        }

        ServerUnit UnitOf(Request r)
        {
            var id = Int(r, "unitid");
            var unit = Data.Units.FirstOrDefault(u => u.Unit.UnitId == id);
            if (unit == null)
            {
                throw new HttpError(404, $"no unit {id}");
            }
            return unit;
        }

        List<ServerUnit> UnitsOf(Request r)
        {
            var ids = Text(r, "unitids").Split(';', StringSplitOptions.RemoveEmptyEntries).Select(s => int.TryParse(s, out var id) ? id : -1).ToList();
            return Data.Units.Where(u => ids.Contains(u.Unit.UnitId)).ToList();
        }

        // Drivers

        Answer PutUnitDriver(Request r)
        {
            var unit = UnitOf(r);
            var driverId = Int(r, "driverid");
            var driver = Data.Drivers.FirstOrDefault(d => d.Id == driverId);
            if (driver == null)
            {
                throw new HttpError(404, $"no driver {driverId}");
            }
            SetDriver(unit.Unit, driver);
            return Ok();
        }

        Answer PutUnitNewDriver(Request r)
        {
            var unit = UnitOf(r);
            var name = Text(r, "drivername").Trim();
            if (name == string.Empty)
            {
                throw new HttpError(400, "missing drivername");
            }
            var driver = new NVCAPIDriver
            {
                Id = Data.Drivers.Select(d => d.Id).DefaultIfEmpty(0).Max() + 1,
                Name = name,
                Phone = r.Query.TryGetValue("phone", out var phone) ? phone : string.Empty,
                Email = r.Query.TryGetValue("email", out var email) ? email : string.Empty,
            };
            Data.Drivers.Add(driver);
            SetDriver(unit.Unit, driver);
            return Ok();
        }

        static void SetDriver(NVCAPIUnit unit, NVCAPIDriver driver)
        {
            unit.DriverId = driver.Id;
            unit.DriverName = driver.Name;
            unit.DriverPhone = driver.Phone;
            unit.DriverEmail = driver.Email;
        }

        // Track, unit use and driving log, computed from the track positions and parkings

        static List<NVCAPITrackPosition> Between(List<NVCAPITrackPosition> track, DateTime from, DateTime to)
        {
            return track.Where(p => p.Date >= from && p.Date <= to).OrderBy(p => p.Date).ToList();
        }

        static double Meters(double lat1, double lon1, double lat2, double lon2)
        {
            const double rad = Math.PI / 180;
            var a = Math.Pow(Math.Sin((lat2 - lat1) * rad / 2), 2) +
                    Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Pow(Math.Sin((lon2 - lon1) * rad / 2), 2);
            return 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        static double PathLength(List<NVCAPITrackPosition> positions)
        {
            double meters = 0;
            for (var i = 1; i < positions.Count; i++)
            {
                meters += Meters(positions[i - 1].Lat, positions[i - 1].Lon, positions[i].Lat, positions[i].Lon);
            }
            return Math.Round(meters);
        }

        // The last odometer value given before the time plus the distance driven since.
        static double Odometer(ServerUnit unit, DateTime at)
        {
            var value = unit.OdometerValues.Where(o => o.Date <= at).OrderBy(o => o.Date).LastOrDefault();
            var since = value == null ? DateTime.MinValue : value.Date;
            return Math.Round((value == null ? 0 : value.Value) + PathLength(Between(unit.Track, since, at)) / 1000, 1);
        }

        Answer GetTrack(Request r)
        {
            var unit = UnitOf(r);
            var positions = Clone(Between(unit.Track, Date(r, "mindate"), Date(r, "maxdate")));
            for (var i = 0; i < positions.Count; i++)
            {
                positions[i].Distance = i == 0 ? 0 : positions[i - 1].Distance + Math.Round(Meters(positions[i - 1].Lat, positions[i - 1].Lon, positions[i].Lat, positions[i].Lon));
            }
            return Body(new NVCAPITrack(unit.Unit, positions));
        }

        Answer GetUnitUseByDay(Request r)
        {
            var from = Date(r, "mindate");
            var to = Date(r, "maxdate");
            var result = new List<NVCAPIUnitUseByDay>();
            foreach (var unit in UnitsOf(r))
            {
                var use = new NVCAPIUnitUseByDay(unit.Unit);
                foreach (var day in Between(unit.Track, from, to).GroupBy(p => p.Date.Date))
                {
                    var positions = day.ToList();
                    var periods = 0;
                    var seconds = 0.0;
                    for (var i = 0; i < positions.Count; i++)
                    {
                        if (positions[i].Ignition == 0 && (i == 0 || positions[i - 1].Ignition != 0))
                        {
                            periods++;
                        }
                        if (i > 0 && positions[i - 1].Ignition == 0)
                        {
                            seconds += (positions[i].Date - positions[i - 1].Date).TotalSeconds;
                        }
                    }
                    use.AddDailyUnitUse(new NVCAPIDailyUnitUse(day.Key, PathLength(positions), Odometer(unit, positions.Last().Date), periods, (int)seconds));
                }
                result.Add(use);
            }
            return Body(result);
        }

        Answer GetStopsByDay(Request r)
        {
            var from = Date(r, "mindate");
            var to = Date(r, "maxdate");
            var result = new List<NVCAPIStopsByDay>();
            foreach (var unit in UnitsOf(r))
            {
                var dayStops = new List<NVCAPIDayStops>();
                foreach (var day in Between(unit.Track, from, to).GroupBy(p => p.Date.Date))
                {
                    dayStops.Add(DayStops(unit, day.Key, day.ToList(), Data.Drivers));
                }
                result.Add(new NVCAPIStopsByDay(unit.Unit, dayStops));
            }
            return Body(result);
        }

        static NVCAPIDayStops DayStops(ServerUnit unit, DateTime day, List<NVCAPITrackPosition> positions, List<NVCAPIDriver> drivers)
        {
            Func<DateTime, double> distanceAt = at => PathLength(positions.Where(p => p.Date <= at).ToList());
            Func<NVCAPITrackPosition, NVCAPIParking> parkingAt = p =>
                new NVCAPIParking(p.Date, p.Date, p.Lat, p.Lon, distanceAt(p.Date), Odometer(unit, p.Date), p.Address, p.GlobalObjects);

            var parkings = unit.Parkings
                .Where(p => p.FromDate.Date == day)
                .OrderBy(p => p.FromDate)
                .Select(p => new NVCAPIParking(p.FromDate, p.ToDate, p.Lat, p.Lon, distanceAt(p.FromDate), Odometer(unit, p.FromDate), p.Address, p.GlobalObjects))
                .ToList();

            var stops = new NVCAPIDayStops(day, parkingAt(positions.First()), parkingAt(positions.Last()), parkings)
            {
                IgnitionChanges = new List<NVCAPIIgnitionChange>(),
                DigitChanges = new List<NVCAPIDigitChange>(),
                BorderCrossings = new List<NVCAPIBorderCrossing>(),
                DriverActivities = new List<NVCAPIDriverActivity>(),
            };

            var digits = (unit.Unit.Digits ?? new List<NVCAPIDigit>()).Where(d => !d.IsIgnition).ToList();
            for (var i = 1; i < positions.Count; i++)
            {
                var previous = positions[i - 1];
                var p = positions[i];

                if (p.Ignition != previous.Ignition)
                {
                    stops.IgnitionChanges.Add(LogPoint(new NVCAPIIgnitionChange { FromValue = previous.Ignition, ToValue = p.Ignition }, p, p.Date, distanceAt, unit));
                }

                foreach (var digit in digits)
                {
                    var fromValue = DigitValue(previous.DigitState, digit.Digit);
                    var toValue = DigitValue(p.DigitState, digit.Digit);
                    if (fromValue >= 0 && toValue >= 0 && fromValue != toValue)
                    {
                        stops.DigitChanges.Add(LogPoint(new NVCAPIDigitChange
                        {
                            Digit = digit.Digit,
                            DigitType = digit.DigitType,
                            FromValue = fromValue,
                            ToValue = toValue,
                            FromText = fromValue == 0 ? digit.State0 : digit.State1,
                            ToText = toValue == 0 ? digit.State0 : digit.State1,
                        }, p, p.Date, distanceAt, unit));
                    }
                }

                if ((previous.GeoInfo & 0xBF) != (p.GeoInfo & 0xBF))
                {
                    var crossing = LogPoint(new NVCAPIBorderCrossing { FromGeoInfo = previous.GeoInfo, ToGeoInfo = p.GeoInfo }, p, p.Date, distanceAt, unit);
                    crossing.FromDate = previous.Date;
                    stops.BorderCrossings.Add(crossing);
                }
            }

            foreach (var activity in unit.DriverActivities.Where(a => a.Date.Date == day).OrderBy(a => a.Date))
            {
                var at = positions.LastOrDefault(p => p.Date <= activity.Date) ?? positions.First();
                stops.DriverActivities.Add(LogPoint(new NVCAPIDriverActivity
                {
                    DriverLog_id = activity.DriverLog_id,
                    Date = activity.Date,
                    Driver_id = activity.Driver_id,
                    Driver = drivers.FirstOrDefault(d => d.Id == activity.Driver_id),
                    ActivityType = activity.ActivityType,
                }, at, activity.Date, distanceAt, unit));
            }
            return stops;
        }

        static T LogPoint<T>(T point, NVCAPITrackPosition p, DateTime at, Func<DateTime, double> distanceAt, ServerUnit unit) where T : DriverLogPointBase
        {
            point.FromDate = at;
            point.ToDate = at;
            point.Lat = p.Lat;
            point.Lon = p.Lon;
            point.Distance = distanceAt(at);
            point.Odometer = Odometer(unit, at);
            point.Address = p.Address;
            point.GlobalObjects = p.GlobalObjects;
            point.POIList = new List<NVCAPIPOI>();
            return point;
        }

        // DigitState holds one character per digit, the first for digit 1.
        static int DigitValue(string digitState, int digit)
        {
            if (digitState == null || digit < 1 || digit > digitState.Length)
            {
                return -1;
            }
            return digitState[digit - 1] == '1' ? 1 : 0;
        }

        // Odometer

        Answer GetOdometerValues(Request r)
        {
            var unit = UnitOf(r);
            var from = Date(r, "mindate");
            var to = Date(r, "maxdate");
            var values = new NVCAPIOdometerValues(unit.Unit)
            {
                Values = unit.OdometerValues.Where(o => o.Date >= from && o.Date <= to).OrderBy(o => o.Date).ToList()
            };
            return Body(values);
        }

        Answer PutOdometerValue(Request r)
        {
            var unit = UnitOf(r);
            var value = Number(r, "odometervalue");
            var date = Date(r, "date");
            var previous = unit.OdometerValues.Where(o => o.Date <= date).OrderBy(o => o.Date).LastOrDefault();
            if (previous != null && value <= previous.Value)
            {
                return Body(false);
            }
            unit.OdometerValues.Add(new NVCAPIOdeometerValue
            {
                Id = Data.Units.SelectMany(u => u.OdometerValues).Select(o => o.Id).DefaultIfEmpty(0).Max() + 1,
                Date = date,
                Value = value,
            });
            return Body(true);
        }

        // Alerts

        Answer GetAllAlertInfo(Request r)
        {
            var result = new List<NVCAPIUnitAlertInfo>();
            foreach (var unit in UnitsOf(r))
            {
                var info = Clone(unit.AlertInfo);
                info.Unit = unit.Unit;
                result.Add(info);
            }
            return Body(result);
        }

        Answer PutAlertState(Request r)
        {
            var info = UnitOf(r).AlertInfo;
            var state = (byte)Int(r, "state");
            switch (r.Endpoint)
            {
                case "ignitionalert": info.IgnitionAlertInfo.AlertState = state; break;
                case "ignitionoffalert": info.IgnitionOffAlertInfo.AlertState = state; break;
                case "autogeofencealert": info.AutoGeofenceAlertInfo.AlertState = state; break;
                case "bordercrossingalert": info.BorderCrossingAlertInfo.AlertState = state; break;
                case "powersupplylowalert": info.PowerSupplyLowAlertInfo.AlertState = state; break;
                case "mobileparkingalert": info.MobileParkingAlertInfo.AlertState = state; break;
                case "jammingalert": info.JammingAlertInfo.AlertState = state; break;
                case "towingalert": info.TowingAlertInfo.AlertState = state; break;
                case "crashalert": info.CrashAlertInfo.AlertState = state; break;
                case "excessiveidlingalert": info.ExcessiveIdlingAlertInfo.AlertState = state; break;
                case "panicalert": info.PanicAlertInfo.AlertState = state; break;
            }
            return Ok();
        }

        Answer PutDigitAlertState(Request r)
        {
            var unit = UnitOf(r);
            var digit = Int(r, "digit");
            var state = (byte)Int(r, "state");
            if (unit.Unit.Digits == null || !unit.Unit.Digits.Any(d => d.Digit == digit))
            {
                throw new HttpError(404, $"no digit {digit}");
            }
            var alert = unit.AlertInfo.DigitAlertInfos.FirstOrDefault(d => d.Digit == digit);
            if (alert == null)
            {
                unit.AlertInfo.DigitAlertInfos.Add(new NVCAPIDigitAlertInfo(unit.Unit.UnitId, digit, state));
            }
            else
            {
                alert.AlertState = state;
            }
            return Ok();
        }

        Answer PutSpeedingAlertState(Request r)
        {
            var info = UnitOf(r).AlertInfo.SpeedingAlertInfo;
            var state = (byte)Int(r, "state");
            info.SpeedLimit = Int(r, "speedlimit");
            info.AlertState = state;
            return Ok();
        }

        // Data points: speed, external power and altitude come from the track, the others from the unit's sensors.

        static List<NVCAPIDataPoint> Series(ServerUnit unit, ref int type)
        {
            if (type == 5)
            {
                type = unit.DataPoints.Any(d => d.Type == 3 && d.Points.Any()) ? 3 : 2;
            }
            switch (type)
            {
                case 1:
                    return unit.Track.OrderBy(p => p.Date).Select(p => new NVCAPIDataPoint(p.Date, p.Speed)).ToList();
                case 4:
                    return unit.Track.OrderBy(p => p.Date).Select(p => new NVCAPIDataPoint(p.Date, p.ExternalPower)).ToList();
                case 1040:
                    return unit.Track.OrderBy(p => p.Date).Select(p => new NVCAPIDataPoint(p.Date, p.Alt)).ToList();
                default:
                    var t = type;
                    var points = unit.DataPoints.FirstOrDefault(d => d.Type == t);
                    return points == null ? new List<NVCAPIDataPoint>() : points.Points.OrderBy(p => p.Date).ToList();
            }
        }

        static NVCAPIDataPoints CurrentDataPoints(ServerUnit unit, int type, int pointCount)
        {
            var points = Series(unit, ref type);
            return new NVCAPIDataPoints(type)
            {
                Unit = unit.Unit,
                Points = points.Skip(Math.Max(0, points.Count - pointCount)).ToList()
            };
        }

        Answer GetCurrentDataPoints(Request r)
        {
            return Body(CurrentDataPoints(UnitOf(r), Int(r, "type"), Int(r, "pointcount")));
        }

        Answer GetAllCurrentDataPoints(Request r)
        {
            var unit = UnitOf(r);
            var pointCount = Int(r, "pointcount");
            return Body(CurrentDataPointTypes.Select(t => CurrentDataPoints(unit, t, pointCount)).ToList());
        }

        Answer GetDownSampledDataPoints(Request r)
        {
            var unit = UnitOf(r);
            var from = Date(r, "mindate");
            var to = Date(r, "maxdate");
            var type = Int(r, "type");
            var threshold = Int(r, "treshold");
            var points = Series(unit, ref type).Where(p => p.Date >= from && p.Date <= to).ToList();
            if (threshold >= 2 && points.Count > threshold)
            {
                points = Enumerable.Range(0, threshold)
                    .Select(i => points[(int)Math.Round(i * (points.Count - 1) / (double)(threshold - 1))])
                    .ToList();
            }
            return Body(new NVCAPIDataPoints(type) { Unit = unit.Unit, Points = points });
        }

        // User

        Answer PutPassword(Request r)
        {
            var password = Text(r, "pwd");
            if (password == string.Empty)
            {
                throw new HttpError(400, "empty pwd");
            }
            r.User.Password = password;
            return Ok();
        }

        Answer GetPasswordReminder(Request r)
        {
            var mail = Text(r, "mail");
            var known = Data.Users.Any(u => string.Equals(u.User.UserName, mail, StringComparison.OrdinalIgnoreCase));
            if (known)
            {
                Log?.WriteLine($"password reminder sent to {mail}");
            }
            return Body(known);
        }

        Answer PutPushNotificationDevice(Request r)
        {
            var token = Text(r, "devicetoken");
            foreach (var user in Data.Users)
            {
                user.DeviceTokens.Remove(token);
            }
            r.User.DeviceTokens.Add(token);
            return Ok();
        }

        Answer DeletePushNotificationDevice(Request r)
        {
            r.User.DeviceTokens.Remove(Text(r, "devicetoken"));
            return Ok();
        }

        // Blocking and mobile parking

        Answer PutBlockState(Request r)
        {
            var id = Int(r, "unitid");
            var state = Int(r, "state");
            var unit = Data.Units.FirstOrDefault(u => u.Unit.UnitId == id);
            if (unit == null)
            {
                return Body(-3);
            }
            if (r.User.User.UserType != (int)NVCAPIConstants.UserType.ADMIN && r.User.User.UserType != (int)NVCAPIConstants.UserType.POWER_USER)
            {
                return Body(-5);
            }
            if (!unit.Blockable)
            {
                return Body(-4);
            }
            unit.BlockState = state;
            return Body(0);
        }

        Answer GetActiveMobileParkings(Request r)
        {
            var unit = UnitOf(r);
            var position = unit.OnlinePosition;
            return Body(new NVCAPIMobileParkingsWithZonesNearby
            {
                MobileParkings = new NVCAPIUnitMobileParkings(unit.Unit, unit.MobileParkings.Where(m => m.State == 0).OrderBy(m => m.FromDate).ToList()),
                ParkingZonesNearby = Data.ParkingZones
                    .Where(z => position.Valid && Meters(position.Lat, position.Lon, z.Lat, z.Lon) <= z.Radius)
                    .Select(z => z.Zone)
                    .ToList()
            });
        }

        Answer PutMobileParking(Request r)
        {
            var unit = UnitOf(r);
            var date = Date(r, "date");
            var zoneCode = Text(r, "zone");
            var state = Int(r, "state");
            if (state == 0)
            {
                var zone = Data.ParkingZones.Select(z => z.Zone).FirstOrDefault(z => z.SMSCode == zoneCode) ?? new NVCAPIParkingZone(false, zoneCode);
                unit.MobileParkings.Add(new NVCAPIMobileParking(zone, 0, date, DateTime.MaxValue, Number(r, "lat"), Number(r, "lon"), Text(r, "address")));
            }
            else
            {
                foreach (var parking in unit.MobileParkings.Where(m => m.State == 0))
                {
                    parking.State = state;
                    parking.ToDate = date;
                }
            }
            return Ok();
        }
    }
}
