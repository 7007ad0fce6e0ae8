/*
 * Shows the Arrow of Light requirements for a scout as a list of names with dates, plus buttons
 * that open the adventure lists. Each time the page appears, it clears its own marker from the
 * shared Advancement page list and rebuilds its content from the shared page data. Dates come from
 * the tab-separated Arrow field of the advancement record and are replaced by the value of any
 * recorded change; rows are tinted by upload state. Tapping row 1 or 2 opens an adventure list,
 * while other rows open a date picker when they are editable.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Newtonsoft.Json;
using System.Threading.Tasks;
using NorvoVik.ViewCells;
using NorvoVik.Models;

namespace NorvoVik
{
    public class AdvArrow : Formats.TMContentPage
    {
        /// <summary>
        /// Shared page data from the caller; the same object is handed to every page pushed from
        /// here.
        /// </summary>
        Models.AdvPageData _pageData;

        /// <summary>
        /// List view created inside LoadPage and used by LV_ItemTapped to clear the selection.
        /// </summary>
        Formats.TMAdvList LV;

        public AdvArrow(Models.AdvPageData pageData)
            : base(true)
        {
            _pageData = pageData;
            LoadToolBar();
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Removes AdvArrow from the top of the shared list if the previous-page tap left it
            // there; the returned flag is not needed here.
            Advancement.CheckPage("AdvArrow");
            LoadPage(_pageData);

        }

        async void LoadToolBar()
        {
            ToolbarItem homeButton = new ToolbarItem
            {
                Icon = "home.png",
                Name = "Home",
                Command = new Xamarin.Forms.Command(goHome)
            };

            this.ToolbarItems.Add(homeButton);
        }

        async void goHome()
        {
            await this.Navigation.PopToRootAsync();
        }

        async void LoadPage(Models.AdvPageData pageData)
        {
            try
            {
                using (var Dialog = Acr.UserDialogs.UserDialogs.Instance.Loading("Loading"))
                {


                    var Header = new Formats.TMHeader(true) { Text = "Arrow Of Light" };

                    Title = "Arrow Of Light";

                    // Previous-page image, placed to the left of the heading in the header grid.
                    var prevpage = new Image();
                    prevpage.Source = "Previous.png";
                    var prevpageClick = new TapGestureRecognizer();
                    prevpageClick.Tapped += async (s, e) =>
                    {
                        // If the top of the shared list is AdvWebelos, CheckPage removes it and
                        // this page pops back. Otherwise it records AdvArrow on the list and
                        // pushes a new AdvWebelos page, and OnAppearing removes that entry again
                        // when this page returns to view while the entry is still last.
                        if (Advancement.CheckPage("AdvWebelos"))
                        {
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            Advancement._PreviousPage.Add("AdvArrow");
                            await Navigation.PushAsync(new AdvWebelos(_pageData));
                        }
                    };
                    prevpage.GestureRecognizers.Add(prevpageClick);

                    Formats.TMHeaderGrid headerGrid = new Formats.TMHeaderGrid();
                    // Heading in column 1 and the previous button in column 0 of the same row.
                    headerGrid.Children.Add(Header, 1, 0);
                    headerGrid.Children.Add(prevpage, 0, 0);

                    var layout = new Formats.TMStackLayout(true, true);


                    await Task.Run(() =>
                    {
                        // Labels and dates are parallel tab-separated strings read by the same
                        // index, so the dates field needs at least as many entries as the labels;
                        // an IndexOutOfRangeException ends up in the catch below.
                        string[] LabelsArray = pageData.pageAdvanceLabels.Arrow.Split('\t');
                        string[] AdvArray = pageData.pageAdv.Arrow.Split('\t');

                        var Items = new List<NameDateData>();

                        // Unlike the adventure lists, empty labels still produce a row, so id
                        // always equals the tab position.
                        for (int i = 0; i < LabelsArray.Length; i++)
                        {
                            var item = new NameDateData();
                            item.name = LabelsArray[i];
                            item.date = TELDEVIAFunctions.RDate(AdvArray[i]);
                            item.id = i;

                            // Each row's change is keyed as Item Arrow with ItemNumber equal to
                            // the row index; a match tints the row, and its Value replaces the
                            // stored date.
                            var change = TELDEVIAFunctions.CheckChanges(new Changes { TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Arrow", ItemNumber = item.id.ToString() }, null);
                            if (change != null)
                            {
                                item.color = Changes.ColorNotUploaded;
                                if (change.Uploaded)
                                {
                                    item.color = Changes.ColorUploaded;
                                }
                                item.date = change.Value;
                            }

                            Items.Add(item);


                        }


                        LV = new Formats.TMAdvList();
                        LV.ItemTapped += LV_ItemTapped;
                        LV.ItemsSource = Items;

                        layout.Children.Add(LV);

                    });


                    // The buttons follow the list inside the same layout; Core opens the ArrowCore
                    // list and Elective opens the WebelosElective list.
                    var CoreAdventures = new Formats.TMButton() { Text = "Core Adventures" };
                    CoreAdventures.Clicked += CoreAdventures_Clicked;
                    layout.Children.Add(CoreAdventures);

                    var ElectiveAdventures = new Formats.TMButton { Text = "Elective Adventures" };
                    ElectiveAdventures.Clicked += ElectiveAdventures_Clicked;
                    layout.Children.Add(ElectiveAdventures);



                    var LabelName = new Formats.TMLabel(true) { FontAttributes = FontAttributes.Bold, Text = pageData.pageScout.Name };


                    Content = new Formats.TMStackLayout(true, true)
                    {
                        Children ={LabelName, headerGrid, layout}

                    };
                }

            }
            catch (Exception e)
            {
                var error = e.InnerException;
                // Failures are shown as an alert; Content is assigned only after every step
                // succeeds.
                await DisplayAlert("Error", e.Message, "OK");
            }

        }

        private async void CoreAdventures_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AdvAdventures(_pageData, "ArrowCore"));
        }

        async void ElectiveAdventures_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new AdvAdventures(_pageData, "WebelosElective"));
        }

        private async void LV_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as NameDateData;


            if (item == null)
                return;

            // Rows 1 and 2 act as links to the same lists as the two buttons rather than as dated
            // entries.
            if (item.id == 1)
            {
                await Navigation.PushAsync(new AdvAdventures(_pageData, "ArrowCore"));
                return;
            }

            if (item.id == 2)
            {
                await Navigation.PushAsync(new AdvAdventures(_pageData, "WebelosElective"));
                return;
            }

            // A row is editable only when it already has a recorded change or still shows the
            // blank date __/__/__; other rows return without opening anything.
            if ((item.color == Changes.ColorNotUploaded) || (item.color == Changes.ColorUploaded) || (item.date == "__/__/__"))
            {
                // Builds a change record prefilled with the row's current date, which the picker
                // page receives.
                var change = new Changes();
                change.Description = "Arrow - " + item.name;
                change.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                change.Item = "Arrow";
                change.ItemNumber = item.id.ToString();
                change.Value = item.date;
                change.ScoutName = _pageData.pageScout.Name;

                // A non-empty message from CheckRecordNumber blocks editing and is shown instead
                // of the picker.
                var result = TELDEVIAFunctions.CheckRecordNumber(change.TELDEVIARecno);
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

            // Reached only after an editable row, and clears its highlight.
            LV.SelectedItem = null;

        }
        #region DatePicker

        /// <summary>
        /// Pushes the date picker for the change without awaiting the navigation.
        /// </summary>
        public void ShowPicker(Changes change)
        {
            Navigation.PushAsync(new datepicker(change));
        }
        #endregion

    }
}
