/*
 * Shows one adventure group from a scout's advancement record as a tappable list, and derives
 * rank-level completion dates from the individual adventure dates. LoadPage uses reflection to
 * read two tab-separated strings, the names and the dates, from properties named by the adventure
 * key. It lays pending Changes records over them, shown by colour and value, and builds the list.
 * Tapping an editable entry stores its index in id and pushes a date picker. When the page appears
 * again, LoadPage runs again and CheckAdventures uses that id. If it is the group's last index,
 * the matching Check method saves or removes Changes for the rank's core and elective slots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using NorvoVik.Models;
using NorvoVik.ViewCells;
using Xamarin.Forms;
using System.Reflection;
using System.Threading.Tasks;
using NorvoVik.Formats;

namespace NorvoVik
{
    /// <summary>
    /// Page for one adventure group. The constructor only stores its inputs and adds the toolbar,
    /// and all content is built in OnAppearing, so it is rebuilt each time the page returns from
    /// the date picker.
    /// </summary>
    public class AdvAdventuresSub : TMContentPage
    {
        /// <summary>
        /// Index of the last tapped entry, shared between LV_ItemTapped and LoadPage. It starts at
        /// -1, and Split always returns at least one element, so Count()-1 is at least 0 and the
        /// first load never runs the rank checks.
        /// </summary>
        int id = -1;
        /// <summary>
        /// Source of both the record (pageAdv) and the labels (pageAdvanceLabels). The Check
        /// methods read rank-named properties from it directly, not through reflection.
        /// </summary>
        AdvPageData _pageData;
        /// <summary>
        /// Rebuilt on every LoadPage. It is kept as a field so LV_ItemTapped can clear the
        /// selection on the current list.
        /// </summary>
        TMAdvList LV;
        /// <summary>
        /// Labels of the current group, one per tab field, empty fields included. The list position
        /// of each entry is its index here, and CheckAdventures compares id against this count.
        /// </summary>
        List<string> AdventureNames;
        /// <summary>
        /// Property name looked up on both pageAdv and pageAdvanceLabels, and also the Item key for
        /// Changes records. CheckAdventures matches substrings of it, so it picks which rank checks
        /// run.
        /// </summary>
        string _adventure;
        /// <summary>
        /// Used both as the page title and as the prefix of each Change description built from a
        /// tap.
        /// </summary>
        string _title;

        /// <summary>
        /// Only stores state and adds the toolbar; content waits for OnAppearing because LoadPage
        /// reads the fields assigned here.
        /// </summary>
        public AdvAdventuresSub(AdvPageData pageData, string title, string adventure) : base(true)
        {
           _title = title;
           _adventure = adventure;
            _pageData = pageData;
            LoadToolBar();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on first display and again after the date picker pops. This reload is what lets
            // a saved date show up and lets CheckAdventures act on the id set by the last tap.
            LoadPage(_pageData);
        }

        /// <summary>
        /// Adds a single Home toolbar item whose command returns to the root of the navigation
        /// stack.
        /// </summary>
        async void LoadToolBar()
        {
            var home = new ToolbarItem()
            {
                Icon = "home.png",
                Name = "Home",
                Command = new Command(goHome),
            };

            this.ToolbarItems.Add(home);
        }

        /// <summary>
        /// Discards every page above the root, this page included.
        /// </summary>
        async void goHome()
        {
            await this.Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Builds the page in three steps. It reads names and dates, overlays pending changes, then
        /// wraps the list with a scout-name label and the header. Any exception, including one
        /// rethrown from the background work, is shown as an alert instead of leaving a half-built
        /// page.
        /// </summary>
        async void LoadPage(AdvPageData pageData)
        {
            try
            {
                // The loading indicator stays up for the whole using block and is disposed on
                // normal exit or on an exception.
                using (UserDialogs.Instance.Loading("Loading", null, null, true, null))
                {
                  
                    TMHeader Header = new TMHeader(true);
                    Header.Text = _title;
                    this.Title = _title;

                    var layout = new TMStackLayout(true, true);
                    // The reflection, the rank checks and the list construction run inside
                    // Task.Run. The awaited task passes its exception to the outer catch.
                    await Task.Run(() =>
                    {
                        try
                        {
                            // GetDeclaredProperty finds only properties declared on the runtime
                            // type itself and returns null when the name is absent. A missing or
                            // null property then throws here and ends in the error alert. Example:
                            // "01/02/20\t\t03/04/20" gives three date fields.
                            List<string> dates = _pageData.pageAdv.GetType().GetTypeInfo().GetDeclaredProperty(_adventure).GetValue(_pageData.pageAdv).ToString().Split('\t').ToList();

                            // Labels and dates are paired by position. Label i is shown with date
                            // field i, so the two strings must line up field for field.
                            AdventureNames = _pageData.pageAdvanceLabels.GetType().GetTypeInfo().GetDeclaredProperty(_adventure).GetValue(_pageData.pageAdvanceLabels).ToString().Split('\t').ToList();


                            // Must run after AdventureNames is assigned, since it reads its count.
                            // It runs before the changes are queried below, so rank Changes saved
                            // here already exist when the list is built.
                            CheckAdventures(id);

                            List<NameDateData> advDataviewData = new List<NameDateData>();


                            // Loops over every label index, so mainData.id keeps the original
                            // field position even when empty labels are skipped. Example: labels
                            // "A\t\tC" give entries with ids 0 and 2.
                            for (int i = 0; i < AdventureNames.Count; i++)
                            {
                                // Empty fields make no entry, which also keeps the last-character
                                // check below from indexing an empty string.
                                if (!string.IsNullOrEmpty(AdventureNames[i]))
                                {
                                    NameDateData mainData = new NameDateData();
                                    mainData.name = AdventureNames[i];
                                    // A label ending in a space gets no date. Every other label
                                    // reads dates[i], so the dates string needs a field at each
                                    // such index or the indexing throws.
                                    if(mainData.name[mainData.name.Length-1] != ' ')
                                    {
                                        mainData.date = TELDEVIAFunctions.RDate(dates[i]);
                                    }
                                   
                                    // Links the entry back to its field index. It is used both as
                                    // the Changes ItemNumber and as the id compared in
                                    // CheckAdventures.
                                    mainData.id = i;
                                    // A lookup key made of record number, adventure key and field
                                    // index. CheckChanges returns the stored change that matches
                                    // it, or null.
                                    Changes tempChange = new Changes() { TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = _adventure, ItemNumber = mainData.id.ToString()};
                                    Changes change = TELDEVIAFunctions.CheckChanges(tempChange);
                                    // A pending change takes priority over the record's own date.
                                    // Its colour tells whether it has been uploaded, and its Value
                                    // replaces the date, so local edits show before they reach the
                                    // record.
                                    if (change != null)
                                    {
                                        mainData.color = Changes.ColorNotUploaded;
                                        if (change.Uploaded)
                                            mainData.color = Changes.ColorUploaded;
                                        mainData.date = change.Value;
                                    }
                                    advDataviewData.Add(mainData);
                                }
                            }
                            // A new list and handler subscription on every load; the previous list
                            // goes away when Content is replaced below.
                            LV = new TMAdvList();
                            LV.ItemTapped += LV_ItemTapped; ;
                            LV.ItemsSource = advDataviewData;
                            layout.Children.Add(LV);

                        }
                        catch (Exception e)
                        {
                            var message = e.InnerException;
                            throw;
                        }

                    });
                    // Top label showing the scout's name, above the group header and the list.
                    Label add_new = new TMLabel(true);
                    add_new.FontAttributes = FontAttributes.Bold;

                    add_new.Text = pageData.pageScout.Name;

                    TMStackLayout final = new TMStackLayout(true, true);

                    final.Children.Add(add_new);
                    final.Children.Add(Header);

                    final.Children.Add(layout);
                    // Replacing Content swaps the whole page, so repeated loads do not stack
                    // controls.
                    Content = final;
                }
            }
            catch (Exception e)
            {
                var message = e.InnerException;
                // Only the exception's message is shown; the page keeps whatever Content it had
                // before.
                await DisplayAlert("Error", e.Message, "OK");
            }
        }

        void button_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new AddScoutSpecialAward(_pageData));
        }

        /// <summary>
        /// Opens the date picker for a tapped entry and records its index. The next OnAppearing
        /// then rebuilds the list and, when the index is the group's last, runs the rank checks.
        /// </summary>
        async void LV_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as NameDateData;
            // Taps on anything other than a NameDateData are ignored.
            if (item == null)
                return;
            // Only entries with a pending change (uploaded or not), or whose date reads exactly
            // "__/__/__", are editable. Other taps return before the selection is cleared, so they
            // stay highlighted.
            if (item.color == Changes.ColorNotUploaded || item.color == Changes.ColorUploaded || item.date == "__/__/__")
            {

                // Set before navigating away, because CheckAdventures reads it during the reload
                // that follows the picker.
                id = item.id;
                Changes change = new Changes();

                // The change holds everything the picker needs to save the edit: the description
                // shown to the user, the record key, the field index, the current value and the
                // scout name.
                change.Description = _title + " - " + item.name;
                change.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                change.Item = _adventure;
                change.ItemNumber = item.id.ToString();
                change.Value = item.date;
                change.ScoutName = _pageData.pageScout.Name;
                // Awaits only the push of the picker page, not the user's choice, so the next line
                // runs as soon as the picker is shown.
                await ShowPicker(change);
            }
            else
                return;
            // Clears the highlight so the same entry can be tapped again after returning.
            LV.SelectedItem = null;
        }

        /// <summary>
        /// Runs the rank checks only when the last field of the group was the last one tapped.
        /// Example: with five labels, only id 4 triggers them, and the default -1 never does.
        /// </summary>
        void CheckAdventures(int id)
        {

            // AdventureNames.Count() counts empty fields too, so the last index is the last tab
            // field, whether or not it is shown.
            if (id == AdventureNames.Count() - 1)
            {
                //Update Lion
                if (_adventure.Contains("LionCore"))
                {
                    CheckLionCore();
                }
                if (_adventure.Contains("LionElective"))
                {
                    CheckLionElective();
                }
                //Update Tiger
                if (_adventure.Contains("TigerCore"))
                {
                    CheckTigerCore();
                }
                if (_adventure.Contains("TigerElective"))
                {
                    CheckTigerElective();
                }
                //Update Wolf
                if (_adventure.Contains("WolfCore"))
                {
                    CheckWolfCore();
                }
                if (_adventure.Contains("WolfElective"))
                {
                    CheckWolfElective();
                }
                //Update Bear
                if (_adventure.Contains("BearCore"))
                {
                    CheckBearCore();
                }
                if (_adventure.Contains("BearElective"))
                {
                    CheckBearElective();
                }
                //Update Webelos
                if (_adventure.Contains("WebelosCore"))
                {
                    CheckWebelosCore();
                }
                //Update AOL
                if (_adventure.Contains("ArrowCore"))
                {
                    CheckArrowCore();
                }
                // A WebelosElective group updates two ranks. Arrow runs first and Webelos second,
                // and both read the same elective dates.
                if (_adventure.Contains("WebelosElective"))
                {
                    CheckArrowElective();
                    CheckWebelosElective();
                }

            }
        }

        /// <summary>
        /// Sets slot 0 of the Lion record to the core completion date. The date counts only when
        /// every required core item has a valid date, and it is the latest of them. A slot that
        /// does not qualify loses any pending change.
        /// </summary>
        void CheckLionCore()
        {
            var dateLabels = _pageData.pageAdvanceLabels.Lion.Split('\t');
            var dates = _pageData.pageAdv.Lion.Split('\t');
            List<string> completeDates = TELDEVIAFunctions.GetAdventureCompleteDates(_pageData.pageAdv, "LionCore");
            List<string> LionRequiredWork = _pageData.pageAdvanceLabels.LionCore.Split('\t').ToList();

            // Invalid entries are dropped before conversion. Convert.ToDateTime uses the current
            // culture, so IsDate and this parse must agree on the format.
            var coreDates = completeDates.Where(d => TELDEVIAFunctions.IsDate(d)).Select(d => Convert.ToDateTime(d));

            // Complete only when the number of valid dates equals the number of required-work
            // labels. Example: 3 labels and dates 01/05/20, blank, 02/10/20 give 2 of 3, so the
            // else branch runs.
            if (coreDates.Count() == LionRequiredWork.Count())
            {
                // The core is finished on its last adventure date. Example: 01/05/20, 03/02/20 and
                // 02/10/20 give 03/02/20.
                DateTime LionCore = coreDates.Max();

                Changes LionCoreChange = new Changes();
                LionCoreChange.Description = "Lion - " + dateLabels[0];
                LionCoreChange.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                LionCoreChange.Item = "Lion";
                LionCoreChange.ItemNumber = "0";
                LionCoreChange.Value = LionCore.ToString("MM/dd/yy");
                LionCoreChange.ScoutName = _pageData.pageScout.Name;
                // Compares text, so the stored field must be in the same MM/dd/yy form. The "/" in
                // a custom format becomes the culture's date separator. A differing value is saved
                // as a change.
                if (LionCore.ToString("MM/dd/yy") != dates[0])
                {
                    TELDEVIAFunctions.SaveChange(LionCoreChange, true);
                }
                else
                {
                    // The record already holds this date, so a pending change for the slot is
                    // redundant and is deleted.
                    Changes change = TELDEVIAFunctions.CheckChanges(LionCoreChange);
                    if (change != null)
                        App.Database.DeleteChange(change.ID);
                }
            }
            else
            {
                // Incomplete core: an empty-valued key finds any pending change for the slot and
                // removes it, so a date derived earlier does not stay after an item is cleared.
                Changes LionCoreChange = new Changes() { Description = "Lion - " + dateLabels[0], TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Lion", ItemNumber = "0", Value = "", ScoutName = _pageData.pageScout.Name };
                Changes change = TELDEVIAFunctions.CheckChanges(LionCoreChange);
                if (change != null)
                    App.Database.DeleteChange(change.ID);
            }
        }

        /// <summary>
        /// Sets slot 1 of the Lion record to the earliest valid elective date. One elective is
        /// enough; with none, any pending change for the slot is removed.
        /// </summary>
        void CheckLionElective()
        {
            var dateLabels = _pageData.pageAdvanceLabels.Lion.Split('\t');
            var dates = _pageData.pageAdv.Lion.Split('\t');
            // Unlike the core checks, this list is materialised so it can be sorted and indexed.
            var electiveDates = TELDEVIAFunctions.GetAdventureCompleteDates(_pageData.pageAdv, "LionElective").Where(d => TELDEVIAFunctions.IsDate(d)).Select(d => Convert.ToDateTime(d)).ToList();

            // Sorts ascending, so index 0 is the earliest. Example: 04/01/20 and 02/15/20 give
            // 02/15/20.
            electiveDates.Sort();

            //Elective
            if (electiveDates.Count() > 0)
            {
                DateTime LionElective = electiveDates[0];
                Changes LionElectiveChange = new Changes();
                LionElectiveChange.Description = "Lion - " + dateLabels[1];
                LionElectiveChange.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                LionElectiveChange.Item = "Lion";
                LionElectiveChange.ItemNumber = "1";
                LionElectiveChange.Value = LionElective.ToString("MM/dd/yy");
                LionElectiveChange.ScoutName = _pageData.pageScout.Name;
                // Same rule as the core: save when the text differs from the stored field,
                // otherwise delete a redundant pending change.
                if (LionElective.ToString("MM/dd/yy") != dates[1])
                {
                    TELDEVIAFunctions.SaveChange(LionElectiveChange, true);
                }
                else
                {
                    var changevalue = TELDEVIAFunctions.CheckChanges(LionElectiveChange);
                    if (changevalue != null)
                        App.Database.DeleteChange(changevalue.ID);
                }
            }
            else
            {
                Changes LionElectiveChange = new Changes() { Description = "Lion - " + dateLabels[1], TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Lion", ItemNumber = "1", Value = "", ScoutName = _pageData.pageScout.Name };
                Changes change = TELDEVIAFunctions.CheckChanges(LionElectiveChange);
                if (change != null)
                    App.Database.DeleteChange(change.ID);
            }
        }
        /// <summary>
        /// Same rule as CheckLionCore, applied to the Tiger record: the latest of all required core
        /// dates goes to slot 0.
        /// </summary>
        void CheckTigerCore()
        {
            var dateLabels = _pageData.pageAdvanceLabels.Tiger.Split('\t');
            var dates = _pageData.pageAdv.Tiger.Split('\t');
            List<string> completeDates = TELDEVIAFunctions.GetAdventureCompleteDates(_pageData.pageAdv, "TigerCore");
            List<string> TigerRequiredWork = _pageData.pageAdvanceLabels.TigerCore.Split('\t').ToList();

            var coreDates = completeDates.Where(d => TELDEVIAFunctions.IsDate(d)).Select(d => Convert.ToDateTime(d));

            if (coreDates.Count() == TigerRequiredWork.Count())
            {
                DateTime TigerCore = coreDates.Max();

                Changes TigerCoreChange = new Changes();
                TigerCoreChange.Description = "Tiger - " + dateLabels[0];
                TigerCoreChange.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                TigerCoreChange.Item = "Tiger";
                TigerCoreChange.ItemNumber = "0";
                TigerCoreChange.Value = TigerCore.ToString("MM/dd/yy");
                TigerCoreChange.ScoutName = _pageData.pageScout.Name;
                if (TigerCore.ToString("MM/dd/yy") != dates[0])
                {
                    TELDEVIAFunctions.SaveChange(TigerCoreChange, true);
                }
                else
                {
                    var changevalue = TELDEVIAFunctions.CheckChanges(TigerCoreChange);
                    if (changevalue != null)
                        App.Database.DeleteChange(changevalue.ID);
                }
            }
            else
            {
                Changes TigerCoreChange = new Changes() { Description = "Tiger - " + dateLabels[0], TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Tiger", ItemNumber = "0", Value = "", ScoutName = _pageData.pageScout.Name };
                var changevalue = TELDEVIAFunctions.CheckChanges(TigerCoreChange);
                if (changevalue != null)
                    App.Database.DeleteChange(changevalue.ID);
            }
        }

        /// <summary>
        /// Same rule as CheckLionElective, applied to the Tiger record: the earliest elective date
        /// goes to slot 1.
        /// </summary>
        void CheckTigerElective()
        {
            var dateLabels = _pageData.pageAdvanceLabels.Tiger.Split('\t');
            var dates = _pageData.pageAdv.Tiger.Split('\t');
            var electiveDates = TELDEVIAFunctions.GetAdventureCompleteDates(_pageData.pageAdv, "TigerElective").Where(d => TELDEVIAFunctions.IsDate(d)).Select(d => Convert.ToDateTime(d)).ToList();

            electiveDates.Sort();

            //Elective
            if (electiveDates.Count() > 0)
            {
                DateTime TigerElectiveDate = electiveDates[0];
                Changes TigerElectiveChange = new Changes();
                TigerElectiveChange.Description = "Tiger - " + dateLabels[1];
                TigerElectiveChange.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                TigerElectiveChange.Item = "Tiger";
                TigerElectiveChange.ItemNumber = "1";
                TigerElectiveChange.Value = TigerElectiveDate.ToString("MM/dd/yy");
                TigerElectiveChange.ScoutName = _pageData.pageScout.Name;
                if (TigerElectiveDate.ToString("MM/dd/yy") != dates[1])
                {
                    TELDEVIAFunctions.SaveChange(TigerElectiveChange, true);
                }
                else
                {
                    Changes change = TELDEVIAFunctions.CheckChanges(TigerElectiveChange);

                    if (change != null)
                        App.Database.DeleteChange(change.ID);
                }
            }
            else
            {
                Changes TigerElectiveChange = new Changes() { Description = "Tiger - " + dateLabels[1], TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Tiger", ItemNumber = "1", Value = "", ScoutName = _pageData.pageScout.Name };
                Changes change = TELDEVIAFunctions.CheckChanges(TigerElectiveChange);
                if (change != null)
                    App.Database.DeleteChange(change.ID);
            }
        }
        /// <summary>
        /// Same rule as CheckLionCore, applied to the Wolf record: the latest of all required core
        /// dates goes to slot 0.
        /// </summary>
        void CheckWolfCore()
        {
            var dateLabels = _pageData.pageAdvanceLabels.Wolf.Split('\t');
            var dates = _pageData.pageAdv.Wolf.Split('\t');
            List<string> completeDates = TELDEVIAFunctions.GetAdventureCompleteDates(_pageData.pageAdv, "WolfCore");
            List<string> WolfRequiredWork = _pageData.pageAdvanceLabels.WolfCore.Split('\t').ToList();

            var coreDates = completeDates.Where(d => TELDEVIAFunctions.IsDate(d)).Select(d => Convert.ToDateTime(d));

            if (coreDates.Count() == WolfRequiredWork.Count())
            {
                DateTime WolfCore = coreDates.Max();

                Changes WolfCoreChange = new Changes();
                WolfCoreChange.Description = "Wolf - " + dateLabels[0];
                WolfCoreChange.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                WolfCoreChange.Item = "Wolf";
                WolfCoreChange.ItemNumber = "0";
                WolfCoreChange.Value = WolfCore.ToString("MM/dd/yy");
                WolfCoreChange.ScoutName = _pageData.pageScout.Name;
                if (WolfCore.ToString("MM/dd/yy") != dates[0])
                {
                    TELDEVIAFunctions.SaveChange(WolfCoreChange, true);
                }
                else
                {
                    Changes change = TELDEVIAFunctions.CheckChanges(WolfCoreChange);
                    if (change != null)
                        App.Database.DeleteChange(change.ID);
                }
            }
            else
            {
                Changes WolfCoreChange = new Changes()
                {
                    Description = "Wolf - " + dateLabels[0],
                    TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno,
                    Item = "Wolf",
                    ItemNumber = "0",
                    Value = "",
                    ScoutName = _pageData.pageScout.Name
                };
                Changes change = TELDEVIAFunctions.CheckChanges(WolfCoreChange);
                if (change != null)
                    App.Database.DeleteChange(change.ID);
            }
        }
        /// <summary>
        /// Same rule as CheckLionElective, applied to the Wolf record: the earliest elective date
        /// goes to slot 1.
        /// </summary>
        void CheckWolfElective()
        {
            var dateLabels = _pageData.pageAdvanceLabels.Wolf.Split('\t');
            var dates = _pageData.pageAdv.Wolf.Split('\t');
            var electiveDates = TELDEVIAFunctions.GetAdventureCompleteDates(_pageData.pageAdv, "WolfElective").Where(d => TELDEVIAFunctions.IsDate(d)).Select(d => Convert.ToDateTime(d)).ToList();

            electiveDates.Sort();

            //Elective
            if (electiveDates.Count() > 0)
            {
                DateTime WolfElective = electiveDates[0];
                Changes WolfElectiveChange = new Changes();
                WolfElectiveChange.Description = "Wolf - " + dateLabels[1];
                WolfElectiveChange.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                WolfElectiveChange.Item = "Wolf";
                WolfElectiveChange.ItemNumber = "1";
                WolfElectiveChange.Value = WolfElective.ToString("MM/dd/yy");
                WolfElectiveChange.ScoutName = _pageData.pageScout.Name;
                if (WolfElective.ToString("MM/dd/yy") != dates[1])
                {
                    TELDEVIAFunctions.SaveChange(WolfElectiveChange, true);
                }
                else
                {
                    Changes change = TELDEVIAFunctions.CheckChanges(WolfElectiveChange);
                    if (change != null)
                        App.Database.DeleteChange(change.ID);
                }
            }
            else
            {
                Changes WolfElectiveChange = new Changes() { Description = "Wolf - " + dateLabels[1], TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Wolf", ItemNumber = "1", Value = "", ScoutName = _pageData.pageScout.Name };
                Changes change = TELDEVIAFunctions.CheckChanges(WolfElectiveChange);
                if (change != null)
                    App.Database.DeleteChange(change.ID);
            }
        }

        /// <summary>
        /// Same rule as CheckLionCore, applied to the Bear record: the latest of all required core
        /// dates goes to slot 0.
        /// </summary>
        void CheckBearCore()
        {
            var dateLabels = _pageData.pageAdvanceLabels.Bear.Split('\t');
            var dates = _pageData.pageAdv.Bear.Split('\t');
            List<string> completeDates = TELDEVIAFunctions.GetAdventureCompleteDates(_pageData.pageAdv, "BearCore");
            List<string> BearRequiredWork = _pageData.pageAdvanceLabels.BearCore.Split('\t').ToList();

            var coreDates = completeDates.Where(d => TELDEVIAFunctions.IsDate(d)).Select(d => Convert.ToDateTime(d));

            if (coreDates.Count() == BearRequiredWork.Count())
            {
                DateTime BearCore = coreDates.Max();

                Changes BearCoreChange = new Changes();
                BearCoreChange.Description = "Bear - " + dateLabels[0];
                BearCoreChange.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                BearCoreChange.Item = "Bear";
                BearCoreChange.ItemNumber = "0";
                BearCoreChange.Value = BearCore.ToString("MM/dd/yy");
                BearCoreChange.ScoutName = _pageData.pageScout.Name;
                if (BearCore.ToString("MM/dd/yy") != dates[0])
                {
                    TELDEVIAFunctions.SaveChange(BearCoreChange, true);
                }
                else
                {
                    Changes change = TELDEVIAFunctions.CheckChanges(BearCoreChange);
                    if (change != null)
                        App.Database.DeleteChange(change.ID);
                }
            }
            else
            {
                Changes BearCoreChange = new Changes() { Description = "Bear - " + dateLabels[0], TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Bear", ItemNumber = "0", Value = "", ScoutName = _pageData.pageScout.Name };
                Changes change = TELDEVIAFunctions.CheckChanges(BearCoreChange);
                if (change != null)
                    App.Database.DeleteChange(change.ID);
            }
        }

        /// <summary>
        /// Same rule as CheckLionElective, applied to the Bear record: the earliest elective date
        /// goes to slot 1.
        /// </summary>
        void CheckBearElective()
        {
            var dateLabels = _pageData.pageAdvanceLabels.Bear.Split('\t');
            var dates = _pageData.pageAdv.Bear.Split('\t');
            var electiveDates = TELDEVIAFunctions.GetAdventureCompleteDates(_pageData.pageAdv, "BearElective").Where(d => TELDEVIAFunctions.IsDate(d)).Select(d => Convert.ToDateTime(d)).ToList();

            electiveDates.Sort();

            //Elective
            if (electiveDates.Count() > 0)
            {
                DateTime BearElective = electiveDates[0];
                Changes BearElectiveChange = new Changes();
                BearElectiveChange.Description = "Bear - " + dateLabels[1];
                BearElectiveChange.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                BearElectiveChange.Item = "Bear";
                BearElectiveChange.ItemNumber = "1";
                BearElectiveChange.Value = BearElective.ToString("MM/dd/yy");
                BearElectiveChange.ScoutName = _pageData.pageScout.Name;
                if (BearElective.ToString("MM/dd/yy") != dates[1])
                {
                    TELDEVIAFunctions.SaveChange(BearElectiveChange, true);
                }
                else
                {
                    Changes change = TELDEVIAFunctions.CheckChanges(BearElectiveChange);
                    if (change != null)
                        App.Database.DeleteChange(change.ID);
                }
            }
            else
            {
                Changes BearElectiveChange = new Changes() { Description = "Bear - " + dateLabels[1], TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Bear", ItemNumber = "1", Value = "", ScoutName = _pageData.pageScout.Name };
                Changes change = TELDEVIAFunctions.CheckChanges(BearElectiveChange);
                if (change != null)
                    App.Database.DeleteChange(change.ID);
            }
        }

        /// <summary>
        /// Core rule of CheckLionCore applied to the Webelos record. Here the core date goes to
        /// slot 1, and its label is dateLabels[1].
        /// </summary>
        void CheckWebelosCore()
        {
            var dateLabels = _pageData.pageAdvanceLabels.Webelos.Split('\t');
            var dates = _pageData.pageAdv.Webelos.Split('\t');
            List<string> completeDates = TELDEVIAFunctions.GetAdventureCompleteDates(_pageData.pageAdv, "WebelosCore");
            List<string> WebelosRequiredWork = _pageData.pageAdvanceLabels.WebelosCore.Split('\t').ToList();

            var coreDates = completeDates.Where(d => TELDEVIAFunctions.IsDate(d)).Select(d => Convert.ToDateTime(d));

            if (coreDates.Count() == WebelosRequiredWork.Count())
            {
                DateTime WebelosCore = coreDates.Max();

                Changes WebelosCoreChange = new Changes();
                WebelosCoreChange.Description = "Webelos - " + dateLabels[1];
                WebelosCoreChange.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                WebelosCoreChange.Item = "Webelos";
                WebelosCoreChange.ItemNumber = "1";
                WebelosCoreChange.Value = WebelosCore.ToString("MM/dd/yy");
                WebelosCoreChange.ScoutName = _pageData.pageScout.Name;
                if (WebelosCore.ToString("MM/dd/yy") != dates[1])
                {
                    TELDEVIAFunctions.SaveChange(WebelosCoreChange, true);
                }
                else
                {
                    Changes change = TELDEVIAFunctions.CheckChanges(WebelosCoreChange);
                    if (change != null)
                        App.Database.DeleteChange(change.ID);
                }
            }
            else
            {
                Changes WebelosCoreChange = new Changes() { Description = "Webelos - " + dateLabels[1], TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Webelos", ItemNumber = "1", Value = "", ScoutName = _pageData.pageScout.Name };
                Changes change = TELDEVIAFunctions.CheckChanges(WebelosCoreChange);
                if (change != null)
                    App.Database.DeleteChange(change.ID);
            }
        }

        /// <summary>
        /// Sets Webelos slot 2 to the earliest elective date. When SkipWebelos is "yes" or holds a
        /// date, it returns without saving or deleting anything for that slot.
        /// </summary>
        void CheckWebelosElective()
        {
            var dateLabels = _pageData.pageAdvanceLabels.Webelos.Split('\t');
            var dates = _pageData.pageAdv.Webelos.Split('\t');

            var electiveDates = TELDEVIAFunctions.GetAdventureCompleteDates(_pageData.pageAdv, "WebelosElective").Where(d => TELDEVIAFunctions.IsDate(d)).Select(d => Convert.ToDateTime(d)).ToList();
            electiveDates.Sort();
            // A null SkipWebelos is treated as "no", so the comparison and IsDate below never see
            // null.
            string SkipWebelos = "no";
            if (_pageData.pageAdv.SkipWebelos != null)
                SkipWebelos = _pageData.pageAdv.SkipWebelos;


            // The skip test is the same as in CheckArrowElective. Together they decide whether the
            // earliest elective date goes to Webelos or to Arrow.
            if (SkipWebelos == "yes" || TELDEVIAFunctions.IsDate(SkipWebelos))
            {
                return;
            }
            //Elective
            if (electiveDates.Count() > 0)
            {
                DateTime WebelosElective = electiveDates[0];
                Changes WebelosElectiveChange = new Changes();
                WebelosElectiveChange.Description = "Webelos - " + dateLabels[2];
                WebelosElectiveChange.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                WebelosElectiveChange.Item = "Webelos";
                WebelosElectiveChange.ItemNumber = "2";
                WebelosElectiveChange.Value = WebelosElective.ToString("MM/dd/yy");
                WebelosElectiveChange.ScoutName = _pageData.pageScout.Name;
                if (WebelosElective.ToString("MM/dd/yy") != dates[2])
                {
                    TELDEVIAFunctions.SaveChange(WebelosElectiveChange, true);
                }
                else
                {
                    Changes change = TELDEVIAFunctions.CheckChanges(WebelosElectiveChange);
                    if (change != null)
                        App.Database.DeleteChange(change.ID);
                }
            }
            else
            {
                Changes WebelosElectiveChange = new Changes() { Description = "Webelos - " + dateLabels[2], TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Webelos", ItemNumber = "2", Value = "", ScoutName = _pageData.pageScout.Name };
                Changes change = TELDEVIAFunctions.CheckChanges(WebelosElectiveChange);
                if (change != null)
                    App.Database.DeleteChange(change.ID);
            }
        }

        /// <summary>
        /// Core rule of CheckLionCore applied to the Arrow record. It uses the ArrowCore
        /// requirements and puts the latest date in slot 1.
        /// </summary>
        void CheckArrowCore()
        {
            var dateLabels = _pageData.pageAdvanceLabels.Arrow.Split('\t');
            var dates = _pageData.pageAdv.Arrow.Split('\t');
            List<string> completeDates = TELDEVIAFunctions.GetAdventureCompleteDates(_pageData.pageAdv, "ArrowCore");
            List<string> ArrowCoreRequiredWork = _pageData.pageAdvanceLabels.ArrowCore.Split('\t').ToList();

            var coreDates = completeDates.Where(d => TELDEVIAFunctions.IsDate(d)).Select(d => Convert.ToDateTime(d));

            if (coreDates.Count() == ArrowCoreRequiredWork.Count())
            {
                DateTime ArrowCore = coreDates.Max();

                Changes ArrowCoreChange = new Changes();
                ArrowCoreChange.Description = "Arrow - " + dateLabels[1];
                ArrowCoreChange.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                ArrowCoreChange.Item = "Arrow";
                ArrowCoreChange.ItemNumber = "1";
                ArrowCoreChange.Value = ArrowCore.ToString("MM/dd/yy");
                ArrowCoreChange.ScoutName = _pageData.pageScout.Name;
                if (ArrowCore.ToString("MM/dd/yy") != dates[1])
                {
                    TELDEVIAFunctions.SaveChange(ArrowCoreChange, true);
                }
                else
                {
                    Changes change = TELDEVIAFunctions.CheckChanges(ArrowCoreChange);
                    if (change != null)
                        App.Database.DeleteChange(change.ID);
                }
            }
            else
            {
                Changes ArrowCoreChange = new Changes() { Description = "Arrow - " + dateLabels[1], TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Arrow", ItemNumber = "1", Value = "", ScoutName = _pageData.pageScout.Name };
                Changes change = TELDEVIAFunctions.CheckChanges(ArrowCoreChange);
                if (change != null)
                    App.Database.DeleteChange(change.ID);
            }
        }

        /// <summary>
        /// Sets Arrow slot 2 from the Webelos elective dates. Which date is used depends on whether
        /// Webelos is skipped, so the two ranks never take the same elective date from the sorted
        /// list.
        /// </summary>
        void CheckArrowElective()
        {
            var dateLabels = _pageData.pageAdvanceLabels.Arrow.Split('\t');
            var dates = _pageData.pageAdv.Arrow.Split('\t');
            // Reads the Webelos elective dates, not Arrow ones, sorted ascending so positions
            // match those used by CheckWebelosElective.
            var electiveDates = TELDEVIAFunctions.GetAdventureCompleteDates(_pageData.pageAdv, "WebelosElective").Where(d => TELDEVIAFunctions.IsDate(d)).Select(d => Convert.ToDateTime(d)).ToList();
            electiveDates.Sort();
            string SkipWebelos = "no";
            if (_pageData.pageAdv.SkipWebelos != null)
                SkipWebelos = _pageData.pageAdv.SkipWebelos;

            // When Webelos is skipped, CheckWebelosElective takes no date, so Arrow gets the
            // earliest one.
            if (SkipWebelos == "yes" || TELDEVIAFunctions.IsDate(SkipWebelos))
            {
                //Arrow is point 0 in Webelos Range
                if (electiveDates.Count() > 0)
                {
                    DateTime AOLa = electiveDates[0];
                    Changes AOLaChange = new Changes();
                    AOLaChange.Description = "Arrow - " + dateLabels[2];
                    AOLaChange.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                    AOLaChange.Item = "Arrow";
                    AOLaChange.ItemNumber = "2";
                    AOLaChange.Value = AOLa.ToString("MM/dd/yy");
                    AOLaChange.ScoutName = _pageData.pageScout.Name;
                    if (AOLa.ToString("MM/dd/yy") != dates[2])
                    {
                        TELDEVIAFunctions.SaveChange(AOLaChange, true);
                    }
                    else
                    {
                        Changes change = TELDEVIAFunctions.CheckChanges(AOLaChange);
                        if (change != null)
                            App.Database.DeleteChange(change.ID);
                    }
                }
                else
                {
                    Changes AOLaChange = new Changes() { Description = "Arrow - " + dateLabels[2], TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Arrow", ItemNumber = "2", Value = "", ScoutName = _pageData.pageScout.Name };
                    Changes change = TELDEVIAFunctions.CheckChanges(AOLaChange);
                    if (change != null)
                        App.Database.DeleteChange(change.ID);
                }
            }
            else
            {
                // When Webelos is not skipped, its slot takes index 0, so Arrow needs a second
                // date. Example: 04/01, 02/15 and 03/10 sort to 02/15 (Webelos) and 03/10 (Arrow).
                if (electiveDates.Count() > 1)
                {
                    DateTime AOLa = electiveDates[1];
                    Changes AOLaChange = new Changes();
                    AOLaChange.Description = "Arrow - " + dateLabels[2];
                    AOLaChange.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
                    AOLaChange.Item = "Arrow";
                    AOLaChange.ItemNumber = "2";
                    AOLaChange.Value = AOLa.ToString("MM/dd/yy");
                    AOLaChange.ScoutName = _pageData.pageScout.Name;
                    if (AOLa.ToString("MM/dd/yy") != dates[2])
                    {
                        TELDEVIAFunctions.SaveChange(AOLaChange, true);
                    }
                    else
                    {
                        Changes change = TELDEVIAFunctions.CheckChanges(AOLaChange);
                        if (change != null)
                            App.Database.DeleteChange(change.ID);
                    }
                }
                else
                {
                    // Fewer than two elective dates: any pending change for Arrow slot 2 is
                    // removed.
                    Changes AOLaChange = new Changes() { Description = "Arrow - " + dateLabels[2], TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Arrow", ItemNumber = "2", Value = "", ScoutName = _pageData.pageScout.Name };
                    Changes change = TELDEVIAFunctions.CheckChanges(AOLaChange);
                    if (change != null)
                        App.Database.DeleteChange(change.ID);
                }
            }
        }
        /// <summary>
        /// Pushes the date picker for the change; the await finishes once the page is on the stack,
        /// not when the picker closes.
        /// </summary>
        public async System.Threading.Tasks.Task ShowPicker(Changes change)
        {
            await Navigation.PushAsync(new datepicker(change));
        }

    }
}
