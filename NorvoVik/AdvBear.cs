/*
 * Builds the Bear page for the scout in the given AdvPageData. The page has a header with back and
 * forward arrows, a list of Bear requirements with dates, and buttons for the core and elective
 * adventure lists. Each time the page appears, LoadPage rebuilds all content, merging each stored
 * date with any record TELDEVIAFunctions.CheckChanges returns for that row. The arrows use the
 * static Advancement.CheckPage and Advancement._PreviousPage to decide between popping back and
 * pushing AdvWolf or AdvWebelos. Tapping a row opens an adventure list or, once CheckRecordNumber
 * passes, a datepicker.
 */
using Xamarin.Forms;
using NorvoVik.Formats;
using NorvoVik.Models;
using NorvoVik.ViewCells;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Flurl.Http;

namespace NorvoVik
{
    public class AdvBear : TMContentPage
    {
        /// <summary>
        /// Kept from the constructor and handed on unchanged to every neighbour page, adventure
        /// page and Changes record this page creates.
        /// </summary>
        AdvPageData _pageData;
        TMAdvList LV;
        /// <summary>
        /// The toolbar is built once here, while the body is rebuilt in OnAppearing. Adding the
        /// Home button there would add another button on each appearance.
        /// </summary>
        public AdvBear(AdvPageData pageData) : base(true)
        {
            _pageData = pageData;
            LoadToolBar();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Advancement.CheckPage("AdvBear");
            // The page rebuilds on every appearance, so dates and colours changed in the
            // datepicker show up once that page is popped.
            LoadPage(_pageData);
        }
        async void LoadToolBar()
        {
            var homeButton = new ToolbarItem
            {
                Icon = "home.png",
                Name = "Home",
                Command = new Command(goHome)
            };
            ToolbarItems.Add(homeButton);
        }
        async void goHome()
        {
            await Navigation.PopToRootAsync();
        }

