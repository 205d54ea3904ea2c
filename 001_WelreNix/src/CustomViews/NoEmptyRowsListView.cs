/*
 * A ListView subclass that declares no members of its own.
 */
using Xamarin.Forms;

namespace WelreNix.CustomViews
{
    public class NoEmptyRowsListView : ListView
    { }
}
