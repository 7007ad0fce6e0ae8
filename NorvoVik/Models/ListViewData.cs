/*
 * Plain name and details holder with no table attributes or change notification.
 */
using Xamarin.Forms;

namespace NorvoVik.Models
{
    public class ListViewData
    {
        public ListViewData()
        {
        }


        
        public string Name { get; set; }
        public string Details { get; set; }
    }
}
