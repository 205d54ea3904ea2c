/*
 * Map subclass that holds the online pins, a bindable active pin, and events that outside code
 * raises through the Fire methods. The refresh begin and complete methods also flip
 * PinsRefreshing, so readers can tell whether a refresh is in progress. ZoomToAllNavCenterPins
 * fits the visible region to the pins with valid positions. NavCenterOnlinePin ties a map Pin to
 * an id and an online position. PinCalloutPressedEventArgs carries the pin whose callout was
 * pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Maps;

using WelreNix.CustomViews;


using WelreNix.API;
using WelreNix.Helpers;
using WelreNix.MapUtils.DistanceCalculation;
using NControl.Controls;

namespace WelreNix.CustomViews
{
    public class WELNOLIOMap : Map
    {
        public List<NavCenterOnlinePin> NavCenterPins { get; set; }

        public bool PinsRefreshing { get; private set; }

        public event EventHandler PinsRefreshBegin;

        public event EventHandler PinRefreshCompleted;

        public event EventHandler OnMapReady;

        public event EventHandler OnPinCalloutPressed;

        public static readonly BindableProperty ActiveNavCenterPinProperty =
         BindableProperty.Create(nameof(ActiveNavCenterPin), typeof(NavCenterOnlinePin), typeof(WELNOLIOMap), null);

        public NavCenterOnlinePin ActiveNavCenterPin
        {
            get { return (NavCenterOnlinePin)GetValue(ActiveNavCenterPinProperty); }
            set { SetValue(ActiveNavCenterPinProperty, value); }
        }

        public WELNOLIOMap() : base()
        {
            PinsRefreshing = false;
        }

        public WELNOLIOMap(MapSpan region) : base(region) { PinsRefreshing = false; }

        public void FirePinRefreshCompleted()
        {
            // The flag is cleared only after handlers run, so completion handlers still see
            // PinsRefreshing as true.
            PinRefreshCompleted?.Invoke(this, new EventArgs());
            PinsRefreshing = false;
        }

        public void FirePinRefreshBegin()
        {
            // Handlers run before the flag is set, so they still see PinsRefreshing as false.
            PinsRefreshBegin?.Invoke(this, new EventArgs());
            PinsRefreshing = true;
        }

        public void FireOnMapReady()
        {
            OnMapReady?.Invoke(this, new EventArgs());
        }

        public void FirePinCalloutPressed(NavCenterOnlinePin pressedPin)
        {
            OnPinCalloutPressed?.Invoke(this, new PinCalloutPressedEventArgs(pressedPin));
        }

        public void ZoomToAllNavCenterPins()
        {
            List<double> lats = new List<double>();
            List<double> lans = new List<double>();

            // With a null list, or no valid pins below, the method returns and the map region is
            // left unchanged.
            if (NavCenterPins == null)
                return;

            // Only pins whose position passes ValidByGPSAndCoordinates count toward the bounding
            // box.
            var validPins = NavCenterPins.Where(p => p.Position.ValidByGPSAndCoordinates);

            if (!validPins.Any())
            {
                return;
            }

            foreach (var item in validPins)
            {
                lats.Add(item.Position.Lat);
                lans.Add(item.Position.Lon);
            }

            var minLat = lats.Min();
            var maxLat = lats.Max();
            var minLan = lans.Min();
            var maxLan = lans.Max();

            // The centre is the midpoint of the bounding box: latitudes 10 and 20 give 15.
            var centerLat = (minLat + maxLat) / 2;
            var centerLan = (minLan + maxLan) / 2;

            // The corner-to-corner distance of the bounding box becomes the radius. Two pins 10 km
            // apart give a 10 km radius around their midpoint, about twice the distance to either
            // pin.
            var distancerKm = GeoCodeCalc.CalcDistance(minLat, minLan, maxLat, maxLan, GeoCodeCalcMeasurement.Kilometers);

            MoveToRegion(MapSpan.FromCenterAndRadius(
            new Position(centerLat, centerLan), Distance.FromKilometers(distancerKm)));
        }

    }

    public class NavCenterOnlinePin
    {
        public Pin Pin { get; set; }
        public string Id { get; set; }
        public NVCAPIOnlinePosition Position { get; set; }
    }


    public class PinCalloutPressedEventArgs : EventArgs
    {
        /// <summary>
        /// Readonly and set only in the constructor, so handlers cannot swap the pin.
        /// </summary>
        public readonly NavCenterOnlinePin PressedPin;
        public PinCalloutPressedEventArgs(NavCenterOnlinePin pressedPin)
        {
            PressedPin = pressedPin;
        }
    }

}
