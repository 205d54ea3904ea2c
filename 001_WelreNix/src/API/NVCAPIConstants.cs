/*
 * Groups numeric codes used by the API layer. UserType and ParkingTypes are enums with every value
 * written out, and the static classes hold int or byte constants. Because the numbers are
 * explicit, reordering members does not change them. DigitType's values are sparse (0, 6, 100), so
 * none of these sets can be treated as a contiguous range.
 */
namespace WelreNix.API
{
    public static class NVCAPIConstants
    {
        public enum UserType
        {
            ADMIN = 0,
            POWER_USER = 1
        }
    }

    public enum ParkingTypes
    {
        DailyFirst = 0,
        Parking = 1,
        DailyLast = 2,
        IgnitionChange = 3,
        DigitChange = 4,
        BorderCrossing = 5,
        DiverActivity = 6
    }

    public static class AlertState
    {
        public const byte Off = 0;
    }

    public static class DigitType
    {
        public const int None = 0;
        public const int ParkBrake = 6;
        public const int GoaCode = 100;
    }

    public static class VehicleType
    {
        public const int Muu = 1;
        public const int Rekkamaaraliikennetraktori = 2;
        public const int Erikoisajoneuvo = 3;
        public const int Moottorityokone = 4;
        public const int Mopo = 5;
        public const int Ajoneuvoyhdistelmaerikois = 6;
    }

    public static class DecitionType
    {
        public const int CAN = 1;
        public const int CAN_ISO2 = 2;
        public const int CAN_ISO3 = 3;
    }
}
