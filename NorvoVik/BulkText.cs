/*
 * Builds a page for choosing members and passing their cell phone numbers on to a text message.
 * The constructor fills the picker before it builds the list, because LoadList reads the picker's
 * current text to decide which members to show. Each list build reads members from App.Database
 * and keeps only those with a cell phone. It colors an item blue when the item is already in
 * selectedMembers, so a selection survives switching the picker between groups. Tapping an item
 * toggles it in selectedMembers, and the compose button joins the selected numbers with
 * semicolons.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq; 
using Flurl.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using NorvoVik.Models;
using System.Collections.ObjectModel;
using NorvoVik.Formats;
using NorvoVik.ViewCells;
using Acr.UserDialogs;


namespace NorvoVik
{
    public class BulkText : TMContentPage
    {
        /// <summary>
        /// Members chosen across every picker view, matched by Recno. LoadPage creates it before
        /// the first LoadList, which reads it to color items, and deleteact is the only place that
        /// empties it in one step.
        /// </summary>
        private List<MultiSelectData> selectedMembers;
        TMMultiSelectList LV;
        Picker PickerMembers;
        /// <summary>
        /// Updated from selectedMembers.Count after every tap and reset to 0 when the selection is
        /// cleared.
        /// </summary>
        TMLabel selectedCount;
        TMHeader Header;

        public BulkText() : base(true)
        {
            LoadToolBar();

            Header = new TMHeader(true);
            Header.Text = "Text Msg";
            Title = "Text Msg";

            selectedCount = new TMLabel(true);
            selectedCount.Text = "Recipients Selected: 0";

            PickerMembers = new TMPicker();
            PickerMembers.Title = "Members";
            PickerMembers.VerticalOptions = LayoutOptions.CenterAndExpand;

            // LoadPicker must run before LoadPage. LoadPage calls LoadList, which indexes
            // PickerMembers.Items with SelectedIndex, and on an empty picker (SelectedIndex -1)
            // that throws into LoadList's error alert.
            LoadPicker();
            LoadPage();
        }

        //Loads toolbar
        private async void LoadToolBar()
        {
            ToolbarItem homeButton = new ToolbarItem
            {
                Icon = "home.png",
                Name = "Home",
                Command = new Command(goHome),
            };

            ToolbarItem deleteButton = new ToolbarItem
            {
                Icon = "delete.png",
                Name = "Delete",
                Command = new Command(deleteact),
            };

            // Delete is added before Home, so it comes first in the toolbar.
            ToolbarItems.Add(deleteButton);
            ToolbarItems.Add(homeButton);
        }

        //Home button
        private async void goHome()
        {
            await Navigation.PopToRootAsync();
        }

        //delete
        private async void deleteact()
        {
            var answer = await DisplayAlert("Clear Selection?", "Are you sure you want to clear your selection?", "Yes", "No");
            if (answer)
            {
                selectedMembers.Clear();
                selectedCount.Text = "Recipients Selected: 0";
                // Clearing selectedMembers alone would leave blue items on screen. LoadList
                // rebuilds the items and paints each one black, since none matches an entry any
                // more.
                LoadList();
            }
        }


        //Loads page
        async void LoadPage()
        {
            // The loading dialog is disposed when this block ends. Nothing before the catch
            // awaits, so the whole build runs synchronously inside the constructor call.
            using (var dialog = UserDialogs.Instance.Loading("Loading", null, null, true, null))
            {
                try
                {

                    var StackMain = new TMStackLayout(true, true);

                    // Must exist before LoadList below, which looks up every item in it.
                    selectedMembers = new List<MultiSelectData>();

                    LV = new TMMultiSelectList();
                    LoadList();

                    LV.ItemTapped += async (sender, args) =>
                    {
                        //convert it back to viewdata
                        if (!(args.Item is MultiSelectData))
                            return;
                        var item = (MultiSelectData)args.Item;

                        // Blue marks a selected item. Tapping a blue item turns it black and drops
                        // its Recno from selectedMembers, and tapping a black one does the
                        // reverse. For example, two taps on the same member take the count from 0
                        // to 1 and back to 0.
                        if (item.Color == Color.Blue)
                        {
                            item.Color = Color.Black;
                            var r = selectedMembers.FindIndex(m => m.Recno == item.Recno);
                            if (r != (-1))
                            {
                                selectedMembers.Remove(selectedMembers[r]);
                            }
                        }
                        else
                        {
                            item.Color = Color.Blue;
                            // An older entry with the same Recno, such as an item object from a
                            // previous list build, is removed first. Each Recno is then held at
                            // most once, and the new item object takes its place.
                            var r = selectedMembers.FindIndex(m => m.Recno == item.Recno);
                            if (r != (-1))
                            {
                                selectedMembers.Remove(selectedMembers[r]);
                            }
                            selectedMembers.Add(item);
                        }


                        selectedCount.Text = "Recipients Selected: " + selectedMembers.Count.ToString();

                        // Clears the ListView's own selection so that the color alone shows what
                        // is chosen.
                        LV.SelectedItem = null;

                    };

                    // One auto-height row split into two equal star columns, with the count label
                    // on the left and the compose button on the right.
                    var ButtonHolder = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
                    ButtonHolder.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    ButtonHolder.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });
                    ButtonHolder.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });

                    selectedCount.VerticalOptions = LayoutOptions.Center;
                    ButtonHolder.Children.Add(selectedCount, 0, 0);

                    var buttonCompose = new TMButton();
                    buttonCompose.Text = "Compose msg";
                    buttonCompose.Clicked += buttonCompose_Clicked;
                    ButtonHolder.Children.Add(buttonCompose, 1, 0);

                    StackMain.Children.Add(LV);
                    var StackMain1 = new TMStackLayout(true, true);
                    // Final order from top to bottom: the count and button row, then the picker,
                    // then the list wrapped in StackMain.
                    StackMain1.Children.Add(ButtonHolder);
                    StackMain1.Children.Add(PickerMembers);
                    StackMain1.Children.Add(StackMain);
                    Content = StackMain1;

                }
                catch (Exception ex)
                {
                    var f = ex.InnerException;
                    await DisplayAlert("Error", ex.Message, "OK");
                }
            }
        }

        //Compose button
        private void buttonCompose_Clicked(object sender, EventArgs e)
        {
            // With no recipients the method stops here with a prompt, so the text call is only
            // made with at least one number.
            if (selectedMembers.Count == 0)
            {
                DisplayAlert("Text Msg", "Please select your recipients.", "OK");
                return;
            }
            var s = ";";
            var numbers = "";
            // Joins each selected member's Other value (the cell phone set in LoadList) with
            // semicolons, in the order the members were selected. For example, numbers 111, 222
            // and 333 give "111;222;333".
            for (int i = 0; i != selectedMembers.Count; i++)
            {
                if (i == 0)
                {
                    numbers = selectedMembers[i].Other;
                }
                else
                {
                    numbers = numbers + s + selectedMembers[i].Other;
                }
            }

            try
            {
                // Any exception from TELDEVIAFunctions.Text is caught and its message is shown in
                // an alert.
                TELDEVIAFunctions.Text(numbers);
            }
            catch (Exception e1)
            {
                DisplayAlert("Important", e1.Message, "OK");
            }


        }

        //changes to view scouts, parents, etc
        void PickerMembers_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilds the list for the newly chosen group. selectedMembers is kept, so choices
            // made under other options stay selected.
            LoadList();
        }

        //load the picker with view options
        void LoadPicker()
        {
            var opts = new List<string>();

            // Options come from the distinct Filter values of the scouts. Each value adds a
            // "Scouts - " and a "Parents - " entry next to the three fixed "All" entries.
            var MemberList = App.Database.GetMembers().Where(m => m.Type == "scout").ToList();

            
            var patrolMembers = new List<string>();

            opts.Add("All Scouts");

            foreach (var s in MemberList)
            {
                patrolMembers.Add(s.Filter);
            }
            patrolMembers = patrolMembers.Distinct().ToList();

            foreach (var pm in patrolMembers)
            {
                opts.Add("Scouts - " + pm);
            }

            opts.Add("All Parents");
            foreach (var pm in patrolMembers)
            {
                opts.Add("Parents - " + pm);
            }

            opts.Add("All Adults");

            // Sorting puts the entries in alphabetical order, so index 0 is "All Adults", which is
            // the option the page opens on. For example, Filters Eagle and Hawk give All Adults,
            // All Parents, All Scouts, Parents - Eagle, Parents - Hawk, Scouts - Eagle, Scouts -
            // Hawk.
            opts.Sort();
            foreach (var s in opts)
            {
                PickerMembers.Items.Add(s);
            }
            PickerMembers.SelectedIndex = 0;

            // The handler is attached after SelectedIndex is set. The initial selection therefore
            // does not call LoadList while LV does not yet exist.
            PickerMembers.SelectedIndexChanged += PickerMembers_SelectedIndexChanged;

        }

        //load list
        void LoadList()
        {
            try
            {
                // Members are read three times and split by Type, and each branch below draws from
                // one of these lists.
                var parents = App.Database.GetMembers().Where(m => m.Type == "parent").ToList();
                var scouts = App.Database.GetMembers().Where(m => m.Type == "scout").ToList();

                var adults = App.Database.GetMembers().Where(m => m.Type == "adult").ToList();

                ObservableCollection<MultiSelectData> listitems = new ObservableCollection<MultiSelectData>();

                listitems.Clear();

                //load the list
                if (PickerMembers.Items[PickerMembers.SelectedIndex] == "All Scouts")
                {
                    var i = 0;
                    foreach (var s in scouts)
                    {
                        if (string.IsNullOrEmpty(s.CellPhone))
                        {
                            continue;
                        }
                        var listitem = new MultiSelectData();
                        listitem.Id = i++;
                        listitem.Recno = s.TELDEVIARecno;
                        listitem.Other = s.CellPhone;
                        listitem.Name = s.Name;
                        listitem.Color = Color.Black;
                        listitems.Add(listitem);
                    }
                }
                else if (PickerMembers.Items[PickerMembers.SelectedIndex].Contains("Scouts - "))
                {
                    var i = 0;
                    // Removing the prefix leaves the Filter value. For example, "Scouts - Hawk"
                    // lists the scouts whose Filter is Hawk.
                    var patrol = PickerMembers.Items[PickerMembers.SelectedIndex].Replace("Scouts - ", "");

                    var SearchedMembers = scouts.Where(s => s.Filter == patrol).ToList();

                    foreach (var s in SearchedMembers)
                    {
                        if (string.IsNullOrEmpty(s.CellPhone))
                        {
                            continue;
                        }
                        var listitem = new MultiSelectData();
                        listitem.Id = i++;
                        listitem.Recno = s.TELDEVIARecno;
                        listitem.Other = s.CellPhone;
                        listitem.Name = s.Name;
                        listitem.Color = Color.Black;
                        listitems.Add(listitem);
                    }
                    


                }
                else if (PickerMembers.Items[PickerMembers.SelectedIndex] == "All Parents")
                {
                    var i = 0;
                    foreach (var s in parents)
                    {
                        if (string.IsNullOrEmpty(s.CellPhone))
                        {
                            continue;
                        }
                        var listitem = new MultiSelectData();
                        listitem.Id = i++;
                        listitem.Recno = s.TELDEVIARecno;
                        listitem.Other = s.CellPhone;
                        listitem.Name = s.Name;
                        listitem.Color = Color.Black;
                        // A parent whose Recno is already listed is skipped, so each parent
                        // appears once.
                        if (listitems.FirstOrDefault(par => par.Recno == listitem.Recno) == null)
                        {
                            listitems.Add(listitem);
                        }

                    }
                }
                else if (PickerMembers.Items[PickerMembers.SelectedIndex].Contains("Parents - "))
                {
                    
                    var i = 0;
                    // Lists the parents of the scouts in the chosen Filter group. A parent is
                    // included when the scout's ParentRecno contains that parent's TELDEVIARecno.
                    // A parent shared by two scouts in the group, such as siblings, is added only
                    // once because of the Recno check below.
                    var patrol = PickerMembers.Items[PickerMembers.SelectedIndex].Replace("Parents - ", "");
                    var SearchedMembers = scouts.Where(s => s.Filter == patrol).ToList();

                    foreach (var s in SearchedMembers)
                    {
                        var familyMembers = parents.Where(p => s.ParentRecno.Contains(p.TELDEVIARecno));
                        i = 0;
                        foreach (var p in familyMembers)
                        {
                            if (string.IsNullOrEmpty(p.CellPhone))
                            {
                                continue;
                            }
                            var listitem = new MultiSelectData();
                            listitem.Id = i++;
                            listitem.Recno = p.TELDEVIARecno;
                            listitem.Other = p.CellPhone;
                            listitem.Name = p.Name;
                            listitem.Color = Color.Black;
                            if (listitems.FirstOrDefault(par => par.Recno == listitem.Recno) == null)
                            {
                                listitems.Add(listitem);
                            }
                        }
                    }
                }
                else if (PickerMembers.Items[PickerMembers.SelectedIndex] == "All Adults")
                {
                    var i = 0;
                    foreach (var s in adults)
                    {
                        if (string.IsNullOrEmpty(s.CellPhone))
                        {
                            continue;
                        }
                        var listitem = new MultiSelectData();
                        listitem.Id = i++;
                        listitem.Recno = s.TELDEVIARecno;
                        listitem.Other = s.CellPhone;
                        listitem.Name = s.Name;
                        listitem.Color = Color.Black;
                        listitems.Add(listitem);
                    }
                }


                // Distinct uses MultiSelectData's default equality, so it drops only items that
                // compare equal under that type.
                listitems = new ObservableCollection<MultiSelectData>(listitems.Distinct());

                // Repaints each item from selectedMembers, matching on both Recno and Name.
                // Members picked under another option show blue here, and every other item is
                // reset to black.
                foreach (MultiSelectData d in listitems)
                {
                    if (selectedMembers.FindIndex(m=>m.Recno==d.Recno && m.Name==d.Name) != -1)
                    {
                        d.Color = Color.Blue;
                    }
                    else
                    {
                        d.Color = Color.Black;
                    }
                }


                // Assigning a new collection replaces the whole list that is shown.
                LV.ItemsSource = listitems;
            }
            catch (Exception e)
            {
                var m = e.Message;
                DisplayAlert("Error", m, "OK");
            }
        }
    }
}
