/*
 * Turns one online position and its optional trend series into the ordered rows of a position
 * details view, and picks a cell template for each row. GetCellData reads the position's flags and
 * unit and builds one cell object per metric to show. For chart rows it attaches the series whose
 * Type equals a PosDetailsType value cast to int. PosDetailsDataTemplateSelector then maps each of
 * the three cell classes to one of its three template properties. The cell classes share the
 * PosDetailsCellData base and differ in their default colours and in whether they carry trend
 * points.
 */
using WelreNix.API;
using WelreNix.Style;
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using Xamarin.Forms.PlatformConfiguration;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;

namespace WelreNix.Pages {
    /// <summary>
    /// Returns whatever the matching template property holds, so a property left unset yields null
    /// for its cell class.
    /// </summary>
    public class PosDetailsDataTemplateSelector : DataTemplateSelector {
        public DataTemplate VerticalSimpleTemplate { set; get; }

        public DataTemplate HorizontalSimpleTemplate { set; get; }

        public DataTemplate TrendsTemplate { set; get; }

        /// <summary>
        /// Matches on runtime type, and each of the three cell classes derives straight from
        /// PosDetailsCellData, so the order of the checks does not matter. A null item or any other
        /// subclass falls through to the exception, so a new cell class needs its own branch and
        /// template property here.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) {
            if (item is SimpleVerticalPosDetailsCellData) {
                return VerticalSimpleTemplate;
            }

            if (item is SimpleHorizontalPosDetailsCellData) {
                return HorizontalSimpleTemplate;
            }

            if (item is TrendsPosDetailsCellData) {
                return TrendsTemplate;
            }

