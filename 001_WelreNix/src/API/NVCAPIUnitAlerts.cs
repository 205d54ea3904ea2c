/*
 * Alert data types share an abstract base that holds the unit id and an alert state byte. There is
 * one subclass per alert kind, and the power supply, speeding and digit kinds add a threshold or
 * digit number. NVCAPIUnitAlertInfo gathers one instance per kind for a unit. It uses the ignition
 * type for two members and the accu and sea port charger types for three members each, and it
 * holds digit alerts as a list. Each subclass sets the base fields through its constructor and
 * declares no parameterless one.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WelreNix.API
{
    /// <summary>
    /// Abstract, so it only exists as one of the kind-specific subclasses. Its two data members are
    /// serialized as part of each subclass.
    /// </summary>
    [DataContract (Namespace = "")]
    public abstract class NVCAPIAlertInfo
    {
        [DataMember]
        public int UnitId;

        /// <summary>
        /// A raw byte. These types give no meaning to its values, and each constructor stores it
        /// unchanged.
        /// </summary>
        [DataMember]
        public byte AlertState;
    }

    /// <summary>
    /// The same type serves both IgnitionAlertInfo and IgnitionOffAlertInfo in NVCAPIUnitAlertInfo.
    /// </summary>
    [DataContract(Namespace = "")]
    public class NVCAPIIgnitionAlertInfo : NVCAPIAlertInfo
    {
        public NVCAPIIgnitionAlertInfo(int unitId, byte alertState)
        {
            UnitId = unitId;
            AlertState = alertState;
        }
    }

    [DataContract(Namespace = "")]
    public class NVCAPIPowerSupplyLowAlertInfo : NVCAPIAlertInfo
    {
        /// <summary>
        /// The voltage threshold of this alert, stored unchanged from the constructor.
        /// </summary>
        [DataMember]
        public double LimitVoltage { get; set; }

        public NVCAPIPowerSupplyLowAlertInfo(int unitId, byte alertState, double limitVoltage)
        {
            UnitId = unitId;
            AlertState = alertState;
            LimitVoltage = limitVoltage;
        }
    }

    [DataContract(Namespace = "")]
    public class NVCAPISpeedingAlertInfo : NVCAPIAlertInfo
    {
        /// <summary>
        /// The speed threshold of this alert, stored unchanged from the constructor; no unit is
        /// fixed here.
        /// </summary>
        [DataMember]
        public double SpeedLimit { get; set; }

        public NVCAPISpeedingAlertInfo(int unitId, byte alertState, double speedLimit)
        {
            UnitId = unitId;
            AlertState = alertState;
            SpeedLimit = speedLimit;
        }
    }

    /// <summary>
    /// Like most kinds here, this one adds nothing to the base and only sets UnitId and AlertState.
    /// </summary>
    [DataContract(Namespace = "")]
    public class NVCAPIAutoGeofenceAlertInfo : NVCAPIAlertInfo
    {
        public NVCAPIAutoGeofenceAlertInfo(int unitId, byte alertState)
        {
            UnitId = unitId;
            AlertState = alertState;
        }
    }

    [DataContract(Namespace = "")]
    public class NVCAPIBorderCrossingAlertInfo : NVCAPIAlertInfo
    {
        public NVCAPIBorderCrossingAlertInfo(int unitId, byte alertState)
        {
            UnitId = unitId;
            AlertState = alertState;
        }
    }

    [DataContract(Namespace = "")]
    public class NVCAPIMobileParkingAlertInfo : NVCAPIAlertInfo
    {
        public NVCAPIMobileParkingAlertInfo(int unitId, byte alertState)
        {
            UnitId = unitId;
            AlertState = alertState;
        }
    }

    [DataContract(Namespace = "")]
    public class NVCAPIBoostAlertInfo : NVCAPIAlertInfo
    {
        public NVCAPIBoostAlertInfo(int unitId, byte alertState)
        {
            UnitId = unitId;
            AlertState = alertState;
        }
    }

    [DataContract(Namespace = "")]
    public class NVCAPIEcoAlertInfo : NVCAPIAlertInfo
    {
        public NVCAPIEcoAlertInfo(int unitId, byte alertState)
        {
            UnitId = unitId;
            AlertState = alertState;
        }
    }

    /// <summary>
    /// One type is used for the right, left and service accu members of NVCAPIUnitAlertInfo, so the
    /// member name tells them apart.
    /// </summary>
    [DataContract(Namespace = "")]
    public class NVCAPIAccuAlertInfo : NVCAPIAlertInfo
    {
        public NVCAPIAccuAlertInfo(int unitId, byte alertState)
        {
            UnitId = unitId;
            AlertState = alertState;
        }
    }

    /// <summary>
    /// As with accu alerts, the member name in NVCAPIUnitAlertInfo tells the right, left and
    /// service chargers apart.
    /// </summary>
    [DataContract(Namespace = "")]
    public class NVCAPISeaPortChargerAlertInfo : NVCAPIAlertInfo
    {
        public NVCAPISeaPortChargerAlertInfo(int unitId, byte alertState)
        {
            UnitId = unitId;
            AlertState = alertState;
        }
    }

    [DataContract(Namespace = "")]
    public class NVCAPIJammingAlertInfo : NVCAPIAlertInfo
    {
        public NVCAPIJammingAlertInfo(int unitId, byte alertState)
        {
            UnitId = unitId;
            AlertState = alertState;
        }
    }

    [DataContract(Namespace = "")]
    public class NVCAPITowingAlertInfo : NVCAPIAlertInfo
    {
        public NVCAPITowingAlertInfo(int unitId, byte alertState)
        {
            UnitId = unitId;
            AlertState = alertState;
        }
    }

    [DataContract(Namespace = "")]
    public class NVCAPICrashAlertInfo : NVCAPIAlertInfo
    {
        public NVCAPICrashAlertInfo(int unitId, byte alertState)
        {
            UnitId = unitId;
            AlertState = alertState;
        }
    }

    [DataContract(Namespace = "")]
    public class NVCAPIExcessiveIdlingAlertInfo : NVCAPIAlertInfo
    {
        public NVCAPIExcessiveIdlingAlertInfo(int unitId, byte alertState)
        {
            UnitId = unitId;
            AlertState = alertState;
        }
    }

    [DataContract(Namespace = "")]
    public class NVCAPIDigitAlertInfo : NVCAPIAlertInfo
    {
        /// <summary>
        /// Tells which digit the alert is for, so several instances can sit in one list.
        /// </summary>
        [DataMember]
        public int Digit { get; set; }

        /// <summary>
        /// The parameter order differs from the other alert constructors: digit comes second and
        /// alertState last.
        /// </summary>
        public NVCAPIDigitAlertInfo(int unitId, int digit, byte alertState)
        {
            UnitId = unitId;
            Digit = digit;
            AlertState = alertState;
        }
    }

    [DataContract(Namespace = "")]
    public class NVCAPIPanicAlertInfo : NVCAPIAlertInfo
    {
        public NVCAPIPanicAlertInfo(int unitId, byte alertState)
        {
            UnitId = unitId;
            AlertState = alertState;
        }
    }

    /// <summary>
    /// Has no constructor, so each member, including DigitAlertInfos, is null until set. Each
    /// property is declared with a concrete subclass, not the abstract base.
    /// </summary>
    [DataContract(Namespace = "")]
    public class NVCAPIUnitAlertInfo
    {
        [DataMember]
        public NVCAPIUnit Unit { get; set; }

        /// <summary>
        /// This and IgnitionOffAlertInfo share a type and differ only by member name.
        /// </summary>
        [DataMember]
        public NVCAPIIgnitionAlertInfo IgnitionAlertInfo { get; set; }

        [DataMember]
        public NVCAPIIgnitionAlertInfo IgnitionOffAlertInfo { get; set; }

        [DataMember]
        public NVCAPIAutoGeofenceAlertInfo AutoGeofenceAlertInfo { get; set; }

        [DataMember]
        public NVCAPIBorderCrossingAlertInfo BorderCrossingAlertInfo { get; set; }

        [DataMember]
        public NVCAPIPowerSupplyLowAlertInfo PowerSupplyLowAlertInfo { get; set; }

        [DataMember]
        public NVCAPISpeedingAlertInfo SpeedingAlertInfo { get; set; }

        [DataMember]
        public NVCAPIMobileParkingAlertInfo MobileParkingAlertInfo { get; set; }

        [DataMember]
        public NVCAPIBoostAlertInfo BoostAlertInfo { get; set; }

        [DataMember]
        public NVCAPIEcoAlertInfo EcoAlertInfo { get; set; }

        /// <summary>
        /// This and the two members below share one type and differ only by position name.
        /// </summary>
        [DataMember]
        public NVCAPIAccuAlertInfo RightAccuAlertInfo { get; set; }

        [DataMember]
        public NVCAPIAccuAlertInfo LeftAccuAlertInfo { get; set; }

        [DataMember]
        public NVCAPIAccuAlertInfo ServAccuAlertInfo { get; set; }

        [DataMember]
        public NVCAPISeaPortChargerAlertInfo RightSeaPortChargerAlertInfo { get; set; }

        [DataMember]
        public NVCAPISeaPortChargerAlertInfo LeftSeaPortChargerAlertInfo { get; set; }

        [DataMember]
        public NVCAPISeaPortChargerAlertInfo ServSeaPortChargerAlertInfo { get; set; }

        [DataMember]
        public NVCAPIJammingAlertInfo JammingAlertInfo { get; set; }

        [DataMember]
        public NVCAPITowingAlertInfo TowingAlertInfo { get; set; }

        [DataMember]
        public NVCAPICrashAlertInfo CrashAlertInfo { get; set; }

        [DataMember]
        public NVCAPIExcessiveIdlingAlertInfo ExcessiveIdlingAlertInfo { get; set; }

        [DataMember]
        public NVCAPIPanicAlertInfo PanicAlertInfo { get; set; }

        /// <summary>
        /// The only multi-valued member; instances are told apart by their Digit value.
        /// </summary>
        [DataMember]
        public List<NVCAPIDigitAlertInfo> DigitAlertInfos { get; set; }
    }
}
