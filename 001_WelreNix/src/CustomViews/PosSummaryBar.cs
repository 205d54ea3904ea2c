/*
 * A summary bar with four tappable circles that show the number of all, ignition-on, ignition-off
 * and invalid positions, each above a caption. UpdatenfoLabels fills the counts from the
 * APIExtensions helpers, and OnlinePositionsBySelectedInfoCircle filters a position list by
 * whichever circle is selected. A click goes through InfoCircleClicked to SelectInfoCircleByType,
 * which marks one circle selected; the chosen type is stored in Settings and restored by the
 * constructor. UpdatenfoLabels, OnlinePositionsBySelectedInfoCircle, InfoCircleClicked and
 * SelectInfoCircleByType catch their own exceptions and report them through App Center Crashes
 * along with the server URL and user name.
 */
using System;
using System.Collections.Generic;
using WelreNix.API;
using WelreNix.Helpers;
using WelreNix.Style;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using NControl.Abstractions;
using NControl.Controls;
using NGraphics;
using Xamarin.Forms;
using System.Linq;

namespace WelreNix.CustomViews
{
    public class PosSummaryBar : NControlView
    {
        /// <summary>
        /// Fixed order All, IgnitionOn, IgnitionOff, Problem, matching the grid columns;
        /// SelectInfoCircleByType searches and updates this list, so it has to be built before the
        /// first selection.
        /// </summary>
        public readonly List<InfoCircle> InfoCircles;

        /// <summary>
        /// Chosen once in the constructor: it sets the top padding and, on iOS, makes Draw paint an
        /// extra strip at the top.
        /// </summary>
        public readonly bool TopBarLess;

        public InfoCircle AllInfoCircle { get; private set;}
        public InfoCircle IgnitionOnCircle { get; private set; }
        public InfoCircle IgnitionOffCircle { get; private set; }
        public InfoCircle ProblemCircle { get; private set; }
        /// <summary>
        /// Null when the last SelectInfoCircleByType call found no circle of the requested type,
        /// for example when a stored setting holds an int with no matching enum member.
        /// </summary>
        public InfoCircle SelectedInfoCircle { get; private set; }

        /// <summary>
        /// Raised only from InfoCircleClicked: ChangedByUser when a click moves the selection,
        /// Tapped when the already selected circle is clicked again; selecting from code raises
        /// neither.
        /// </summary>
        public event EventHandler SelectedInfoCircleChangedByUser;
        public event EventHandler SelectedInfoCircleTapped;

        /// <summary>
        /// Shown in all four circles when UpdatenfoLabels receives null instead of a list.
        /// </summary>
        public readonly string InfoCirclesDefaultString = "-";

        public PosSummaryBar(bool topBarLess)
        {
            this.TopBarLess = topBarLess;

            // 30 units of top padding leave room for the 20-unit strip that Draw paints on iOS
            // when there is no top bar.
            var topMargin = topBarLess ? 30 : 4;
            // Row 0 takes the remaining height for the circles, row 1 sizes to its caption labels,
            // and four equal star columns give every circle the same width.
            var grid = new Grid
            {
                Padding = new Thickness(0, topMargin, 0, 10),
                ColumnSpacing = 0,
                RowSpacing = 5,
                BackgroundColor = Color.White,
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            // Captions go in row 1, in the same column order as the circles in row 0.
            grid.Children.Add(new Label
            {
                Text = AppResources.All,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                BackgroundColor = Color.Transparent,
                TextColor = WELNOLIOColors.DarkGrey,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }, 0, 1);
            grid.Children.Add(new Label
            {
                Text = AppResources.IgnitionOn,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                BackgroundColor = Color.Transparent,
                TextColor = WELNOLIOColors.DarkGrey,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }, 1, 1);
            grid.Children.Add(new Label
            {
                Text = AppResources.IgnitionOff,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                BackgroundColor = Color.Transparent,
                TextColor = WELNOLIOColors.DarkGrey,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }, 2, 1);
            grid.Children.Add(new Label
            {
                Text = AppResources.Problems,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                BackgroundColor = Color.Transparent,
                TextColor = WELNOLIOColors.DarkGrey,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            }, 3, 1);

            AllInfoCircle = new InfoCircle(Color.White, WELNOLIOColors.DarkGrey, InfoCircle.InfoCircleType.All);
            IgnitionOnCircle = new InfoCircle(WELNOLIOColors.IgnitionOnColor, Color.White, InfoCircle.InfoCircleType.IgnitionOn);
            IgnitionOffCircle = new InfoCircle(WELNOLIOColors.IgnitionOffColor, Color.White, InfoCircle.InfoCircleType.IgnitionOff);
            ProblemCircle = new InfoCircle(WELNOLIOColors.ProblemColor, Color.White, InfoCircle.InfoCircleType.Problem);

            // Must come before SelectInfoCircleByType below: with InfoCircles still null the
            // lookup would throw, the error would be swallowed and no circle would start selected.
            InfoCircles = new List<InfoCircle>() { AllInfoCircle, IgnitionOnCircle, IgnitionOffCircle, ProblemCircle };
            // Restores the type stored by InfoCircleClicked by casting the saved int back to the
            // enum. SelectInfoCircleByType raises no events, so restoring the setting triggers
            // neither public event.
            SelectInfoCircleByType((InfoCircle.InfoCircleType)Settings.SelectedInfoCircleTypeSettings);

            AllInfoCircle.Clicked += InfoCircleClicked;
            IgnitionOnCircle.Clicked += InfoCircleClicked;
            IgnitionOffCircle.Clicked += InfoCircleClicked;
            ProblemCircle.Clicked += InfoCircleClicked;

            grid.Children.Add(AllInfoCircle, 0, 0);
            grid.Children.Add(IgnitionOnCircle, 1, 0);
            grid.Children.Add(IgnitionOffCircle, 2, 0);
            grid.Children.Add(ProblemCircle, 3, 0);

            Content = grid;
        }

        /// <summary>
        /// Null input puts the default dash in every circle. Otherwise, for five positions with
        /// Ignition 0, 0, 1, 1, 2 of which one is invalid, the circles read 5, 2, 2 and 1: the
        /// value 2 falls in neither ignition group, and problems overlap the other groups.
        /// </summary>
        public void UpdatenfoLabels(List<NVCAPIOnlinePosition> onlinePositions)
        {
            try
            {
                var hasOnlinePositions = onlinePositions != null;
                AllInfoCircle.InfoLabel.Text = hasOnlinePositions ? onlinePositions.Count.ToString() : InfoCirclesDefaultString;
                IgnitionOnCircle.InfoLabel.Text = hasOnlinePositions ? onlinePositions.IgnitionONCount().ToString() : InfoCirclesDefaultString;
                IgnitionOffCircle.InfoLabel.Text = hasOnlinePositions ? onlinePositions.IgnitionOFFCount().ToString() : InfoCirclesDefaultString;
                ProblemCircle.InfoLabel.Text = hasOnlinePositions ? onlinePositions.ProblemCount().ToString() : InfoCirclesDefaultString;
            }
            catch (Exception ex)
            {
                // A failure part-way leaves the labels already set showing their new counts and
                // the rest showing their previous text.
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Server", Settings.ServerURLSettings },
                    { "UserName", Settings.UserNameSettings }
                });
            }
        }

