/*
 * Lets the user pick member email recipients from the local database, put each one under To, CC or
 * BCC, and pass the three address lists to an email call. The constructor fills the group picker
 * first. LoadPage then creates the selection lists, the list view and the layout, and calls
 * LoadList, which rebuilds the rows for the chosen group and colors them from the three selection
 * lists. Tapping a row moves that member between the lists, based on whichever of the To, CC or
 * BCC buttons shows the checked image. The row color records the member's place: black is none,
 * blue is To, green is CC and red is BCC. Compose joins each list's addresses, splits them back
 * into arrays and passes them on.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorvoVik.Models;
using NorvoVik.Formats;
using NorvoVik.ViewCells;
using Acr.UserDialogs;

namespace NorvoVik
{
    public class BulkEmail : TMContentPage
    {
        /// <summary>
        /// Shows the sum of the three selection lists; it is updated after each tap and reset by
        /// the clear action.
        /// </summary>
        TMLabel selectedCount;
        /// <summary>
        /// Members picked for To. The list is kept across group changes so LoadList can recolor
        /// rows, and it is searched by Recno because each load creates new row objects.
        /// </summary>
        List<MultiSelectData> selectedTo;
        /// <summary>
        /// Members picked for CC, kept and matched the same way as selectedTo.
        /// </summary>
        List<MultiSelectData> selectedCc;
        /// <summary>
        /// Members picked for BCC, kept and matched the same way as selectedTo.
        /// </summary>
        List<MultiSelectData> selectedBcc;
        /// <summary>
        /// The member list. Each LoadList replaces its ItemsSource, and its ItemTapped handler
        /// drives all selection changes.
        /// </summary>
        TMMultiSelectList LV;
        /// <summary>
        /// Group chooser; the text of its selected item decides which members LoadList shows.
        /// </summary>
        Picker PickerMembers;
        /// <summary>
        /// Mode buttons. After the first setup and after any click, exactly one of them shows
        /// "checked.png", and the tap handler reads these images to pick the target list.
        /// </summary>
        TMCheckButton to, cc, bcc;
        TMHeader Header;

        public BulkEmail() : base(true)
        {
            LoadToolBar();
            Title = "Email";

            // Selected recipients label
            selectedCount = new TMLabel(true);
            selectedCount.Text = "Recipients Selected: 0";

            // Picker - Dropdown for the different groups of members
            PickerMembers = new TMPicker();
            PickerMembers.Title = "Members";
            PickerMembers.VerticalOptions = LayoutOptions.CenterAndExpand;

            // Load the Picker with Items and load the initial list
            LoadPicker();
            // LoadPicker must run before LoadPage, because LoadList, called from LoadPage, indexes
            // the picker's Items at SelectedIndex, which is valid only after the picker is filled
            // and set to 0.
            LoadPage();
        }

        /// <summary>
        /// Adds Delete before Home, so that is their order in ToolbarItems.
        /// </summary>
        private async void LoadToolBar()
        {
            var homeButton = new ToolbarItem { Icon = "home.png", Name = "Home", Command = new Command(goHome) };
            var deleteButton = new ToolbarItem { Icon = "delete.png", Name = "Delete", Command = new Command(deleteact) };
            ToolbarItems.Add(deleteButton);
            ToolbarItems.Add(homeButton);
        }

        private async void goHome()
        {
            // Returns to the first page of the navigation stack, leaving this page.
            await Navigation.PopToRootAsync();
        }

        private async void deleteact()
        {
            // Asks before clearing, because the clear drops every pick across all groups, not only
            // the rows shown now.
            bool answer = await DisplayAlert("Clear Selection?", "Are you sure you want to clear your selection?", "Yes", "No");
            if (answer)
            {
                // Emptying the three lists and then calling LoadList turns every visible row black
                // again, since LoadList colors rows only from these lists.
                selectedTo.Clear();
                selectedBcc.Clear();
                selectedCc.Clear();
                selectedCount.Text = "Recipients Selected: 0";
                LoadList();
            }
        }

        private async void LoadPage()
        {
            // Disposing the loading dialog at the end of the using block closes it, which also
            // happens after the catch branch's alert is dismissed.
            using (UserDialogs.Instance.Loading("Loading"))
            {
                try
                {
                    // Stack layout
                    StackLayout layout = new TMStackLayout(true, true);

                    // The three lists must exist before LoadList runs below, because LoadList
                    // searches them to color each row.
                    selectedTo = new List<MultiSelectData>();
                    selectedCc = new List<MultiSelectData>();
                    selectedBcc = new List<MultiSelectData>();

                    // Multi-Select List View
                    LV = new TMMultiSelectList();

                    // Load the Initial List
                    LoadList();

                    //--------------------------
                    // Grid for bottom
                    //--------------------------
                    Grid grid = new Grid
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        RowDefinitions = 
                        {   new RowDefinition { Height = GridLength.Auto}},
                        ColumnDefinitions = 
                        {   new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) }}
                    };

                    // Selected recipients count (Top Grid)
                    grid.Children.Add(selectedCount, 0, 0);
                    selectedCount.VerticalOptions = LayoutOptions.Center;

                    // Compose message
                    TMButton buttonCompose = new TMButton();
                    buttonCompose.Text = "Compose msg";
                    buttonCompose.Clicked += buttonCompose_Clicked;
                    // Column 1 of two equal .5-star columns, so the compose button takes the right
                    // half and the count takes the left.
                    grid.Children.Add(buttonCompose, 1, 0);

                    //--------------------------------------------
                    // Clicking List Items within the Multi-Select
                    //--------------------------------------------
                    LV.ItemTapped += async (sender, args) =>
                    {
                        // Tapped items are expected to be MultiSelectData rows; any other item
                        // casts to null and the tap is ignored.
                        MultiSelectData thisItem = args.Item as MultiSelectData;

                        // The target list is the first of To, CC and BCC whose image is checked.
                        // Tapping a black row adds it to the target. Tapping a row already in the
                        // target's color turns it black and removes it. Tapping a row of another
                        // color moves it: it is removed from its old list by Recno and appended to
                        // the target. Example in To mode: a red row is taken out of selectedBcc,
                        // turned blue and added to selectedTo.
                        if (thisItem != null)
                        {
                            //-----To-----
                            if ((string)to.Image == "checked.png")
                            {
                                // Black Already
                                if (thisItem.Color == Color.Black)
                                {
                                    thisItem.Color = Color.Blue;
                                    // Any entry with the same Recno is removed before adding, so
                                    // each member keeps one entry even if the list still holds an
                                    // object with that Recno from an earlier load.
                                    int index = selectedTo.FindIndex(m => m.Recno == thisItem.Recno);
                                    if (index != -1) selectedTo.Remove(selectedTo[index]);
                                    selectedTo.Add(thisItem);
                                }
                                else if (thisItem.Color == Color.Blue)
                                {
                                    thisItem.Color = Color.Black;
                                    int index = selectedTo.FindIndex(m => m.Recno == thisItem.Recno);
                                    // A second tap in the same mode deselects the member.
                                    if (index != -1) selectedTo.Remove(selectedTo[index]);
                                }

                                else if (thisItem.Color == Color.Red)
                                {
                                    // The member moves from BCC to To.
                                    thisItem.Color = Color.Blue;
                                    int index = selectedBcc.FindIndex(m => m.Recno == thisItem.Recno);
                                    if (index != -1) selectedBcc.Remove(selectedBcc[index]);
                                    selectedTo.Add(thisItem);
                                }

                                else if (thisItem.Color == Color.Green)
                                {
                                    // The member moves from CC to To.
                                    thisItem.Color = Color.Blue;
                                    int index = selectedCc.FindIndex(m => m.Recno == thisItem.Recno);
                                    if (index != -1) selectedCc.Remove(selectedCc[index]);
                                    selectedTo.Add(thisItem);
                                }
                            }

                            //-----CC-----
                            else if ((string)cc.Image == "checked.png")
                            {
                                // Black Already
                                if (thisItem.Color == Color.Black)
                                {
                                    // The CC branch follows the same pattern with green as the
                                    // target color.
                                    thisItem.Color = Color.Green;
                                    int index = selectedCc.FindIndex(m => m.Recno == thisItem.Recno);
                                    if (index != -1) selectedCc.Remove(selectedCc[index]);
                                    selectedCc.Add(thisItem);
                                }
                                else if (thisItem.Color == Color.Green)
                                {
                                    thisItem.Color = Color.Black;
                                    int index = selectedCc.FindIndex(m => m.Recno == thisItem.Recno);
                                    if (index != -1) selectedCc.Remove(selectedCc[index]);
                                }

                                else if (thisItem.Color == Color.Red)
                                {
                                    // The member moves from BCC to CC.
                                    thisItem.Color = Color.Green;
                                    int index = selectedBcc.FindIndex(m => m.Recno == thisItem.Recno);
                                    if (index != -1) selectedBcc.Remove(selectedBcc[index]);
                                    selectedCc.Add(thisItem);
                                }

                                else if (thisItem.Color == Color.Blue)
                                {
                                    // The member moves from To to CC.
                                    thisItem.Color = Color.Green;
                                    int index = selectedTo.FindIndex(m => m.Recno == thisItem.Recno);
                                    if (index != -1) selectedTo.Remove(selectedTo[index]);
                                    selectedCc.Add(thisItem);
                                }
                            }

                            //-----BCC-----
                            else if ((string)bcc.Image == "checked.png")
                            {
                                // Black Already
                                if (thisItem.Color == Color.Black)
                                {
                                    // The BCC branch follows the same pattern with red as the
                                    // target color.
                                    thisItem.Color = Color.Red;
                                    int index = selectedBcc.FindIndex(m => m.Recno == thisItem.Recno);
                                    if (index != -1) selectedBcc.Remove(selectedBcc[index]);
                                    selectedBcc.Add(thisItem);
                                }
                                else if (thisItem.Color == Color.Red)
                                {
                                    thisItem.Color = Color.Black;
                                    int index = selectedBcc.FindIndex(m => m.Recno == thisItem.Recno);
                                    if (index != -1) selectedBcc.Remove(selectedBcc[index]);
                                }

                                else if (thisItem.Color == Color.Green)
                                {

                                    // The member moves from CC to BCC.
                                    thisItem.Color = Color.Red;
                                    int index = selectedCc.FindIndex(m => m.Recno == thisItem.Recno);
                                    if (index != -1) selectedCc.Remove(selectedCc[index]);
                                    selectedBcc.Add(thisItem);
                                }

                                else if (thisItem.Color == Color.Blue)
                                {
                                    // The member moves from To to BCC.
                                    thisItem.Color = Color.Red;
                                    int index = selectedTo.FindIndex(m => m.Recno == thisItem.Recno);
                                    if (index != -1) selectedTo.Remove(selectedTo[index]);
                                    selectedBcc.Add(thisItem);
                                }
                            }

                            // Adds the three list counts; for example, 2 in To, 1 in CC and 0 in
                            // BCC shows "Recipients Selected: 3".
                            selectedCount.Text = "Recipients Selected: " + (selectedTo.Count() + selectedBcc.Count() + selectedCc.Count()).ToString();

                            // Clearing the selection removes the platform highlight, which leaves
                            // the row color as the only mark.
                            LV.SelectedItem = null;
                        }
                    };


                    // Three .5-star columns each get a third of the width, one per mode button,
                    // and zero spacing places them edge to edge.
                    Grid grid1 = new Grid
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        RowDefinitions = 
                        {   new RowDefinition { Height = GridLength.Auto}},
                        ColumnDefinitions = 
                        {   new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) }},
                        ColumnSpacing = 0
                    };

                    to = new TMCheckButton();
                    cc = new TMCheckButton();
                    bcc = new TMCheckButton();

                    to.Clicked += to_Clicked;
                    cc.Clicked += cc_Clicked;
                    bcc.Clicked += bcc_Clicked;

                    to.Text = "To";
                    // To starts checked, so taps add to To until another mode is picked; each
                    // button's text color matches the row color the tap handler assigns for it.
                    to.Image = "checked.png";
                    to.TextColor = Color.Blue;
                    
                    cc.Text = "CC";
                    cc.Image = "unchecked.png";
                    cc.TextColor = Color.Green;
                    
                    bcc.Text = "BCC";
                    bcc.Image = "unchecked.png";
                    bcc.TextColor = Color.Red;

                    grid1.Children.Add(to, 0, 0);
                    grid1.Children.Add(cc, 1, 0);
                    grid1.Children.Add(bcc, 2, 0);

                    grid1.Padding = new Thickness(0, 0, 0, 0);
                    grid.Padding = new Thickness(0, 0, 0, 0);

                    // Both grids are fixed at a height of 70.
                    grid1.HeightRequest = 70;
                    grid.HeightRequest = 70;

                    // Add this sort of in the middle
                    layout.Children.Add(LV);

                    // From the top, the page shows the count and compose button, then the three
                    // mode buttons, then the picker, and last the member list in its own layout.
                    TMStackLayout bottomgrid = new TMStackLayout(true, true);
                    bottomgrid.Children.Add(grid);
                    bottomgrid.Children.Add(grid1);
                    bottomgrid.Children.Add(PickerMembers);

                    bottomgrid.Children.Add(layout);

                    //Return the Final Stack Layout with grid that houses the entire page
                    Content = bottomgrid;

                }
                catch (Exception ex)
                {
                    string strmessage = ex.InnerException + "";
                    // Content is assigned only at the end of the try block, so an error while
                    // building leaves the page content unset and reports only the message.
                    await DisplayAlert("Error", ex.Message, "OK");
                }
            }
        }

        /// <summary>
        /// Each mode handler checks its own button and unchecks the other two. Rows already colored
        /// keep their list; only later taps use the new mode.
        /// </summary>
        void to_Clicked(object sender, EventArgs e)
        {
            //Selected to
            to.Image = "checked.png";

            //Turn rest to unchecked
            bcc.Image = "unchecked.png";
            cc.Image = "unchecked.png";
        }

        void cc_Clicked(object sender, EventArgs e)
        {
            //Selected cc
            cc.Image = "checked.png";

            //Turn rest to unchecked
            bcc.Image = "unchecked.png";
            to.Image = "unchecked.png";
        }

        void bcc_Clicked(object sender, EventArgs e)
        {
            //Selected bcc
            bcc.Image = "checked.png";

            //Turn rest to unchecked
            cc.Image = "unchecked.png";
            to.Image = "unchecked.png";
        }

        // Compose Email
        void buttonCompose_Clicked(object sender, EventArgs e)
        {
            // Stops when nobody is selected. The alert is not awaited, so the method returns
            // immediately.
            if (selectedTo.Count == 0 && selectedCc.Count == 0 && selectedBcc.Count == 0)
            {
                DisplayAlert("Text Msg", "Please select your recipients.", "OK");
                return;
            }

            ////EXAMPLE INPUT
            //To: example@example.com;example2@example.com
            //CC: example3@example.com;example4@example.com
            //BCC: example5@example.com;example6@example.com

            string seperator = ";";
            // Builds a ";"-joined string in list order with no leading separator; for example,
            // addresses a and b give "a;b".
            string toString = "";
            for (int i = 0; i < selectedTo.Count; i++)
            {
                if (i == 0) toString = selectedTo[i].Other;
                else toString = toString + seperator + selectedTo[i].Other;
            }

            // CC addresses are joined the same way.
            string ccString = "";
            for (int i = 0; i < selectedCc.Count; i++)
            {
                if (i == 0) ccString = selectedCc[i].Other;
                else ccString = ccString + seperator + selectedCc[i].Other;
            }

            // BCC addresses are joined the same way.
            string bccString = "";
            for (int i = 0; i < selectedBcc.Count; i++)
            {
                if (i == 0) bccString = selectedBcc[i].Other;
                else bccString = bccString + seperator + selectedBcc[i].Other;
            }
            try
            {
                // Each joined string is split back on ';' into an array, so an empty group becomes
                // a one-element array that holds an empty string, not an empty array. Any
                // exception from the call is shown in an alert.
                TELDEVIAFunctions.Email("", "", true, toString.Split(';'), ccString.Split(';'), bccString.Split(';'), null);
            }
            catch (Exception ex)
            {
                DisplayAlert("Important", ex.Message, "OK");
            }
        }


        //-------------------
        //Picker - Search
        //-------------------
        void PickerMembers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Switching groups only rebuilds the rows; selections made under other groups stay in
            // the three lists and are still counted.
            LoadList();
        }

        //--------------------------
        // Load the Picker with Items
        //--------------------------
        void LoadPicker()
        {
            List<string> PickerList = new List<string>();
            // Patrol names are the distinct Filter values of scout members, so each patrol gets
            // one "Scouts - " entry and one "Parents - " entry.
            List<Members> scouts = App.Database.GetMembers().Where(m => m.Type == "scout").ToList();

            List<string> Patrols = new List<string>();

            // for the specific patrols
            PickerList.Add("All Scouts");
            foreach (Members m1 in scouts) Patrols.Add(m1.Filter);
            Patrols = Patrols.Distinct().ToList();
            foreach (string patrol in Patrols)
            {
                PickerList.Add("Scouts - " + patrol);
            }
            // for the specific patrols
            PickerList.Add("All Parents");
            foreach (string patrol in Patrols)
            {
                PickerList.Add("Parents - " + patrol);
            }

            PickerList.Add("All Adults");

            // Sorting puts the "All" entries first, in the order "All Adults", "All Parents", "All
            // Scouts", followed by the "Parents - " and "Scouts - " entries, so index 0, the first
            // group shown, is all adults.
            PickerList.Sort();

            foreach (string p in PickerList) PickerMembers.Items.Add(p);
            PickerMembers.SelectedIndex = 0;
            // The handler is attached after SelectedIndex is set to 0, so that first selection
            // does not call LoadList before LoadPage has created the selection lists and the list
            // view.
            PickerMembers.SelectedIndexChanged += PickerMembers_SelectedIndexChanged;

        }

        void LoadList()
        {
            try
            {
                // Get possible emails
                List<Members> parents = App.Database.GetMembers().Where(m => m.Type == "parent").ToList();
                List<Members> scouts = App.Database.GetMembers().Where(m => m.Type == "scout").ToList();
                List<Members> adults = App.Database.GetMembers().Where(m => m.Type == "adult").ToList();

                ObservableCollection<MultiSelectData> LVD = new ObservableCollection<MultiSelectData>();


                LVD.Clear();
                // For all scouts
                if (PickerMembers.Items[PickerMembers.SelectedIndex] == "All Scouts")
                {
                    // In every branch, members with no Email1 are skipped, and Id counts up from 0
                    // on each load.
                    int id = 0;
                    foreach (Members m in scouts)
                    {
                        if (!string.IsNullOrEmpty(m.Email1))
                        {
                            MultiSelectData d = new MultiSelectData();
                            d.Id = id++;
                            d.Recno = m.TELDEVIARecno;
                            d.Other = m.Email1;
                            d.Name = m.Name;
                            d.Color = Color.Black;

                            LVD.Add(d);
                        }
                    }
                }
                // For specific patrols
                else if (PickerMembers.Items[PickerMembers.SelectedIndex].Contains("Scouts - "))
                {
                    // Removing the prefix leaves the patrol name, for example "Scouts - Eagle"
                    // gives "Eagle", which is then compared with each scout's Filter.
                    string patrol = PickerMembers.Items[PickerMembers.SelectedIndex].Replace("Scouts - ", "");
                    int id = 0;
                    foreach (Members m in scouts.Where(s => s.Filter == patrol).ToList())
                    {
                        if (!string.IsNullOrEmpty(m.Email1))
                        {
                            MultiSelectData d = new MultiSelectData();
                            d.Id = id++;
                            d.Recno = m.TELDEVIARecno;
                            d.Other = m.Email1;
                            d.Name = m.Name;
                            d.Color = Color.Black;
                            LVD.Add(d);
                        }
                    }

                }
                // For parents
                else if (PickerMembers.Items[PickerMembers.SelectedIndex] == "All Parents")
                {
                    int id = 0;
                    foreach (Members m in parents)
                    {
                        if (!string.IsNullOrEmpty(m.Email1))
                        {
                            MultiSelectData Listitem = new MultiSelectData();
                            Listitem.Id = id++;
                            Listitem.Recno = m.TELDEVIARecno;
                            Listitem.Other = m.Email1;
                            Listitem.Name = m.Name;
                            Listitem.Color = Color.Black;

                            // Each parent is added once per Recno.
                            if (LVD.FirstOrDefault(par => par.Recno == Listitem.Recno) == null)
                            {
                                LVD.Add(Listitem);
                            }
                        }
                    }
                }
                // For specific parents
                else if(PickerMembers.Items[PickerMembers.SelectedIndex].Contains("Parents - "))
                {
                    string patrol = PickerMembers.Items[PickerMembers.SelectedIndex].Replace("Parents - ", "");
                    int id = 0;
                    // For a patrol, parents are found through that patrol's scouts by testing each
                    // scout's ParentRecno for the parent's Recno. The Recno check below keeps a
                    // parent shared by two scouts to one row. Id is assigned before that check, so
                    // added rows can have gaps, for example 0, 1, 4.
                    foreach (Members s in scouts.Where(s => s.Filter == patrol).ToList())
                    {
                        foreach (Members p in parents.Where(p => s.ParentRecno.Contains(p.TELDEVIARecno)).ToList())
                        {
                            if (!string.IsNullOrEmpty(p.Email1))
                            {
                                MultiSelectData Listitem = new MultiSelectData();
                                Listitem.Id = id++;
                                Listitem.Recno = p.TELDEVIARecno;
                                Listitem.Other = p.Email1;
                                Listitem.Name = p.Name;
                                Listitem.Color = Color.Black;

                                if (LVD.FirstOrDefault(par => par.Recno == Listitem.Recno) == null)
                                {
                                    LVD.Add(Listitem);
                                }
                            }
                        }
                    }
                    
                }
                // All adults
                else if (PickerMembers.Items[PickerMembers.SelectedIndex] == "All Adults")
                {
                    // Adults are listed like all scouts, with no Recno check.
                    int id = 0;
                    foreach (Members m in adults)
                    {
                        if (!string.IsNullOrEmpty(m.Email1))
                        {
                            MultiSelectData d = new MultiSelectData();
                            d.Id = id++;
                            d.Recno = m.TELDEVIARecno;
                            d.Other = m.Email1;
                            d.Name = m.Name;
                            d.Color = Color.Black;

                            LVD.Add(d);
                        }
                    }
                 }

                LVD = new ObservableCollection<MultiSelectData>(LVD.Distinct());

                foreach (MultiSelectData d in LVD)
                {
                    // Each row's color is rebuilt from the selection lists, matched on both Recno
                    // and Name. If a row is found in more than one list, To takes precedence over
                    // CC, and CC over BCC.
                    int indexTo = selectedTo.FindIndex(m => m.Recno == d.Recno && m.Name == d.Name);
                    int indexCc = selectedCc.FindIndex(m => m.Recno == d.Recno && m.Name == d.Name);
                    int indexBcc = selectedBcc.FindIndex(m => m.Recno == d.Recno && m.Name == d.Name);

                    if (indexTo != -1) d.Color = Color.Blue;
                    else if (indexCc != -1) d.Color = Color.Green;
                    else if (indexBcc != -1) d.Color = Color.Red;
                    else d.Color = Color.Black;

                    
                }

                // Assigning the new collection shows the rows, and the tap handler then edits
                // these row objects in place.
                LV.ItemsSource = LVD.AsEnumerable();
            }
            catch (Exception ex)
            {
                string something = ex.Message;
                // ItemsSource is set only at the end of the try block, so after a load error the
                // list keeps its previous rows.
                DisplayAlert("Error", something, "OK");
            }
        }


    }
}
