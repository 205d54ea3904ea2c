/*
 * Extends the base position with the unit it belongs to, a list of typed I/O readings and a
 * sleeping flag, and derives display text from them. Each Has… property and its matching …Text
 * property search IOList for the first entry whose Type equals a constant on NVCAPIIO. When no
 * entry is found, the Text property returns "N.A.". The OnlineCellParam/OnlineCellValue pairs
 * build a six-slot icon-and-value grid whose contents depend on Unit.VehicleType. Unit must
 * therefore be set before those cells, ToString, InfoLabel or FuelLevelIcon are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using NavCenterCore.Utils;

namespace WelreNix.API
{
    // It currently contains all fields of the NVCAPIPosition plus additional fields with the state of Digital and Analog inputs/outputs

    [DataContract(
        Namespace = ""
        )]
    public class NVCAPIOnlinePosition : NVCAPIPosition
    {

        /// <summary>
        /// The unit this position belongs to; the cell, label and icon properties below read its
        /// VehicleType, IsElectricFuelBased, Label and InfoLabel.
        /// </summary>
        [DataMember]
        public NVCAPIUnit Unit
        {
            set; get;
        }

        /// <summary>
        /// Readings of inputs and outputs. The getters below use only the first entry of a given
        /// Type, so any later entries with the same Type are ignored.
        /// </summary>
        [DataMember]
        public List<NVCAPIIO> IOList
        {
            set; get;
        }

        [DataMember]
        public bool Sleeping
        {
            set; get;
        }

        /// <summary>
        /// The list starts empty, so on a freshly constructed object the lookup properties return
        /// false or "N.A." instead of failing.
        /// </summary>
        public NVCAPIOnlinePosition()
        {
            this.IOList = new List<NVCAPIIO>();
        }


        public bool HasRPM
        {
            get
            {
                // Only the presence of an entry with this Type is tested; its value is not
                // checked.
                return IOList.FirstOrDefault(o => o.Type == NVCAPIIO.RPMType) != null;
            }
        }
        public string RPMText
        {
            get
            {
                // Repeats the HasRPM lookup and prints the value unrounded with an rpm suffix,
                // e.g. a Value of 1500 gives "1500 rpm".
                NVCAPIIO io = IOList.FirstOrDefault(o => o.Type == NVCAPIIO.RPMType);
                if (io == null)
                {
                    return "N.A.";
                }
                return String.Format("{0} rpm", io.Value);
            }
        }



        public bool HasOdometer
        {
            get
            {
                return IOList.FirstOrDefault(o => o.Type == NVCAPIIO.OdoMeterType) != null;
            }
        }
        public string OdometerText
        {
            get
            {
                NVCAPIIO io = IOList.FirstOrDefault(o => o.Type == NVCAPIIO.OdoMeterType);
                if (io == null)
                {
                    return "N.A.";
                }
                // The odometer reading is printed as km exactly as stored, with no unit conversion
                // or rounding.
                return String.Format("{0} km", io.Value);
            }
        }



        public bool HasFueLevel
        {
            get
            {
                // True when either a percentage or a litre fuel reading exists.
                if (IOList.FirstOrDefault(o => o.Type == NVCAPIIO.FuelLevelPercentType) != null)
                    return true;
                else if (IOList.FirstOrDefault(o => o.Type == NVCAPIIO.FuelLevelLiterType) != null)
                    return true;
                else
                    return false;
            }
        }
        public string FuelLevelText
        {
            get
            {
                // The percentage reading takes precedence, so when both readings are present the
                // litre value is never shown.
                NVCAPIIO fuelLevelPercent = IOList.FirstOrDefault(o => o.Type == NVCAPIIO.FuelLevelPercentType);
                if (fuelLevelPercent != null)
                {
                    return String.Format("{0} %", fuelLevelPercent.Value);
                }

                NVCAPIIO fuelLevelLiter = IOList.FirstOrDefault(o => o.Type == NVCAPIIO.FuelLevelLiterType);
                if (fuelLevelLiter != null)
                {
                    return String.Format("{0} l", fuelLevelLiter.Value);
                }

                return "N.A.";
            }
        }





        public bool HasEngineCoolantTemperature
        {
            get
            {
                return IOList.FirstOrDefault(o => o.Type == NVCAPIIO.EngineCoolantTemperatureType) != null;
            }
        }
        public string EngineCoolantTemperatureText
        {
            get
            {
                NVCAPIIO io = IOList.FirstOrDefault(o => o.Type == NVCAPIIO.EngineCoolantTemperatureType);
                if (io == null)
                {
                    return "N.A.";
                }
                return String.Format("{0} °C", io.Value);
            }
        }


        public bool HasEngineLoad
        {
            get
            {
                return IOList.FirstOrDefault(o => o.Type == NVCAPIIO.EngineLoadType) != null;
            }
        }
        public string EngineLoadText
        {
            get
            {
                NVCAPIIO io = IOList.FirstOrDefault(o => o.Type == NVCAPIIO.EngineLoadType);
                if (io == null)
                {
                    return "N.A.";
                }
                return String.Format("{0} %", io.Value);
            }
        }

        public bool HasBatteryVoltage
        {
            get
            {
                return IOList.FirstOrDefault(o => o.Type == NVCAPIIO.BatteryVoltageType) != null;
            }
        }
        public string BatteryVoltageText
        {
            get
            {
                NVCAPIIO io = IOList.FirstOrDefault(o => o.Type == NVCAPIIO.BatteryVoltageType);
                if (io == null)
                {
                    return "N.A.";
                }
                // Rounded to one decimal before the suffix, e.g. 12.46 becomes "12.5 V".
                return String.Format("{0} V", Math.Round(io.Value, 1));
            }
        }

        public bool HasWaterDepth
        {
            get
            {
                return IOList.FirstOrDefault(o => o.Type == NVCAPIIO.WaterDepth) != null;
            }
        }
        public string WaterDepthText
        {
            get
            {
                NVCAPIIO io = IOList.FirstOrDefault(o => o.Type == NVCAPIIO.WaterDepth);
                if (io == null)
                {
                    return "N.A.";
                }
                // Like the battery voltage, the depth is rounded to one decimal before the metre
                // suffix; wind speed below does the same.
                return String.Format("{0} m", Math.Round(io.Value, 1));
            }
        }

        public bool HasWindSpeed
        {
            get
            {
                return IOList.FirstOrDefault(o => o.Type == NVCAPIIO.WindSpeed) != null;
            }
        }
        public string WindSpeedText
        {
            get
            {
                NVCAPIIO io = IOList.FirstOrDefault(o => o.Type == NVCAPIIO.WindSpeed);
                if (io == null)
                {
                    return "N.A.";
                }
                return String.Format("{0} m/s", Math.Round(io.Value, 1));
            }
        }


        public bool HasCAN2000RPM
        {
            get
            {
                // This is a different reading type from the one HasRPM checks; boats show this
                // reading in slot 5.
                return IOList.FirstOrDefault(o => o.Type == NVCAPIIO.Can2000RPMType) != null;
            }
        }
        public string CAN2000RPMText
        {
            get
            {
                NVCAPIIO io = IOList.FirstOrDefault(o => o.Type == NVCAPIIO.Can2000RPMType);
                if (io == null)
                {
                    return "N.A.";
                }
                return String.Format("{0} rpm", io.Value);
            }
        }



        public override String ToString()
        {
            // Combines the unit label, the localized word for position in lower case, and the
            // base-class date, address, speed and digit state.
            return String.Format("{0} {1}: {2} {3} {4} km/h {5}",
                   Unit.Label, AppResources.Position.ToLower(), Date, Address, Speed, DigitState);
        }


        public String InfoLabel
        {
            get
            {
                // Delegates entirely to the unit, so all positions of the same unit show the same
                // label.
                return Unit.InfoLabel;
            }
        }

        public String DetailsLabel
        {
            get
            {
                // Shows the date without year, the speed in km/h and the base-class heading text,
                // separated by bars.
                return String.Format("{0} | {1} km/h | {2}",
                                                NavCenterCore.Utils.Date.GetShortDateTimeWithoutYear(Date), 
                                                Speed, 
                                                 ShortHeadingString);
            }
        }


        public String FuelLevelIcon
        {
            get
            {
                // When IsElectricFuelBased is false, the unit always gets one fixed glyph;
                // otherwise the glyph reflects the percentage fuel reading.
                if (Unit.IsElectricFuelBased)
                {
                    if (HasFueLevel)
                    {
                        // A litre-only reading makes HasFueLevel true but leaves this lookup null,
                        // so such a unit gets the same glyph as one with no reading.
                        NVCAPIIO fuelLevelPercent = IOList.FirstOrDefault(o => o.Type == NVCAPIIO.FuelLevelPercentType);
                        if (fuelLevelPercent == null)
                        {
                            return "\xf244";
                        }
                        else
                        {

                            // The percentage falls into four bands: up to 25, above 25 to 50,
                            // above 50 to 75, and above 75. For example, 60 selects the third
                            // glyph.
                            if (fuelLevelPercent.Value <= 25)
                                return "\xf243";
                            if (fuelLevelPercent.Value > 25 && fuelLevelPercent.Value <= 50)
                                return "\xf242";
                            if (fuelLevelPercent.Value > 50 && fuelLevelPercent.Value <= 75)
                                return "\xf241";
                            return "\xf240";
                        }
                    }

                    return "\xf244";
                }
                else
                {
                    return "\xf52f";
                }
            }
        }



        /// <summary>
        /// Slot 1 is the same for every vehicle type: a fixed glyph paired with the base-class
        /// SpeedText.
        /// </summary>
        public String OnlineCellParam1
        {
            get { return "\xf3fd"; }
        }
        public String OnlineCellValue1
        {
            get { return this.SpeedText; }
        }


        /// <summary>
        /// Slots 2 to 6 branch on VehicleType 120 and 80 as marked, and any other value takes the
        /// final return. Each ParamN must stay in step with its ValueN so that the icon matches the
        /// value shown.
        /// </summary>
        public String OnlineCellParam2
        {
            get
            {
                if (Unit.VehicleType == 120) // Plane
                {
                    return "\xf6fc";
                }
                if (Unit.VehicleType == 80) // Boat
                {
                    return "\xf5df";
                }

                return "\xf01e"; // RPM icon
            }
        }
        /// <summary>
        /// Planes show altitude, boats show external power, and all other types show RPMText.
        /// </summary>
        public String OnlineCellValue2
        {
            get
            {
                if (Unit.VehicleType == 120) // Plane
                {
                    return this.AltitudeText;
                }
                if (Unit.VehicleType == 80) // Boat
                {
                    return ExternalPowerText;
                }

                return RPMText;
            }
        }


        public String OnlineCellParam3
        {
            get
            {
                if (Unit.VehicleType == 120) // Plane
                {
                    return FuelLevelIcon;
                }

                if (Unit.VehicleType == 80) // Boat
                {
                    return "\xf773"; // "WaterDepthIcon
                }

                return "\xf018"; // Odometer icon
            }
        }
        /// <summary>
        /// Planes show the fuel level, boats show the water depth, and other types show the
        /// odometer.
        /// </summary>
        public String OnlineCellValue3
        {
            get
            {
                if (Unit.VehicleType == 120) // Plane
                {
                    return this.FuelLevelText;
                }

                if (Unit.VehicleType == 80) // Boat
                {
                    return this.WaterDepthText;
                }

                return OdometerText;
            }
        }


        /// <summary>
        /// Planes pair this slot's glyph with battery voltage, boats with wind speed, and other
        /// types with altitude.
        /// </summary>
        public String OnlineCellParam4
        {
            get
            {
                if (Unit.VehicleType == 120) // Plane
                {
                    return "\xf5df";
                }



                if (Unit.VehicleType == 80) // Boat
                {
                    return "\xf72e";
                }

                return "\xf6fc";
            }
        }
        public String OnlineCellValue4
        {
            get
            {
                if (Unit.VehicleType == 120) // Plane
                {
                    return BatteryVoltageText;
                }

                if (Unit.VehicleType == 80) // Boat
                {
                    return WindSpeedText;
                }

                return AltitudeText;
            }
        }

        public String OnlineCellParam5
        {
            get
            {
                if (Unit.VehicleType == 120) // Plane
                {
                    // Planes leave slots 5 and 6 empty; an empty string here and in the matching
                    // value means no icon and no text.
                    return "";
                }

                if (Unit.VehicleType == 80) // Boat
                {
                    return "\xf01e"; // RPM icon
                }

                return "\xf5df";
            }
        }
        public String OnlineCellValue5
        {
            get
            {
                if (Unit.VehicleType == 120) // Plane
                {
                    return "";
                }

                if (Unit.VehicleType == 80) // Boat
                {
                    return CAN2000RPMText;
                }

                return ExternalPowerText;
            }
        }

        public String OnlineCellParam6
        {
            get
            {
                // Only the default vehicle type fills slot 6, with the fuel icon and fuel text;
                // planes and boats return empty strings.
                if (Unit.VehicleType == 120) // Plane
                {
                    return "";
                }

                if (Unit.VehicleType == 80) // Boat
                {
                    return "";
                }

                return FuelLevelIcon;
            }
        }
        public String OnlineCellValue6
        {
            get
            {
                if (Unit.VehicleType == 120) // Plane
                {
                    return "";
                }

                if (Unit.VehicleType == 80) // Boat
                {
                    return "";
                }

                return FuelLevelText;
            }
        }



    }
}
