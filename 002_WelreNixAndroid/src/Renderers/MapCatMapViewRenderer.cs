/*
 * Renders the shared MapCatMapView as a Mapbox map on Android and keeps the native map in step
 * with the element's bindable properties. OnElementChanged builds a MapViewFragment and asks for
 * the map asynchronously. OnMapReady stores the MapboxMap, applies the style, the camera and a
 * disabled location layer, and only then subscribes to the element's zoom and track events.
 * OnElementPropertyChanged routes each property by name to code that rebuilds online-position
 * markers, the archive track line, the active track-point marker, the alert marker, the
 * user-location layer or the style. Online markers are tracked by unit id in _onlinePosMarkers, so
 * later refreshes, zoom requests and info-window clicks can find each native marker by its id.
 * Most failures are caught and sent to App Center Crashes instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Util;
using Android.Widget;
using Com.Mapbox.Mapboxsdk.Annotations;
using Com.Mapbox.Mapboxsdk.Camera;
using Com.Mapbox.Mapboxsdk.Geometry;
using Com.Mapbox.Mapboxsdk.Maps;
using Com.Mapbox.Mapboxsdk.Plugins.Locationlayer;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WelreNix;
using WelreNix.API;
using WelreNix.MapCat;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WelreNix.MapCat.MapCatMapView), typeof(WelreNix.Droid.Renderers.MapCatMapViewRenderer))]
namespace WelreNix.Droid.Renderers
{
    /// <summary>
    /// Implementing IOnMapReadyCallback lets GetMapAsync(this) hand the MapboxMap back to
    /// OnMapReady on this same instance.
    /// </summary>
    public class MapCatMapViewRenderer : ViewRenderer<MapCatMapView, Android.Views.View>, IOnMapReadyCallback
    {

        /// <summary>
        /// stores element instanca for callback purposes
        /// </summary>
        private MapCatMapView _mapCatMapView;

        /// <summary>
        /// Map instance
        /// </summary>
        private volatile MapboxMap _nativeMap;

        /// <summary>
        /// Fragment to store map view
        /// </summary>
        private volatile MapViewFragment _fragment;

        /// <summary>
        /// Liocation plugin for user location on map
        /// </summary>
        private LocationLayerPlugin _locationLayerPlugin;
        /// <summary>
        /// tracked online markers, key: unit id, value: NVCAPIOnlinePostion (item1) and onlineposmarker id (tem2)
        /// </summary>
        private ConcurrentDictionary<int, Tuple<NVCAPIOnlinePosition, long>> _onlinePosMarkers;

        /// <summary>
        /// marker of the shown alert
        /// </summary>
        private Marker _alertMarker;

        /// <summary>
        /// The Context passed here is later used to build the MapViewFragment and to reach the
        /// location service in HasLocationPermission.
        /// </summary>
        public MapCatMapViewRenderer(Context context) : base(context)
        {
        }

        public MapCatMapViewRenderer(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<MapCatMapView> e)
        {
            base.OnElementChanged(e);
            // Unhooking the old element stops a replaced element from driving this renderer's
            // camera; the matching subscriptions are made in OnMapReady, not in this method.
            if (e.OldElement is object)
            {
                e.OldElement.ZoomToAllOnlineMarkersEvent -= ZoomToAllOnlineMarkers;
                e.OldElement.ZoomSelectToOnlineMarkerEvent -= ZoomSelectToOnlineMarker;
                e.OldElement.MoveToTrackEvent -= MoveToArchiveTrack;
            }
            // A null new element means the renderer is being detached, so no new fragment or map
            // is created.
            if (e.NewElement is null)
            {
                return;
            }
            _mapCatMapView = e.NewElement;
            // A fresh fragment is made for each new element, and its MapView becomes the native
            // control that Control returns.
            _fragment = new MapViewFragment(Context);
            SetNativeControl(_fragment.MapView);
            // The map arrives later through OnMapReady. Until then, the handlers that check
            // _nativeMap for null do nothing.
            _fragment.MapView.GetMapAsync(this);
        }

        /// <summary>
        /// Map ready callback
        /// </summary>
        /// <param name="p0"></param>
        public void OnMapReady(MapboxMap p0)
        {
            if (p0 == null)
            {
                Analytics.TrackEvent("OnMapReady", new Dictionary<string, string> { { "AndroidClass", "MainActivity" }, { "Error", "MapboxMap null" } });
                Console.WriteLine("OnMapReady error: MapboxMap null");
            }
            // Every other method draws on this field, so it must be set before the style, camera
            // and event wiring below.
            _nativeMap = p0;
            // The location layer starts off. It is switched on only when ShowUserLocation changes
            // to true and the permission probe succeeds.
            _locationLayerPlugin = new LocationLayerPlugin(_fragment.MapView, _nativeMap) { LocationLayerEnabled = false };

            // The style comes from the element's MapType. The same method runs again whenever
            // MapTypeProperty changes.
            LoadMapStyleByMapType();
            _nativeMap.UiSettings.CompassEnabled = false;
            _nativeMap.UiSettings.RotateGesturesEnabled = false;

            // The starting view is a fixed centre at latitude 47, longitude 19, at zoom 3. The
            // camera jumps there without animation.
            CameraPosition position = new CameraPosition.Builder()
                            .Zoom(3)
                            .Target(new LatLng(47, 19))
                            .Build();
            _nativeMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(position));
            // The element learns the map is ready only after the style and the starting camera are
            // in place.
            _mapCatMapView.RaiseMapCatMapReadyEvent();

            // Removing the handler before adding it keeps a single subscription if OnMapReady runs
            // more than once for the same map.
            _nativeMap.InfoWindowClick -= NativeMap_InfoWindowClick;
            _nativeMap.InfoWindowClick += NativeMap_InfoWindowClick;

            // These handlers use _nativeMap without a null check. Subscribing here, rather than in
            // OnElementChanged, keeps them from running before the map exists.
            _mapCatMapView.ZoomToAllOnlineMarkersEvent += ZoomToAllOnlineMarkers;
            _mapCatMapView.ZoomSelectToOnlineMarkerEvent += ZoomSelectToOnlineMarker;
            _mapCatMapView.MoveToTrackEvent += MoveToArchiveTrack;
        }

        /// <summary>
        /// Loads native map source for mapTye
        /// </summary>
        private void LoadMapStyleByMapType()
        {
            try
            {
                if (_nativeMap is null)
                {
                    return;
                }
                // MapType 0 and any value outside 1 to 6 load the style bundled as an app asset.
                // Values 1 to 6 load hosted MapTiler styles: topo, hybrid, bright, darkmatter,
                // positron and voyager.
                switch (_mapCatMapView.MapType)
                {
                    case 0:{
                            _fragment.MapView.SetStyleUrl("asset://nvcmaptiler.json");
                            break;
                        }
                    case 1: {
                            _fragment.MapView.SetStyleUrl("https://api.maptiler.com/maps/topo/style.json?key=YOUR_MAPTILER_KEY");
                            break;
                        }
                    case 2:{
                            _fragment.MapView.SetStyleUrl("https://api.maptiler.com/maps/hybrid/style.json?key=YOUR_MAPTILER_KEY");
                            break;
                        }
                    case 3: {
                            _fragment.MapView.SetStyleUrl("https://api.maptiler.com/maps/bright/style.json?key=YOUR_MAPTILER_KEY");
                            break;
                        }
                    case 4: {
                            _fragment.MapView.SetStyleUrl("https://api.maptiler.com/maps/darkmatter/style.json?key=YOUR_MAPTILER_KEY");
                            break;
                        }
                    case 5: {
                            _fragment.MapView.SetStyleUrl("https://api.maptiler.com/maps/positron/style.json?key=YOUR_MAPTILER_KEY");
                            break;
                        }
                    case 6: {
                            _fragment.MapView.SetStyleUrl("https://api.maptiler.com/maps/voyager/style.json?key=YOUR_MAPTILER_KEY");
                            break;
                        }
                    default:  {
                            _fragment.MapView.SetStyleUrl("asset://nvcmaptiler.json");
                            break;
                        }
                }
            }catch(Exception ex)
            {
                // Style errors go only to the console, unlike the other methods, which report to
                // Crashes.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Permission is judged by whether asking the GPS provider for its last known location
        /// throws. Any exception gives false; the location value itself does not affect the result.
        /// </summary>
        private bool HasLocationPermission()
        {
            try
            {
                LocationManager locationManager =
                    (LocationManager)Context.GetSystemService(Context.LocationService);
                Location loc = locationManager.GetLastKnownLocation(LocationManager.GpsProvider);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Changes that arrive before the element and native control exist are dropped. They
            // are not replayed later.
            if (Element is null || Control is null)
            {
                return;
            }            
            // Each bindable property is matched by name to one refresh step. Properties not listed
            // here are ignored by this renderer.
            if (e.PropertyName == MapCatMapView.OnlinePositionsProperty.PropertyName)
            {
                RefreshOnlineMakers();
            }else if(e.PropertyName == MapCatMapView.ArchiveTrackProperty.PropertyName)
            {
                RefreshTrack();
            }else if(e.PropertyName == MapCatMapView.ActiveArchiveTrackPosProperty.PropertyName)
            {
                UpdateActiveArchiveTrackPos();
            }
            else if(e.PropertyName == MapCatMapView.ShowUserLocationProperty.PropertyName)
            {
                // Before OnMapReady has created the plugin, a ShowUserLocation change has no
                // effect.
                if(_locationLayerPlugin is object)
                {
                    if (_mapCatMapView.ShowUserLocation)
                    {
                        // The permission probe runs only when the layer goes from off to on.
                        // Setting true again while the layer is already on does nothing.
                        if(!_locationLayerPlugin.LocationLayerEnabled)
                        {
                            _locationLayerPlugin.LocationLayerEnabled = HasLocationPermission();
                        }
                    }
                    else
                    {
                        // Turning the layer off needs no permission check.
                        _locationLayerPlugin.LocationLayerEnabled = false;
                    }
                }
            }
            else if (e.PropertyName == MapCatMapView.AlertProperty.PropertyName)
            {
                RefreshAlert();
            }
            else if(e.PropertyName == MapCatMapView.MapTypeProperty.PropertyName)
            {
                LoadMapStyleByMapType();
            }
        }

        /// <summary>
        /// Zooms to alert if mapview has
        /// </summary>
        private void RefreshAlert()
        {
            try
            {
                if (_nativeMap is null)
                {
                    return;
                }
                // Setting Alert to null leaves any existing alert marker on the map. Only a new
                // non-null alert replaces it.
                if(_mapCatMapView.Alert is null)
                {
                    return;
                }
                MarkerOptions markerOptions = CreateMarkerOptions(_mapCatMapView.Alert);
                // The previous alert marker is removed, so _alertMarker is the only alert marker
                // on the map.
                if (_alertMarker is object)
                {
                    _nativeMap.RemoveMarker(_alertMarker);
                }
                _alertMarker = _nativeMap.AddMarker(markerOptions);
                // Selecting the new marker opens its info window. The camera then jumps, without
                // animation, to zoom 14 centred on the alert.
                _nativeMap.SelectMarker(_alertMarker);

                CameraPosition position = new CameraPosition.Builder()
                            .Zoom(14)
                            .Target(new LatLng(_mapCatMapView.Alert.Lat, _mapCatMapView.Alert.Lon))
                            .Build();
                _nativeMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(position));
            }
            catch(Exception ex) 
            {
                // Errors are reported with the class and method as tags, so crash reports can be
                // grouped by the step that failed.
                Dictionary<string, string> properties = new Dictionary<string, string> { { "AndroidClass", "MapCatMapViewRenderer" }, { "Method", "RefreshAlert" } };
                Crashes.TrackError(ex, properties);
            }
        }

        /// <summary>
        /// Create archive track poly line from element track positions
        /// </summary>
        private void RefreshTrack()
        {
            try
            {
                if (_nativeMap is null)
                {
                    return;
                }

                if (_mapCatMapView.Track is null)
                {
                    return;
                }
                // A null or empty track leaves whatever line is already drawn.
                if (!_mapCatMapView.Track.TrackPositions.Any())
                {
                    return;
                }
                List<LatLng> trackPositions = _mapCatMapView.Track.TrackPositions.Select(m => new LatLng(m.Lat, m.Lon)).ToList();

                PolylineOptions polylineOptions = new PolylineOptions();
                polylineOptions.Add(trackPositions.ToArray());
                polylineOptions.Polyline.Width = 3f;
                // The Android colour int is ARGB. Alpha 0x66 is 102 of 255, about 40 percent
                // opaque, so the line is a semi-transparent red three units wide.
                polylineOptions.Polyline.Color = 0x66FF0000;
                // Every polyline on the map is removed, not only the previous track, so after this
                // step the map holds just the new track line.
                foreach (Polyline oldPolyline in _nativeMap.Polylines)
                {
                    _nativeMap.RemovePolyline(oldPolyline);
                }
                _nativeMap.AddPolyline(polylineOptions);
            }catch(Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string> { { "AndroidClass", "MapCatMapViewRenderer" }, { "Method", "RefreshTrack" } };
                Crashes.TrackError(ex, properties);
            }
        }
        /// <summary>
        /// update archive track marker position with selected track point
        /// </summary>
        private void UpdateActiveArchiveTrackPos()
        {
            try
            {
                if (_nativeMap is null)
                {
                    return;
                }
                if (_mapCatMapView.Track is null)
                {
                    return;
                }
                if (!_mapCatMapView.Track.TrackPositions.Any())
                {
                    return;
                }

                // The first marker on the map is treated as the active track marker and moved in
                // place. A new marker is made only when the map has no markers at all.
                if (_nativeMap.Markers.Any())
                {
                    Marker marker = _nativeMap.Markers[0];
                    // Deselecting before the edits and selecting again afterwards closes and
                    // reopens the info window, so it shows the new title and snippet.
                    _nativeMap.DeselectMarker(marker);
                    marker.Position = new LatLng(_mapCatMapView.ActiveArchiveTrackPos.Lat, _mapCatMapView.ActiveArchiveTrackPos.Lon);
                    marker.Title = _mapCatMapView.Track.Unit.Label;
                    marker.Snippet = _mapCatMapView.ActiveArchiveTrackPos.DetailsLabel;
                    Icon icon = GetMarkerIconByIgnition(_mapCatMapView.ActiveArchiveTrackPos);
                    // The bitmaps are compared by reference, and the icon is swapped only when
                    // GetMarkerIconByIgnition returns a different bitmap object. A null icon keeps
                    // the current one.
                    if (icon is object && icon.Bitmap != marker.Icon.Bitmap)
                    {
                        marker.Icon = icon;
                    }
                    _nativeMap.SelectMarker(marker);
                }
                else
                {
                    MarkerOptions markerOptions = CreateMarkerOptions(_mapCatMapView.ActiveArchiveTrackPos);
                    Marker marker = _nativeMap.AddMarker(markerOptions);
                    _nativeMap.SelectMarker(marker);
                }
                // The camera follows only when the point has left the visible area. IsPosVisible
                // returns false on error, which also causes a pan.
                if (!IsPosVisible(_mapCatMapView.ActiveArchiveTrackPos))
                {
                    PanToMarker(_mapCatMapView.ActiveArchiveTrackPos, true);
                }
            }catch(Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string> { { "AndroidClass", "MapCatMapViewRenderer" }, { "Method", "UpdateArchiveTraskPos" } };
                Crashes.TrackError(ex, properties);
            }
        }

        /// <summary>
        /// refreshes markers on map to match element online position list
        /// </summary>
        private void RefreshOnlineMakers()
        {
            // This flag guards against re-entry. A change of OnlinePositions that arrives while a
            // refresh is running is dropped, not queued.
            if (_mapCatMapView.OnlineMarkersRefreshing)
            {
                return;
            }

            try
            {
                if (_nativeMap is null)
                {
                    return;
                }

                if (_mapCatMapView.OnlinePositions is null)
                {
                    return;
                }


                // BatchBegin is called only after both early returns, so every path that reaches
                // it also reaches BatchCommit, either below or in the catch block.
                _mapCatMapView.BatchBegin();
                _mapCatMapView.OnlineMarkersRefreshing = true;
                // The dictionary is created on the first refresh. Other handlers treat null as "no
                // online markers yet".
                if (_onlinePosMarkers is null)
                {
                    _onlinePosMarkers = new ConcurrentDictionary<int, Tuple<NVCAPIOnlinePosition, long>>();
                }
                foreach (NVCAPIOnlinePosition onlinePosition in _mapCatMapView.OnlinePositions)
                {
                    // Markers are matched to positions by unit id. For example, with unit 5
                    // tracked at date A and a new list holding unit 5 at date B plus unit 7, unit
                    // 5's marker is rebuilt and unit 7 gets a new marker. A tracked unit 9 that is
                    // missing from the list is removed further down.
                    if (_onlinePosMarkers.TryGetValue(onlinePosition.Unit.UnitId, out var existingMarker))
                    {
                        //refresh marker if the position datetime not match
                        if (existingMarker.Item1.Date != onlinePosition.Date)
                        {
                            //remove marker and recreate
                            Marker oldMarker = _nativeMap.Markers.FirstOrDefault(m => m.Id == existingMarker.Item2);
                            // The open or closed state of the info window is read before the
                            // marker is removed. A unit whose window was open gets its new marker
                            // selected, and the camera follows it with animation.
                            bool isInfoWindowShown = oldMarker.IsInfoWindowShown;
                            _nativeMap.RemoveMarker(oldMarker);

                            MarkerOptions markerOptions = CreateMarkerOptions(onlinePosition);
                            // The entry is removed and then re-added, so it holds the new position
                            // and the new marker id. Units whose Date is unchanged keep their
                            // existing marker untouched.
                            _onlinePosMarkers.Remove(onlinePosition.Unit.UnitId, out var removedEntry);
                            Marker newMarker = _nativeMap.AddMarker(markerOptions);
                            if (isInfoWindowShown)
                            {
                                ZoomToMarker(onlinePosition, true);
                                _nativeMap.SelectMarker(newMarker);
                            }
                            _onlinePosMarkers.TryAdd(onlinePosition.Unit.UnitId, new Tuple<NVCAPIOnlinePosition, long>(onlinePosition, newMarker.Id));

                        }
                    }
                    else
                    {
                        //new online pos marker
                        MarkerOptions markerOptions = CreateMarkerOptions(onlinePosition);
                        Marker newOnlinePosMarker = _nativeMap.AddMarker(markerOptions);
                        _onlinePosMarkers.TryAdd(onlinePosition.Unit.UnitId, new Tuple<NVCAPIOnlinePosition, long>(onlinePosition, newOnlinePosMarker.Id));
                    }
                }
                //remove markers which not exist in online positions anymore
                Dictionary<int, Tuple<NVCAPIOnlinePosition, long>> markersToRemove = new Dictionary<int, Tuple<NVCAPIOnlinePosition, long>>();
                foreach (KeyValuePair<int, Tuple<NVCAPIOnlinePosition, long>> marker in _onlinePosMarkers)
                {
                    // Exists is a List method, so OnlinePositions is a List here. Units are
                    // matched by id alone, the same key the dictionary uses.
                    if (!_mapCatMapView.OnlinePositions.Exists(p => p.Unit.UnitId == marker.Value.Item1.Unit.UnitId))
                    {
                        markersToRemove.Add(marker.Value.Item1.Unit.UnitId, new Tuple<NVCAPIOnlinePosition, long>(marker.Value.Item1, marker.Value.Item2));
                    }
                }
                foreach (var markerToRemove in markersToRemove)
                {
                    // The native marker is found by the id saved when it was added, not by
                    // position or title.
                    Marker oldMarker = _nativeMap.Markers.FirstOrDefault(m => m.Id == markerToRemove.Value.Item2);
                    if (oldMarker is null)
                    {
                        Log.Debug("markerToRemove", "marker null");
                    }
                    _nativeMap.RemoveMarker(oldMarker);
                    _onlinePosMarkers.Remove(markerToRemove.Key, out var removedEntry);
                }
                // The batch is committed once, after all additions, rebuilds and removals, so the
                // element sees a single batched update.
                _mapCatMapView.BatchCommit();
            }
            catch (Exception ex)
            {
                // Committing in the catch block keeps the batch from staying open when a step
                // fails partway.
                _mapCatMapView.BatchCommit();
                Dictionary<string, string> properties = new Dictionary<string, string> { { "AndroidClass", "MapCatMapViewRenderer" }, { "Method", "RefreshOnlineMarkers" } };
                Crashes.TrackError(ex, properties);
            }
            finally
            {
                // The flag is cleared on every exit path, including the early returns, so the next
                // property change can refresh again.
                _mapCatMapView.OnlineMarkersRefreshing = false;
            }
        }

        /// <summary>
        /// Create marker options from NVCAPIOnlinePosition
        /// </summary>
        /// <param name="onlinePosition"></param>
        /// <returns></returns>
        private MarkerOptions CreateMarkerOptions(NVCAPIOnlinePosition onlinePosition)
        {
            // The title is the position's InfoLabel and the snippet is its DetailsLabel. Both
            // appear in the marker's info window.
            MarkerOptions options = new MarkerOptions();
            options.SetPosition(new LatLng(onlinePosition.Lat, onlinePosition.Lon));
            options.SetTitle(onlinePosition.InfoLabel);
            options.SetSnippet(onlinePosition.DetailsLabel);
            Icon markerShowingCarIcon = GetMarkerIconByIgnition(onlinePosition);

            // When the ignition value has no icon, the option is left unset, so Mapbox draws its
            // default marker.
            if (!(markerShowingCarIcon is null))
            {
                options.SetIcon(markerShowingCarIcon);
            }
            return options;
        }
        /// <summary>
        /// Create marker option from NVCAPITrackposition
        /// </summary>
        /// <param name="trackPosition"></param>
        /// <returns></returns>
        private MarkerOptions CreateMarkerOptions(NVCAPITrackPosition trackPosition)
        {
            MarkerOptions options = new MarkerOptions();
            options.SetPosition(new LatLng(trackPosition.Lat, trackPosition.Lon));
            // Track points take their title from the unit of the current track, and an empty title
            // when no track is set. The position supplies only the location and snippet.
            options.SetTitle(_mapCatMapView.Track is null ? string.Empty : _mapCatMapView.Track.Unit.Label);
            options.SetSnippet(trackPosition.DetailsLabel);
            Icon icon = GetMarkerIconByIgnition(trackPosition);

            if (!(icon is null))
            {
                options.SetIcon(icon);
            }
            return options;
        }
        /// <summary>
        /// Create marker option from NVCAPISmartAlertLog
        /// </summary>
        /// <param name="alert"></param>
        /// <returns></returns>
        private MarkerOptions CreateMarkerOptions(NVCAPISmartAlertLog alert)
        {
            MarkerOptions options = new MarkerOptions();
            options.SetPosition(new LatLng(alert.Lat, alert.Lon));
            // Alert markers use one fixed compiled resource icon, whatever the alert's content.
            Icon icon = IconFactory.GetInstance(CrossCurrentActivity.Current.Activity).FromResource(2131165509);

            if (!(icon is null))
            {
                options.SetIcon(icon);
            }
            return options;
        }
        /// <summary>
        /// Create icon from ignition property of NVCAPIPosition
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        private Icon GetMarkerIconByIgnition(NVCAPIPosition position)
        {
            try
            {
                IconFactory iconFactory = IconFactory.GetInstance(CrossCurrentActivity.Current.Activity);
                // Ignition values 0, 1 and 2 each select their own compiled drawable. Any other
                // value returns null, so callers keep the default icon.
                switch (position.Ignition)
                {
                    case 0:
                        {
                            // Icons are built through the current activity from
                            // CrossCurrentActivity. If no activity is available, the catch block
                            // reports the error and returns null.
                            return iconFactory.FromResource(2131165311);
                        }
                    case 1:
                        {
                            return iconFactory.FromResource(2131165278);
                        }
                    case 2:
                        {
                            return iconFactory.FromResource(2131165584);
                        }
                    default:
                        return null;

                }
            }catch(Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string> { { "AndroidClass", "MapCatMapViewRenderer" }, { "Method", "GetMarkerIconByIgnition" } };
                Crashes.TrackError(ex, properties);
                return null;
            }
            
        }
        /// <summary>
        /// Moves camera to the initial extent
        /// </summary>
        private void SetInitialExtent()
        {
            CameraPosition position = new CameraPosition.Builder()
                           .Target(new LatLng(46.8, 17.7))
                           .Zoom(8)
                           .Build();
            _nativeMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(position));
        }
        /// <summary>
        /// Zooms to all markers
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZoomToAllOnlineMarkers(object sender, EventArgs e)
        {
            try
            {
                if (_mapCatMapView.OnlinePositions is null)
                {
                    return;
                }
                if (!_mapCatMapView.OnlinePositions.Any())
                {
                    return;
                }
                // With a single position, the camera is centred on it and the zoom is unchanged,
                // since bounds around one point would have no extent.
                if (_mapCatMapView.OnlinePositions.Count == 1)
                {
                    NVCAPIOnlinePosition onlinePos = _mapCatMapView.OnlinePositions.First();
                    _nativeMap.EaseCamera(CameraUpdateFactory.NewLatLng(new LatLng(onlinePos.Lat, onlinePos.Lon)));
                }
                else
                {
                    // The bounds are built from the element's position list rather than from the
                    // markers on the map, so positions not yet turned into markers are still
                    // included.
                    List<LatLng> latLngs = _mapCatMapView.OnlinePositions.Select(p => new LatLng(p.Lat, p.Lon)).ToList();
                    LatLngBounds bounds = new LatLngBounds.Builder().Includes(latLngs).Build();
                    // The 50 is padding around the bounds in screen pixels, and the move is
                    // animated.
                    _nativeMap.EaseCamera(CameraUpdateFactory.NewLatLngBounds(bounds, 50));
                }
            }
            catch (Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string> { { "AndroidClass", "MapCatMapViewRenderer" }, { "Method", "ZoomToAllMarkers" } };
                Crashes.TrackError(ex, properties);
            }
        }
        /// <summary>
        /// Zooms to selected marker by NVCAPIOnlinePosition, and shows info window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZoomSelectToOnlineMarker(object sender, ZoomSelectToOnlinePosEventArgs e)
        {
            try
            {
                if(e.OnlinePosition is null)
                {
                    return;
                }
                // Only positions that RefreshOnlineMakers has already turned into tracked markers
                // can be selected. Others are logged and ignored.
                if(_onlinePosMarkers is null || !_onlinePosMarkers.TryGetValue(e.OnlinePosition.Unit.UnitId,out var posWithMarker))
                {
                    Log.Debug("ZoomSelectToOnlineMarker", "posWithMarker null");
                    return;
                }
                Marker marker = _nativeMap.Markers.FirstOrDefault(m => m.Id == posWithMarker.Item2);
                if(marker is null)
                {
                    Log.Debug("ZoomSelectToOnlineMarker", "marker null");
                    return;
                }
                // The camera moves before the marker is selected, so the info window opens at the
                // new view.
                ZoomToMarker(e.OnlinePosition,e.Animate);
                _nativeMap.SelectMarker(marker);
            }catch(Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string> { { "AndroidClass", "MapCatMapViewRenderer" }, { "Method", "ZoomSelectToOnlineMarker" } };
                Crashes.TrackError(ex, properties);
            }
           
        }
        /// <summary>
        /// zooms to given position / some place based on city or other logic, if no intelligent zoom applied, move camera to position
        /// </summary>
        /// <param name="position"></param>
        private void ZoomToMarker(NVCAPIPosition position,bool animate)
        {
            if (position is null)
            {
                return;
            }

            // With IntelligentZoom on, positions in a city use zoom 14 and others zoom 10. The
            // animate flag chooses between an eased move and a jump.
            if (_mapCatMapView.IntelligentZoom)
            {
                if (position.WELNOLIOGeoInfo.IsInCity)
                {
                    CameraPosition cameraPosition = new CameraPosition.Builder()
                        .Zoom(14)
                        .Target(new LatLng(position.Lat, position.Lon))
                        .Build();
                    if (animate)
                    {
                        _nativeMap.EaseCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
                    }
                    else
                    {
                        _nativeMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
                    }
                }
                else
                {
                    CameraPosition cameraPosition = new CameraPosition.Builder()
                        .Zoom(10)
                        .Target(new LatLng(position.Lat, position.Lon))
                        .Build();
                    if (animate)
                    {
                        _nativeMap.EaseCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
                    }
                    else
                    {
                        _nativeMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
                    }
                }
            }
            else
            {
                // With IntelligentZoom off, the camera is only recentred on the position, keeping
                // the zoom, and the animate flag has no effect on this branch.
                _nativeMap.MoveCamera(CameraUpdateFactory.NewLatLng(new LatLng(position.Lat, position.Lon)));
            }
        }
        /// <summary>
        /// Pan to given position current zoom level remains
        /// </summary>
        /// <param name="position"></param>
        private void PanToMarker(NVCAPIPosition position,bool animate)
        {
            // Only a target is set on the builder. The animate flag chooses between an eased pan
            // and a jump.
            CameraPosition cameraPosition = new CameraPosition.Builder()
                .Target(new LatLng(position.Lat, position.Lon))
                .Build();
            if (animate)
            {
                _nativeMap.EaseCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
            }
            else
            {
                _nativeMap.MoveCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
            }
        }

        /// <summary>
        /// The track event always jumps the camera without animation.
        /// </summary>
        private void MoveToArchiveTrack(object sender, EventArgs e)
        {
            ZoomToArchiveTrack(false);
        }
        private void ZoomToArchiveTrack(bool animate)
        {
            try
            {
                if (_mapCatMapView.Track is null)
                {
                    return;
                }
                if (!_mapCatMapView.Track.TrackPositions.Any())
                {
                    return;
                }
                // A single-point track is centred without changing the zoom, for the same reason
                // as with one online position.
                if (_mapCatMapView.Track.TrackPositions.Count == 1)
                {
                    if (animate)
                    {
                        _nativeMap.EaseCamera(CameraUpdateFactory.NewLatLng(new LatLng(_mapCatMapView.Track.TrackPositions.First().Lat, _mapCatMapView.Track.TrackPositions.First().Lon)));
                    }
                    else
                    {
                        _nativeMap.MoveCamera(CameraUpdateFactory.NewLatLng(new LatLng(_mapCatMapView.Track.TrackPositions.First().Lat, _mapCatMapView.Track.TrackPositions.First().Lon)));
                    }
                }
                else
                {
                    // Longer tracks are fitted with 150 pixels of padding, more than the 50 used
                    // for online markers.
                    List<LatLng> latLngs = _mapCatMapView.Track.TrackPositions.Select(m => new LatLng(m.Lat, m.Lon)).ToList();
                    LatLngBounds bounds = new LatLngBounds.Builder().Includes(latLngs).Build();
                    if (animate)
                    {
                        _nativeMap.EaseCamera(CameraUpdateFactory.NewLatLngBounds(bounds,150));
                    }
                    else
                    {
                        _nativeMap.MoveCamera(CameraUpdateFactory.NewLatLngBounds(bounds, 150));
                    }
                   
                }
            }
            catch (Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string> { { "AndroidClass", "MapCatMapViewRenderer" }, { "Method", "ZoomToArchiveTrack" } };
                Crashes.TrackError(ex, properties);
            }
        }

        private void NativeMap_InfoWindowClick(object sender, MapboxMap.InfoWindowClickEventArgs e)
        {
            try
            {
                if (_onlinePosMarkers is null)
                {
                    return;
                }
                // The lookup runs in reverse, from marker id to entry. When nothing matches,
                // FirstOrDefault gives a default pair whose Value is null, so clicks on track or
                // alert markers raise nothing.
                var markerMatchOnlinePos = _onlinePosMarkers.FirstOrDefault(o => o.Value.Item2 == e.P0.Id);
                if (markerMatchOnlinePos.Value is null)
                {
                    return;
                }
                // The element receives the online position stored with the marker, which is the
                // latest one written by RefreshOnlineMakers.
                _mapCatMapView.RaiseOnlinePosInfoWindowClickedEvent(markerMatchOnlinePos.Value.Item1);
            }catch(Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string> { { "AndroidClass", "MapCatMapViewRenderer" }, { "Method", "NativeMap_InfoWindowClick" } };
                Crashes.TrackError(ex, properties);
            }
        }
        private bool IsPosVisible(NVCAPIPosition position)
        {
            try
            {
                // The test uses the bounds of the region currently on screen. An error counts as
                // not visible.
                return _nativeMap.Projection.VisibleRegion.LatLngBounds.Contains(new LatLng(position.Lat, position.Lon));
            }catch(Exception ex)
            {
                Dictionary<string, string> properties = new Dictionary<string, string> { { "AndroidClass", "MapCatMapViewRenderer" }, { "Method", "IsPosVisible" } };
                Crashes.TrackError(ex, properties);
                return false;
            }
            
        }

        private byte[] result;// to store the resulting bitmap
        public void OnSnapshotReady(Bitmap bmp)
        {
            MemoryStream stream = new MemoryStream();
            // PNG is lossless, so Android ignores the quality argument of 0. The full bitmap is
            // kept as PNG bytes in result.
            bmp.Compress(Bitmap.CompressFormat.Png, 0, stream);
            result = stream.ToArray();
        }
    }
}
