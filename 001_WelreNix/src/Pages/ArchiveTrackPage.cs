/*
 * Replays a stored track on a Xamarin.Forms map, with a slider that steps through its positions
 * one by one. The constructor lays out the map above a 40-unit slider row. OnAppearing hands the
 * track to the map and calls InitSlider, straight away on iOS and only after OnMapReady on
 * Android. InitSlider sets the slider range and start position, then hooks ValueChanged so each
 * move rebuilds the position pin through UpdateTrackPin and pans the map through UpdateMap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Microsoft.AppCenter.Analytics;
using WelreNix.CustomViews;
using WelreNix.MapUtils;
using Settings = WelreNix.Helpers.Settings;
using WelreNix.API;


namespace WelreNix.Pages
{
    public class ArchiveTrackPage : ContentPage
    {
        readonly NVCAPITrack _track;
        readonly DateTime _initialDate; 

        WELNOLIOArchiveMap _map;
        bool _animatedMapUpdates;
        Slider _slider;

        public ArchiveTrackPage(NVCAPITrack track, bool animatedMapUpdates, DateTime initialDate)
        {
            _track = track;
            _animatedMapUpdates = animatedMapUpdates;
            _initialDate = initialDate;

            Visual = VisualMarker.Material;
            UseSafeArea = true;
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);

            Title = _track.Unit.Label + " " + AppResources.ArchiveTrack.ToLower();

            Padding = new Thickness(0);

            // Centres on the first track position, or on 0,0 when the track is empty, with a
            // 150-mile radius.
            _map = new WELNOLIOArchiveMap(MapSpan.FromCenterAndRadius(new Position(_track.TrackPositions.FirstOrDefault()?.Lat ?? 0, _track.TrackPositions.FirstOrDefault()?.Lon ?? 0), Distance.FromMiles(150)));
            _map.AnimatedUpdates = _animatedMapUpdates;
             
            // The saved setting is stored as a number and cast straight to MapType.
            _map.MapType = (MapType)Settings.MapTypeSettings;
        
            var grid = new Grid 
            {
                Padding = new Thickness(0, 0, 0, 0), 
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });

            grid.Children.Add(_map, 0, 0);

            _slider = new Slider 
            { 
                Margin = new Thickness(20, 5), 
                Visual = Device.RuntimePlatform == Device.Android ? VisualMarker.MatchParent : VisualMarker.Default
            };
            grid.Children.Add(_slider, 0, 1);

            Content = grid;

            Analytics.TrackEvent(nameof(ArchiveTrackPage), new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings}, { "Unit", _track.Unit.Label}, { "Date", _initialDate.ToString()} });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.iOS)
            {
                _map.Track = _track;
                InitSlider();
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                _map.OnMapReady += (sender, e) =>
                {
                    _map.Track = _track;
                    InitSlider();
                };
            }
        }

        void InitSlider()
        {
            if (_track.TrackPositions.Count == 0)
            {
                return;
            }
            
            _slider.Minimum = 0;
            // One slider step per position, so 50 positions give a range of 0 to 49.
            _slider.Maximum = _track.TrackPositions.Count - 1;

            try
            {
                // FindIndex needs an exact Date match and returns -1 otherwise; Slider clamps -1
                // to Minimum, so the replay then starts at the first position.
                var index = _track.TrackPositions.FindIndex(n => n.Date == _initialDate);
                _slider.Value = index;
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings}});
                _slider.Value = 0;
            }

            // The handler is attached only after the start value is set, so setting that value
            // neither moves the pin twice nor pans the map; the first pin is drawn here instead.
            UpdateTrackPin();

            _slider.ValueChanged += (object sender, ValueChangedEventArgs e) =>
            {
                UpdateTrackPin();
                UpdateMap();
            };
        }

        void UpdateTrackPin()
        {
            // The slider value is a double and the cast truncates it, so 12.7 selects position 12.
            var trackPosition = _track.TrackPositions[(int)_slider.Value];
            // The pin label is the unit label and type. Its address is the position's date, then
            // its speed, then its distance divided by 1000 and rounded to one place, so 12345
            // shows as 12.3 km.
            var newTrackPin = new NavCenterTrackPin
            {
                Pin = new Pin 
                {
                    Position = new Position(trackPosition.Lat, trackPosition.Lon),
                    Label = _track.Unit.Label + " | " + _track.Unit.Type,
                    Address = NavCenterCore.Utils.Date.GetShortDateTimeWithoutYear(trackPosition.Date) + " | " + trackPosition.Speed.ToString() + " km/h" + " | " + Math.Round(trackPosition.Distance / 1000.0, 1) + " km",
                },
                Id = _track.Unit.UnitId.ToString(),
                Position = trackPosition,
            };

            _map.Pins.Clear();

            // Pins are cleared on every platform, but the pin is added back only off Android;
            // TrackPin is set on every platform.
            if (Device.RuntimePlatform != Device.Android)
            {
                _map.Pins.Add(newTrackPin.Pin);
            }
            _map.TrackPin = newTrackPin;
        }

        void UpdateMap()
        {
            var trackPos = _track.TrackPositions[(int)_slider.Value];

            // Pans only when the position leaves the visible area, and keeps the current latitude
            // and longitude spans so the zoom stays the same.
            if (!MapUtils.MapUtils.MapSpanContatainsPoint(_map.VisibleRegion, trackPos.Lat, trackPos.Lon))
            {
                var newMapSpan = new MapSpan(new Position(trackPos.Lat, trackPos.Lon), _map.VisibleRegion.LatitudeDegrees, _map.VisibleRegion.LongitudeDegrees);
                _map.MoveToRegion(newMapSpan);
            }
        }
    }
}
