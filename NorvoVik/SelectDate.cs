/*
 * Shows a date picker and, each time a date is selected, records it as a pending Changes row keyed
 * by the record number, item and item number given to the constructor.
 */
using Xamarin.Forms;

namespace NorvoVik
{
    public class SelectDate : ContentPage
    {
        string _TELDEVIARecno;
        string _Item;
        string _ItemNumber;
        DatePicker datePicker;

        public SelectDate(Label label, string TELDEVIARecno, string Item, string ItemNumber)
        {
            _TELDEVIARecno = TELDEVIARecno;
            _Item = Item;
            _ItemNumber = ItemNumber;
            var headerLabel = new Label
            {
                Text = "SelectDate",
                Font = Font.SystemFontOfSize(25, FontAttributes.Bold),
                HorizontalOptions = LayoutOptions.Center
            };

            datePicker = new DatePicker();
            // The format affects only how the picker displays the date; the stored value comes
            // from DateTime.ToString() below.
            datePicker.Format = "MM/dd/yy";

            datePicker.DateSelected += datePicker_DateSelected;

            var stack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = { headerLabel, datePicker }
            };

            // Build the page.
            this.Padding = new Thickness(10, Device.OnPlatform(20, 0, 0), 10, 5);
            this.Content = stack;
        }

        void datePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            // CreateTable is called before each save so the Changes table exists on first use;
            // each selection saves a new record with Uploaded set to false.
            DependencyService.Get<ISQLite>().GetConnection().CreateTable<Models.Changes>();

            Models.Changes change = new Models.Changes();
            change.TELDEVIARecno = _TELDEVIARecno;
            change.Item = _Item;
            change.ItemNumber = _ItemNumber;
            // Stored with DateTime.ToString(), which uses the current culture's format and
            // includes a time part, not the picker's MM/dd/yy.
            change.Value = datePicker.Date.ToString();
            change.Uploaded = false;
            TELDEVIAFunctions.SaveChange(change, false);
        }
    }
}