        /// <summary>
        /// Null input gives a new empty list; otherwise the selected circle's type chooses the
        /// matching Where helper.
        /// </summary>
        public List<NVCAPIOnlinePosition> OnlinePositionsBySelectedInfoCircle(List<NVCAPIOnlinePosition> onlinePositions)
        {
            try
            {
                if (onlinePositions == null)
                {
                    return new List<NVCAPIOnlinePosition>();
                }
                switch (SelectedInfoCircle.InfoType)
                {
                    case InfoCircle.InfoCircleType.All:
                        // All returns the caller's own list, while the other branches return new
                        // lists built by the Where helpers, so changes to the result affect the
                        // input only in this case.
                        return onlinePositions;
                    case InfoCircle.InfoCircleType.IgnitionOn:
                        return onlinePositions.WhereIgnitionON();
                    case InfoCircle.InfoCircleType.IgnitionOff:
                        return onlinePositions.WhereIgnitionOFF();
                    case InfoCircle.InfoCircleType.Problem:
                        return onlinePositions.WhereProblem();
                    default:
                        return onlinePositions;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Server", Settings.ServerURLSettings },
                    { "UserName", Settings.UserNameSettings }
                });
                // Reached for example when SelectedInfoCircle is null; the input is then returned
                // unfiltered.
                return onlinePositions;
            }
        }

        /// <summary>
        /// Handler shared by all four circles; the sender identifies which one was clicked.
        /// </summary>
        private void InfoCircleClicked(object sender, EventArgs e)
        {
            try
            {
                var infoCircle = ((InfoCircle)sender);
                var oldInfocircle = SelectedInfoCircle;

                SelectInfoCircleByType(infoCircle.InfoType);
                // Reference comparison: clicking the current circle leaves SelectedInfoCircle
                // unchanged and counts as a repeat tap.
                if (oldInfocircle != SelectedInfoCircle)
                {
                    // Persisted only when the selection changes, so the next constructor restores
                    // the last choice made by a click.
                    Settings.SelectedInfoCircleTypeSettings = (int)(infoCircle.InfoType);
                    SelectedInfoCircleChangedByUser?.Invoke(this, new EventArgs());
                }
                else
                {
                    SelectedInfoCircleTapped?.Invoke(this, new EventArgs());
                }                
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Server", Settings.ServerURLSettings },
                    { "UserName", Settings.UserNameSettings }
                });
            }
        }

        /// <summary>
        /// Looks up the first circle with the given type, marks it selected and every other circle
        /// unselected, and stores it in SelectedInfoCircle. With no match, all circles end up
        /// unselected and null is returned.
        /// </summary>
        public InfoCircle SelectInfoCircleByType(InfoCircle.InfoCircleType infoType)
        {
            try
            {
                var selectedInfoCircle = InfoCircles.FirstOrDefault(c => c.InfoType == infoType);
                foreach (var infoCircle in InfoCircles)
                {
                    infoCircle.Selected = infoCircle == selectedInfoCircle;
                }

                SelectedInfoCircle = selectedInfoCircle;
                return selectedInfoCircle;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "Server", Settings.ServerURLSettings },
                    { "UserName", Settings.UserNameSettings }
                });
            }
    
            // Reached only after an exception; SelectedInfoCircle then keeps whatever value it had
            // before the failure.
            return null;
        }

        /// <summary>
        /// After the base drawing, fills the whole area with a colour derived from BackgroundGrey
        /// and 0.95.
        /// </summary>
        public override void Draw(ICanvas canvas, Rect rect)
        {
            base.Draw(canvas, rect);
            canvas.DrawRectangle(rect, null, new SolidBrush(WELNOLIOColors.ColorWithTrancparency(WELNOLIOColors.BackgroundGrey, 0.95).ToNColor()));
            // The 20-unit strip covers the top of the 30-unit padding used when there is no top
            // bar; other platforms skip it.
            if (Device.OS == TargetPlatform.iOS && TopBarLess)
            {
                canvas.DrawRectangle(0, 0, rect.Width, 20, null, new SolidBrush(WELNOLIOColors.LightGrey.ToNColor()));
            }
        }
    }
}
