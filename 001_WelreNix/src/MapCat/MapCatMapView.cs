/*
 * Provides a cross-platform map view whose state is set through bindable properties and whose map
 * actions are requests sent as events. Calls such as MoveToTrack or ZoomSelectToOnlineMarker only
 * raise an event, so they take effect only when a handler, such as a platform renderer, has
 * subscribed. The Raise methods work in the other direction, letting that handler report map
 * readiness and info-window clicks to shared code. OnlineMarkersRefreshing is a plain property
 * shared between the two sides.
 */
using System;
using System.Collections.Generic;
using WelreNix.API;
using Xamarin.Forms;

namespace WelreNix.MapCat
{
    /// <summary>
    /// Carries the target position and whether the move should be animated; both are fixed at
    /// construction.
    /// </summary>
    public class ZoomSelectToOnlinePosEventArgs : EventArgs
    {
        public NVCAPIOnlinePosition OnlinePosition { get; private set; }
        public bool Animate { get; private set; }

        public ZoomSelectToOnlinePosEventArgs(NVCAPIOnlinePosition onlinePosition, bool animate)
        {
            OnlinePosition = onlinePosition;
            Animate = animate;
        }
    }

    public class MapCatMapView : View
    {
        /// <summary>
        /// All seven properties default to false, 0 or null until set.
        /// </summary>
        public static readonly BindableProperty IntelligentZoomProperty =
            BindableProperty.Create(nameof(IntelligentZoom), typeof(bool), typeof(MapCatMapView), false);

        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(int), typeof(MapCatMapView), 0);

        /// <summary>
        /// Registered under the name Track, the property below, so bindings and property-changed
        /// notifications use Track rather than the field's name.
        /// </summary>
        public static readonly BindableProperty ArchiveTrackProperty =
            BindableProperty.Create(nameof(Track), typeof(NVCAPITrack), typeof(MapCatMapView), null);

        public static readonly BindableProperty ActiveArchiveTrackPosProperty =
            BindableProperty.Create(nameof(ActiveArchiveTrackPos), typeof(NVCAPITrackPosition), typeof(MapCatMapView), null);

        public static readonly BindableProperty AlertProperty =
            BindableProperty.Create(nameof(Alert), typeof(NVCAPISmartAlertLog), typeof(MapCatMapView), null);

        /// <summary>
        /// Holds a list reference: assigning a different list notifies bindings, but adding items
        /// to or removing items from the same list does not.
        /// </summary>
        public static readonly BindableProperty OnlinePositionsProperty =
            BindableProperty.Create(nameof(OnlinePositions), typeof(List<NVCAPIOnlinePosition>), typeof(MapCatMapView), null);

        public static readonly BindableProperty ShowUserLocationProperty =
            BindableProperty.Create(nameof(ShowUserLocation), typeof(bool), typeof(MapCatMapView), false);

        public bool IntelligentZoom
        {
            get => (bool)GetValue(IntelligentZoomProperty);
            set => SetValue(IntelligentZoomProperty, value);
        }

        public int MapType
        {
            get => (int)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public NVCAPITrack Track
        {
            get => (NVCAPITrack)GetValue(ArchiveTrackProperty);
            set => SetValue(ArchiveTrackProperty, value);
        }

        public NVCAPITrackPosition ActiveArchiveTrackPos
        {
            get => (NVCAPITrackPosition)GetValue(ActiveArchiveTrackPosProperty);
            set => SetValue(ActiveArchiveTrackPosProperty, value);
        }

        public NVCAPISmartAlertLog Alert
        {
            get => (NVCAPISmartAlertLog)GetValue(AlertProperty);
            set => SetValue(AlertProperty, value);
        }

        public List<NVCAPIOnlinePosition> OnlinePositions
        {
            get => (List<NVCAPIOnlinePosition>)GetValue(OnlinePositionsProperty);
            set => SetValue(OnlinePositionsProperty, value);
        }

        public bool ShowUserLocation
        {
            get => (bool)GetValue(ShowUserLocationProperty);
            set => SetValue(ShowUserLocationProperty, value);
        }

        /// <summary>
        /// true while the renderer refreshes the online position markers
        /// </summary>
        public bool OnlineMarkersRefreshing { get; set; }

        public event EventHandler MapCatMapReady;
        public event EventHandler MoveToTrackEvent;
        public event EventHandler ZoomToAllOnlineMarkersEvent;
        public event EventHandler<ZoomSelectToOnlinePosEventArgs> ZoomSelectToOnlineMarkerEvent;
        /// <summary>
        /// Passes the clicked position itself as the event argument.
        /// </summary>
        public event EventHandler<NVCAPIOnlinePosition> OnlinePosInfoWindowClicked;

        public void RaiseMapCatMapReadyEvent()
        {
            MapCatMapReady?.Invoke(this, EventArgs.Empty);
        }

        public void MoveToTrack()
        {
            MoveToTrackEvent?.Invoke(this, EventArgs.Empty);
        }

        public void ZoomToAllOnlineMarkers()
        {
            ZoomToAllOnlineMarkersEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Wraps both arguments in ZoomSelectToOnlinePosEventArgs for the handler.
        /// </summary>
        public void ZoomSelectToOnlineMarker(NVCAPIOnlinePosition onlinePosition, bool animate)
        {
            ZoomSelectToOnlineMarkerEvent?.Invoke(this, new ZoomSelectToOnlinePosEventArgs(onlinePosition, animate));
        }

        public void RaiseOnlinePosInfoWindowClickedEvent(NVCAPIOnlinePosition onlinePosition)
        {
            OnlinePosInfoWindowClicked?.Invoke(this, onlinePosition);
        }
    }
}
