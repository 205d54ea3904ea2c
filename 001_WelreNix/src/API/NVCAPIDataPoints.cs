/*
 * Carries one series of timestamped numeric readings for a unit, exchanged as data contract XML,
 * and turns the series' Type code into chart settings. GetChartDef maps each recognised code to a
 * title, an axis label, a unit text and a Y range taken from AppResources. NVCAPIDataPoint holds
 * each reading and a label that joins a short date with the value. Type must be set before
 * GetChartDef is called, and Unit must also be set when the code is 3.
 */
using NavCenterCore.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(Namespace = "")]
    public class NVCAPIDataPoints
    {
        /// <summary>
        /// Only GetChartDef case 3 reads this field, and there a null Unit raises
        /// NullReferenceException; all other type codes ignore it.
        /// </summary>
        [DataMember]
        public NVCAPIUnit Unit;

        /// <summary>
        /// Selects the chart layout in GetChartDef; codes that are not in its switch get no chart
        /// definition.
        /// </summary>
        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public List<NVCAPIDataPoint> Points { get; set; }

        /// <summary>
        /// Keeps Points non-null for code that builds a series by hand. DataContractSerializer does
        /// not run constructors when it deserializes, so a received series gets Points only from
        /// the XML.
        /// </summary>
        public NVCAPIDataPoints()
        {
            Points = new List<NVCAPIDataPoint>();
        }

        /// <summary>
        /// Used when the series code is known up front; Unit is still left unset.
        /// </summary>
        public NVCAPIDataPoints(int type)
        {
            Points = new List<NVCAPIDataPoint>();
            Type = type;
        }

        public ChartDef GetChartDef()
        {
            // Codes 3, 43, 44 and 45 set a fixed ceiling of 100, 150, 100 and 5. Every other
            // handled code sets YMaxValue to double.MinValue. All cases use a floor of 0.
            switch (Type)
            {
                case 0:
                    return new ChartDef
                    {
                        Title = AppResources.RPMChart,
                        YTitle = "rpm",
                        YMinValue = 0,
                        YMaxValue = double.MinValue,
                        Unit = "rpm",
                    };
                case 1:
                    return new ChartDef
                    {
                        Title = AppResources.SpeedChart,
                        YTitle = string.Format("{0} [km/h]", AppResources.Speed),
                        YMinValue = 0,
                        YMaxValue = double.MinValue,
                        Unit = "km/h",
                    };
                case 2:
                    return new ChartDef
                    {
                        Title = AppResources.FuelLevelChart,
                        YTitle = string.Format("{0} [l]", AppResources.FuelLevel),
                        YMinValue = 0,
                        YMaxValue = double.MinValue,
                        Unit = "l",
                    };
                case 3:
                    // Uses accumulator wording instead of fuel wording when the unit is
                    // electric-fuel-based. The title and the axis label follow the same flag, and
                    // the axis is in percent from 0 to 100.
                    return new ChartDef
                    {
                        Title = Unit.IsElectricFuelBased ? AppResources.AccuLevel : AppResources.FuelLevelChart,
                        YTitle = string.Format("{0} [%]", Unit.IsElectricFuelBased ? AppResources.AccuLevel : AppResources.FuelLevel),
                        YMinValue = 0,
                        YMaxValue = 100,
                        Unit = "%",
                    };
                case 4:
                    return new ChartDef
                    {
                        Title = AppResources.ExternalPowerChart,
                        YTitle = string.Format("{0} [v]", AppResources.ExternalPower),
                        YMinValue = 0,
                        YMaxValue = double.MinValue,
                        Unit = "v",
                    };
                case 39:
                    return new ChartDef
                    {
                        Title = AppResources.WaterDepthChart,
                        YTitle = string.Format("{0} [m]", AppResources.WaterDepth),
                        YMinValue = 0,
                        YMaxValue = double.MinValue,
                        Unit = "m",
                    };
                case 40:
                    return new ChartDef
                    {
                        Title = AppResources.WindSpeedChart,
                        YTitle = string.Format("{0} [m/s]", AppResources.WindSpeed),
                        YMinValue = 0,
                        YMaxValue = double.MinValue,
                        Unit = "m/s",
                    };
                case 43:
                    return new ChartDef
                    {
                        Title = AppResources.EngineCoolantTemperatureChart,
                        YTitle = string.Format("{0} [°C]", AppResources.EngineCoolantTemperature),
                        YMinValue = 0,
                        YMaxValue = 150,
                        Unit = "°C",
                    };
                case 44:
                    return new ChartDef
                    {
                        Title = AppResources.EngineLoadChart,
                        YTitle = string.Format("{0} [%]", AppResources.EngineLoad),
                        YMinValue = 0,
                        YMaxValue = 100,
                        Unit = "%",
                    };
                case 45:
                    return new ChartDef
                    {
                        Title = AppResources.BatteryVoltageChart,
                        YTitle = string.Format("{0} [v]", AppResources.ExternalPower),
                        YMinValue = 0,
                        YMaxValue = 5,
                        Unit = "v",
                    };
                case 1040:
                    return new ChartDef
                    {
                        Title = AppResources.AltitudeChart,
                        YTitle = string.Format("{0} [m]", AppResources.Altitude),
                        YMinValue = 0,
                        YMaxValue = double.MinValue,
                        Unit = "m",
                    };
                // Unrecognised codes return null, so callers must check the result before using
                // it.
                default:
                    return null;
            }
        }
    }

    [DataContract(Namespace = "")]
    public class NVCAPIDataPoint
    {
        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public double Value { get; set; }

        /// <summary>
        /// Needed for building points by hand; deserialization fills Date and Value from the XML.
        /// </summary>
        public NVCAPIDataPoint()
        {
        }

        public NVCAPIDataPoint(DateTime date, double value)
        {
            Date = date;
            Value = value;
        }

        /// <summary>
        /// Builds the label from the short date-time without the year, a colon and space, and then
        /// Value in its default string form. For example, a value of 12.5 prints as 12.5 under a
        /// culture that uses a dot as the decimal separator.
        /// </summary>
        public string DateWithValue
        {
            get
            {
                return string.Format("{0}: {1}", NavCenterCore.Utils.Date.GetShortDateTimeWithoutYear(Date), Value);
            }
        }
    }
}
