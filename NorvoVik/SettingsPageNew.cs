/*
 * Lets the user choose an account through a chain of server lookups (state, unit number, city,
 * unit), enter a user ID and password, and save them as the settings row in local SQLite storage.
 * Each picker's selection handler downloads the next list from the sync service as JSON TextValue
 * items. Whenever a response holds exactly one item, the chain ends early through GotCustomer,
 * which hides the pickers and shows the credential fields. The fields State, UnitNum, City and
 * Customer carry the picks between handlers, so each request URL is built from the earlier picks.
 * The constructor loads any saved settings and then uses NotGotCustomer to decide which controls
 * start visible; OnSave replaces the stored settings, and the pin button edits the Pin of the
 * loaded row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using Newtonsoft.Json;
using NorvoVik.Formats;
using NorvoVik.Models;
using SQLite;
using Flurl;
using Flurl.Http;
namespace NorvoVik
{
  public class SettingsPageNew : TMContentPage
  {
    /// <summary>
    /// Holds every control in the order it is added; the constructor wraps it in a scroll view that
    /// becomes the page content.
    /// </summary>
    TMStackLayout settings = new TMStackLayout(false, true);
    Picker PickerState;
    Picker PickerUnitNum;
    Picker PickerCity;
    Picker PickerCustomer;
    TMLabel Labelstate = new TMLabel(true);
	/// <summary>
	/// Each of State, UnitNum and City holds the text of the current pick and is reset to "" at the
	/// start of its own handler before the next download.
	/// </summary>
	string State;
	string UnitNum;
	string City;
	/// <summary>
	/// Holds the account's customer number once an account is chosen. In
	/// PickerCustomer_SelectedIndexChanged it briefly holds the picker's whole display text until
	/// GotCustomer replaces it.
	/// </summary>
	string Customer;
    TMLabel Labelunit = new TMLabel(true);
    TMLabel Labelcity = new TMLabel(true);
    TMLabel Labelcustomer = new TMLabel(true);
    TMEntry EntryCustomer;
    TMLabel LabelUserid = new TMLabel(true);
    TMEntry EntryUserID;
    TMLabel LabelPassword = new TMLabel(true);
    TMEntry EntryPassword;
    TMLabel LabelFriendlyName = new TMLabel(true);
    TMButton RequirePin;
    /// <summary>
    /// Rows read from the database when the page is built; index 0 is treated as the current
    /// settings by the pin logic and by OnSave.
    /// </summary>
    List<Settings> listSettings;
    TMButton saveButton;
    TMButton accountButton;
    /// <summary>
    /// User ID at load time, or null when nothing was saved, so the first save of a new account
    /// always counts as a changed user ID in OnSave.
    /// </summary>
    string olduserid;


    public SettingsPageNew() : base(true)
    {
      LoadToolBar();

      TMHeader header = new TMHeader(true);
      header.Text = "New ValraTra Settings";
      Title = "New Settings";
      settings.Children.Add(header);
      accountButton = new TMButton{Text = "Select Account"};
      settings.Children.Add(accountButton);
      accountButton.Clicked += OnAccount;

      Labelstate.Text = "Select State:";
      settings.Children.Add(Labelstate);
      PickerState = new TMPicker();
      PickerState.Title = "Unit State";
      PickerState.VerticalOptions = LayoutOptions.CenterAndExpand;
      PickerState.SelectedIndexChanged += PickerState_SelectedIndexChanged;
      settings.Children.Add(PickerState);

      Labelunit.Text = "Select Unit Number:";
      settings.Children.Add(Labelunit);
      PickerUnitNum = new TMPicker();
      PickerUnitNum.Title = "Unit Number";
      PickerUnitNum.VerticalOptions = LayoutOptions.CenterAndExpand;
      PickerUnitNum.SelectedIndexChanged += PickerUnitNum_SelectedIndexChanged;
      settings.Children.Add(PickerUnitNum);

      Labelcity.Text = "Select City:";
      settings.Children.Add(Labelcity);
      PickerCity = new TMPicker();
      PickerCity.Title = "Unit City";
      PickerCity.VerticalOptions = LayoutOptions.CenterAndExpand;
      PickerCity.SelectedIndexChanged += PickerCity_SelectedIndexChanged;
      settings.Children.Add(PickerCity);

      Labelcustomer.Text = "Select Unit:";
      settings.Children.Add(Labelcustomer);
      PickerCustomer = new TMPicker();
      PickerCustomer.Title = "Select Unit";
      PickerCustomer.VerticalOptions = LayoutOptions.CenterAndExpand;
      PickerCustomer.SelectedIndexChanged += PickerCustomer_SelectedIndexChanged;
      settings.Children.Add(PickerCustomer);


      LabelFriendlyName.Text = "Selected Account:";
      settings.Children.Add(LabelFriendlyName);
      LabelUserid.Text = "UserID:";
      settings.Children.Add(LabelUserid);
      EntryUserID = new TMEntry();
      settings.Children.Add(EntryUserID);
      LabelPassword.Text = "Password:";
      settings.Children.Add(LabelPassword);
      EntryPassword = new TMEntry();
      EntryPassword.IsPassword = true;
      settings.Children.Add(EntryPassword);
      RequirePin = new TMButton();
      RequirePin.Text = "Require Pin on Startup";
      RequirePin.Clicked += RequirePin_Clicked;

      DependencyService.Get<ISQLite>().GetConnection();
      listSettings = App.Database.GetSettings().ToList();
      // With saved settings, Customer is filled here, so the NotGotCustomer call at the end of the
      // constructor shows the credential fields instead of hiding them.
      if (listSettings.Count() > 0)
      {
		Customer = listSettings[0].CustomerNumber;
		LabelFriendlyName.Text = "Selected Account: " + listSettings[0].FriendlyName;
        EntryUserID.Text = listSettings[0].UserID;
        olduserid = EntryUserID.Text;
        EntryPassword.Text = listSettings[0].Password;
        // The button caption also acts as state: PromptForPin compares it with "Require Pin on
        // Startup" to choose its prompt.
        if (string.IsNullOrEmpty(listSettings[0].Pin))
        {
          RequirePin.Text = "Require Pin on Startup";
        }
        else
        {
          RequirePin.Text = "Change Startup Pin";
        }
      }
      saveButton = new TMButton{Text = "Save Changes"};
      settings.Children.Add(saveButton);
      saveButton.Clicked += OnSave;
      // Added after the save button so the pin button appears below it.
      settings.Children.Add(RequirePin);

      var scrollView = new TMScrollView(true);
      scrollView.Content = settings;

      Content = scrollView;
	  // Neither call is awaited, so the unsynced-changes prompt can appear while the page is first
	  // shown.
	  CheckUnsycnedChanges();
	  NotGotCustomer(Customer);
    }

	protected override async void OnAppearing()
	{
	  // Once the state list has been downloaded, later appearances return before base.OnAppearing
	  // runs.
	  if (PickerState.Items.Count > 0) return;
	  base.OnAppearing();  
    }

    /// <summary>
    /// Appends the Text of each downloaded item to the state picker and keeps no Value. Any
    /// exception, whether from the network or from JSON parsing, shows an alert and returns false.
    /// Items are never cleared here, so OnAccount calls this only while the picker is empty.
    /// </summary>
    private async Task<bool> GetStates()
    {
      try
      {
        String rawresp;
        using (TextReader tr = new StreamReader(await @"http://sync.example//api//sync//GetStates//LorlaNo".GetStreamAsync()))
        {
          rawresp = tr.ReadToEnd();
        }

        var deserializedvalues = JsonConvert.DeserializeObject<List<TextValue>>(rawresp);
        foreach (TextValue b in deserializedvalues)
        {
          PickerState.Items.Add(b.Text);
        }
        PickerState.IsEnabled = true;
        return true;
      }
      catch (Exception e)
      {
        await DisplayAlert("Download error", e.Message, "OK");
        return false;
      }
    }

    /// <summary>
    /// A new state clears the unit list and fetches that state's units. With a one-item response,
    /// the item's Value becomes the customer number and its Text the friendly name, and the
    /// remaining pickers are skipped. Otherwise the unit texts fill the next picker, which is then
    /// shown. An index of -1 leaves State empty, and no download happens.
    /// </summary>
    async void PickerState_SelectedIndexChanged(object sender, EventArgs e)
    {
      State = "";
      PickerUnitNum.Items.Clear();
      var picker = sender as Picker;
      if (picker.SelectedIndex != -1)
      {
        State = picker.Items[picker.SelectedIndex];
      }
      if (State!="")
      {
        // The loading dialog stays up until the using block ends, including while an error alert
        // is awaited.
        using (UserDialogs.Instance.Loading("Loading..."))
        {
          String rawresp;
          try
          {
            using (TextReader tr = new StreamReader(await ("http://sync.example//api//sync//GetUnits//LorlaNo//" + State).GetStreamAsync()))
            {
              rawresp = tr.ReadToEnd();
            }
          }
          catch (Exception ex)
          {
            await DisplayAlert("Download error", ex.Message, "OK");
            return;
          }
          List<TextValue> deserializedvalues = JsonConvert.DeserializeObject<List<TextValue>>(rawresp);
          if (deserializedvalues.Count == 1)
          {
            GotCustomer(deserializedvalues[0].Value, deserializedvalues[0].Text);  
          }
          else
          {
            foreach (TextValue b in deserializedvalues)
            {
              PickerUnitNum.Items.Add(b.Text);
            }
            Labelunit.IsVisible = true;
            PickerUnitNum.IsVisible = true;
          }

        }
      }
    }

    /// <summary>
    /// Same pattern one level down: for State "X" and unit "12" the request path ends in
    /// GetCities//LorlaNo//X//12, and the result fills the city picker.
    /// </summary>
    async void PickerUnitNum_SelectedIndexChanged(object sender, EventArgs e)
    {
      UnitNum = "";
      PickerCity.Items.Clear();
      var picker = sender as Picker;
      if (picker.SelectedIndex != -1)
      {
        UnitNum= picker.Items[picker.SelectedIndex];
      }
      if (UnitNum != "")
      {
        using (UserDialogs.Instance.Loading("Loading..."))
        {
          String rawresp;
          try
          {
            using (TextReader tr = new StreamReader(await ("http://sync.example//api//sync//GetCities//LorlaNo//" + State + "//" + UnitNum).GetStreamAsync()))
            {
              rawresp = tr.ReadToEnd();
            }
          }
          catch (Exception ex)
          {
            await DisplayAlert("Download error", ex.Message, "OK");
            return;
          }
          List<TextValue> deserializedvalues = JsonConvert.DeserializeObject<List<TextValue>>(rawresp);
          if (deserializedvalues.Count == 1)
          {
            GotCustomer(deserializedvalues[0].Value, deserializedvalues[0].Text);
          }
          else
          {
            foreach (TextValue b in deserializedvalues)
            {
              PickerCity.Items.Add(b.Text);
            }
            Labelcity.IsVisible = true;
            PickerCity.IsVisible = true;
          }
        }
      }
    }
    /// <summary>
    /// Uses the same GetCities path with City appended as a third segment.
    /// </summary>
    async void PickerCity_SelectedIndexChanged(object sender, EventArgs e)
    {
      City = "";
      PickerCustomer.Items.Clear();
      var picker = sender as Picker;
      if (picker.SelectedIndex != -1)
      {
        City = picker.Items[picker.SelectedIndex];
      }
      if (City != "")
      {
        using (UserDialogs.Instance.Loading("Loading..."))
        {
          String rawresp;
          try
          {
            using (TextReader tr = new StreamReader(await ("http://sync.example//api//sync//GetCities//LorlaNo//" + State + "//" + UnitNum + "//" + City).GetStreamAsync()))
            {
              rawresp = tr.ReadToEnd();
            }
          }
          catch (Exception ex)
          {
            await DisplayAlert("Download error", ex.Message, "OK");
            return;
          }
          List<TextValue> deserializedvalues = JsonConvert.DeserializeObject<List<TextValue>>(rawresp);
          // Distinct relies on TextValue's own equality, and the one-item check below runs on the
          // reduced list.
          deserializedvalues = deserializedvalues.Distinct().ToList();
          if (deserializedvalues.Count == 1)
          {
            GotCustomer(deserializedvalues[0].Value, deserializedvalues[0].Text);
            return;
          }
          // Items with empty Text are skipped. Text and Value are joined as "Text(Value)" so that
          // the unit handler can split them apart again.
          foreach (TextValue b in deserializedvalues)
          {
            if (!string.IsNullOrEmpty(b.Text))
            {
              PickerCustomer.Items.Add(b.Text + "(" + b.Value + ")");
            }
          }
          Labelcustomer.IsVisible = true;
          PickerCustomer.IsVisible = true;
        }
      }
    }

    /// <summary>
    /// Recovers the customer number from the display text. For "Depot(123)", Split('(') gives
    /// ["Depot", "123)"], and removing ")" leaves customer "123" with friendly name "Depot". Text
    /// with no '(' leaves Customer holding the display text and does not call GotCustomer.
    /// </summary>
    async void PickerCustomer_SelectedIndexChanged(object sender, EventArgs e)
    {
      Customer="";
      var picker = sender as Picker;
      if (picker.SelectedIndex != -1)
      {
        Customer = picker.Items[picker.SelectedIndex];
      }
      else
      {
		  return;
      }
	  String[] temp = Customer.Split('(');
      if (temp.Length>1)
      {
		GotCustomer(temp[1].Replace(")", ""),temp[0]);
      }
    }

	/// <summary>
	/// Ends the selection: stores the customer number, shows the credential fields and buttons, and
	/// hides every picker and its label. OnSave later reads the friendly name back from
	/// LabelFriendlyName by stripping the "Selected Account: " prefix.
	/// </summary>
	private void GotCustomer(string customer,string friendlyname)
	{
      Customer = customer;
      EntryUserID.IsEnabled = true;
      EntryPassword.IsEnabled = true;
      EntryUserID.IsVisible = true;
      EntryPassword.IsVisible = true;
      LabelUserid.IsVisible = true;
      LabelPassword.IsVisible = true;
      RequirePin.IsVisible = true;
      saveButton.IsVisible = true;
      LabelFriendlyName.Text = "Selected Account: " + friendlyname;

	  //Hide Tool Selection
      Labelstate.IsVisible = false;
      Labelunit.IsVisible = false;
      Labelcity.IsVisible = false;
      Labelcustomer.IsVisible = false;
      PickerCustomer.IsVisible = false;
      PickerCity.IsVisible = false;
      PickerUnitNum.IsVisible = false;
      PickerState.IsVisible = false;
	}

    /// <summary>
    /// Hides all pickers and credential controls, then shows the credential fields, pin button and
    /// save button again only for a non-empty customer. It leaves the header, account button and
    /// friendly name label as they are.
    /// </summary>
    private void NotGotCustomer(string customer="")
    {
      Customer = customer;
      PickerCustomer.IsVisible = false;
      PickerCity.IsVisible = false;
      PickerUnitNum.IsVisible = false;
      PickerState.IsVisible = false;
      RequirePin.IsVisible = false;
      saveButton.IsVisible = false;
      EntryUserID.IsVisible = false;
      EntryPassword.IsVisible = false;
	  //Hide Customer Selection
      Labelstate.IsVisible = false;
      Labelunit.IsVisible = false;
      Labelcity.IsVisible = false;
      Labelcustomer.IsVisible = false;
      LabelUserid.IsVisible = false;
      LabelPassword.IsVisible = false;
      if (!string.IsNullOrEmpty(customer))
      {
        RequirePin.IsVisible = true;
        saveButton.IsVisible = true;
        LabelUserid.IsVisible = true;
        LabelPassword.IsVisible = true;
        EntryUserID.IsVisible = true;
        EntryPassword.IsVisible = true;
      }
    }

    /// <summary>
    /// Adds a single Home toolbar item whose command pops the navigation stack back to the root
    /// page.
    /// </summary>
    private async void LoadToolBar()
    {
      var toolbarItem = new ToolbarItem
      {
        Icon = "home.png",
        Name = "Home",
        Command = new Command(goHome)
      };

      ToolbarItems.Add(toolbarItem);
    }

    async void goHome()
    {
      await Navigation.PopToRootAsync();

    }
    /// <summary>
    /// A pin is stored inside listSettings[0], so a settings row must already exist.
    /// </summary>
    void RequirePin_Clicked(object sender, EventArgs e)
    {
      if (listSettings.Count() == 0)
      {
        DisplayAlert("Web Account Settings", "Please enter and save your web account settings before creating a Pin", "OK");
        return;
      }
      else
      {
        PromptForPin();
      }
    }

    /// <summary>
    /// Both branches differ only in the prompt title. The prompt cannot be cancelled. Empty input
    /// is accepted and clears the pin, which sets the caption back to "Require Pin on Startup".
    /// Non-numeric input shows an alert and returns without saving. The row is written straight to
    /// the database.
    /// </summary>
    async void PromptForPin()
    {
      if (RequirePin.Text == "Require Pin on Startup")
      {
        PromptConfig pc = new PromptConfig();
        pc.Message = "";
        pc.OkText = "OK";
        pc.Title = "Enter Pin";
        pc.IsCancellable = false;
        pc.SetInputMode(InputType.Number);
        PromptResult results = await UserDialogs.Instance.PromptAsync(pc);

        string tempPin = results.Text;
        if (!TELDEVIAFunctions.IsNumeric(tempPin) && tempPin != "")
        {
          await DisplayAlert("Invalid Pin", "Your Pin must be numeric.", "OK");
          return;
        }
        listSettings[0].Pin = tempPin;
        App.Database.SaveItem<Settings>(listSettings[0]);
        if (tempPin != "")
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
        PromptConfig pc = new PromptConfig();
        pc.Message = "";
        pc.OkText = "OK";
        pc.Title = "Enter New Pin";
        pc.IsCancellable = false;
        pc.SetInputMode(InputType.Number);
        PromptResult results = await UserDialogs.Instance.PromptAsync(pc);

        string tempPin = results.Text;
        if (!TELDEVIAFunctions.IsNumeric(tempPin) && tempPin != "")
        {
          await DisplayAlert("Invalid Pin", "Your Pin must be numeric.", "OK");
          return;
        }
        listSettings[0].Pin = tempPin;
        App.Database.SaveItem<Settings>(listSettings[0]);
        if (tempPin != "")
        {
          RequirePin.Text = "Change Startup Pin";
        }
        else
        {
          RequirePin.Text = "Require Pin on Startup";
        }
      }
    }

	/// <summary>
	/// Looks for any stored change whose Uploaded flag is false and stops at the first one found;
	/// if the user agrees, it opens the sync page.
	/// </summary>
	private async void CheckUnsycnedChanges()
	{
	  var myChanges = App.Database.GetChanges().ToList();
	  bool hasChanges = false;
	  for (int j = 0; j < myChanges.Count; j++)
	  {
		  if (!myChanges[j].Uploaded)
		  {
		    hasChanges = true;
		    break;
		  }
	  }
	  if (hasChanges)
	  {
	    if (await DisplayAlert("Sync Changes?", "You have changes that have not yet been synced.  Before changing your settings we recommend that you sync these changes with the web site. Would you like to sync these changes?", "Yes", "No"))
		{
		  await Navigation.PushAsync(new UploadDownload()); 
		}
      }
	} 

    /// <summary>
    /// Clears the current selection and shows only the state picker. States are downloaded the
    /// first time only; later clicks reuse the existing list.
    /// </summary>
    private async void OnAccount(System.Object sender, EventArgs e)
	{
      Customer = "";
      NotGotCustomer();
      Labelstate.IsVisible = true;
      PickerState.IsVisible = true;
      if (PickerState.Items.Count > 0) return;
      using (UserDialogs.Instance.Loading("Loading..."))
      {
        await GetStates();
      }
    }
    /// <summary>
    /// Checks the account first, then the user ID, then the password, and stops at the first one
    /// missing.
    /// </summary>
    private async void OnSave(System.Object sender, EventArgs e)
    {
      if (string.IsNullOrEmpty(Customer))
      {
        await DisplayAlert("Incomplete Settings", "Please select your Account", "OK");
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

      //clean "database"
      SQLiteConnection db = DependencyService.Get<ISQLite>().GetConnection();
      // Dropping and recreating the table removes all earlier rows, so one settings row remains
      // after the save. This is why the Pin is carried over from listSettings[0] below.
      db.DropTable<Settings>();
      db.CreateTable<Settings>();

      Settings saveSettings = new Settings();
      // Server is always written as "TMWeb" for rows saved here.
      saveSettings.Server = "TMWeb";
      saveSettings.CustomerNumber = Customer;
      saveSettings.UserID = EntryUserID.Text;
      saveSettings.Password = EntryPassword.Text;
      saveSettings.FriendlyName = LabelFriendlyName.Text.Replace("Selected Account: ", "");
      if (listSettings.Count == 0)
      {
        saveSettings.Pin = "";
      }
      else
      {
        saveSettings.Pin = listSettings[0].Pin;
      }
      App.Database.SaveItem<Settings>(saveSettings);
      // On a changed user ID, choosing Yes opens the sync page and removes this page from the
      // stack, so going back skips it. Choosing No keeps the page open and updates listSettings in
      // memory, so the pin button works on the new row. Because olduserid is not updated, saving
      // again asks the same question.
      if (olduserid != EntryUserID.Text)
      {
        if (await DisplayAlert("New UserID", "You have entered a new UserID would you like to goto the sync screen at this time?", "Yes", "No"))
        {
          await Navigation.PushAsync(new UploadDownload());
          Navigation.RemovePage(this);
        }
        else
        {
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
        // With an unchanged user ID the save is confirmed and the page is popped.
        await DisplayAlert("Settings Saved", "Your Settings have been saved.", "OK");
        await Navigation.PopAsync();
      }
    }


  }


}
