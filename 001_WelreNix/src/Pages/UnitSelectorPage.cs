/*
 * Lists the units of App.OnlineDataFetcher.OnlinePositions, sorted by label, under a search bar.
 * Each row comes from a DataTemplate that lays out the unit label and the driver's name, phone and
 * email, bound by property name to the unit item. The list is filled once in the constructor, so
 * it holds only the units present at that moment. Row size and the width of the leading gap differ
 * between Android and other platforms.
 */
using System.Linq;
using Xamarin.Forms;
using WelreNix.API;
using Syncfusion.ListView.XForms;
using WelreNix.Style;

namespace WelreNix.Pages
{
    /// <summary>
    /// Unit Selector Page
    /// </summary>
    public class UnitSelectorPage : ContentPage
    {
        #region Private variables

        /// <summary>
        /// The unit list, whose ItemsSource is the sorted snapshot built in the constructor.
        /// </summary>
        private SfListView _unitListView;
        private SearchBar _searchBar;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public UnitSelectorPage()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this, true);
            Visual = VisualMarker.Material;

            NavigationPage.SetBackButtonTitle(this, string.Empty);
            NavigationPage.SetHasNavigationBar(this, true);

            Title = AppResources.Units;
            Padding = new Thickness(0);

            // This takes the Unit of each online position and sorts by Label. ToList copies the
            // result, so later changes to OnlinePositions do not show here, and two positions
            // carrying the same unit give two rows.
            var deviceList = App.OnlineDataFetcher.OnlinePositions.Select(p => p.Unit).OrderBy(u => u.Label).ToList();
            // The row size hint is 0 on Android and 100 elsewhere. AutoFitMode.Height below lets
            // each row take the height of its content.
            var imageHeight = Device.RuntimePlatform == Device.Android ? 0 : 100;

            _unitListView = new SfListView
            {
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(Color.White, 0.90),
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                ItemSize = imageHeight,
                AutoFitMode = AutoFitMode.Height,
                ItemSpacing = new Thickness(0, 2),
                ItemsSource = deviceList,
                SelectionBackgroundColor = WELNOLIOColors.LightGrey,

                ItemTemplate = new DataTemplate(() =>
                {
                    // This is the width of the empty first column that indents every row: 8 on
                    // Android and 10 elsewhere.
                    var leadingColumnWidth = Device.RuntimePlatform == Device.Android ? 8 : 10;

                    // In the outer grid, column 0 stays empty as an indent and innerGrid is placed
                    // in column 1.
                    Grid unitGrid = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        Padding = new Thickness(0),
                        RowSpacing = 0,
                        ColumnSpacing = 0,
                        ColumnDefinitions = {
                                new ColumnDefinition { Width = new GridLength (leadingColumnWidth, GridUnitType.Absolute) },
                                new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) }
                        },

                        RowDefinitions =
                        {
                                new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }
                        }
                    };

                    // The inner grid has a fixed 125-unit column for captions and a star column
                    // for values, with four equal rows for name, driver, phone and email.
                    Grid innerGrid = new Grid
                    {
                        BackgroundColor = Color.Transparent,
                        Padding = new Thickness(0),
                        RowSpacing = 0,
                        ColumnSpacing = 0,

                        ColumnDefinitions = {
                                new ColumnDefinition { Width = 125 },
                                new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) }
                        },

                        RowDefinitions =
                        {
                                new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }, // Unit name
                                new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }, // Driver's name
                                new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }, // Driver's phone
                                new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }  // Driver's email
                            }
                    };

                    // Unit name ==================================================
                    Label unitNameTextLabel = new Label
                    {
                        Margin = new Thickness(0, 2, 0, 0),
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                    };

                    unitNameTextLabel.FontAttributes = FontAttributes.Bold;
                    // This binds to the item's Label property. It sits in column 0, so the unit
                    // name shares the 125-unit width with the captions below it.
                    unitNameTextLabel.SetBinding(Label.TextProperty, "Label");

                    innerGrid.Children.Add(unitNameTextLabel, 0, 0);

                    // Driver's name ==============================================
                    Label driverNameLabel = new Label
                    {
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        Text = $"{AppResources.Name}:"
                    };

                    innerGrid.Children.Add(driverNameLabel, 0, 1);

                    Label driverName = new Label
                    {
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        TextColor = WELNOLIOColors.DarkGrey
                    };

                    // Value labels bind by property name to the current item, and a name the item
                    // does not have leaves the label empty.
                    driverName.SetBinding(Label.TextProperty, "DriverName");
                    innerGrid.Children.Add(driverName, 1, 1);

                    // Driver's phone =============================================
                    Label driverPhoneLabel = new Label
                    {
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        Text = $"{AppResources.PhoneNumber}:"
                    };

                    innerGrid.Children.Add(driverPhoneLabel, 0, 2);

                    Label driverPhone = new Label
                    {
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        TextColor = WELNOLIOColors.DarkGrey
                    };

                    driverPhone.SetBinding(Label.TextProperty, "DriverPhone");
                    innerGrid.Children.Add(driverPhone, 1, 2);

                    // Driver's email =============================================
                    Label driverEmailLabel = new Label
                    {
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        Text = "E-mail:"
                    };

                    innerGrid.Children.Add(driverEmailLabel, 0, 3);

                    // The email caption above is a literal string, while the other captions come
                    // from resources.
                    Label driverEmail = new Label
                    {
                        FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                        TextColor = WELNOLIOColors.DarkGrey
                    };

                    driverEmail.SetBinding(Label.TextProperty, "DriverEmail");
                    innerGrid.Children.Add(driverEmail, 1, 3);
                    // ======================================================================

                    unitGrid.Children.Add(innerGrid, 1, 0);

                    // Each item is wrapped in a ViewCell whose View is the outer grid.
                    return new ViewCell
                    {
                        View = unitGrid
                    };
                })
            };

            // The search bar placed above the list, with the orange cancel button matching the
            // save buttons elsewhere.
            _searchBar = new SearchBar
            {
                BackgroundColor = WELNOLIOColors.ColorWithTrancparency(WELNOLIOColors.BackgroundGrey, 0.95),
                Placeholder = AppResources.UnitToFind,
                CancelButtonColor = WELNOLIOColors.DarkOrange
            };

            // Zero spacing places the search bar directly on top of the list.
            StackLayout mainStackLayout = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    _searchBar,
                    _unitListView
                }
            };

            Content = mainStackLayout;
        }

        #endregion
    }
}
