/*
 * Lists activities for one level, either the pack or a group chosen in a filter picker, showing
 * only those whose sort text falls after a point six months back. Tapping a row opens its details,
 * and the toolbar adds a new activity or returns home. The constructor builds the picker, the
 * toolbar and then the layout, because LoadPage places the picker and list view into that layout.
 * The list is rebuilt each time the page appears and on every picker change. Adding first checks
 * the user's activity permission against the configured server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using NorvoVik.Formats;
using NorvoVik.Models;
using Acr.UserDialogs;

namespace NorvoVik
{
    public class ActivityManagement : TMContentPage
    {
        TMPicker picker;
        List<Members> members;
        private List<Activity> Sorted;
        string webstring;
        string UserID;
        string Password;
        string Server;
        string CustomerNumber;
        /// <summary>
        /// Starts at "Pack", the same text as the picker's first entry, so the list matches the
        /// filter before any choice is made.
        /// </summary>
        private string _Level = "Pack";
        private TMHeader Header;
        private TMTextCellListView LV;

        public ActivityManagement() : base(true)
        {
            Header = new TMHeader(true);
            Header.Text = "Select Activity...";
            members = App.Database.GetMembers().ToList();

            this.Title = "Activity Management";
            LoadPicker();
            picker.SelectedIndexChanged += picker_SelectedIndexChanged;
            LoadToolBar();
            LoadPage();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            LoadList();
        }

        void picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The level is the picker's visible text, so group entries must equal the Level values
            // stored on activities.
            _Level = picker.Items[picker.SelectedIndex];
            LoadList();
        }

        void LoadList()
        {
            List<Activity> activities = (from item in App.Database.GetActivities().ToList()
                                         where item.Level == _Level
                                         select item).ToList();
            DateTime dt = DateTime.Now;
            dt = dt.AddMonths(-6);
            // The "s" format gives year-month-day, then T, then hour:minute:second, so later
            // moments produce text that sorts later and can be compared with each activity's
            // SortString.
            string startrange = dt.ToString("s");

            // Keeps activities whose SortString compares after the cutoff and orders them by that
            // same text.
            Sorted = (from x in activities
                      where String.Compare(x.SortString, startrange) > 0
                      orderby x.SortString
                      select x).ToList();

            LV.ItemsSource = Sorted;
        }

        async void goHome()
        {
            await Navigation.PopToRootAsync();
        }

        async void AddNew()
        {
            Permissions userPermissions = await TELDEVIAFunctions.GetPermissions();
            DependencyService.Get<ISQLite>().GetConnection();
            var settingsList = App.Database.GetSettings().ToList();
            // When no settings row exists, no permission check runs and the editor opens directly.
            if (settingsList.Count() > 0)
            {
                // The required access word depends on the server: "ADD" when the server is "tmweb"
                // in any letter case, and "WRITE" otherwise. The permission value is compared in
                // upper case.
                if (settingsList[0].Server.ToLower() == "tmweb")
                {
                    if (userPermissions.Activities.ToUpper() != "ADD")
                    {
                        await DisplayAlert("Password Protected", "Your PackMaster Web 'UserID' does not have add/delete access to Activities.", "OK");
                        return;
                    }
                }
                else
                {
                    if (userPermissions.Activities.ToUpper() != "WRITE")
                    {
                        await DisplayAlert("Password Protected", "Your PackMaster Web 'UserID' does not have write access to Activities.", "OK");
                        return;
                    }
                }
            }
            // Passing null as the activity opens the editor for a new entry at the current level.
            await Navigation.PushAsync(new ActivityEdit(null, _Level));
        }
        
        

        async void LoadToolBar()
        {
            ToolbarItem homeButton = new ToolbarItem
            {
                Icon = "home.png",
                Name = "Home",
                Command = new Command(goHome)
            };
            ToolbarItem addButton = new ToolbarItem
            {
                Icon = "add.png",
                Name = "Add",
                Command = new Command(AddNew)
            };            
            ToolbarItems.Add(addButton);
            ToolbarItems.Add(homeButton);
        }

        async void LoadPicker()
        {
            MiscLabels miscLabels = App.Database.GetMiscLabels();
            List<string> denNames = miscLabels.DenNames.Split('\t').ToList();
            // The picker is created before the first await, so the constructor can subscribe to it
            // and LoadPage can place it even while the permissions call is still running.
            picker = new TMPicker();
            picker.Title = "Filter";
            Permissions userPermissions = await TELDEVIAFunctions.GetPermissions();
            // Takes the first comma-separated entry of the scout list and splits it on tabs. For
            // example, "den\t3" gives "den" and "3", so the third den name (index 2) becomes the
            // only group entry.
            string[] ScoutList = userPermissions.ScoutList.Split(',')[0].Split('\t');
            string filterValue = "";
            picker.Items.Add("Pack");

            if (ScoutList[0] == "den")
            { 
                filterValue = denNames[Convert.ToInt32(ScoutList[1]) - 1];
            }

            if (filterValue != "")
                picker.Items.Add(filterValue);
            else
            {
                // Without a den entry, each distinct Filter value of scout-type members is
                // collected, sorted and added after "Pack", skipping "Unassigned".
                List<string> list = new List<string>();
                for (int i = 0; i < members.Count; i++)
                {
                    if (list.IndexOf(members[i].Filter) == -1 && members[i].Type == "scout")
                        list.Add(members[i].Filter);
                }
                list.Sort();
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] != "Unassigned")
                        picker.Items.Add(list[i]);
                }
            }
            picker.SelectedIndex = 0;

        }

        private void LoadPage()
        {
            Header = new TMHeader(true);
            Header.Text = "Select Activity...";

            LV = new TMTextCellListView();
            LV.ItemTapped += (sender, args) =>
            {
                var item = args.Item as Activity;
                if (item == null)
                    return;
                Navigation.PushAsync(new ActivityDetails(item));
                // Clearing the selection lets the same row be tapped again.
                LV.SelectedItem = null;
            };

            TMStackLayout layout = new TMStackLayout(true, true) 
            { 
                Children = { Header, picker, LV }
            };
            this.Content = layout;
        }


    }
}
