/*
 * Builds a page where the user picks which of two web account settings screens to open, with Home
 * and Sync toolbar items. Each version button first checks the saved settings and pending changes.
 * It refuses to switch when changes exist and the first saved server belongs to the other version,
 * with "tmweb" marking the old one. Sync opens the upload/download page only once at least one
 * settings row exists. Otherwise it offers to open a fresh copy of this selection page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NorvoVik.Formats;
using NorvoVik.Models;
using Xamarin.Forms;

namespace NorvoVik
{
	public class SettingsSelect : TMContentPage
	{
		TMButton SettingsNew;
		TMButton SettingsOld; 

		/// <summary>
		/// Builds the toolbar first, then stacks a header and two label-and-button pairs, each
		/// label describing the version its button opens, inside a scroll view.
		/// </summary>
		public SettingsSelect() : base (true) 
		{
			LoadToolBar();
			TMHeader header = new TMHeader(true){
				Text = "Select PackMaster Web Version"
			};
			Title = "Settings Select";

			TMStackLayout SettingsDetails = new TMStackLayout(false, true);
			SettingsDetails.Children.Add (header);

			TMLabel label = new TMLabel (true) {
				Text = "My Pack is using PackMaster Web (released prior to 2016)"
			};

			SettingsDetails.Children.Add (label);

			SettingsOld = new TMButton();
			SettingsOld.Text = "PackMaster Web Settings";
			SettingsOld.Clicked += SettingsOld_Clicked;
			SettingsDetails.Children.Add (SettingsOld);
		
			label = new TMLabel (true) {
				Text = "My Pack is using PackMaster Web v2.0 (released spring of 2017)"
			};

			SettingsDetails.Children.Add (label);

			SettingsNew = new TMButton();
			SettingsNew.Text = "PackMaster Web 2.0 Settings";
			SettingsNew.Clicked += SettingsNew_Clicked;
			SettingsDetails.Children.Add (SettingsNew);
				
			TMScrollView scroller = new TMScrollView (true) {
				Content = SettingsDetails
			};

			Content = scroller;
		}

		/// <summary>
		/// Adds Home, which pops back to the root page, and Sync, which runs the settings check
		/// before syncing.
		/// </summary>
		async void LoadToolBar()
		{

			ToolbarItem Home = new ToolbarItem
			{
				Icon = "home.png",
				Name = "Home",
				Command = new Command(goHome)

			};

			ToolbarItems.Add(Home);

			ToolbarItem Sync = new ToolbarItem
			{
				Icon = "sync.png",
				Name = "Sync",
				Command = new Command(ShowSyncPage)

			};

			ToolbarItems.Add(Sync);

		}

		void ShowSyncPage()
		{
			UpLoadDownload();
		}

		async Task UpLoadDownload()
		{
			if (await CheckSettings())
				await Navigation.PushAsync(new UploadDownload());
		}

		/// <summary>
		/// Creates the Settings table before querying so the count works on a fresh database.
		/// Returns true only when a settings row exists; both dialog answers return false, and OK
		/// also pushes a new selection page.
		/// </summary>
		async Task<bool> CheckSettings()
		{
			DependencyService.Get<ISQLite>().GetConnection().CreateTable<Settings>();

			if (App.Database.GetSettings().Count() == 0)
			{

				bool answer = await DisplayAlert("Web Account Settings", "You must first configure your web account settings and then sync with your TM Web database.", "OK", "Cancel");

				if (answer)
				{
					Navigation.PushAsync(new SettingsSelect());
					return false;
				}
				else
				{
					return false;
				}
			}
			return true;

		}


		private async void goHome()
		{
			await Navigation.PopToRootAsync();

		}

		private async void SettingsOld_Clicked(object sender, EventArgs e)
		{

			DependencyService.Get<ISQLite>().GetConnection();
			List<Settings> settings = App.Database.GetSettings().ToList();
			var changes = App.Database.GetChanges();
			// With no saved settings the check is skipped and the old settings page opens
			// directly. For example, server "TMWeb" plus two changes shows the alert and stays
			// here, because the comparison ignores case.
			if (settings.Count() > 0 && settings[0].Server.ToLower() == "tmweb" && changes.Count() > 0)
			{
				await DisplayAlert("Unsynced Changes", "You still have changes that have either not been synced or approved.  Please click the sync icon in your tool bar, then click View Changes and Clear All Changes before switching sites.", "OK");
				return;
			}

			Navigation.PushAsync(new SettingsPage());

		}

		private async void SettingsNew_Clicked(object sender, EventArgs e)
		{

			DependencyService.Get<ISQLite>().GetConnection();
			List<Settings> settings = App.Database.GetSettings().ToList();
			var changes = App.Database.GetChanges();
			// Mirrors the old-version check: switching is refused when any server other than
			// "tmweb" is saved and changes are pending.
			if (settings.Count() > 0 && settings[0].Server.ToLower() != "tmweb" && changes.Count() > 0)
			{
				await DisplayAlert("Unsynced Changes", "You still have changes that have either not been synced or approved.  Please click the sync icon in your tool bar, then click View Changes and Clear All Changes before switching sites.", "OK");
				return;
			}

			Navigation.PushAsync(new SettingsPageNew());

		}

	}



}
