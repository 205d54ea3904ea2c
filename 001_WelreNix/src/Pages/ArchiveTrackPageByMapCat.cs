/*
 * Replays a stored track on a MapCatMapView, with a slider that steps through its positions.
 * Nothing map-related happens until MapCatMapReady fires. Its handler assigns the track, then
 * queues MoveToTrack and InitSlider on the main thread in that order. InitSlider sets the range
 * and start point and hooks ValueChanged so each move sets ActiveArchiveTrackPos; unlike
 * ArchiveTrackPage, this page does no panning of its own.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WelreNix.MapCat;
using Settings = WelreNix.Helpers.Settings;
using WelreNix.API;


namespace WelreNix.Pages
{
    public class ArchiveTrackPageByMapCat : ContentPage
    {
        readonly NVCAPITrack _track;
        readonly DateTime _initialDate; 

        MapCatMapView _mapCatMap;
        Slider _slider;

        public ArchiveTrackPageByMapCat(NVCAPITrack track, DateTime initialDate)
        {
            _track = track;
            _initialDate = initialDate;

            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);

            Title = _track.Unit.Label + " " + AppResources.ArchiveTrack.ToLower();

            Padding = new Thickness(0);

            // Zoom behaviour and map type are read from saved settings once, when the page is
            // built.
            _mapCatMap = new MapCatMapView
            {
                IntelligentZoom = Settings.IntelligentZoomSettings,
                MapType = Settings.MapTypeSettings,
            };

            _mapCatMap.MapCatMapReady += (s, e) => 
            {
                _mapCatMap.Track = _track;

                Device.BeginInvokeOnMainThread(_mapCatMap.MoveToTrack);

                Device.BeginInvokeOnMainThread(InitSlider);
            };

            var grid = new Grid 
            {
                Padding = new Thickness(0, 0, 0, 0), 
            };

            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });

            grid.Children.Add(_mapCatMap, 0, 0);

            _slider = new Slider 
            {
                Visual = VisualMarker.Material,
                
                Margin = new Thickness(5), 
            };
            grid.Children.Add(_slider, 0, 1);

            Content = grid;

            // Logged under the ArchiveTrackPage event name, so both track pages are counted as one
            // event.
            Analytics.TrackEvent(nameof(ArchiveTrackPage), new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings}, { "Unit", _track.Unit.Label}, { "Date", _initialDate.ToString()} });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        void InitSlider()
        {
            if (_track.TrackPositions.Count == 0)
            {
                return;
            }
            
            _slider.Minimum = 0;
            _slider.Maximum = _track.TrackPositions.Count - 1;

            try
            {
                // With no exact date match, FindIndex gives -1, which Slider clamps to 0, so the
                // replay starts at the first position.
                var index = _track.TrackPositions.FindIndex(n => n.Date == _initialDate);
                _slider.Value = index;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e, new Dictionary<string, string> { { "Server", Settings.ServerURLSettings }, { "UserName", Settings.UserNameSettings}});
                _slider.Value = 0;
            }

            // The marker is set once for the start value before the handler is attached, so that
            // assignment does not set it a second time.
            UpdateTrackMarker();

            _slider.ValueChanged += (object sender, ValueChangedEventArgs e) =>
            {
                UpdateTrackMarker();
            };
        }

        void UpdateTrackMarker()
        {
            // The cast truncates the slider's double value, so 3.9 selects position 3.
            var trackPosition = _track.TrackPositions[(int)_slider.Value];
            _mapCatMap.ActiveArchiveTrackPos = trackPosition;
        }
    }
}
