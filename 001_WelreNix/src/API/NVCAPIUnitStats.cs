/*
 * Serializable types carry per-unit statistics: odometer values that can be reordered by date,
 * driver activities, and fuelings with their station. Other types hold fleet-wide counts with a
 * per-country breakdown and a top list of destinations per unit. Most list members start empty in
 * the constructors, but the constructors that take a list store it as given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract (Namespace = "")]
    public class NVCAPIOdometerValues
    {
        [DataMember]
        public NVCAPIUnit Unit;

        [DataMember]
        public List<NVCAPIOdeometerValue> Values;

        public NVCAPIOdometerValues ()
        {
            Values = new List<NVCAPIOdeometerValue>();
        }

        public NVCAPIOdometerValues(NVCAPIUnit unit)
        {
            Unit = unit;
            Values = new List<NVCAPIOdeometerValue>();
        }

        /// <summary>
        /// Replaces Values with a new sorted list, so code still holding the old list does not see
        /// the new order. The sort is stable, so equal dates keep their current relative order.
        /// </summary>
        public void OrderValuesByDateDescending()
        {
            Values = Values.OrderByDescending(o => o.Date).ToList();
        }

        /// <summary>
        /// Same as the descending method but oldest first, and Values is again replaced by a new
        /// list.
        /// </summary>
        public void OrderValuesByDateAscending ()
        {
            Values = Values.OrderBy(o => o.Date).ToList();
        }     
    }

    [DataContract (Namespace = "")]
    public class NVCAPIDriverActivity : DriverLogPointBase
    {
        [DataMember] public int DriverLog_id;
        [DataMember] public DateTime Date;
        [DataMember] public int Driver_id;
        [DataMember] public NVCAPIDriver Driver { get; set;}
        [DataMember] public int ActivityType { get; set;}

        public NVCAPIDriverActivity()
        {
        }

        /// <summary>
        /// Valid only when DriverLog_id is non-zero, so a default-constructed activity is invalid.
        /// </summary>
        public bool IsValid()
        {
            return DriverLog_id != 0;
        }

        /// <summary>
        /// Maps ActivityType 1 to "C" and 2 to "M". Any other value, 0 included, gives "N".
        /// </summary>
        public string DriveTypeShortString
        {
            get 
            {
                if (ActivityType == 1)
                    return "C";
                else if (ActivityType == 2)
                    return "M";
                else
                    return "N";
            }
        }
    }

    /// <summary>
    /// Both constructors start DriverActivities empty; only the second sets Unit.
    /// </summary>
    [DataContract (Namespace = "")]
    public class NVCAPIDriverctivities
    {
        [DataMember]
        public NVCAPIUnit Unit;

        [DataMember]
        public List<NVCAPIDriverActivity> DriverActivities;

        public NVCAPIDriverctivities()
        {
            DriverActivities = new List<NVCAPIDriverActivity>();
        }

        public NVCAPIDriverctivities(NVCAPIUnit unit)
        {
            Unit = unit;
            DriverActivities = new List<NVCAPIDriverActivity>();
        }
    }

    [DataContract (Namespace = "")]
    public class NVCAPIFuelStation
    {
        [DataMember]
        public string Name;

        [DataMember]
        public string Brand;

        [DataMember]
        public string City;
    }

    [DataContract (Namespace = "")]
    public class NVCAPIFueling
    {
        /// <summary>
        /// The eight-argument constructor does not set this field, so it stays 0 there.
        /// </summary>
        [DataMember]
        public int Fueling_id;

        [DataMember]
        public NVCAPIFuelStation FuelStation;

        [DataMember]
        public DateTime Date;

        [DataMember]
        public double Odometer;

        [DataMember]
        public double Quantity;

        [DataMember]
        public double Price;

        [DataMember]
        public double Lat;

        [DataMember]
        public double Lon;

        [DataMember]
        public string Note;

        public NVCAPIFueling()
        {
        }

        /// <summary>
        /// The arguments come in a different order from the fields. Note comes first, longitude
        /// comes before latitude, and the date comes last.
        /// </summary>
        public NVCAPIFueling(string note, double lon, double lat, double price, 
                             double quantity, double odometer, 
                             NVCAPIFuelStation fuelStation, DateTime date)
        {
            Note = note;
            Lon = lon;
            Lat = lat;
            Price = price;
            Quantity = quantity;
            Odometer = odometer;
            FuelStation = fuelStation;
            Date = date;
        }
    }

    [DataContract (Namespace = "")]
    public class NVCAPIFuelings
    {
        [DataMember]
        public NVCAPIUnit Unit;

        [DataMember]
        public List<NVCAPIFueling> Fuelings;

        public NVCAPIFuelings()
        {
            Fuelings = new List<NVCAPIFueling>();
        }

        public NVCAPIFuelings(NVCAPIUnit unit)
        {
            Fuelings = new List<NVCAPIFueling>();
            Unit = unit;
        }
    }

    /// <summary>
    /// Has no constructor, so CountByCountry is null until assigned, and the counts are plain
    /// values set by the producer.
    /// </summary>
    [DataContract (Namespace = "")]
    public class NVCAPIFleetSummary
    {
        [DataMember]
        public int Total;

        [DataMember]
        public int Valid;

        [DataMember]
        public int OnIgnition;

        [DataMember]
        public int InCity;

        [DataMember]
        public List<NVCAPICountByCountry> CountByCountry;
    }

    [DataContract (Namespace = "")]
    public class NVCAPICountByCountry
    {
        [DataMember]
        public int CountryCode;

        [DataMember]
        public int Count;

        /// <summary>
        /// Stores the pair unchanged; the code meaning of CountryCode is not set here.
        /// </summary>
        public NVCAPICountByCountry(int countryCode, int count)
        {
            CountryCode = countryCode;
            Count = count;
        }
    }

    [DataContract (Namespace = "")]
    public class NVCAPIUnitUseTopLists
    {
        [DataMember]
        public List<NVCAPIDestinationTopListEntry> DestinationTopList { get; set; }

        [DataMember]
        public NVCAPIUnit Unit { get; set; }

        /// <summary>
        /// Starts with an empty top list. The other constructor stores the given list, which may be
        /// null.
        /// </summary>
        public NVCAPIUnitUseTopLists(NVCAPIUnit unit)
        {
            Unit = unit;
            DestinationTopList = new List<NVCAPIDestinationTopListEntry>();
        }

        public NVCAPIUnitUseTopLists(NVCAPIUnit unit, List<NVCAPIDestinationTopListEntry> destionationTopList)
        {
            Unit = unit;
            DestinationTopList = destionationTopList;
        }
    }

    [DataContract (Namespace = "")]
    public class NVCAPIDestinationTopListEntry
    {
        [DataMember]
        public string Destination { get; set;}
        
        [DataMember]
        public int Count { get; set;}
        
        [DataMember]
        public double Lat { get; set;}
        
        [DataMember]
        public double Lon { get; set;}
        
        [DataMember]
        public List<NVCAPIParking> DailyFirsts { get; set;}
        
        [DataMember]
        public List<NVCAPIParking> DailyLasts { get; set;}
        
        [DataMember]
        public List<NVCAPIParking> Parkings { get; set;}

        /// <summary>
        /// All three parking lists are stored as given, so null arguments leave those properties
        /// null.
        /// </summary>
        public NVCAPIDestinationTopListEntry(string destination, int count, double lat, double lon, List<NVCAPIParking> dailyFirsts, List<NVCAPIParking> dailyLasts, List<NVCAPIParking> parkings)
        {
            Destination = destination;
            Count = count;
            Lat = lat;
            Lon = lon;
            DailyFirsts = dailyFirsts;
            DailyLasts = dailyLasts;
            Parkings = parkings;
        }

        /// <summary>
        /// Joins the four values with single spaces. string.Format with no provider formats Lat and
        /// Lon in the current culture, so the decimal separator can change. For example,
        /// destination "Depot", count 3, lat 48.1 and lon 11.6 give "Depot 3 48.1 11.6" where the
        /// separator is a dot.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3}", Destination, Count, Lat, Lon);
        }
    }
}
