/*
 * Shows one adventure list, core or elective for a rank, as a tappable list of names with
 * completion dates. The constructor stores the shared page data and the adventure key and adds a
 * Home button. Each time the page appears, LoadPage rebuilds the whole content from that data. The
 * key picks a tab-separated label string, completion dates come from TELDEVIAFunctions, and rows
 * that have a recorded change are tinted by upload state. Tapping a row opens AdvAdventuresSub for
 * that adventure.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Newtonsoft.Json;
using System.Threading.Tasks;
using NorvoVik.ViewCells;
using NorvoVik.Models;

namespace NorvoVik
{
    public class AdvAdventures : Formats.TMContentPage
    {
        /// <summary>
        /// Shared page data passed in by the caller; it holds the advancement record, the label
        /// strings and the scout.
        /// </summary>
        Models.AdvPageData _pageData;

        /// <summary>
        /// List view created inside LoadPage; LV_ItemTapped uses it to clear the selection, so it
        /// is only set once the page has loaded.
        /// </summary>
        Formats.TMAdvList LV;

        /// <summary>
        /// Adventure key such as LionCore or BearElective; it picks the label string, titles the
        /// page and prefixes the change keys.
        /// </summary>
        string _adventure;

        public AdvAdventures(Models.AdvPageData pageData, string adventure)
            : base(true)
        {
            _adventure = adventure;
            _pageData = pageData;
            
            LoadToolBar();
        }


        /// <summary>
        /// Reloads on every appearance rather than once in the constructor, so the change colours
        /// are looked up again each time the user comes back to this page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadPage(_pageData);

        }

        async void LoadToolBar()
        {
            // The Home button pops back to the root page of the navigation stack.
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
            StackLayout layout;

            try
            {
                // The loading dialog stays up while the list is built and closes when the using
                // block disposes it, including when an exception leaves the block.
                using (var Dialog = Acr.UserDialogs.UserDialogs.Instance.Loading("Loading"))
                {

                    // Turns the key into a heading, e.g. LionCore becomes Lion Core Adventures and
                    // WolfElective becomes Wolf Elective Adventures.
                    var Header = new Formats.TMHeader(true) { Text = _adventure.Replace("Core", " Core Adventures").Replace("Elective", " Elective Adventures") };

                    Title = _adventure;

                    layout = new Formats.TMStackLayout(true, true);

                    // Labels, dates and change lookups run on a worker thread; the awaited task
                    // finishes before the content is assigned below.
                    await Task.Run(() =>
                    {

                        var advancements = TELDEVIAFunctions.GetAdventureCompleteDates(_pageData.pageAdv, _adventure);

                        List<string> LabelsArray = new List<string>();

                        // At most one branch can match; an unknown key leaves LabelsArray empty,
                        // so the list shows no rows.
                        if (_adventure == "LionCore")
                        {
                            LabelsArray = _pageData.pageAdvanceLabels.LionCore.Split('\t').ToList();
                        }
                        if (_adventure == "LionElective")
                        {
                            LabelsArray = _pageData.pageAdvanceLabels.LionElective.Split('\t').ToList();
                        }
                        if (_adventure == "TigerCore")
                        {
                            LabelsArray = _pageData.pageAdvanceLabels.TigerCore.Split('\t').ToList();
                        }
                        if (_adventure == "TigerElective")
                        {
                            LabelsArray = _pageData.pageAdvanceLabels.TigerElective.Split('\t').ToList();
                        }
                        if (_adventure == "WolfCore")
                        {
                            LabelsArray = _pageData.pageAdvanceLabels.WolfCore.Split('\t').ToList();
                        }
                        if (_adventure == "WolfElective")
                        {
                            LabelsArray = _pageData.pageAdvanceLabels.WolfElective.Split('\t').ToList();
                        }
                        if (_adventure == "BearCore")
                        {
                            LabelsArray = _pageData.pageAdvanceLabels.BearCore.Split('\t').ToList();
                        }
                        if (_adventure == "BearElective")
                        {
                            LabelsArray = _pageData.pageAdvanceLabels.BearElective.Split('\t').ToList();
                        }
                        if (_adventure == "WebelosCore")
                        {
                            LabelsArray = _pageData.pageAdvanceLabels.WebelosCore.Split('\t').ToList();
                        }
                        if (_adventure == "WebelosElective")
                        {
                            LabelsArray = _pageData.pageAdvanceLabels.WebelosElective.Split('\t').ToList();
                        }
                        if (_adventure == "ArrowCore")
                        {
                            LabelsArray = _pageData.pageAdvanceLabels.ArrowCore.Split('\t').ToList();
                        }
                        var Items = new List<NameDateData>();

                        // Empty labels are skipped but i still advances, so id stays the label's
                        // position; e.g. labels A, empty, C give rows with ids 0 and 2, and
                        // advancements is read at that same index.
                        for (int i = 0; i < LabelsArray.Count; i++)
                        {
                            if (!string.IsNullOrEmpty(LabelsArray[i]))
                            {
                                var item = new NameDateData();
                                item.name = LabelsArray[i];
                                item.date = advancements[i];
                                item.id = i;

                                Items.Add(item);

                                // Changes are keyed by the adventure key plus the index (e.g.
                                // BearCore3) with ItemNumber all. A match colours the row, and the
                                // uploaded colour overrides the not-uploaded one, while the date
                                // shown still comes from advancements.
                                var change = TELDEVIAFunctions.CheckChanges(new Changes { TELDEVIARecno = pageData.pageAdv.TELDEVIARecno, Item = _adventure + i.ToString(), ItemNumber = "all" }, null);
                                if (change != null)
                                {
                                    item.color = Changes.ColorNotUploaded;
                                    if (change.Uploaded)
                                    {
                                        item.color = Changes.ColorUploaded;
                                    }
                                }
                            }
                        }



                        LV = new Formats.TMAdvList();
                        LV.ItemTapped += LV_ItemTapped;
                        LV.ItemsSource = Items;

                        layout.Children.Add(LV);
                    });



                    var LabelName = new Formats.TMLabel(true) { FontAttributes = FontAttributes.Bold, Text = pageData.pageScout.Name };


                    // Scout name, heading, then the list layout, stacked top to bottom.
                    Content = new Formats.TMStackLayout(true, true)
                    {
                        Children ={LabelName, Header, layout}

                    };

                }
            }
            catch (Exception e)
            {
                var error = e.InnerException;
                // Any failure while building the page is shown as an alert with the exception
                // message; Content is only assigned after everything succeeds, so the page keeps
                // its previous content.
                await DisplayAlert("Error", e.Message, "OK");
            }


 
        }


       async void LV_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The sub page receives the row name and the same key used for this row's change
            // lookup, e.g. WolfCore2.
            var item = e.Item as NameDateData;

            if (item == null)
                return;


               await Navigation.PushAsync(new AdvAdventuresSub(_pageData, item.name, _adventure + item.id.ToString()));


            

            // Clears the selection after the pushed page is awaited, so the row is not left
            // highlighted.
            LV.SelectedItem = null;

        }

        #region DatePicker

        /// <summary>
        /// Opens the date picker page for the given change record.
        /// </summary>
        public void ShowPicker(Changes change)
        {
            Navigation.PushAsync(new datepicker(change));
        }
        #endregion

    }
}
