/*
 * Lists a scout's special awards, merging those stored in the advancement record with pending
 * local changes, and lets the user add an award or set the date on an editable one. LoadPage
 * rebuilds the page on every appearance, so entries saved on the add or date pages show up on
 * return. Stored awards are parsed from a tab-separated string, while pending changes come from
 * GetItemsFromChanges and are colored by upload state. Tapping an editable entry builds a Changes
 * record and opens the date picker.
 */
using NorvoVik.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using NorvoVik.ViewCells;

namespace NorvoVik
{
    public class AdvSpecialAwards : Formats.TMContentPage
    {

    AdvPageData _pageData;
    /// <summary>
    /// Replaced on each LoadPage; LV_ItemTapped clears its selection after an editable tap.
    /// </summary>
    Formats.TMAdvList LV;

    public AdvSpecialAwards(AdvPageData pageData)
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

        async void LoadToolBar()
        {
            ToolbarItem homeButton = new ToolbarItem
            {
                Icon = "home.png",
                Name = "Home",
                Command = new Command(goHome)
            };
            this.ToolbarItems.Add(homeButton);
        }

        async void goHome()
        {
            await Navigation.PopToRootAsync();
        }

        async void LoadPage(AdvPageData pageData)
    {
            StackLayout layout;

            try
            {
                // The loading dialog stays up until the using block ends, covering the background
                // list build.
                using (UserDialogs.Instance.Loading("Loading"))
                {


                    Formats.TMHeader Header = new Formats.TMHeader(true)
                    {
                        Text = "Special Awards",
                    };

                    Title = "Special Awards";


                    layout = new Formats.TMStackLayout(true, true);

                    Formats.TMButton button = new Formats.TMButton()
                    {
                        Text = "Add New Award"
                    };

                    button.Clicked += this.button_Clicked;

                    await Task.Run(() =>
                    {
                        // Each non-empty tab-separated entry holds an award name followed by nine
                        // trailing characters, the first eight being the date. For an entry of
                        // length 20, the name is characters 0 to 10 and the date characters 11 to
                        // 18; character 19 is dropped.
                        string[] row = _pageData.pageAdv.SpecialAwards.Split('\t');
                        List<string> names = new List<string>();
                        List<string> dates = new List<string>();
                        for (int i = 0; i < row.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(row[i]))
                            {
                                names.Add(row[i].Substring(0, row[i].Length - 9));
                                dates.Add(row[i].Substring(row[i].Length - 9, 8));
                            }
                        }
                        List<ViewCells.NameDateData> items = new List<NameDateData>();
                        // Stored awards get ids 0 to names.Count - 1, their position in the stored
                        // string; pending changes continue from names.Count, so three stored
                        // awards and two changes give ids 0 to 4.
                        for (int i = 0; i < names.Count; i++)
                        {
                            ViewCells.NameDateData item = new ViewCells.NameDateData()
                            {
                                name = names[i],
                                date = dates[i],
                                id = i
                            };
                            item.SortString = item.name + TELDEVIAFunctions.ConvertToSortDate(item.date);
                            items.Add(item);
                        }


                        List<Changes> changes = TELDEVIAFunctions.GetItemsFromChanges(_pageData.pageScout.TELDEVIARecno, "SpecialAward");
                        for (int i = 0; i < changes.Count; i++)
                        {

                            ViewCells.NameDateData item = new ViewCells.NameDateData()
                            {
                                name = changes[i].Description,
                                date = changes[i].Value,
                                id = names.Count + i
                            };
                            item.SortString = item.name + TELDEVIAFunctions.ConvertToSortDate(item.date);
                            // These two colors are what LV_ItemTapped tests to treat an entry as a
                            // pending, editable change.
                            item.color = Changes.ColorNotUploaded;
                            if (changes[i].Uploaded) { item.color = Changes.ColorUploaded; }

                            items.Add(item);
                        }
                        items.Sort();

                        LV = new Formats.TMAdvList();
                        LV.ItemTapped += this.LV_ItemTapped;
                        LV.ItemsSource = items;
                        layout.Children.Add(LV);
                    });

                    Formats.TMLabel nameheader = new Formats.TMLabel(true)
                    {
                        Text = pageData.pageScout.Name,
                        FontAttributes = FontAttributes.Bold
                    };

                    Formats.TMStackLayout FullLayout = new Formats.TMStackLayout(true, true)
                    {
                        Children = { nameheader, Header, button, layout }
                    };

                    this.Content = FullLayout;

                }
            }
            catch (Exception e)
            {
                await DisplayAlert("Error", e.Message, "OK");
                e = e.InnerException;
            }

        }

        /// <summary>
        /// Opens the add-award page; the list reloads when this page appears again and LoadPage
        /// reruns.
        /// </summary>
        void button_Clicked(object sender, EventArgs e)
        {

            Navigation.PushAsync(new AddScoutSpecialAward(_pageData));


        }

        /// <summary>
        /// Only pending changes, recognized by either change color, and stored awards with the
        /// placeholder date "__/__/__" can be edited; any other tap returns early and leaves the
        /// row selected.
        /// </summary>
        async void LV_ItemTapped(object sender, ItemTappedEventArgs e)
        {

            ViewCells.NameDateData selected = e.Item as ViewCells.NameDateData;
            if (selected == null)
            {
                return;
            }
            if (selected.color == Changes.ColorNotUploaded || selected.color == Changes.ColorUploaded || selected.date == "__/__/__")
            {
                // ItemNumber carries the list id: a stored award's position in the tab-separated
                // string, or names.Count plus the change's index.
                Changes change = new Changes()
                {
                    Description = selected.name,
                    TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno,
                    Item = "SpecialAward",
                    ItemNumber = selected.id.ToString(),
                    Value = selected.date,
                    ScoutName = _pageData.pageScout.Name
                };

                // A non-empty result is shown as an alert and blocks editing; an empty string lets
                // the date picker open.
                string result = TELDEVIAFunctions.CheckRecordNumber(change.TELDEVIARecno);
                if (result != "")
                {
                    await DisplayAlert("Important", result, "OK");
                }
                else
                {
                    ShowPicker(change);
                }

            }
            else
            {
                return;
            }
            LV.SelectedItem = null;

        }

        public void ShowPicker(Changes change)
        {
            Navigation.PushAsync(new datepicker(change));
        }

    }
}
