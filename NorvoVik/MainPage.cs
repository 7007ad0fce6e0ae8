/*
 * Builds the home screen: a two-by-two grid of white images, each opening one management area,
 * plus toolbar items for settings and sync. Every image tap runs two checks in order,
 * CheckSettings then CheckVersion, and navigates only when both return true; CheckVersion is never
 * reached while the settings table is empty. The sync toolbar item goes through CheckSettings
 * alone before opening the upload/download page. Both checks show their own alerts and may push a
 * different page themselves, returning false so the tapped page is not pushed on top of it.
 */
using NorvoVik.Formats;
using NorvoVik.Models;
using System;
using System.Linq;
using Xamarin.Forms;
using Flurl;
using Flurl.Http;
using UserDialogs=Acr.UserDialogs.UserDialogs;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace NorvoVik
{
    public class MainPage : ContentPage
    {
        public MainPage()
        {
            Title = "PackMaster Mobile";
            ToolbarItem settings = new ToolbarItem
            {
                Icon = "Settings.png",
                Name = "Settings",
                Command = new Command(ShowSettingsPage)
            };
            ToolbarItems.Add(settings);

            ToolbarItem syncData = new ToolbarItem
            {
                Icon = "sync.png",
                Name = "Sync",
                Command = new Command(ShowSyncPage)
            };
            ToolbarItems.Add(syncData);


            // Two equal star rows and two equal star columns split the space left after the
            // 40-unit padding and 20-unit spacing, so each image cell gets half of the remaining
            // width and height.
            Grid templateGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,

                RowDefinitions =
            {
                new RowDefinition { Height = new GridLength(.5, GridUnitType.Star) },
                new RowDefinition { Height = new GridLength(.5, GridUnitType.Star) }
            },

                ColumnDefinitions =
            {
                new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) },
                new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) }
            },

                Padding = new Thickness(40),
                RowSpacing = 20,
                ColumnSpacing = 20
            };
            
            Image Scout = new Image { Source = "ScoutManagement300w.png",
                BackgroundColor=Color.White};

            Image Misc = new Image { Source = "MiscSign.png",
                BackgroundColor =Color.White };

            Image Activity = new Image { Source = "Activities.png",
                BackgroundColor=Color.White };

            Image Adult = new Image { Source = "leader300w.png",
                BackgroundColor=Color.White};

            // Children.Add takes the column first and then the row, so Scout sits top-left, Misc
            // top-right, Activity bottom-right and Adult bottom-left.
            templateGrid.Children.Add(Scout, 0, 0);
            templateGrid.Children.Add(Misc, 1, 0);
            templateGrid.Children.Add(Activity, 1, 1);
            templateGrid.Children.Add(Adult, 0, 1);
            templateGrid.BackgroundColor = Color.White;


            // Click row
            TapGestureRecognizer imageTapped = new TapGestureRecognizer();
            // The checks are awaited in sequence, and a false from either one ends the tap with no
            // navigation.
            imageTapped.Tapped += async (s, e) =>
            {
                if (await CheckSettings())
                {
                    if (await CheckVersion())
                    {
                        await Navigation.PushAsync(new ScoutManagement());
                    }

                }
            };
            Scout.GestureRecognizers.Add(imageTapped);


            // Click row
            imageTapped = new TapGestureRecognizer();
            imageTapped.Tapped += async (s, e) =>
            {
                if (await CheckSettings())
                {
                    if (await CheckVersion())
                    {
                        await Navigation.PushAsync(new MiscPage());
                    }
                }
            };
            Misc.GestureRecognizers.Add(imageTapped);


            // Click row
            imageTapped = new TapGestureRecognizer();
            imageTapped.Tapped += async (s, e) =>
            {
                if (await CheckSettings())
                {
                    if (await CheckVersion())
                    {
                        await Navigation.PushAsync(new ActivityManagement());
                    }

                }
            };
            Activity.GestureRecognizers.Add(imageTapped);

            // Click row
            imageTapped = new TapGestureRecognizer();
            imageTapped.Tapped += async (s, e) =>
            {
                 if (await CheckSettings())
                 {
                     if (await CheckVersion())
                     {
                         await Navigation.PushAsync(new AdultManagement());
                     }
                 }
            };
            Adult.GestureRecognizers.Add(imageTapped);
            
            Content = templateGrid;


        }


        /// <summary>
        /// Pushes the settings selection page directly, with no settings or version check first.
        /// </summary>
        private void ShowSettingsPage()
        {
            Navigation.PushAsync(new SettingsSelect());
        }



        /// <summary>
        /// Command takes a plain Action, so this wrapper hands off to the async settings check and
        /// navigation.
        /// </summary>
        private void ShowSyncPage()
        {
            UpLoadDownload();
        }

        private async Task UpLoadDownload()
        {
            if (await CheckSettings())
            {
                await Navigation.PushAsync(new UploadDownload());
            }
        }


        /// <summary>
        /// The table is created before it is counted, so the count query has a table to read on
        /// first launch.
        /// </summary>
        private async Task<bool> CheckSettings()
        {
            // Check whether the settings table is empty
            DependencyService.Get<ISQLite>().GetConnection().CreateTable<Models.Settings>();
            if (App.Database.GetSettings().Count() == 0)
            {
                // DisplayAlert returns true for OK. OK opens the settings entry page and Cancel
                // does nothing, but both paths return false, so the caller does not open its own
                // page.
                if (await DisplayAlert("Web Settings Error", "Please enter your PackMaster Web Settings.", "OK", "Cancel"))
                {
                    await Navigation.PushAsync(new SettingsPageNew());
                    return false;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Fetches permissions and treats a DatabaseVersion of -1 as never synced, offering to open
        /// the sync page. Any other value is passed to TELDEVIAFunctions.CheckDatabaseversion,
        /// which decides whether the local data is current enough.
        /// </summary>
        private async Task<bool> CheckVersion()
        {
            Models.Permissions permissions = await TELDEVIAFunctions.GetPermissions();
            
            // Send alert if database is not up to date or version is too low
            if (permissions.DatabaseVersion == -1)
            {
                if (await DisplayAlert("Sync Database?", "You have not yet synced your database.  Would you like to sync at this time?", "Yes", "No"))
                {
                    await Navigation.PushAsync(new UploadDownload());
                }
                // Returns false whether or not the user chose to sync, so the requested area is
                // never pushed over the sync page.
                return false;
            }
            else if (TELDEVIAFunctions.CheckDatabaseversion(permissions) == false)
            {
                // This alert has a single button and only informs the user before navigation is
                // blocked.
                await DisplayAlert("App Update", "Please make sure you have the lastest update for PM Mobile and sync your data to get the latest database changes.", "OK");
                return false;
            }
            return true;
        }

    }

}