        async void LoadPage(AdvPageData pageData)
        {
            try
            {
                // The spinner stays up until the using block ends, which includes the awaited
                // background list build.
                using (UserDialogs.Instance.Loading("Loading", null, null, true))
                {
                    var title = new TMHeader(true);
                    title.Text = "Bear";

                    this.Title = "Bear";

                    var Header = new TMHeaderGrid();
                    var prevpage = new Image
                    {
                        Source = "Previous.png"

                    };

                    var nextpage = new Image
                    {
                        Source = "Next.png",
                        HorizontalOptions = LayoutOptions.End

                    };

                    var tap = new TapGestureRecognizer();
                    // Back arrow: when CheckPage returns true for AdvWolf, the current page is
                    // popped. Otherwise AdvBear is appended to _PreviousPage and a new AdvWolf is
                    // pushed with the same page data.
                    tap.Tapped += async (s, e) => {
                        // Back 
                        if (Advancement.CheckPage("AdvWolf"))
                        {
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            Advancement._PreviousPage.Add("AdvBear");
                            await Navigation.PushAsync(new AdvWolf(_pageData));
                        }
                    };
                    prevpage.GestureRecognizers.Add(tap);
                    tap = new TapGestureRecognizer();
                    tap.Tapped += async (s, e) => {
                        if (Advancement.CheckPage("AdvWebelos"))
                        {
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            Advancement._PreviousPage.Add("AdvBear");
                            await Navigation.PushAsync(new AdvWebelos(_pageData));
                        }
                    };
                    nextpage.GestureRecognizers.Add(tap);
                    Header.Children.Add(prevpage, 0, 0);
                    Header.Children.Add(title, 1, 0);
                    Header.Children.Add(nextpage, 2, 0);

                    var layout = new TMStackLayout(true, true);
                    // The await returns here before the buttons are added, so the list comes first
                    // in the layout, above both buttons.
                    await Task.Run(() =>
                    {
                        // Labels and Dates are parallel tab-separated fields: field i of Dates
                        // belongs to label i, so Dates needs at least as many fields as Labels.
                        // Labels "A\tB\tC" give rows with ids 0, 1 and 2, and that id is also the
                        // ItemNumber used for lookups and edits.
                        string[] Labels = pageData.pageAdvanceLabels.Bear.Split('\t');
                        string[] Dates = pageData.pageAdv.Bear.Split('\t');
                        List<NameDateData> lvData = new List<NameDateData>();
                        for (int row = 0; row < Labels.Length; row++)
                        {
                            NameDateData item = new NameDateData();

                            item.name = Labels[row];
                            item.date = TELDEVIAFunctions.RDate(Dates[row]);
                            item.id = row;
                            // Looks up a record keyed by record number, "Bear" and the row index
                            // as text. A non-null result replaces the date with its Value and sets
                            // ColorUploaded when Uploaded is true, else ColorNotUploaded. With no
                            // record, the row keeps the RDate result and its default colour.
                            Changes ch = TELDEVIAFunctions.CheckChanges(new Changes { TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Bear", ItemNumber = item.id.ToString() }, null);
                            if (ch != null)
                            {
                                item.color = Changes.ColorNotUploaded;
                                if (ch.Uploaded)
                                {
                                    item.color = Changes.ColorUploaded;
                                }
                                item.date = ch.Value;
                            }
                            lvData.Add(item);
                        }

                        LV = new TMAdvList();
                        LV.ItemTapped += LV_ItemTapped;
                        LV.ItemsSource = lvData;
                        layout.Children.Add(LV);
                    });

                    var CoreBtn = new TMButton
                    {
                        Text = "Core Adventures"
                    };
                    CoreBtn.Clicked += CoreAdventures_Clicked;
                     layout.Children.Add(CoreBtn);

                    var ElectBtn = new TMButton
                    {
                        Text = "Elective Adventures"
                    };
                    ElectBtn.Clicked += ElectiveAdventures_Clicked;
                     layout.Children.Add(ElectBtn);

                    var Name = new TMLabel(true)
                    {
                        FontAttributes = FontAttributes.Bold,
                        Text = pageData.pageScout.Name,

                    };

                    var stack = new TMStackLayout(true, true);
                    stack.Children.Add(Name);
                    stack.Children.Add(Header);
                    stack.Children.Add(layout);

                    Content = stack;
                }
            }
            catch (Exception ex)
            {
                var innerex = ex.InnerException;
                // Any exception in the build, including one thrown inside Task.Run, ends here with
                // its message shown. Content is assigned only at the end of the block, so the
                // earlier content stays.
                await DisplayAlert("Error", ex.Message, "OK");
            }
        }
        async void CoreAdventures_Clicked(object sender, EventArgs e)
       {
	       await Navigation.PushAsync(new AdvAdventures(_pageData, "BearCore"));
       }
        async void ElectiveAdventures_Clicked(object sender, EventArgs e)
        {
	       await Navigation.PushAsync(new AdvAdventures(_pageData, "BearElective"));
       }

        
        async void LV_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            NameDateData item = e.Item as NameDateData;
            if (item == null)
                return;

            // On this page, rows 0 and 1 are links to the core and elective adventure lists, not
            // dated entries.
            if (item.id == 0)
            {
	            await Navigation.PushAsync(new AdvAdventures(_pageData, "BearCore"));
                return;
            }

            if (item.id == 1)
            {
	            await Navigation.PushAsync(new AdvAdventures(_pageData, "BearElective"));
                return;
            }

            // A row can be edited only if it has a CheckChanges record (either colour) or a date
            // exactly equal to "__/__/__". Any other row returns here without clearing its
            // selection.
            if (item.color == Changes.ColorNotUploaded || item.color == Changes.ColorUploaded || item.date == "__/__/__")
            {
                Changes change = new Changes {
                    Description = "Bear - " + item.name,
                    TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno,
                    Item = "Bear",
                    ItemNumber = item.id.ToString(),
                    Value = item.date,
                    ScoutName = _pageData.pageScout.Name
                }; 
                // An empty string lets the edit go ahead; any other text is shown to the user and
                // no picker opens.
                String ErrMsg = TELDEVIAFunctions.CheckRecordNumber(change.TELDEVIARecno);
                if (ErrMsg != "")
                {
                    await DisplayAlert("Important", ErrMsg, "OK");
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
            // Reached after the alert or after the picker push has started, so the same row can be
            // tapped again.
            LV.SelectedItem = null;
        }

        public void ShowPicker(Changes change)
        {
            // The push is not awaited, so ShowPicker returns before the datepicker is on screen.
            Navigation.PushAsync(new datepicker(change));
        }

    }
}
