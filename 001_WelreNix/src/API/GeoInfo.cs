/*
 * Packs a country and an in-city flag into one byte and unpacks it again, using a fixed table of
 * countries keyed by small numeric IDs. CountryParser looks countries up in that table either by
 * ID or by finding a table name inside a Hungarian place string. When nothing matches it falls
 * back to the NoCountryWithID entry (ID 0). Init(string, bool) builds InfoByte from the looked-up
 * ID with bit 6 set for in-city, and Init(byte) reverses this. Each lookup and each Init reports
 * exceptions to App Center Crashes with the server URL and user name from Settings, then returns a
 * fallback instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using WelreNix.Helpers;
using NavCenterCore.Utils;

namespace WelreNix.API
{
    public class GeoInfo
    {
        /// <summary>
        /// Each lookup scans CountriesWithID in list order with FirstOrDefault, so it costs one
        /// linear pass and the first matching entry wins.
        /// </summary>
        public class CountryParser
        {
            /// <summary>
            /// IDs must stay at or below 63 so they fit in bits 0 to 5, leaving bit 6 free for the
            /// in-city flag that Init packs into the same byte; 63 is the highest ID used. ID 0 is
            /// not in the list, so lookups reach NoCountryWithID for it through the not-found
            /// branch.
            /// </summary>
            public static List<CountryWithID> CountriesWithID = new List<CountryWithID>
            {
                new CountryWithID(1, "Albánia", "Albania", "AL"),
                new CountryWithID(2, "Andorra", "Andorra", "AND"),
                new CountryWithID(3, "Ausztria", "Austria", "A"),
                new CountryWithID(4, "Belgium", "Belgium", "B"),
                new CountryWithID(5, "Bosznia-Hercegovina", "Bosnia & Herzegovina", "BIH"),
                new CountryWithID(6, "Bulgária", "Bulgari", "BG"),
                new CountryWithID(7, "Ciprus", "Cyprus", "CY"),
                new CountryWithID(8, "Csehország", "Czech Republic", "CZ"),
                new CountryWithID(9, "Dánia", "Dennmark", "DK"),
                new CountryWithID(10, "Egyesült Királyság", "United Kingdom", "UK"),
                new CountryWithID(11, "Észtország", "Estonia", "EST"),
                new CountryWithID(12, "Fehéroroszország", "Belorussia", "BY"),
                new CountryWithID(13, "Finország", "Finnland", "FIN"),
                new CountryWithID(14, "Franciaország", "France", "F"),
                new CountryWithID(15, "Grönland", "Greenland", "GL"),
                new CountryWithID(16, "Hollandia", "Netherlands", "NL"),
                new CountryWithID(17, "Horvátország", "Croatia", "HR"),
                new CountryWithID(18, "Írország", "Ireland", "IRL"),
                new CountryWithID(19, "Izland", "Iceland", "IS"),
                new CountryWithID(20, "Kazahsztán", "Kazahstan", "KZ"),
                new CountryWithID(21, "Lengyelország", "Poland", "PL"),
                new CountryWithID(22, "Lettország", "Latvia", "LV"),
                new CountryWithID(23, "Liechtenstein", "Liechtenstein", "FL"),
                new CountryWithID(24, "Litvánia", "Lituania", "LT"),
                new CountryWithID(25, "Luxemburg", "Luxemburg", "L"),
                new CountryWithID(26, "Macedónia", "Macedonia", "MK"),
                new CountryWithID(27, "Magyarország", "Hungary", "H"),
                new CountryWithID(28, "Málta", "Malta", "M"),
                new CountryWithID(29, "Moldova", "Moldova", "MD"),
                new CountryWithID(30, "Monaco", "Monaco", "MC"),
                new CountryWithID(31, "Montenegró", "Montenegro", "MNE"),
                new CountryWithID(32, "Németország", "Germany", "D"),
                new CountryWithID(33, "Norvégia", "Norway", "N"),
                new CountryWithID(34, "Oroszország", "Russia", "RUS"),
                new CountryWithID(35, "Örményország", "Armenia", "AM"),
                new CountryWithID(36, "Portugália", "Portugal", "P"),
                new CountryWithID(37, "Románia", "Romania", "RO"),
                new CountryWithID(38, "San Marino", "San Marino", "RSM"),
                new CountryWithID(39, "Spanyolország", "Spain", "E"),
                new CountryWithID(40, "Svájc", "Switzerland", "CH"),
                new CountryWithID(41, "Svédország", "Sweden", "S"),
                new CountryWithID(42, "Szerbia", "Serbia", "SRB"),
                new CountryWithID(43, "Szlovákia", "Slovakia", "SK"),
                new CountryWithID(44, "Szlovénia", "Slovenia", "SLO"),
                new CountryWithID(45, "Törökország", "Turkey", "TR"),
                new CountryWithID(46, "Ukrajna", "Ukraine", "UA"),
                new CountryWithID(47, "Vatikán", "Vatican", "V"),
                new CountryWithID(48, "Görögország", "Greece", "GR"),
                new CountryWithID(49, "Olaszország", "Italy", "I"),
                new CountryWithID(50, "Egyiptom", "Egypt", "EGY"),
                new CountryWithID(51, "Szudán", "Sudan", "SUD"),
                new CountryWithID(63, SEANAME, "Sea/Ferry", "Tgr"),
            };

            /// <summary>
            /// Returns the Hungarian name for an ID, e.g. 27 gives "Magyarország". An ID not in the
            /// table, such as 0 or 52 to 62, gives the NoCountryWithID name, as does the catch
            /// branch, so a caller cannot tell a failure from an unknown ID.
            /// </summary>
            public static string GetCountryName(byte id)
            {
                try
                {
                    var country = CountriesWithID.FirstOrDefault(c => c.ID == id);
                    if (country != null)
                    {
                        return country.HUCountryName;
                    }
                    else
                    {
                        return CountryWithID.NoCountryWithID.HUCountryName;
                    }
                }
                catch (Exception ex)
                {
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    properties.Add("Server", Settings.ServerURLSettings);
                    properties.Add("UserName", Settings.UserNameSettings);
                    Crashes.TrackError(ex, properties);
                    return CountryWithID.NoCountryWithID.HUCountryName;
                }
            }

            /// <summary>
            /// Unknown IDs give "?" rather than the "NA" code stored on NoCountryWithID, so
            /// GetCountryShortName(0) is "?".
            /// </summary>
            public static string GetCountryShortName(byte id)
            {
                try
                {
                    var country = CountriesWithID.FirstOrDefault(c => c.ID == id);
                    if (country != null)
                    {
                        return country.ShortCountryName;
                    }
                    else
                    {
                        return "?";
                    }
                }
                catch (Exception ex)
                {
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    properties.Add("Server", Settings.ServerURLSettings);
                    properties.Add("UserName", Settings.UserNameSettings);
                    Crashes.TrackError(ex, properties);
                    return "?";
                }
            }

            /// <summary>
            /// Matches the first entry whose Hungarian name occurs anywhere inside huCountryName
            /// (ordinal, case-sensitive), so "Magyarország, Budapest" resolves to ID 27. A null
            /// argument throws inside the predicate and ends in the catch branch, which also
            /// returns NoCountryWithID.
            /// </summary>
            public static CountryWithID GetCountryWithID(string huCountryName)
            {
                try
                {
                    var country = CountriesWithID.FirstOrDefault(c => huCountryName.Contains(c.HUCountryName));
                    if (country != null)
                    {
                        return country;
                    }
                    else
                    {
                        return CountryWithID.NoCountryWithID;
                    }
                }
                catch (Exception ex)
                {
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    properties.Add("Server", Settings.ServerURLSettings);
                    properties.Add("UserName", Settings.UserNameSettings);
                    Crashes.TrackError(ex, properties);
                    return CountryWithID.NoCountryWithID;
                }
            }

            /// <summary>
            /// Same substring match as GetCountryWithID, but returns only the ID, giving 0 when
            /// nothing matches or the argument is null; Init(string, bool) takes CountryByte from
            /// here.
            /// </summary>
            public static byte GetCountryByte(string huCountryName)
            {
                try
                {
                    var country = CountriesWithID.FirstOrDefault(c => huCountryName.Contains(c.HUCountryName));
                    if (country != null)
                    {
                        return country.ID;
                    }
                    else
                    {
                        return CountryWithID.NoCountryWithID.ID;
                    }
                }
                catch (Exception ex)
                {
                    Dictionary<string, string> properties = new Dictionary<string, string>();
                    properties.Add("Server", Settings.ServerURLSettings);
                    properties.Add("UserName", Settings.UserNameSettings);
                    Crashes.TrackError(ex, properties);
                    return CountryWithID.NoCountryWithID.ID;
                }
            }
        }

        /// <summary>
        /// One table row holding the ID, the Hungarian name used for matching, the English name and
        /// a short code. Setters are protected, so only the constructor or derived classes change
        /// them.
        /// </summary>
        public class CountryWithID
        {
            public byte ID { get; protected set; }
            public string HUCountryName { get; protected set; }
            public string ENCountryName { get; protected set; }
            public string ShortCountryName { get; protected set; }

            /// <summary>
            /// Fallback row with ID 0, returned by the lookups whenever they find nothing or fail.
            /// </summary>
            public static CountryWithID NoCountryWithID = new CountryWithID(0, "Egyéb", "Other", "NA");

            public CountryWithID(byte id, string huCountryName, string enCountryName, string shortCountryName)
            {
                ID = id;
                HUCountryName = huCountryName;
                ENCountryName = enCountryName;
                ShortCountryName = shortCountryName;
            }
        }

        /// <summary>
        /// Hungarian name of the sea/ferry row (ID 63); IsSea compares a whole name with this
        /// value.
        /// </summary>
        public static readonly string SEANAME = "Tenger/Komp";

        /// <summary>
        /// Bits 0 to 5 carry CountryByte and bit 6 the in-city flag; it is 0 after the constructor
        /// until an Init call sets it.
        /// </summary>
        public byte InfoByte { get; protected set; } //Byte az összes infóval

        public byte CountryByte { get; protected set; }
        public byte CityByte { get; protected set; } // 1 bit

        public string CountryName { get; protected set; }
        public bool IsInCity { get; protected set; }

        public bool IsSea { get; protected set; }

        /// <summary>
        /// Starts as the fallback country outside a city; InfoByte stays 0 and IsSea false until an
        /// Init overload runs.
        /// </summary>
        public GeoInfo()
        {
            var nc = CountryWithID.NoCountryWithID;
            CountryName = nc.HUCountryName;
            CountryByte = nc.ID;
            CityByte = 0;
            IsInCity = false;
        }

        /// <summary>
        /// The ID comes from the substring lookup, but IsSea needs the whole string to equal
        /// SEANAME. A longer string containing the sea name therefore gets ID 63 with IsSea false.
        /// </summary>
        public bool Init(string countryName, bool isInCity)
        {
            try
            {
                // If a later step throws, these two already hold the new values while the later
                // properties may keep earlier ones.
                CountryName = countryName;
                IsInCity = isInCity;

                CountryByte = CountryParser.GetCountryByte(countryName);
                CityByte = Convert.ToByte(isInCity); //1-es vagy 0
                IsSea = countryName == SEANAME;

                // A BitArray built from one byte indexes bits least significant first, so index 6
                // is the bit worth 64.
                BitArray ba = new BitArray(new byte[] { CountryByte });

                // Example: Hungary (27) in a city becomes 27 + 64 = 91, provided BitArray2Byte
                // packs the bits back in the same order; outside a city it stays 27.
                ba[6] = isInCity; //7-ik bit továbbítása

                InfoByte = ByteUtils.BitArray2Byte(ba);
                return true;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("Server", Settings.ServerURLSettings);
                properties.Add("UserName", Settings.UserNameSettings);
                Crashes.TrackError(ex, properties);
                return false;
            }
        }

        /// <summary>
        /// Decodes a byte in the layout the other overload writes: bit 6 gives IsInCity and
        /// CityByte, and the remaining bits give the country ID and name, e.g. 91 gives in-city
        /// Hungary.
        /// </summary>
        public bool Init(byte infoByte)
        {
            try
            {
                InfoByte = infoByte;
                BitArray ba = new BitArray(new byte[] { InfoByte });
                IsInCity = ba[6];
                CityByte = Convert.ToByte(ba[6]);
                // Without clearing it, an in-city byte such as 91 would be looked up as ID 91,
                // which is not in the table, and would name the fallback country.
                ba[6] = false; //bit torlese mar feldolgoztuk
                CountryByte = ByteUtils.BitArray2Byte(ba);
                CountryName = CountryParser.GetCountryName(CountryByte);
                // SEANAME belongs only to ID 63 in the table, so this is true exactly when the
                // decoded ID is 63.
                IsSea = CountryName == SEANAME;
                return true;
            }
            catch (Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("Server", Settings.ServerURLSettings);
                properties.Add("UserName", Settings.UserNameSettings);
                Crashes.TrackError(ex, properties);
                return false;
            }
        }

        /// <summary>
        /// Debug text with the packed byte, the country name and the city flag, e.g. "91
        /// Magyarország True".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1} {2}", InfoByte, CountryName, IsInCity);
        }
    }
}
