/*
 * Lists the requirements of one NOVA award and lets the user record a date for a requirement. The
 * award key from AdvNova (for example "Nova2") is used as a property name, read by reflection from
 * both pageAdv (tab-separated dates) and pageAdvanceLabels (tab-separated labels). The two lists
 * are paired by position. A pending change for a requirement recolors its row and replaces its
 * date with the change's value. Tapping a row that has a pending change or the "__/__/__" date
 * builds a Changes record and, unless TELDEVIAFunctions.CheckRecordNumber returns a message, opens
 * the date picker for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NorvoVik.ViewCells;
using Xamarin.Forms;
using System.Threading.Tasks;
using NorvoVik.Formats;
using Acr.UserDialogs;
using NorvoVik.Models;

namespace NorvoVik
{
    public class AdvNovaSub : TMContentPage
    {
        AdvPageData _pageData;
        TMAdvList LV;
        string _nova;
        string _title;
        /// <summary>
        /// The title is the award name shown in the header, and nova is the property name used for
        /// reflection and as the change's Item.
        /// </summary>
        public AdvNovaSub(AdvPageData pageData, string title, string nova)
            : base(true)
        {
            _title = title;
            _nova = nova;
            _pageData = pageData;
            LoadToolBar();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadPage(_pageData);
        }
        /// <summary>
        /// Load the tool bar at the top of the page
        /// </summary>
        private async void LoadToolBar()
        {
            var homeButton = new ToolbarItem
                {
                    Icon = "home.png",
                    Name = "Home",
                    Command = new Command(goHome)
                };
            ToolbarItems.Add(homeButton);
        }
        private async void goHome()
        {
            await Navigation.PopToRootAsync();
        }
        /// <summary>
        /// Load the current page
        /// </summary>
        private async void LoadPage(AdvPageData pageData)
        {
            try
            {
                //loading bar
                using (var loading = UserDialogs.Instance.Loading("Loading", null, null, true))
                {
                    //format tittle
                    TMHeader Header = new TMHeader(true);
                    Header.Text = _title;
                    Title = _title;
                    //build content page
                    StackLayout layout = new TMStackLayout(true, true);

                    await Task.Run(() =>
                    {
                        try
                        {
                            // GetDeclaredProperty finds only properties declared on that exact
                            // type and returns null when the name is missing; the value's ToString
                            // is split on tabs so that index i matches label i.
                            List<string> dates = _pageData.pageAdv.GetType().GetTypeInfo().GetDeclaredProperty(_nova).GetValue(_pageData.pageAdv).ToString().Split('\t').ToList();
                            List<string> labels = _pageData.pageAdvanceLabels.GetType().GetTypeInfo().GetDeclaredProperty(_nova).GetValue(_pageData.pageAdvanceLabels).ToString().Split('\t').ToList();
                            List<NameDateData> list = new List<NameDateData>();
                            for (int i = 0; i < labels.Count; i++)
                            {
                                if (labels[i] != "" && labels[i] != null)
                                {
                                    NameDateData data = new NameDateData();
                                    data.name = labels[i];
                                    // A label whose last character is a space gets no date from
                                    // the record; its row shows only the name unless a pending
                                    // change supplies a value. Other labels have their raw date
                                    // formatted by RDate.
                                    if (data.name[data.name.Length-1] != ' ')
                                    { 
                                        data.date = TELDEVIAFunctions.RDate(dates[i]);
                                    }
                                    data.id = i;
                                    // Unlike AdvNova's "all", the key here is per requirement:
                                    // Item is the award key and ItemNumber is the label index.
                                    var change = TELDEVIAFunctions.CheckChanges(new Changes() { TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = _nova, ItemNumber = data.id.ToString() });
                                    if (change != null)
                                    {
                                        data.color = Changes.ColorNotUploaded;
                                        if (change.Uploaded)
                                            data.color = Changes.ColorUploaded;
                                        // The pending change's value replaces the record date, so
                                        // the row shows the entry that has not yet been saved to
                                        // the record.
                                        data.date = change.Value;
                                    }
                                    list.Add(data);
                                }
                            }
                            LV = new TMAdvList();
                            LV.ItemTapped += LV_ItemTapped;
                            LV.ItemsSource = list;
                            layout.Children.Add(LV);
                        }
                        catch (Exception ex)
                        {
                            // The exception is rethrown with its stack intact, so the outer
                            // handler shows its message in an alert.
                            var x = ex.InnerException;
                            throw;
                        }
                    });                 
                    var Scout = new TMLabel(true);
                    Scout.FontAttributes = FontAttributes.Bold;
                    Scout.Text = pageData.pageScout.Name;
                    var stack = new TMStackLayout(true, true);
                    stack.Children.Add(Scout);
                    stack.Children.Add(Header);
                    stack.Children.Add(layout);
                    Content = stack;
                }
            }
            catch (Exception ex)
            {
                var x = ex.InnerException;
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
        void button_Clicked(object sender, System.EventArgs e)
        {
            // Opens the special-award entry page for the same scout data.
            Navigation.PushAsync(new AddScoutSpecialAward(_pageData));
        }
        private async void LV_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            NameDateData data = e.Item as NameDateData;
            if (data == null)
            {
                return;
            }
            // Only rows with a pending change or the blank "__/__/__" date respond to a tap; other
            // taps do nothing.
            if (data.color == Changes.ColorNotUploaded || data.color == Changes.ColorUploaded || data.date == "__/__/__")
            {
                Changes change = new Changes();
                change.Description = _title + " - " + data.name;
                change.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                change.Item = _nova;
                change.ItemNumber = data.id.ToString();
                // The change starts from the row's current date, and its description reads as
                // "award - requirement".
                change.Value = data.date;
                change.ScoutName = _pageData.pageScout.Name;
                // A non-empty message from the record-number check is shown instead of the picker,
                // so the date cannot be edited in that case.
                string result = TELDEVIAFunctions.CheckRecordNumber(change.TELDEVIARecno);
                if (result != "")
                {
                    await DisplayAlert("Important", result, "OK");
                }
                else
                {
                    ShowPicker(change);
                }
                LV.SelectedItem = null;
            }
        }
        public void ShowPicker(Changes change)
        {
            // Pushes the date picker for this change without awaiting the navigation.
            Navigation.PushAsync(new datepicker(change));
        }
    }
}
