/*
 * Wraps an HTTP API in typed calls. Each public method builds a query-string URL from BaseAddress,
 * its own parameters and the first item of APIKey, then sends it through one of the shared GET,
 * PUT or DELETE helpers. GET helpers return the body as text, which callers turn into typed
 * results with the DataContractDeserialize extension. PUT and DELETE callers return the raw
 * response, a bool derived from its status code, or a value read from its body. Each helper builds
 * a fresh HttpClientHandler and HttpClient per call and authenticates with the NetworkCredential
 * made in the constructor, except the app-admin fetch, which uses the APIKey pair.
 */
using Microsoft.AppCenter.Crashes;
using WelreNix.Helpers;
using NavCenterCore.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

#region File notes

/*
 * File notes:
 *
 * Fetches data from server
 *
 */

#endregion File notes

namespace WelreNix.API
{
    /// <summary>
    /// Holds account and server settings fixed at construction. The protected setters and the
    /// virtual transport methods let a subclass change the settings or replace the GET, DELETE and
    /// app-admin transports, but PutDataAsync is private and cannot be overridden.
    /// </summary>
    public class DataFetcher
    {
        /// <summary>
        /// Set only in the constructor from UserName and Password. The handlers and
        /// GetBasicAuthToken read this field, not the properties, so a subclass that later
        /// reassigns either property must rebuild it.
        /// </summary>
        protected NetworkCredential _credential;

        public string UserName { get; protected set; }

        public string Password { get; protected set; }

        public string BaseAddress { get; protected set; }

        /// <summary>
        /// Item1 is appended as the apikey query value to every request URL. Item1 and Item2 become
        /// the user name and password in FetchAppAdminDataAsync. If the tuple is null, every
        /// endpoint method throws NullReferenceException while building its URL.
        /// </summary>
        public Tuple<string, string> APIKey { get; protected set; }

        public DataFetcher(
            string userName,
            string password,
            string baseAddress,
            Tuple<string, string> apiKey)
        {
            // No argument is validated; values are stored as given and used on every later
            // request.
            this.UserName = userName;
            this.Password = password;
            this.BaseAddress = baseAddress;
            APIKey = apiKey;
            // Created after the properties are assigned, so it captures the values passed to this
            // constructor.
            this._credential = new NetworkCredential(this.UserName, this.Password);
        }

        public async Task<string> GetVersionAsync()
        {
            // The path is joined after a slash, so a BaseAddress that ends in a slash yields a
            // double slash before the endpoint name.
            var requestURL = $"{this.BaseAddress}/version?apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            // GetStringAsync throws HttpRequestException for a non-success status, so a failed
            // request never reaches the deserializer; the caller sees the exception instead.
            return (string)result.DataContractDeserialize(typeof(string));
        }

        public async Task<NVCAPIUser> AuthenticateUserAsync()
        {
            var requestURL = $"{this.BaseAddress}/authenticate?apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            // Whether authentication succeeds depends only on the handler credential. A rejected
            // login comes back as an exception from the GET, not as a null user.
            return (NVCAPIUser)result.DataContractDeserialize(typeof(NVCAPIUser));
        }

        public async Task<List<NVCAPIUnit>> GetUnitsAsync()
        {
            var requestURL = $"{this.BaseAddress}/units?apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (List<NVCAPIUnit>)result.DataContractDeserialize(typeof(List<NVCAPIUnit>));
        }

        public async Task<List<NVCAPIDriver>> GetDriversAsync()
        {
            var requestURL = $"{this.BaseAddress}/drivers?apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (List<NVCAPIDriver>)result.DataContractDeserialize(typeof(List<NVCAPIDriver>));
        }

