/*
 * Keeps a periodically refreshed list of online positions for the logged-in user and caches the
 * latest raw server response in settings. The constructor wires app lifecycle messages and
 * login/logout messages to Start and Stop. Start restores the cached list and creates an
 * AsyncTimer that calls FetchOnlinePositionsAsync, which downloads the positions, saves them and
 * broadcasts OnOnlinePositionsRefreshed. The logged-in setting gates both Start and each fetch.
 * IsRunning stops repeated Start or Stop calls from creating or cancelling a timer twice.
 */
using WelreNix.Pages;
using NavCenterCore.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelreNix.API
{
    public class OnlineDataFetcher
    {
        /// <summary>
        /// Polling period in seconds; it is converted to milliseconds when the timer is created.
        /// </summary>
        public readonly int IntervalSec;
        private AsyncTimer _asyncTimer;

        public bool IsRunning { get; private set; }
        /// <summary>
        /// Null until the first Start. It then holds the cached list and is replaced by each
        /// successful fetch.
        /// </summary>
        public List<NVCAPIOnlinePosition> OnlinePositions { get; private set; }

        public OnlineDataFetcher(int intervalSec)
        {
            IntervalSec = intervalSec;
            IsRunning = false;

            // Start is triggered on app start, on resume and on successful login. Each handler
            // returns early when no user is logged in, so polling begins only when stored
            // credentials exist.
            MessagingCenter.Subscribe<App>(this, "OnResume", (sender) =>
            {
                try
                {
                    if (!Helpers.Settings.LoggedInSettings)
                    {
                        return;
                    }

                    Start();
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Helpers.Settings.ServerURLSettings }, { "UserName", Helpers.Settings.UserNameSettings } });
                }
            });

            MessagingCenter.Subscribe<App>(this, "OnStart", (sender) =>
            {
                try
                {
                    if (!Helpers.Settings.LoggedInSettings)
                    {
                        return;
                    }

                    Start();
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Helpers.Settings.ServerURLSettings }, { "UserName", Helpers.Settings.UserNameSettings } });
                }
            });

            MessagingCenter.Subscribe<LoginPage>(this, "OnLoggedIn", (sender) =>
            {
                try
                {
                    if (!Helpers.Settings.LoggedInSettings)
                    {
                        return;
                    }

                    Start();
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Helpers.Settings.ServerURLSettings }, { "UserName", Helpers.Settings.UserNameSettings } });
                }
            });

            // Both main page variants can send OnLoggedOut, so the same teardown is registered for
            // each: stop polling, then clear the cached raw positions and the refresh date.
            MessagingCenter.Subscribe<MainPage>(this, "OnLoggedOut", (sender) =>
            {
                try
                {
                    Stop();

                    // Emptying the cache makes the next Start take its new-list branch instead of
                    // deserializing the previous user's positions.
                    Helpers.Settings.OnlinePositionsSettings = "";
                    Helpers.Settings.OnlinePositionRefreshDateSettings = DateTime.MinValue;
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Helpers.Settings.ServerURLSettings }, { "UserName", Helpers.Settings.UserNameSettings } });
                }
            });

            MessagingCenter.Subscribe<MainPageByMapCat>(this, "OnLoggedOut", (sender) =>
            {
                try
                {
                    Stop();

                    Helpers.Settings.OnlinePositionsSettings = "";
                    Helpers.Settings.OnlinePositionRefreshDateSettings = DateTime.MinValue;
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Helpers.Settings.ServerURLSettings }, { "UserName", Helpers.Settings.UserNameSettings } });
                }
            });

            // Sleep stops polling but leaves the cache alone, so a resume restores the last saved
            // positions.
            MessagingCenter.Subscribe<App>(this, "OnSleep", (sender) =>
            {
                try
                {
                    Stop();
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Helpers.Settings.ServerURLSettings }, { "UserName", Helpers.Settings.UserNameSettings } });
                }
            });
        }

        public void Start()
        {
            if (!Helpers.Settings.LoggedInSettings)
            {
                return;
            }

            if (IsRunning)
            {
                return;
            }

            // The cache holds the exact XML text returned by the server and stored by
            // FetchOnlinePositionsAsync, so it deserializes back into the same list type.
            OnlinePositions = Helpers.Settings.OnlinePositionsSettings != string.Empty ?
                (List<NVCAPIOnlinePosition>)Serializer.DataContractDeserialize(Helpers.Settings.OnlinePositionsSettings, typeof(List<NVCAPIOnlinePosition>)) :
                new List<NVCAPIOnlinePosition>();

            // IntervalSec is in seconds, so a value of 30 becomes 30000 here. The timer exists
            // before IsRunning turns true, which Stop relies on when it cancels _asyncTimer.
            _asyncTimer = new AsyncTimer(FetchOnlinePositionsAsync, 0, IntervalSec * 1000);
            IsRunning = true;
        }

        public void Stop()
        {
            if (!IsRunning)
            {
                return;
            }

            _asyncTimer.Cancel();
            IsRunning = false;
        }

        public async Task FetchOnlinePositionsAsync()
        {
            try
            {
                if (!Helpers.Settings.LoggedInSettings)
                {
                    return;
                }

                DataFetcher dataFetcher = new DataFetcher(
                    Helpers.Settings.UserNameSettings,
                    Helpers.Settings.PasswordSettings,
                    APIUtils.GetServerURL(Helpers.Settings.ServerURLSettings),
                    APIUtils.GetAPIKey());

                // Item1 is the parsed list and Item2 is the raw response text, which is kept for
                // the settings cache.
                Tuple<List<NVCAPIOnlinePosition>, string> actualPositions = await dataFetcher.GetOnlinePositionsWithRawDataAsync();

                // A null result is turned into an exception so the catch below reports it with the
                // server and user name, instead of silently keeping stale data.
                if (actualPositions == null)
                {
                    throw new NullReferenceException("actualPositions");
                }

                // Checked again after the await because the user may log out while the request is
                // pending. Without this check, the cache that logout cleared would be refilled
                // with that user's positions.
                if (!Helpers.Settings.LoggedInSettings)
                {
                    return;
                }

                Helpers.Settings.OnlinePositionsSettings = actualPositions.Item2;
                Helpers.Settings.OnlinePositionRefreshDateSettings = DateTime.Now;

                OnlinePositions = actualPositions.Item1;

                // Subscribers are notified only after both the settings cache and OnlinePositions
                // hold the new data.
                MessagingCenter.Send<OnlineDataFetcher>(this, "OnOnlinePositionsRefreshed");
            }
            catch (Exception ex)
            {
                // Any failure, including network or parsing errors, is reported to App Center and
                // swallowed, so no exception leaves the timer callback.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "Server", Helpers.Settings.ServerURLSettings }, { "UserName", Helpers.Settings.UserNameSettings } });
            }
        }
    }
}
