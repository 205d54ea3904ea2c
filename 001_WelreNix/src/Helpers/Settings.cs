/*
 * Exposes the app's persisted preferences as static properties over Plugin.Settings. Each getter
 * reads its key and falls back to a default when nothing was stored. Each setter writes the value
 * under the same key. Nothing is cached, so a value one page sets is what the next read anywhere
 * returns. The public constants at the top are compile-time values kept outside storage.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace WelreNix.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// The DrivingLog*Default constants are what the matching getters return before anything
        /// was stored; being public, they can also serve as reset values.
        /// </summary>
        public const bool DrivingLogParkingsDefault = true;
        public const bool DrivingLogIgnitionDefault = false;
        public const bool DrivingLogDigitChangeDefault = false;
        public const bool DrivingLogBorderCrossingDefault = false;
        public const bool DrivingLogDriverEventsDefault = false;

        public const string SupportPhone = "+3610000000";
        public const string SupportEmail = "support@velriza.hu";

        /// <summary>
        /// CrossSettings.Current is fetched again on every access rather than kept in a field;
        /// every property below goes through it.
        /// </summary>
        private static ISettings AppSettings
        {
            get { return CrossSettings.Current; }
        }

        /// <summary>
        /// Each property pairs a string key with a default; reading a key never written yields the
        /// default, and renaming a key leaves what was stored under the old name unread.
        /// </summary>
        public static string ServerURLSettings
        {
            get { return AppSettings.GetValueOrDefault("server_url", string.Empty); }
            set { AppSettings.AddOrUpdateValue("server_url", value); }
        }

        public static string UserNameSettings
        {
            get { return AppSettings.GetValueOrDefault("user_name", string.Empty); }
            set { AppSettings.AddOrUpdateValue("user_name", value); }
        }

        public static string PasswordSettings
        {
            get { return AppSettings.GetValueOrDefault("password", string.Empty); }
            set { AppSettings.AddOrUpdateValue("password", value); }
        }

        public static string DeviceTokenSettings
        {
            get { return AppSettings.GetValueOrDefault("device_token", string.Empty); }
            set { AppSettings.AddOrUpdateValue("device_token", value); }
        }

        public static string OnlinePositionsSettings
        {
            get { return AppSettings.GetValueOrDefault("online_positions", string.Empty); }
            set { AppSettings.AddOrUpdateValue("online_positions", value); }
        }

        /// <summary>
        /// Kept as a string, not an int; "0" is both the unset default and what logout on the main
        /// page writes back.
        /// </summary>
        public static string NetworkCodeSettings
        {
            get { return AppSettings.GetValueOrDefault("network_code", "0"); }
            set { AppSettings.AddOrUpdateValue("network_code", value); }
        }

        public static bool LoggedInSettings
        {
            get { return AppSettings.GetValueOrDefault("logged_in", false); }
            set { AppSettings.AddOrUpdateValue("logged_in", value); }
        }

        /// <summary>
        /// Read when the main page is built, to decide whether the bars start hidden, and flipped
        /// by HideChromeAsync and ShowChromeAsync before they animate.
        /// </summary>
        public static bool MainBarOpenSettings
        {
            get { return AppSettings.GetValueOrDefault("main_bar_open", true); }
            set { AppSettings.AddOrUpdateValue("main_bar_open", value); }
        }

        public static bool IntelligentZoomSettings
        {
            get { return AppSettings.GetValueOrDefault("intelligent_zoom", true); }
            set { AppSettings.AddOrUpdateValue("intelligent_zoom", value); }
        }

        public static bool OrderByUnitLabelSettings
        {
            get { return AppSettings.GetValueOrDefault("order_by_unit_label", false); }
            set { AppSettings.AddOrUpdateValue("order_by_unit_label", value); }
        }

        public static bool DetailsMapExpandedSettings
        {
            get { return AppSettings.GetValueOrDefault("details_map_expanded", true); }
            set { AppSettings.AddOrUpdateValue("details_map_expanded", value); }
        }

        public static bool DrivingLogParkingsSettings
        {
            get { return AppSettings.GetValueOrDefault("driving_log_parkings", DrivingLogParkingsDefault); }
            set { AppSettings.AddOrUpdateValue("driving_log_parkings", value); }
        }

        public static bool DrivingLogIgnitionSettings
        {
            get { return AppSettings.GetValueOrDefault("driving_log_ignition", DrivingLogIgnitionDefault); }
            set { AppSettings.AddOrUpdateValue("driving_log_ignition", value); }
        }

        public static bool DrivingLogDigitSettings
        {
            get { return AppSettings.GetValueOrDefault("driving_log_digit", DrivingLogDigitChangeDefault); }
            set { AppSettings.AddOrUpdateValue("driving_log_digit", value); }
        }

        public static bool DrivingLogBorderCrossingSettings
        {
            get { return AppSettings.GetValueOrDefault("driving_log_border_crossing", DrivingLogBorderCrossingDefault); }
            set { AppSettings.AddOrUpdateValue("driving_log_border_crossing", value); }
        }

        public static bool DrivingLogDriverEventSettings
        {
            get { return AppSettings.GetValueOrDefault("driving_log_driver_event", DrivingLogDriverEventsDefault); }
            set { AppSettings.AddOrUpdateValue("driving_log_driver_event", value); }
        }

        /// <summary>
        /// -1 means no user type is stored; logout writes -1 back.
        /// </summary>
        public static int UserTypeSettings
        {
            get { return AppSettings.GetValueOrDefault("user_type", -1); }
            set { AppSettings.AddOrUpdateValue("user_type", value); }
        }

        public static int MapTypeSettings
        {
            get { return AppSettings.GetValueOrDefault("map_type", 0); }
            set { AppSettings.AddOrUpdateValue("map_type", value); }
        }

        /// <summary>
        /// The enum is stored as its int, with InfoCircleType.All as the default; the main page's
        /// OnAppearing turns it back with Enum.Parse on its decimal string.
        /// </summary>
        public static int SelectedInfoCircleTypeSettings
        {
            get { return AppSettings.GetValueOrDefault("selected_info_circle_type", (int)CustomViews.InfoCircle.InfoCircleType.All); }
            set { AppSettings.AddOrUpdateValue("selected_info_circle_type", value); }
        }

        /// <summary>
        /// 0 means no unit was chosen; the main page resets it to 0 before zooming to the unit, so
        /// each choice is used once.
        /// </summary>
        public static int SelectedOnlineUnitSettings
        {
            get { return AppSettings.GetValueOrDefault("selected_online_unit", 0); }
            set { AppSettings.AddOrUpdateValue("selected_online_unit", value); }
        }

        /// <summary>
        /// 0 means none; the parking button only looks units up by this id when there is more than
        /// one unit.
        /// </summary>
        public static int ParkingUnitIdSettings
        {
            get { return AppSettings.GetValueOrDefault("parking_unit_id", 0); }
            set { AppSettings.AddOrUpdateValue("parking_unit_id", value); }
        }

        /// <summary>
        /// DateTime.MinValue marks "never refreshed": the main page's refreshed label shows "-" for
        /// it, and logout writes it back.
        /// </summary>
        public static DateTime OnlinePositionRefreshDateSettings
        {
            get { return AppSettings.GetValueOrDefault("online_position_refresh_date", DateTime.MinValue); }
            set { AppSettings.AddOrUpdateValue("online_position_refresh_date", value); }
        }
    }
}
