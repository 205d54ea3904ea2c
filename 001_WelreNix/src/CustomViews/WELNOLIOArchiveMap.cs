/*
 * Map subclass that exposes a track and a selected track pin as bindable properties so pages can
 * bind them. FireOnMapReady lets outside code raise OnMapReady. NavCenterTrackPin ties a map Pin
 * to an id and the track position it marks.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Maps;

using WelreNix.CustomViews;


using WelreNix.API;
using WelreNix.Helpers;
using WelreNix.MapUtils.DistanceCalculation;


namespace WelreNix.CustomViews
{
    public class WELNOLIOArchiveMap : Map
    {
        public bool AnimatedUpdates { get; set; }

        /// <summary>
        /// Registered under the name "Track" via nameof, defaulting to null, so bindings must
        /// target the Track property.
        /// </summary>
        public static readonly BindableProperty ArchiveTrackProperty =
BindableProperty.Create(nameof(Track), typeof(NVCAPITrack), typeof(WELNOLIOArchiveMap), null);

        public NVCAPITrack Track
        {
            get { return (NVCAPITrack)GetValue(ArchiveTrackProperty); }
            set { SetValue(ArchiveTrackProperty, value); }
        }

        public static readonly BindableProperty ArchiveTrackPinProperty =
BindableProperty.Create(nameof(TrackPin), typeof(NavCenterTrackPin), typeof(WELNOLIOArchiveMap), null);

        public NavCenterTrackPin TrackPin
        {
            get { return (NavCenterTrackPin)GetValue(ArchiveTrackPinProperty); }
            set { SetValue(ArchiveTrackPinProperty, value); }
        }


        public WELNOLIOArchiveMap() : base() { }

        public WELNOLIOArchiveMap(MapSpan region) : base(region) { }

        public event EventHandler OnMapReady;

        public event EventHandler PinsRefreshBegin;

        public event EventHandler PinRefreshCompleted;

        public void FireOnMapReady()
        {
            OnMapReady?.Invoke(this, new EventArgs());
        }
    }

    public class NavCenterTrackPin
    {
        public Pin Pin { get; set; }
        public string Id { get; set; }
        public NVCAPITrackPosition Position { get; set; }
    }


}
