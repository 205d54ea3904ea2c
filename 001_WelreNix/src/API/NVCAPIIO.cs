/*
 * Serializable reading of one input/output channel: a type code, a validity flag and a numeric
 * value. The static fields name type codes that Type can be compared with, such as RPM (0), CAN
 * RPM (33) or battery voltage (45).
 */
using System;
using System.Runtime.Serialization;

namespace WelreNix.API
{
    [DataContract(Namespace = "")]
    public class NVCAPIIO
    {
        [DataMember]
        public int Type;

        [DataMember]
        public bool Valid;

        [DataMember]
        public double Value;

        public static int RPMType = 0;
        public static int OdoMeterType = 1;
        public static int FuelLevelLiterType = 2;
        public static int FuelLevelPercentType = 3;
        public static int TotalWorkingHoursType = 4;
        public static int EngineCoolantTemperatureType = 43;
        public static int EngineLoadType = 44;
        public static int BatteryVoltageType = 45;
        public static int Can2000RPMType = 33;

        public static int WaterDepth = 39;
        public static int WindSpeed = 40;
        public static int WindDirecion = 41;

        public NVCAPIIO(int type, bool valid, double value)
        {
            Type = type;
            Valid = valid;
            Value = value;
        }
    }
}
