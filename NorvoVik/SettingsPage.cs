/*
 * Lets the user view, edit and save the account settings stored in the local database: server,
 * customer number, user ID, password and an optional numeric startup pin. The constructor builds
 * the form, fills it from the first stored Settings row, warns about changes not yet uploaded, and
 * prompts for credentials when any field is empty. OnSave validates and normalizes the input, then
 * replaces the whole Settings table with one new row. The pin button writes straight into the row
 * held in listSettings, so it needs at least one saved row first. A changed user ID leads to the
 * UploadDownload page instead of simply closing the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace NorvoVik
{
    public class SettingsPage : Formats.TMContentPage
    {
        Xamarin.Forms.Picker PickerServer; 
        /// <summary>
        /// Kept in step with the picker by PickerServer_SelectedIndexChanged; this value, not the
        /// picker, is what OnSave stores.
        /// </summary>
        string SelectedServer;
        Formats.TMEntry EntryCustomer;
        Formats.TMEntry EntryUserID;
        Formats.TMEntry EntryPassword;
        Formats.TMButton RequirePin;
        /// <summary>
        /// Settings rows read when the page is built; index 0 is the only row the page reads or
        /// edits, and it stays empty until a first save.
        /// </summary>
        List<Models.Settings> listSettings;
        Formats.TMButton saveButton;
        /// <summary>
        /// User ID loaded at construction, null when no settings exist, so a first save always
        /// counts as a new user ID in OnSave.
        /// </summary>
        string olduserid;


        async void LoadToolBar()
        {
            var button = new ToolbarItem
            {
                Icon = "home.png",
                Name = "Home",
                Command = new Command(goHome),
            };
            ToolbarItems.Add(button);
        }

        async void goHome()
        {
            await Navigation.PopToRootAsync();
        }

        public SettingsPage() : base(true)
        {

            LoadToolBar();

            var header = new Formats.TMHeader(true);
            header.Text = "Settings";
            this.Title = "Settings";

            var stackMain = new Formats.TMStackLayout(false, true);
            stackMain.Children.Add(header);

            Formats.TMLabel serverLabel = new Formats.TMLabel(true);
            serverLabel.Text = "Server:";
            stackMain.Children.Add(serverLabel);
            PickerServer = new Formats.TMPicker();
            PickerServer.Title = "Server";

            PickerServer.VerticalOptions = LayoutOptions.CenterAndExpand;
            PickerServer.Items.Add("PackMasterWeb1");
            PickerServer.Items.Add("PackMasterWeb2");

            stackMain.Children.Add(PickerServer);
            // The handler is attached before the stored server is selected below, so that
            // selection also fills SelectedServer.
            PickerServer.SelectedIndexChanged += PickerServer_SelectedIndexChanged;
            Formats.TMLabel customerLabel = new Formats.TMLabel(true);
            customerLabel.Text = "Customer#:";
            stackMain.Children.Add(customerLabel);
            EntryCustomer = new Formats.TMEntry();
            stackMain.Children.Add(EntryCustomer);

            Formats.TMLabel useridLabel = new Formats.TMLabel(true);
            useridLabel.Text = "UserID:";
            stackMain.Children.Add(useridLabel);
            EntryUserID = new Formats.TMEntry();
            stackMain.Children.Add(EntryUserID);

            Formats.TMLabel passwordLabel = new Formats.TMLabel(true);
            passwordLabel.Text = "Password:";
            stackMain.Children.Add(passwordLabel);
            EntryPassword = new Formats.TMEntry();
            EntryPassword.IsPassword = true;
            stackMain.Children.Add(EntryPassword);

            RequirePin = new Formats.TMButton();
            RequirePin.Text = "Require Pin on Startup";
            RequirePin.Clicked += RequirePin_Clicked;

            //FILL ENTRIES
            DependencyService.Get<ISQLite>().GetConnection();
            listSettings = App.Database.GetSettings().ToList();
            // With no stored row, the fields stay empty and the pin button keeps its default text.
            if (listSettings.Count() > 0)
            {

                //Set Server in Picker
                int sCount = PickerServer.Items.Count;
                // A stored server that matches neither picker item leaves SelectedIndex at -1, so
                // OnSave will ask for a server again.
                for (int x = 0; x < sCount; x++)
                {
                    if (PickerServer.Items[x] == listSettings[0].Server)
                    {
                        PickerServer.SelectedIndex = x;
                        break;
                    }
                }
                EntryCustomer.Text = listSettings[0].CustomerNumber;
                EntryUserID.Text = listSettings[0].UserID;
                olduserid = EntryUserID.Text;
                EntryPassword.Text = listSettings[0].Password;
                // The button text doubles as the pin state: PromptForPin reads it to choose its
                // prompt title.
                if (string.IsNullOrEmpty(listSettings[0].Pin))
                {
                    RequirePin.Text = "Require Pin on Startup";
                }
                else
                {
                    RequirePin.Text = "Change Startup Pin";
                }

            }

            stackMain.Children.Add(saveButton = new Formats.TMButton { Text = "Save Changes" });
            saveButton.Clicked += OnSave;

            stackMain.Children.Add(RequirePin);

            Formats.TMScrollView scroll = new Formats.TMScrollView(true);
            scroll.Content = stackMain;
            Content = scroll;
            // Started without await from the constructor, so the sync prompt can appear on top of
            // the page as it opens.
            CheckUnsycnedChanges();
            // Not awaited; it only informs the user and does not block building the page.
            if(string.IsNullOrEmpty(EntryUserID.Text) || string.IsNullOrEmpty(EntryPassword.Text) || string.IsNullOrEmpty(EntryCustomer.Text) )
            {
                DisplayAlert("Settings", "To view your account settings, Login to PackMaster Web in your internet browser, then go to File>NorvoVik and click the instructions link at the top.", "OK");
            }
        }

        void RequirePin_Clicked(object sender, EventArgs e)
        {
            // PromptForPin writes to listSettings[0], so without a saved row it would fail on the
            // index.
            if(listSettings.Count() == 0)
            {
                DisplayAlert("Web Account Settings", "Please enter and save your web account settings before creating a Pin", "OK");
                return;
            }
            PromptForPin();
        }

        async void PromptForPin()
        {
            // The two branches differ only in the prompt title; both store the input and reset the
            // button text the same way.
            if (RequirePin.Text == "Require Pin on Startup")
            {
                var cfg = new PromptConfig();

                cfg.Message = "";
                cfg.OkText = "OK";
                cfg.Title = "Enter Pin";
                // The prompt has no cancel button, so the returned text is always what the user
                // typed, possibly empty.
                cfg.IsCancellable = false;
                cfg.SetInputMode(InputType.NumericPassword);
                string inputText = (await UserDialogs.Instance.PromptAsync(cfg)).Text;
                
                // An empty entry skips the numeric check and is stored as the pin, which clears it
                // and sets the button back to "Require Pin on Startup".
                if (TELDEVIAFunctions.IsNumeric(inputText) == false && inputText != "")
                {
                    await DisplayAlert("Invalid Pin", "Your Pin must be numeric.", "OK");
                    return;
                }
                listSettings[0].Pin = inputText;
                // Saves the row held in memory, so it keeps the server, customer number and
                // credentials loaded or last saved on this page.
                App.Database.SaveItem(listSettings[0]);
                if(inputText != "")                 
                {
                    RequirePin.Text = "Change Startup Pin";
                }
                else
                {
                    RequirePin.Text = "Require Pin on Startup";
                }
            }
            else
            {
                var cfg = new PromptConfig();
                cfg.Message = "";
                cfg.OkText = "OK";
                cfg.Title = "Enter New Pin";
                cfg.IsCancellable = false;
                cfg.SetInputMode(InputType.NumericPassword);
                string inputText = (await UserDialogs.Instance.PromptAsync(cfg)).Text;
                if (TELDEVIAFunctions.IsNumeric(inputText) == false && inputText != "")
                {
                    await DisplayAlert("Invalid Pin", "Your Pin must be numeric.", "OK");
                    return;
                }
                listSettings[0].Pin = inputText;
                App.Database.SaveItem(listSettings[0]);
                if (inputText != "")
                {
                    RequirePin.Text = "Change Startup Pin";
                }
                else
                {
                    RequirePin.Text = "Require Pin on Startup";
                }
            }

        }


        void PickerServer_SelectedIndexChanged(object sender, EventArgs e)
        {
            //Handle Server Dropdown Item 
            if (PickerServer.SelectedIndex == -1)
            {
                SelectedServer = "";
            }
            else
            {
                SelectedServer = PickerServer.Items[PickerServer.SelectedIndex];
            }

        }

        async void CheckUnsycnedChanges()
        {
            List<Models.Changes> changes = App.Database.GetChanges().ToList<Models.Changes>();
            bool saveData = false;
            // One row with Uploaded false is enough to offer a sync, so the loop stops at the
            // first one.
            for (int x = 0; x < changes.Count; x++)
            {
                if (changes[x].Uploaded == false)
                {
                    saveData = true;
                    break;
                }
            }
            if (saveData)
            {
                var sendchanges = await DisplayAlert("Sync Changes?", "You have changes that have not yet been synced.  Before changing your settings we recommend that you sync these changes with the web site. Would you like to sync these changes?", "Yes", "No");
                if (sendchanges)
                {
                    // The settings page stays on the stack under the sync page; the user can
                    // return to it afterwards.
                    await Navigation.PushAsync(new UploadDownload()); 
                }
            }
        }
        async void OnSave(object sender, EventArgs e)
        {
            //valiate entries have values
            if (PickerServer.SelectedIndex == -1)
            {
                await DisplayAlert("Incomplete Settings", "Please select a server", "OK");
                return;
            }
            
            if (string.IsNullOrEmpty(EntryCustomer.Text))
            {
                await DisplayAlert("Incomplete Settings", "Please enter your customer number", "OK");
                return;
            }

            if (string.IsNullOrEmpty(EntryUserID.Text))
            {
                await DisplayAlert("Incomplete Settings", "Please enter your UserID", "OK");
                return;
            }

            if (string.IsNullOrEmpty(EntryPassword.Text))
            {
                await DisplayAlert("Incomplete Settings", "Please enter your Password", "OK");
                return;
            }
            string customernumber = EntryCustomer.Text;
            // The check is case-sensitive and looks at the raw text, so values containing "test"
            // or "local" skip normalization and are saved as typed.
            if ((!customernumber.Contains("test")) && (!customernumber.Contains("local")))
            {
                // Uppercasing first lets a lowercase "p" be removed as well, e.g. "p1234" becomes
                // "1234".
                customernumber = customernumber.ToUpper().Replace("P", "");
                if (customernumber.Length <= 4)
                {
                    // Length up to 4 gets two zeros: "1234" becomes "001234", while "123" becomes
                    // "00123" and then gets one more zero below.
                    customernumber = ("00" + customernumber);
                }
                // Runs after the step above, so a 3-character number ends with six digits, e.g.
                // "00123" becomes "000123".
                if (customernumber.Length == 5)
                {
                    customernumber = ("0" + customernumber);
                }
                int newNum;
                // Rejects anything that is not an integer or not exactly six characters, e.g. "12"
                // becomes "0012" and fails, as does a 7-digit number.
                if ((!(int.TryParse(customernumber.Trim(), out newNum))) || (customernumber.Length != 6))
                {
                    await DisplayAlert("Customer Number incorrect", "Please contact your administrator for the correct Settings or Login to PackMaster Web and go to File>PM-Mobile and click on the instructions link.", "OK");
                    return;
                }
            }

            var connection = DependencyService.Get<ISQLite>().GetConnection();
            // Dropping and recreating the table means only the row saved below remains, whatever
            // was stored before.
            connection.DropTable<Models.Settings>();
            connection.CreateTable<Models.Settings>();
            Models.Settings saveSettings = new Models.Settings();
            saveSettings.Server = SelectedServer;
            saveSettings.CustomerNumber = customernumber;
            saveSettings.UserID = EntryUserID.Text;
            saveSettings.Password = EntryPassword.Text;
            // The pin is not edited here; it is carried over from the loaded row, or left empty on
            // a first save.
            if (listSettings.Count == 0)
            {
                saveSettings.Pin = "";
            }
            else
            {
                saveSettings.Pin = listSettings[0].Pin;
            }

            App.Database.SaveItem(saveSettings);
            // Compares with the user ID loaded when the page opened, so any change, or any first
            // save, leads to the sync prompt.
            if (olduserid != EntryUserID.Text)
            {
                var sendchanges = await DisplayAlert("New UserID", "You have entered a new UserID would you like to goto the sync screen at this time?", "Yes", "No");
                if (sendchanges)
                {
                    await Navigation.PushAsync(new UploadDownload());
                    // Removed after the push so that going back from the sync page skips this
                    // page.
                    Navigation.RemovePage(this);
                }
                else
                {
                    // Keeps listSettings in step with the saved row, so the pin button works
                    // without reopening the page.
                    if (listSettings.Count == 0)
                    {
                        listSettings.Add(saveSettings);
                    }
                    else
                    {
                        listSettings[0] = saveSettings;
                    }
                }

            }
            else
            {
                // Only this branch closes the page; after a new user ID and "No" the page stays
                // open.
                await DisplayAlert("Settings Saved", "Your Settings have been saved.", "OK");
                await Navigation.PopAsync();
            }


        }
    }
    /// <summary>
    /// Simple pair of strings with public get/set properties and no behaviour of its own.
    /// </summary>
    public class TextValue
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }
}