        public async Task<bool> PutDriverToUnitAsync(int unitId, int driverId)
        {
            var requestURL = $"{this.BaseAddress}/unitdriver?unitid={unitId}&driverid={driverId}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            // Success is judged by the enum name of the status code. A 200 gives "OK", which
            // lowers to "ok", so the result is true. A 201 gives "Created" and a 204 gives
            // "NoContent"; neither contains "ok", so both return false. The other bool-returning
            // PUT and DELETE methods use the same test, except PutOdometerValueAsync, which reads
            // its bool from the body.
            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutNewDriverToUnitAsync(int unitId, string driverName, string phone, string email, string key1, string key2)
        {
            // Free-text values pass through EscapeQueryValue, so spaces, '&' and '=' cannot break
            // the query. For example, a driver name with a space gets %20 in its place, and a null
            // phone becomes an empty phone= value.
            var requestURL = $"{this.BaseAddress}/unitnewdriver?unitid={unitId}&drivername={EscapeQueryValue(driverName)}&phone={EscapeQueryValue(phone)}&email={EscapeQueryValue(email)}&key1={EscapeQueryValue(key1)}&key2={EscapeQueryValue(key2)}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        /// <summary>
        /// Synchronous twin of GetOnlinePositionsAsync. It blocks the calling thread until
        /// FetchData returns, and request failures arrive wrapped in an AggregateException.
        /// </summary>
        public List<NVCAPIOnlinePosition> GetOnlinePositions()
        {
            var requestURL = $"{this.BaseAddress}/onlinepositions?apikey={APIKey.Item1}";

            var result = this.FetchData(requestURL);

            return (List<NVCAPIOnlinePosition>)result.DataContractDeserialize(typeof(List<NVCAPIOnlinePosition>));
        }

        public async Task<List<NVCAPIOnlinePosition>> GetOnlinePositionsAsync()
        {
            var requestURL = $"{this.BaseAddress}/onlinepositions?apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (List<NVCAPIOnlinePosition>)result.DataContractDeserialize(typeof(List<NVCAPIOnlinePosition>));
        }

        public async Task<Tuple<List<NVCAPIOnlinePosition>, string>> GetOnlinePositionsWithRawDataAsync()
        {
            var requestURL = $"{this.BaseAddress}/onlinepositions?apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            var deserializedResult = (List<NVCAPIOnlinePosition>)result.DataContractDeserialize(typeof(List<NVCAPIOnlinePosition>));
            // Returns the parsed list together with the exact body string it came from, so the raw
            // text stays available next to the objects.
            return new Tuple<List<NVCAPIOnlinePosition>, string>(deserializedResult, result);
        }

        public async Task<NVCAPITrack> GetTrackAsync(DateTime fromDate, DateTime toDate, int unitId)
        {
            // Both dates are formatted by the GetInHUISOFormat extension and are not escaped, so
            // they enter the URL exactly as that extension writes them.
            var requestURL = $"{this.BaseAddress}/track?unitid={unitId}&mindate={fromDate.GetInHUISOFormat()}&maxdate={toDate.GetInHUISOFormat()}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (NVCAPITrack)result.DataContractDeserialize(typeof(NVCAPITrack));
        }

        public async Task<List<NVCAPIUnitUseByDay>> GetUnitUseByDayAsync(DateTime fromDate, DateTime toDate, List<int> unitIds)
        {
            // unitids is the semicolon-joined text from GetUnitIdsFromList; for example, [3, 7]
            // becomes "3;7". An empty list throws inside that helper before any request is sent.
            var requestURL = $"{this.BaseAddress}/unitusebyday?unitids={GetUnitIdsFromList(unitIds)}&mindate={fromDate.GetInHUISOFormat()}&maxdate={toDate.GetInHUISOFormat()}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (List<NVCAPIUnitUseByDay>)result.DataContractDeserialize(typeof(List<NVCAPIUnitUseByDay>));
        }

        public async Task<List<NVCAPIStopsByDay>> GetStopsByDayAsync(DateTime fromDate, DateTime toDate, List<int> unitIds)
        {
            var requestURL = $"{this.BaseAddress}/stopsbyday?unitids={GetUnitIdsFromList(unitIds)}&mindate={fromDate.GetInHUISOFormat()}&maxdate={toDate.GetInHUISOFormat()}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (List<NVCAPIStopsByDay>)result.DataContractDeserialize(typeof(List<NVCAPIStopsByDay>));
        }

        public async Task<string> GeocodePointAsync(double lat, double lon)
        {
            // InvariantCulture keeps '.' as the decimal separator whatever the device culture.
            // Under a culture that uses a comma, 47.5 would otherwise be written "47,5" and change
            // the value sent.
            var requestURL = $"{this.BaseAddress}/geocodepoint?lat={lat.ToString(CultureInfo.InvariantCulture)}&lon={lon.ToString(CultureInfo.InvariantCulture)}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (string)result.DataContractDeserialize(typeof(string));
        }

        public async Task<NVCAPIFleetSummary> GetFleetSummaryAsync()
        {
            // GetFleetSummaryAlertsAsync calls the same fleetsummary path but parses the body as a
            // list; this method parses it as a single object.
            var requestURL = $"{this.BaseAddress}/fleetsummary?&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (NVCAPIFleetSummary)result.DataContractDeserialize(typeof(NVCAPIFleetSummary));
        }

        public async Task<NVCAPIOdometerValues> GetOdometerValuesAsync(DateTime fromDate, DateTime toDate, int unitId)
        {
            var requestURL = $"{this.BaseAddress}/odometervalues?unitid={unitId}&mindate={fromDate.GetInHUISOFormat()}&maxdate={toDate.GetInHUISOFormat()}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (NVCAPIOdometerValues)result.DataContractDeserialize(typeof(NVCAPIOdometerValues));
        }

        public async Task<bool> PutOdometerValueAsync(int unitId, double odometerValue, DateTime date)
        {
            var requestURL = $"{this.BaseAddress}/odometervalue?unitid={unitId}&odometervalue={odometerValue.ToString(CultureInfo.InvariantCulture)}&date={date.GetInHUISOFormat()}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            // Unlike the status-based PUT methods, the result comes from the body, which must
            // deserialize to a bool. The status code is never checked, so the outcome rests
            // entirely on what the body contains.
            return (bool)(await response.Content.ReadAsStringAsync()).DataContractDeserialize(typeof(bool));
        }

        /// <summary>
        /// Returns the response unchecked and leaves status handling to the caller. The base
        /// DeleteDataAsync does not throw for a non-success code.
        /// </summary>
        public async Task<HttpResponseMessage> DeleteOdometerValueAsync(int unitId, int odometerValueId)
        {
            var requestURL = $"{this.BaseAddress}/odometervalue?unitid={unitId}&odometervalueid={odometerValueId}&apikey={APIKey.Item1}";

            return await this.DeleteDataAsync(requestURL);
        }

        public async Task<NVCAPIDriverctivities> GetDriverActivitiesAsync(DateTime fromDate, DateTime toDate, int unitId)
        {
            var requestURL = $"{this.BaseAddress}/driveractivities?unitid={unitId}&mindate={fromDate.GetInHUISOFormat()}&maxdate={toDate.GetInHUISOFormat()}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (NVCAPIDriverctivities)result.DataContractDeserialize(typeof(NVCAPIDriverctivities));
        }

        public async Task<NVCAPIDriverActivity> GetActiveTripAsync(int unitId)
        {
            var requestURL = $"{this.BaseAddress}/activetrip?unitid={unitId}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (NVCAPIDriverActivity)result.DataContractDeserialize(typeof(NVCAPIDriverActivity));
        }

        /// <summary>
        /// Like the other HttpResponseMessage-returning methods, the response is passed back
        /// unchecked. activityType goes into the URL as a plain integer.
        /// </summary>
        public async Task<HttpResponseMessage> PutDriverActivityAsync(int unitId, DateTime date, int activityType)
        {
            var requestURL = $"{this.BaseAddress}/driveractivity?unitid={unitId}&date={date.GetInHUISOFormat()}&activitytype={activityType}&apikey={APIKey.Item1}";

            return await this.PutDataAsync(requestURL);
        }

        public async Task<HttpResponseMessage> DeleteDriverActivityAsync(int unitId, int driverActivityId)
        {
            var requestURL = $"{this.BaseAddress}/driveractivity?unitid={unitId}&driveractivityid={driverActivityId}&apikey={APIKey.Item1}";

            return await this.DeleteDataAsync(requestURL);
        }

        public async Task<NVCAPIFuelStation> GeocodeFuelStationAsync(double lat, double lon)
        {
            var requestURL = $"{this.BaseAddress}/fuelstation?lat={lat.ToString(CultureInfo.InvariantCulture)}&lon={lon.ToString(CultureInfo.InvariantCulture)}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (NVCAPIFuelStation)result.DataContractDeserialize(typeof(NVCAPIFuelStation));
        }

        public async Task<List<NVCAPIWaterPOI>> GeocodeWaterPOIAsync(double lat, double lon)
        {
            var requestURL = $"{this.BaseAddress}/waterpoi?lat={lat.ToString(CultureInfo.InvariantCulture)}&lon={lon.ToString(CultureInfo.InvariantCulture)}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (List<NVCAPIWaterPOI>)result.DataContractDeserialize(typeof(List<NVCAPIWaterPOI>));
        }

        public async Task<NVCAPIFuelings> GetFuelingsAsync(DateTime fromDate, DateTime toDate, int unitId)
        {
            var requestURL = $"{this.BaseAddress}/fuelings?unitid={unitId}&mindate={fromDate.GetInHUISOFormat()}&maxdate={toDate.GetInHUISOFormat()}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (NVCAPIFuelings)result.DataContractDeserialize(typeof(NVCAPIFuelings));
        }

        public async Task<HttpResponseMessage> PutFuelingAsync(int unitId, DateTime date, double quantity, double price,
            double lat, double lon, string stationName, string brand, string city, int stationId, double odometerValue, string note)
        {
            // The URL is built in four concatenated parts. Every double uses InvariantCulture,
            // every free-text field goes through EscapeQueryValue, and the int ids go in as
            // written. Null text fields become empty values and are not dropped from the query.
            var requestURL = $"{BaseAddress}/fueling?unitid={unitId}&date={date.GetInHUISOFormat()}&quantity={quantity.ToString(CultureInfo.InvariantCulture)}&price={price.ToString(CultureInfo.InvariantCulture)}" +
                $"&lat={lat.ToString(CultureInfo.InvariantCulture)}&lon={lon.ToString(CultureInfo.InvariantCulture)}" +
                $"&stationname={EscapeQueryValue(stationName)}&brand={EscapeQueryValue(brand)}&city={EscapeQueryValue(city)}&stationid={stationId}&odometervalue={odometerValue.ToString(CultureInfo.InvariantCulture)}&note={EscapeQueryValue(note)}" +
                $"&apikey={APIKey.Item1}";

            return await this.PutDataAsync(requestURL);
        }

        public async Task<HttpResponseMessage> DeleteFuelingAsync(int unitId, int fuelingId)
        {
            var requestURL = $"{BaseAddress}/fueling?unitid={unitId}&fuelingid={fuelingId}&apikey={APIKey.Item1}";

            return await this.DeleteDataAsync(requestURL);
        }

        public async Task<NVCAPIFueling> GetPotentialFuelingAsync(DateTime date, int unitId)
        {
            var requestURL = $"{BaseAddress}/potentialfueling?unitid={unitId}&date={date.GetInHUISOFormat()}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (NVCAPIFueling)result.DataContractDeserialize(typeof(NVCAPIFueling));
        }

        public async Task<NVCAPIUnitAlertInfo> GetAlertInfoAsync(DateTime date, int unitId)
        {
            // Sends one id under the plural unitids key, adds the date, and parses the body as one
            // object. The overload without a date sends the same key and parses a list.
            var requestURL = $"{this.BaseAddress}/allalertinfo?unitids={unitId}&date={date.GetInHUISOFormat()}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (NVCAPIUnitAlertInfo)result.DataContractDeserialize(typeof(NVCAPIUnitAlertInfo));
        }

        /// <summary>
        /// The alert setters all follow this shape: a PUT to their own path with unitid and an
        /// integer state, with success reported by the status-name test described at
        /// PutDriverToUnitAsync. The state value is passed through unchecked.
        /// </summary>
        public async Task<bool> PutIgnitionOnAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/ignitionalert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutIgnitionOffAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/ignitionoffalert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutAutoGeofenceAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/autogeofencealert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutBorderCrossingAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/bordercrossingalert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutPowerSupplyLowAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/powersupplylowalert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutMobileParkingAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/mobileparkingalert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutBoostAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/boostalert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutEcoAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/ecoalert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutAccuStatusAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/accustatusalert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutSeaPortChargerAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/seaportchargeralert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutJammingAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/jammingalert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutTowingAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/towingalert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutCrashAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/crashalert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutExcessiveIdlingAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/excessiveidlingalert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutDigitAlertStateAsync(int unitId, int digit, int state)
        {
            // One of two alert setters with an extra parameter; digit goes into the query next to
            // state.
            var requestURL = $"{this.BaseAddress}/digitalert?unitid={unitId}&state={state}&digit={digit}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutPanicAlertStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/panicalert?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutSpeedingAlertStateAsync(int unitId, int speedlimit, int state)
        {
            // speedlimit is sent as an integer with no range check here.
            var requestURL = $"{this.BaseAddress}/speedingalert?unitid={unitId}&state={state}&speedlimit={speedlimit}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<List<NVCAPIUnitAlertInfo>> GetAlertInfoAsync(int unitId)
        {
            // Same path as the dated overload but with no date parameter; the body is parsed as a
            // list.
            var requestURL = $"{this.BaseAddress}/allalertinfo?unitids={unitId}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (List<NVCAPIUnitAlertInfo>)result.DataContractDeserialize(typeof(List<NVCAPIUnitAlertInfo>));
        }

        public async Task<NVCAPIDataPoints> GetCurrentDataPointsAsync(int unitId, int pointCount, int dataType)
        {
            // pointCount and dataType go into the query unchanged and the body is parsed as one
            // NVCAPIDataPoints. GetAllCurrentDataPointsAsync omits the type and returns a list
            // instead.
            var requestURL = $"{this.BaseAddress}/currentdatapoints?unitid={unitId}&pointcount={pointCount}&type={dataType}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (NVCAPIDataPoints)result.DataContractDeserialize(typeof(NVCAPIDataPoints));
        }

        public async Task<NVCAPIDataPoints> GetDownSampledDataPointsAsync(int unitId, DateTime fromDate, DateTime toDate, int dataType, int treshold)
        {
            // The key text treshold is written literally in the URL, separate from the parameter
            // name, so renaming the parameter leaves the request unchanged.
            var requestURL = $"{this.BaseAddress}/downsampleddatapoints?unitid={unitId}&mindate={fromDate.GetInHUISOFormat()}&maxdate={toDate.GetInHUISOFormat()}&type={dataType}&treshold={treshold}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (NVCAPIDataPoints)result.DataContractDeserialize(typeof(NVCAPIDataPoints));
        }

        public async Task<List<NVCAPIDataPoints>> GetAllCurrentDataPointsAsync(int unitId, int pointCount)
        {
            var requestURL = $"{this.BaseAddress}/allcurrentdatapoints?unitid={unitId}&pointcount={pointCount}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (List<NVCAPIDataPoints>)result.DataContractDeserialize(typeof(List<NVCAPIDataPoints>));
        }

        public async Task<bool> PutChangePasswordAsync(string password)
        {
            // The new password is escaped and sent in the query string. The request itself still
            // authenticates with the password held in _credential from construction.
            var requestURL = $"{this.BaseAddress}/pwd?pwd={EscapeQueryValue(password)}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PasswordReminder(string email)
        {
            var requestURL = $"{this.BaseAddress}/pwdreminder?mail={EscapeQueryValue(email)}&apikey={APIKey.Item1}";

            // Authenticates with the APIKey pair instead of the stored user credential, and the
            // body must deserialize to a bool.
            var result = await this.FetchAppAdminDataAsync(requestURL, email);

            return (bool)result.DataContractDeserialize(typeof(bool));
        }

        public async Task<bool> PutLogMessageAsync(string logEntry)
        {
            // The log text is escaped, so spaces and line breaks in logEntry arrive
            // percent-encoded; a newline, for example, becomes %0A.
            var requestURL = $"{this.BaseAddress}/logmessage?message={EscapeQueryValue(logEntry)}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutUnitCustomInfoAsync(int unitId, string customInfo)
        {
            var requestURL = $"{this.BaseAddress}/unitcustominfo?unitid={unitId}&custominfo={EscapeQueryValue(customInfo)}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutUnitDataAsync(int unitId, string driverName, string phone, string email, string customInfo)
        {
            var requestURL = $"{this.BaseAddress}/unitdata?unitid={unitId}&drivername={EscapeQueryValue(driverName)}&phone={EscapeQueryValue(phone)}&email={EscapeQueryValue(email)}&custominfo={EscapeQueryValue(customInfo)}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> PutPushNotificationDeviceAsync(string deviceId)
        {
            // PutPushNotificationDeviceAsync and DeletePushNotificationDeviceAsync use this same
            // URL and differ only in the HTTP method.
            var requestURL = $"{this.BaseAddress}/pushnotificationdevice?devicetoken={EscapeQueryValue(deviceId)}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<bool> DeletePushNotificationDeviceAsync(string deviceId)
        {
            var requestURL = $"{this.BaseAddress}/pushnotificationdevice?devicetoken={EscapeQueryValue(deviceId)}&apikey={APIKey.Item1}";

            var response = await this.DeleteDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        public async Task<List<NVCAPISmartAlertLog>> GetCurrentSmartAlertsAsync(int count)
        {
            var requestURL = $"{this.BaseAddress}/CurrentSmartAlerts?count={count}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (List<NVCAPISmartAlertLog>)result.DataContractDeserialize(typeof(List<NVCAPISmartAlertLog>));
        }

        public async Task<List<NVCAPIFleetSummary>> GetFleetSummaryAlertsAsync()
        {
            var requestURL = $"{this.BaseAddress}/fleetsummary?apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (List<NVCAPIFleetSummary>)result.DataContractDeserialize(typeof(List<NVCAPIFleetSummary>));
        }

        public async Task<NVCAPIMobileParkingsWithZonesNearby> GetActiveMobileParkingsAsync(int unitId)
        {
            var requestURL = $"{this.BaseAddress}/activemobileparkings?unitid={unitId}&apikey={APIKey.Item1}";

            var result = await this.FetchDataAsync(requestURL);

            return (NVCAPIMobileParkingsWithZonesNearby)result.DataContractDeserialize(typeof(NVCAPIMobileParkingsWithZonesNearby));
        }

        public async Task<int> PutBlockStateAsync(int unitId, int state)
        {
            var requestURL = $"{this.BaseAddress}/blockstate?unitid={unitId}&state={state}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            // The PUT has already completed here, so waiting on Result only reads the buffered
            // body. That body is parsed as an int, and the status code is never checked.
            var status = response.Content.ReadAsStringAsync().Result;
            return (int)status.DataContractDeserialize(typeof(int));
        }

        public async Task<bool> PutMobileParkingAsync(int unitId, DateTime date, string zone, int state, NVCAPIPosition position)
        {
            // position must not be null, because its Lat, Lon and Address are read while building
            // the URL. Address and zone are escaped, and the coordinates use InvariantCulture.
            var requestURL = $"{this.BaseAddress}/mobileparking?unitid={unitId}&date={date.GetInHUISOFormat()}&zone={EscapeQueryValue(zone)}&lat={position.Lat.ToString(CultureInfo.InvariantCulture)}&lon={position.Lon.ToString(CultureInfo.InvariantCulture)}&state={state}&address={EscapeQueryValue(position.Address)}&apikey={APIKey.Item1}";

            var response = await this.PutDataAsync(requestURL);

            return response.StatusCode.ToString().ToLower().Contains("ok");
        }

        /// <summary>
        /// Synchronous GET that blocks on GetStringAsync(...).Result. Exceptions, including
        /// HttpRequestException for a non-success status, reach the caller wrapped in
        /// AggregateException.
        /// </summary>
        protected virtual string FetchData(string requestURL)
        {
            var messageHandler = new HttpClientHandler();

            // On Android the callback returns true only when the errors value is
            // SslPolicyErrors.None, so a certificate with any name, chain or availability error is
            // refused. Other platforms keep the handler's default validation.
            if (Device.RuntimePlatform == Device.Android)
            {
                messageHandler.ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => { return errors == SslPolicyErrors.None; };
            }

            // With default credentials turned off, the handler answers an authentication challenge
            // with _credential rather than the platform's own account.
            messageHandler.UseDefaultCredentials = false;
            messageHandler.Credentials = this._credential;
            // The false argument tells HttpClient not to dispose the handler, so ending the using
            // block disposes only the client. A new handler is created on every call.
            using (var httpClient = new HttpClient(messageHandler, false))
            {
                return httpClient.GetStringAsync(requestURL).Result;
            }
        }

        /// <summary>
        /// Same setup as FetchData but awaited, so failures arrive as the HttpRequestException
        /// itself. This is the GET path for every async endpoint method except PasswordReminder.
        /// </summary>
        protected virtual async Task<string> FetchDataAsync(string requestURL)
        {
            var messageHandler = new HttpClientHandler();

            if (Device.RuntimePlatform == Device.Android)
            {
                messageHandler.ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => { return errors == SslPolicyErrors.None; };
            }

            messageHandler.UseDefaultCredentials = false;
            messageHandler.Credentials = this._credential;
            using (var httpClient = new HttpClient(messageHandler, false))
            {
                // Awaiting inside the using block keeps the client alive until the body string is
                // complete. Returning the task without awaiting would dispose the client while the
                // request is still running.
                return await httpClient.GetStringAsync(requestURL);
            }
        }

        /// <summary>
        /// Public, unlike the other transports, and differs from FetchDataAsync only in the
        /// credential it sends.
        /// </summary>
        public virtual async Task<string> FetchAppAdminDataAsync(string requestURL, string appAdminUserName)
        {
            var messageHandler = new HttpClientHandler();

            if (Device.RuntimePlatform == Device.Android)
            {
                messageHandler.ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => { return errors == SslPolicyErrors.None; };
            }

            messageHandler.UseDefaultCredentials = false;

            // Built per call from the APIKey pair, with Item1 as user name and Item2 as password;
            // _credential is left untouched.
            var credential = new NetworkCredential(this.APIKey.Item1, this.APIKey.Item2);

            messageHandler.Credentials = credential;

            using (var httpClient = new HttpClient(messageHandler, false))
            {
                return await httpClient.GetStringAsync(requestURL);
            }
        }

        /// <summary>
        /// Sends a PUT with a null body, so all data travels in the query string. Besides the
        /// handler credential, it adds an explicit Basic Authorization header, which carries the
        /// credentials on the first request instead of waiting for a challenge.
        /// </summary>
        private async Task<HttpResponseMessage> PutDataAsync(string requestURL)
        {
            HttpClientHandler messageHandler = new HttpClientHandler();

            if (Device.RuntimePlatform == Device.Android)
            {
                messageHandler.ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => { return errors == SslPolicyErrors.None; };
            }

            messageHandler.UseDefaultCredentials = false;
            messageHandler.Credentials = this._credential;

            using (var httpClient = new HttpClient(messageHandler, false))
            {
                // The header is added to this client's defaults only. Because each call builds a
                // new HttpClient, the header never accumulates across calls.
                httpClient.DefaultRequestHeaders.Add("Authorization", this.GetBasicAuthToken());

                return await httpClient.PutAsync(requestURL, null);
            }
        }

        /// <summary>
        /// Creates basic auth token
        /// </summary>
        /// <returns></returns>
        private string GetBasicAuthToken()
        {
            try
            {
                // Encodes "user:password" as ISO-8859-1 and then Base64. For user "a" and password
                // "b", the bytes of "a:b" give "YTpi", so the header value is "Basic YTpi".
                // Characters outside ISO-8859-1 are replaced with '?' by that encoding's default
                // fallback.
                return "Basic " + Convert.ToBase64String(Encoding.GetEncoding("ISO-8859-1").GetBytes(_credential.UserName + ":" + _credential.Password));
            }
            catch (Exception e)
            {
                // On failure, the exception is reported through App Center Crashes with the
                // configured server URL and user name attached. An empty string is returned
                // instead of rethrowing.
                Crashes.TrackError(e, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings } });
                return string.Empty;
            }
        }

        /// <summary>
        /// Mirrors PutDataAsync with DELETE and the same explicit Authorization header. DeleteAsync
        /// returns the response for any status code without throwing.
        /// </summary>
        protected virtual async Task<HttpResponseMessage> DeleteDataAsync(string requestURL)
        {
            HttpClientHandler messageHandler = new HttpClientHandler();

            if (Device.RuntimePlatform == Device.Android)
            {
                messageHandler.ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => { return errors == SslPolicyErrors.None; };
            }

            messageHandler.UseDefaultCredentials = false;
            messageHandler.Credentials = this._credential;
            using (var httpClient = new HttpClient(messageHandler, false))
            {
                httpClient.DefaultRequestHeaders.Add("Authorization", this.GetBasicAuthToken());

                return await httpClient.DeleteAsync(requestURL);
            }
        }

        private static string EscapeQueryValue(string value)
        {
            // Null maps to an empty value. Otherwise Uri.EscapeDataString percent-encodes
            // everything outside the unreserved set; for example, "a&b=c" becomes "a%26b%3Dc".
            return value == null ? string.Empty : Uri.EscapeDataString(value);
        }

        /// <summary>
        /// Joins ids with ';'. A single id is returned directly, so [42] gives "42". Longer lists
        /// are built in the loop with a trailing separator that is trimmed afterwards. The list
        /// must hold at least one id, and a null list throws at Count.
        /// </summary>
        private string GetUnitIdsFromList(List<int> unitIds)
        {
            var retVal = "";

            if (unitIds.Count == 1)
            {
                return unitIds[0].ToString();
            }
            else
            {
                retVal = string.Empty;

                foreach (var unitId in unitIds)
                {
                    retVal += unitId + ";";
                }

                // Drops the final ';', so [1, 2, 3] goes from "1;2;3;" to "1;2;3". With an empty
                // list, the start index is -1 and Remove throws ArgumentOutOfRangeException.
                retVal = retVal.Remove(retVal.Length - 1, 1);
            }

            return retVal;
        }
    }
}
