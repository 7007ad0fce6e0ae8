/*
 * Lists the NOVA awards for one scout from the AdvPageData it is given. The list is rebuilt each
 * time the page appears. Award labels come from the tab-separated Nova string in pageAdvanceLabels
 * and are paired by position with completion dates from TELDEVIAFunctions.GetNovaCompleteDates.
 * Each non-empty label becomes a NameDateData colored by whether a pending change exists for it
 * and whether that change is uploaded. Tapping a row opens AdvNovaSub for that award, keyed by
 * "Nova" plus the label's index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoVik.ViewCells;
using Xamarin.Forms;
using System.Threading.Tasks;
using NorvoVik.Formats;
using Acr.UserDialogs;
using NorvoVik.Models;

namespace NorvoVik
{
    public class AdvNova : TMContentPage
    {
        AdvPageData _pageData;
        TMAdvList LV;
        /// <summary>
        /// Only the page data is stored here; content is built in OnAppearing so that returning
        /// from a sub page reloads change colors.
        /// </summary>
        public AdvNova(AdvPageData pageData)
            : base(true)
        {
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
                    Header.Text = "NOVA Awards";
                    Title = "NOVA Awards";
                    //build content page
                    StackLayout layout = new TMStackLayout(true, true);

                    await Task.Run(() =>
                {
                    // Dates are read by the same index as labels, so position i in both lists must
                    // describe the same award.
                    List<string> dates = TELDEVIAFunctions.GetNovaCompleteDates(_pageData.pageAdv);
                    // Splitting on tabs keeps empty slots: "A\t\tB" gives ["A", "", "B"], the
                    // middle one is skipped, and the ids 0 and 2 remain positions in the original
                    // string.
                    List<string> labels = _pageData.pageAdvanceLabels.Nova.Split('\t').ToList();

                    List<NameDateData> list = new List<NameDateData>();
                    for (int i = 0; i < labels.Count; i++)
                    {
                        if (labels[i] != "" && labels[i] != null)
                        {
                            NameDateData data = new NameDateData();
                            data.name = labels[i];
                            data.date = dates[i];
                            data.id = i;
                            list.Add(data);

                            // A change is looked up by record number, Item "Nova" plus the index
                            // (e.g. "Nova2" for the third label) and ItemNumber "all"; a match
                            // marks the row not-uploaded, then uploaded if its flag is set, while
                            // no match leaves the default color.
                            var change = TELDEVIAFunctions.CheckChanges(new Changes() { TELDEVIARecno = pageData.pageAdv.TELDEVIARecno, Item = "Nova" + i.ToString(), ItemNumber = "all" });
                            if (change != null)
                            {
                                data.color = Changes.ColorNotUploaded;
                                if (change.Uploaded)
                                    data.color = Changes.ColorUploaded;
                            }
                        }
                    }
                    LV = new TMAdvList();
                    LV.ItemTapped += LV_ItemTapped;
                    LV.ItemsSource = list;
                    layout.Children.Add(LV);
                });
                    // The scout's name appears in bold above the header, with the award list
                    // below.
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
        private async void LV_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            NameDateData data = e.Item as NameDateData;
            if (data == null)
            {
                return;
            }
            // The award name becomes the sub page title, and "Nova" plus the id names the property
            // that AdvNovaSub reads by reflection.
            await Navigation.PushAsync(new AdvNovaSub(_pageData, data.name, "Nova" + data.id.ToString()));
            // Clearing the selection stops the row from staying highlighted when the user comes
            // back.
            LV.SelectedItem = null;
        }
        public void ShowPicker(Changes change)
        {
            // Pushes a date picker for the given change without awaiting the navigation.
            Navigation.PushAsync(new datepicker(change));
        }
    }
}
