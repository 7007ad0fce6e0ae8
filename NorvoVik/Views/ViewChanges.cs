/*
 * Builds a page listing stored Changes records grouped under each distinct ScoutName. Each group
 * opens with a header row followed by its changes, coloured by upload state. LoadData rebuilds the
 * whole page, list and buttons included, and both button handlers call it again after deleting, so
 * the screen reflects the table after each deletion. Header rows carry id -1, which the clear
 * handler uses to ignore them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;

using NorvoVik.Models;
using NorvoVik.Formats;
using NorvoVik.ViewCells;

namespace NorvoVik.Views
{
    public class ViewChanges : TMContentPage
    {
        /// <summary>
        /// Replaced on every LoadData; clear_Clicked reads the selection from whichever list is
        /// current.
        /// </summary>
        private MenuListView lv;

        /// <summary>
        /// Has no await, so it runs to completion before LoadData starts.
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

        public ViewChanges() : base(true)
        {
            LoadToolBar();
            LoadData();
        }

        private void LoadData()
        {
            try
            {
                TMHeader header = new TMHeader(true);
                header.Text = "Changes";

                TMLabel colorred = new TMLabel(true);
                colorred.TextColor = Changes.ColorUploaded;
                colorred.Text = "Red = Uploaded Waiting For Approval";

                TMLabel colorgreen = new TMLabel(true);
                colorgreen.TextColor = Changes.ColorNotUploaded;
                colorgreen.Text = "Green = Changed Waiting For Sync/Upload";

                SQLite.SQLiteConnection conn = DependencyService.Get<ISQLite>().GetConnection();
                List<Changes> changelist = App.Database.GetChanges().ToList<Changes>();

                var names = new List<ChangesCellData>();

                // Collects distinct ScoutName values by linear scan, then sorts them. For names B,
                // A, B the list becomes B, A and then A, B.
                List<string> scoutnames = new List<string>();
                for (int ctr = 0; ctr < changelist.Count; ctr++)
                {
                    bool isin = false;
                    for (int ctr2=0; ctr2<scoutnames.Count; ctr2++)
                    {
                        if (changelist[ctr].ScoutName == scoutnames[ctr2])
                        {
                            isin = true;break;
                        }

                    }
                    if (isin == false)
                    {
                        scoutnames.Add(changelist[ctr].ScoutName);
                    }
                }
                scoutnames.Sort();

                for (int ctr = 0; ctr < scoutnames.Count;ctr++)
                {
                    ChangesCellData scoutRow = new ChangesCellData();
                    scoutRow.name = "---" + scoutnames[ctr];
                    // id -1 marks a header row that has no Changes record behind it.
                    scoutRow.id = -1;
                    // The five-digit index keeps groups in sorted name order after names.Sort. The
                    // header's 0 after it sorts ahead of change rows whose descriptions start with
                    // a letter. For index 2 and name Smith this gives 000020---Smith.
                    scoutRow.SortString = ctr.ToString("00000") + "0" + scoutRow.name;
                    names.Add(scoutRow);
                    for (int ctr2=0; ctr2 < changelist.Count; ctr2++)
                    {
                        if (scoutnames[ctr] == changelist[ctr2].ScoutName)
                        {
                            ChangesCellData changeRow = new ChangesCellData();
                            changeRow.id = changelist[ctr2].ID;
                            changeRow.name = changelist[ctr2].Description;
                            
                            changeRow.date = changelist[ctr2].Value;
                            // A value of true in any letter case is shown as Complete.
                            if (changeRow.date.ToUpper() == "TRUE")
                            {
                                changeRow.date = "Complete";
                            }
                            // The 1 or 0 between name and date puts a pending change ahead of an
                            // uploaded one with the same description, for example
                            // 00001Knots0Complete before 00001Knots1Complete.
                            if (changelist[ctr2].Uploaded == true)
                            {
                                changeRow.SortString = ctr.ToString("00000") + changeRow.name + "1" + changeRow.date;
                                changeRow.color = Changes.ColorUploaded;
                            }
                            else
                            {
                                changeRow.SortString = ctr.ToString("00000") + changeRow.name + "0" + changeRow.date;
                                changeRow.color = Changes.ColorNotUploaded;
                            }
                            
                            names.Add(changeRow);
                        }
                    }

                }
                // Sort relies on ChangesCellData.CompareTo, so every row needs a SortString, which
                // both loops set.
                names.Sort();


                lv = new MenuListView();
                // ChangesCell also binds font, which stays at its default here since no row sets
                // it.
                var cell = new DataTemplate(typeof(ViewCells.ChangesCell));
                lv.ItemTemplate = cell;
                lv.HasUnevenRows = true;
                lv.BackgroundColor = Color.White;
                lv.VerticalOptions = LayoutOptions.FillAndExpand;
                lv.HorizontalOptions = LayoutOptions.Start;
                lv.ItemsSource = names;

                TMButton btnclear = new TMButton();
                btnclear.Text = "Clear Selected";
                btnclear.Clicked += new EventHandler(clear_Clicked);
                TMButton btnclearall = new TMButton();
                btnclearall.Text = "Clear All Changes";
                btnclearall.Clicked += new EventHandler(clearall_Clicked);
                TMStackLayout sl = new TMStackLayout(true,true);
                sl.Children.Add(header);
                sl.Children.Add(colorgreen);
                sl.Children.Add(colorred);
                sl.Children.Add(lv);
                sl.Children.Add(btnclear);
                sl.Children.Add(btnclearall);

                // Replacing Content discards the old list and buttons, so their handlers go with
                // them and are wired fresh on each rebuild.
                Content = sl;
            }
            catch (Exception e)
            {
                // Any failure while building the page is shown as an alert. The alert is not
                // awaited, so LoadData returns at once.
                String testwhat = e.Message;
                DisplayAlert("Error", testwhat, "OK");
            }

        }


        /// <summary>
        /// Returns at most the first maxLength characters, treating a negative length as positive;
        /// null or empty input is returned unchanged. Left of abcdef with -3 gives abc.
        /// </summary>
        string Left(string value, int maxLength)
        {
            //Check if the value is valid
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            maxLength = Math.Abs(maxLength);
            if (value.Length > maxLength)
            {
                //Make the string no longer than the max length
                value = value.Substring(0, maxLength);
            }

            //Return the string
            return value;
        }

        private async void clearall_Clicked(object sender, EventArgs e)
        {

            var doit = await DisplayAlert("Clear all Changes?", "All changes that have not yet been uploaded will be cleared.", "Yes", "No");
            if (doit)
            {
                SQLite.SQLiteConnection conn = DependencyService.Get<ISQLite>().GetConnection();
                // Dropping and recreating the table removes every Changes row, uploaded or not.
                conn.DropTable<Models.Changes>();
                conn.CreateTable<Models.Changes>();
            }
            // Runs whether or not the user confirmed, so the page is rebuilt either way.
            LoadData();

        }

        private async void clear_Clicked(object sender, EventArgs e)
        {
            if (lv.SelectedItem == null)
            {

                await DisplayAlert("Select Change", "Please select a change to clear", "OK");
            }
            else
            {
                ChangesCellData selRow = lv.SelectedItem as ChangesCellData;
                // Header rows have no record to delete, so the handler returns without reloading.
                if (selRow.id == -1)
                {
                    return;
                }
                // Deletes by the Changes record ID copied into the row, and the reload that
                // follows drops it from the list.
                App.Database.DeleteChange(selRow.id);
            }
            LoadData();
        }
    }
}
