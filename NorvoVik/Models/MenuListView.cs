/*
 * A Xamarin.Forms ListView subclass that adds no behavior.
 */
using Xamarin.Forms;

namespace NorvoVik.Models
{
    public class MenuListView : ListView
    {
        public MenuListView()
        {
        }
    }
}
