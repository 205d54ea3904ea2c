/*
 * Builds map-type pickers whose item lists differ by platform, with iOS offering three entries and
 * Android seven.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelreNix.CustomViews
{
  public static class Pickers
  {
    /// <summary>
    /// selectedIndex is a position in this three-item list, so an index that is valid for the
    /// Android list, such as 4, has no entry here.
    /// </summary>
    public static Picker IOSMapTypePicker(int selectedIndex)
    {
      List<string> mapTypeLabels = new List<string> {
          AppResources.Normal,
          AppResources.Satellite,
          AppResources.Hybrid,
        };
      return new Picker
      {
        ItemsSource = mapTypeLabels,
        SelectedIndex = selectedIndex,
      };
    }
    public static Picker AndroidMapTypePicker(int selectedIndex)
    {
      List<string> mapTypeLabels = new List<string> {
          AppResources.Normal,
          "Topo",
          AppResources.Hybrid,
          AppResources.Light,
          AppResources.Dark,
          AppResources.Gray,
          "Voyager",
        };
      return new Picker
      {
        ItemsSource = mapTypeLabels,
        SelectedIndex = selectedIndex,
      };
    }
  }
}