            throw new NotImplementedException("Not implemented template");
        }
    }

    public static class PosDetailsCells {
        /// <summary>
        /// Builds the rows in display order: the order of the Add calls below is the order shown.
        /// When currentDataPoints is null, every chart cell gets a fresh empty NVCAPIDataPoints.
        /// When the list is non-null but has no series of the wanted type, FirstOrDefault returns
        /// null, and that null replaces the constructor's default. onlinePosition and its Unit are
        /// dereferenced without checks.
        /// </summary>
        public static ObservableCollection<PosDetailsCellData> GetCellData(
            NVCAPIOnlinePosition onlinePosition, List<NVCAPIDataPoints> currentDataPoints) {
            ObservableCollection<PosDetailsCellData> cells =
                new ObservableCollection<PosDetailsCellData>();

            // Speed is the only row added for every position; for example, Speed 42 gives the
            // value text "42 km/h".
            cells.Add(new TrendsPosDetailsCellData {
                LabelLabel = $"{AppResources.Speed}:",
                ValueLabel = $"{onlinePosition.Speed} km/h",
                DataType = PosDetailsCellData.PosDetailsType.Speed,
                HasChart = true,
                TrendLinePoints = currentDataPoints != null ? currentDataPoints
                    .FirstOrDefault(d => d.Type == ((int)PosDetailsCellData.PosDetailsType.Speed))
                    : new NVCAPIDataPoints()
            });

            // Skipped for units flagged electric. The voltage is rounded to one decimal, so 12.46
            // becomes "12.5 V", and the status colour follows ExternalPowerValid.
            if (!onlinePosition.Unit.IsElectricFuelBased) {
                cells.Add(new TrendsPosDetailsCellData {
                    LabelLabel = $"{AppResources.ExternalPower}:",
                    ValueLabel = $"{Math.Round(onlinePosition.ExternalPower, 1)} V",
                    DataType = PosDetailsCellData.PosDetailsType.ExternalPower,
                    HasChart = true,
                    StatusColor = onlinePosition.ExternalPowerValid ?
                    WELNOLIOColors.StatusOKColor : WELNOLIOColors.ProblemColor,
                    TrendLinePoints = currentDataPoints != null ?
                    currentDataPoints.FirstOrDefault(d =>
                        d.Type == ((int)PosDetailsCellData.PosDetailsType.ExternalPower))
                        : new NVCAPIDataPoints()
                });
            }

            // Needs both vehicle type 120 and the position's battery flag; series data alone never
            // adds this row, unlike the RPM and engine rows.
            if (onlinePosition.Unit.VehicleType == 120 && onlinePosition.HasBatteryVoltage) {
                cells.Add(new TrendsPosDetailsCellData {
                    LabelLabel = $"{AppResources.BatteryVoltage}:",
                    ValueLabel = onlinePosition.BatteryVoltageText,
                    DataType = PosDetailsCellData.PosDetailsType.BatteryVoltage,
                    HasChart = true,
                    StatusColor = WELNOLIOColors.StatusOKColor,
                    TrendLinePoints = currentDataPoints != null ? currentDataPoints.FirstOrDefault(d =>
                        d.Type == ((int)PosDetailsCellData.PosDetailsType.BatteryVoltage))
                    : new NVCAPIDataPoints()
                });
            }

            // Altitude is shown for every vehicle type except 80, whether or not a series exists.
            if (onlinePosition.Unit.VehicleType != 80) {
                cells.Add(new TrendsPosDetailsCellData {
                    LabelLabel = $"{AppResources.Altitude}:",
                    ValueLabel = $"{onlinePosition.AltitudeText}",
                    DataType = PosDetailsCellData.PosDetailsType.Altitude,
                    HasChart = true,
                    StatusColor = WELNOLIOColors.StatusOKColor,
                    TrendLinePoints = currentDataPoints != null ? currentDataPoints.FirstOrDefault(d =>
                        d.Type == ((int)PosDetailsCellData.PosDetailsType.Altitude))
                    : new NVCAPIDataPoints()
                });
            }

            // The odometer uses the horizontal layout and carries no chart or trend points.
            if (onlinePosition.HasOdometer) {
                cells.Add(new SimpleHorizontalPosDetailsCellData {
                    LabelLabel = $"{AppResources.Odometer}:",
                    ValueLabel = $"{onlinePosition.OdometerText}",
                    DataType = PosDetailsCellData.PosDetailsType.OdoMeterType,
                    HasChart = false
                });
            }

            // True only when a series of the RPM type exists and holds at least one point. A
            // missing series gives null through ?., and null == true is false. This lets the row
            // appear from history even when the live position lacks RPM.
            bool isRpmDataPointInCurrentDP = currentDataPoints == null ? false
                : currentDataPoints.FirstOrDefault(d =>
                        d.Type == ((int)PosDetailsCellData.PosDetailsType.RPMType))?.Points.Any() == true;

            if (onlinePosition.HasRPM || isRpmDataPointInCurrentDP) {
                cells.Add(new TrendsPosDetailsCellData {
                    LabelLabel = "RPM:",
                    ValueLabel = $"{onlinePosition.RPMText}",
                    DataType = PosDetailsCellData.PosDetailsType.RPMType,
                    HasChart = true,
                    TrendLinePoints = currentDataPoints != null ? currentDataPoints.FirstOrDefault(d =>
                        d.Type == ((int)PosDetailsCellData.PosDetailsType.RPMType))
                    : new NVCAPIDataPoints()
                });
            }

            // The is var pattern always matches and only names the lookup result, so the null
            // check after it does the real test.
            bool isFuelLevelAsPercentInDP = currentDataPoints != null &&
                            currentDataPoints.FirstOrDefault(d =>
                                    d.Type == ((int)PosDetailsCellData.PosDetailsType.FuelLevelPercentType))
                                                is var fuelPercentPoints &&
                                    fuelPercentPoints != null &&
                                    fuelPercentPoints.Points.Any();

            bool isFuelLevelAsLitersInDP = currentDataPoints != null &&
                            currentDataPoints.FirstOrDefault(d =>
                                    d.Type == ((int)PosDetailsCellData.PosDetailsType.FuelLevelLiterType))
                                                is var fuelLiterPoints &&
                                    fuelLiterPoints != null &&
                                    fuelLiterPoints.Points.Any();

            // The live flag or either fuel series adds a single row typed Fuel, and its label
            // switches to the accumulator text for electric units. The chart takes whichever liter
            // or percent series comes first in currentDataPoints, with no preference between the
            // two.
            if (onlinePosition.HasFueLevel || isFuelLevelAsPercentInDP || isFuelLevelAsLitersInDP) {
                cells.Add(new TrendsPosDetailsCellData {
                    LabelLabel = $"{(onlinePosition.Unit.IsElectricFuelBased ? AppResources.AccuLevel : AppResources.FuelLevel)}:",
                    ValueLabel = $"{onlinePosition.FuelLevelText}",
                    DataType = PosDetailsCellData.PosDetailsType.Fuel,
                    HasChart = true,
                    TrendLinePoints = currentDataPoints != null ? currentDataPoints.FirstOrDefault(d =>
                        d.Type == ((int)PosDetailsCellData.PosDetailsType.FuelLevelLiterType) ||
                        d.Type == ((int)PosDetailsCellData.PosDetailsType.FuelLevelPercentType)
                        )
                    : new NVCAPIDataPoints()
                });
            }


            // Same rule as RPM: the row appears for the live flag or for a non-empty series.
            bool isEngineCoolantTempInDP = currentDataPoints != null ?
                                    currentDataPoints.FirstOrDefault(d =>
                                            d.Type == ((int)PosDetailsCellData.PosDetailsType.EngineCoolantTemperature))?.Points.Any() == true
                                                : false;

            if (onlinePosition.HasEngineCoolantTemperature || isEngineCoolantTempInDP) {
                cells.Add(new TrendsPosDetailsCellData {
                    LabelLabel = $"{AppResources.EngineCoolantTemperature}:",
                    ValueLabel = $"{onlinePosition.EngineCoolantTemperatureText}",
                    DataType = PosDetailsCellData.PosDetailsType.EngineCoolantTemperature,
                    HasChart = true,
                    TrendLinePoints = currentDataPoints != null ? currentDataPoints.FirstOrDefault(d =>
                        d.Type == ((int)PosDetailsCellData.PosDetailsType.EngineCoolantTemperature))
                    : new NVCAPIDataPoints()
                });
            }

            // Engine load follows the same flag-or-non-empty-series rule as coolant temperature.
            bool isEngineLoadInDP = currentDataPoints != null ?
                                    currentDataPoints.FirstOrDefault(d =>
                                            d.Type == ((int)PosDetailsCellData.PosDetailsType.EngineLoad))?.Points.Any() == true
                                                : false;

            if (onlinePosition.HasEngineLoad || isEngineLoadInDP) {
                cells.Add(new TrendsPosDetailsCellData {
                    LabelLabel = $"{AppResources.EngineLoad}:",
                    ValueLabel = $"{onlinePosition.EngineLoadText}",
                    DataType = PosDetailsCellData.PosDetailsType.EngineLoad,
                    HasChart = true,
                    TrendLinePoints = currentDataPoints != null ? currentDataPoints.FirstOrDefault(d =>
                        d.Type == ((int)PosDetailsCellData.PosDetailsType.EngineLoad))
                    : new NVCAPIDataPoints()
                });
            }

            // Unlike the rows above, water depth is considered only when currentDataPoints holds a
            // series of that type. With a null list or no such series, the row is left out even if
            // HasWaterDepth is true. Inside the block the list is non-null, so the lookup repeated
            // below finds the same series that waterDepth holds.
            var waterDepth = currentDataPoints?.FirstOrDefault(d => d.Type ==
                                ((int)PosDetailsCellData.PosDetailsType.WaterDepth));
            if (waterDepth != null) {
                bool isWaterDepthInDP =
                        currentDataPoints != null ? currentDataPoints.FirstOrDefault(d =>
                            d.Type == ((int)PosDetailsCellData.PosDetailsType.WaterDepth)).Points.Any() : false;
                if (onlinePosition.HasWaterDepth || isWaterDepthInDP) {
                    cells.Add(new TrendsPosDetailsCellData {
                        LabelLabel = $"{AppResources.WaterDepth}:",
                        ValueLabel = $"{onlinePosition.WaterDepthText}",
                        DataType = PosDetailsCellData.PosDetailsType.WaterDepth,
                        HasChart = true,
                        TrendLinePoints = currentDataPoints != null ? currentDataPoints.FirstOrDefault(d =>
                            d.Type == ((int)PosDetailsCellData.PosDetailsType.WaterDepth))
                        : new NVCAPIDataPoints()
                    });
                }
            }

            // Wind speed uses the same gate as water depth: a series of that type must exist
            // first, and then the live flag or a non-empty series decides.
            var windSpeed = currentDataPoints?.FirstOrDefault(d => d.Type ==
                                ((int)PosDetailsCellData.PosDetailsType.WindSpeed));
            if (windSpeed != null) {
                bool isWindSpeedInDP =
                        currentDataPoints != null ? currentDataPoints.FirstOrDefault(d =>
                                d.Type == ((int)PosDetailsCellData.PosDetailsType.WindSpeed)).Points.Any() : false;
                if (onlinePosition.HasWindSpeed || isWindSpeedInDP) {
                    cells.Add(new TrendsPosDetailsCellData {
                        LabelLabel = $"{AppResources.WindSpeed}:",
                        ValueLabel = $"{onlinePosition.WindSpeedText}",
                        DataType = PosDetailsCellData.PosDetailsType.WindSpeed,
                        HasChart = true,
                        TrendLinePoints = currentDataPoints != null ? currentDataPoints.FirstOrDefault(d =>
                            d.Type == ((int)PosDetailsCellData.PosDetailsType.WindSpeed))
                        : new NVCAPIDataPoints()
                    });
                }
            }

            // A new collection with new cell objects is built on each call.
            return cells;
        }
    }

    public abstract class PosDetailsCellData {
        /// <summary>
        /// Each value used in a series lookup in GetCellData, including Altitude's 1040, is cast to
        /// int and compared with NVCAPIDataPoints.Type, so renumbering breaks matching. Fuel (5)
        /// serves only as the cell's DataType; its chart comes from the FuelLevelLiterType or
        /// FuelLevelPercentType series.
        /// </summary>
        public enum PosDetailsType {
            RPMType = 0,
            Speed = 1,
            FuelLevelLiterType = 2,
            FuelLevelPercentType = 3,
            ExternalPower = 4,
            Fuel = 5,
            WaterDepth = 39,
            WindSpeed = 40,
            EngineCoolantTemperature = 43,
            EngineLoad = 44,
            BatteryVoltage = 45,
            Date = 1000,
            Address = 1010,
            OdoMeterType = 1020,
            Heading = 1030,
            Altitude = 1040,
            DriverName = 1050,
            DriverPhone = 1070,
            DriverEmail = 1080,
            IgnitionString = 1090,
            WorkingModeString = 1100,
            UnitLabelToShow = 1110,
            TotalWorkingHoursType = 1120,
            UnitSerial = 1130,
            SupportPhone = 1140,
            SupportMail = 1150
        }

        /// <summary>
        /// Caption text, built in GetCellData with a trailing colon, for example "RPM:".
        /// </summary>
        public string LabelLabel { set; get; }

        public PosDetailsType DataType { set; get; }

        /// <summary>
        /// GetCellData sets this true for every trend cell it builds and false for the odometer
        /// row.
        /// </summary>
        public bool HasChart { set; get; }

        /// <summary>
        /// Each subclass constructor sets this to transparent, and GetCellData never changes it.
        /// </summary>
        public Color BackgroundColor { set; get; }
    }

    /// <summary>
    /// Defaults its status colour to light grey rather than transparent. GetCellData builds none of
    /// these, so such rows come from other code.
    /// </summary>
    public class SimpleVerticalPosDetailsCellData : PosDetailsCellData {
        public string ValueLabel { set; get; }

        public Color StatusColor { set; get; }

        public SimpleVerticalPosDetailsCellData() {
            StatusColor = WELNOLIOColors.LightGrey;
            BackgroundColor = Color.Transparent;
        }
    }


    /// <summary>
    /// Only the odometer row in GetCellData uses this layout, and it leaves the status colour
    /// transparent.
    /// </summary>
    public class SimpleHorizontalPosDetailsCellData : PosDetailsCellData {
        public string ValueLabel { set; get; }

        public Color StatusColor { set; get; }

        public SimpleHorizontalPosDetailsCellData() {
            StatusColor = Color.Transparent;
            BackgroundColor = Color.Transparent;
        }
    }

    /// <summary>
    /// Used for every chart row in GetCellData; rows other than external power, battery voltage and
    /// altitude keep the transparent status colour set here.
    /// </summary>
    public class TrendsPosDetailsCellData : PosDetailsCellData {
        public string ValueLabel { set; get; }

        public Color StatusColor { set; get; }

        /// <summary>
        /// Starts as an empty series, but the object initializers in GetCellData run after the
        /// constructor and may replace it with null when the list lacks the type.
        /// </summary>
        public NVCAPIDataPoints TrendLinePoints { set; get; }

        public TrendsPosDetailsCellData() {
            StatusColor = Color.Transparent;
            BackgroundColor = Color.Transparent;
            TrendLinePoints = new NVCAPIDataPoints();
        }
    }
}
