/*
 * Builds a settings-style table page with two switch cells, "New Voice Mail" starting off and "New
 * Mail" starting on. The first cell's change handler has an empty body, so toggling either switch
 * changes only the switch itself.
 */
using Xamarin.Forms;

namespace WelreNix.Pages
{
    public class TestPage : ContentPage
    {
        public TestPage()
        {

            Padding = new Thickness (0);

            var switchCell = new SwitchCell
            {
                Text = "New Voice Mail",
            };
            switchCell.OnChanged += (s, e) =>
            {
               
            };

            var tableView = new TableView
            {
                Root = new TableRoot
                {
                    new TableSection
                    {
                        switchCell,
                        new SwitchCell
                        {
                            Text = "New Mail",
                            On = true
                        }
                    }
                },
                Intent = TableIntent.Settings,
                Margin = new Thickness (0)
            };

            Content = tableView;
        }
    }
}
