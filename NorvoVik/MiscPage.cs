/*
 * Shows a one-column page with two tappable images, one for group texts and one for group emails.
 * CreateButton attaches a tap handler that passes a page key to button_Clicked. button_Clicked
 * fetches permissions and opens the matching compose page only when CanEmail is true; otherwise it
 * shows an alert. A home toolbar item pops the stack back to its root page.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Flurl;
using Flurl.Http;
using NorvoVik.Models;
using UserDialogs=Acr.UserDialogs.UserDialogs;
using NorvoVik.Formats;

namespace NorvoVik
{
	public class MiscPage : TMContentPage
	{
        Image Texting, Emailing, Swimming, imagePartialMB, imageMBDetails, imageMBC;
        Scout _scout;


        private async void LoadToolBar()
        {
            ToolbarItem Home = new ToolbarItem
            {
                Icon = "home.png",
                Name = "Home",
                Command = new Command(goHome)
            };
            ToolbarItems.Add(Home);
        }

        /// <summary>
        /// Pops every page above the root, however deep the navigation stack is.
        /// </summary>
        private async void goHome()
        {
            await Navigation.PopToRootAsync();
        }


        public MiscPage() : base(true) {
            // Create the page toolbar
            LoadToolBar();

			// Page Title
            Title = "PM Mobile";


            // Two equal star rows in a single column stack the text image above the email image,
            // each taking half of the height.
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
                    new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) }

                },
                RowSpacing = 10,
                ColumnSpacing = 10
            };
            
             Texting = new Image { Source = "SMSBoard.png",
                BackgroundColor=Color.White};
            
             Emailing = new Image { Source = "EmailBoard.png",
                BackgroundColor=Color.White};

            templateGrid.Children.Add(Texting, 0, 0);
            templateGrid.Children.Add(Emailing, 0, 1);

            // The keys passed here must match the strings compared in button_Clicked; a key that
            // matches neither makes the tap do nothing.
            CreateButton(Texting, "BulkText");
            CreateButton(Emailing, "Emailing");

            var stack = new TMStackLayout(false, true)
            {
                Children ={
                   templateGrid
                }
            };

            Content = stack;

        }




        /// <summary>
        /// Permissions are fetched again on each tap, so the check uses whatever GetPermissions
        /// returns at that moment. Both keys test the same CanEmail flag and differ only in the
        /// page pushed.
        /// </summary>
        async Task button_Clicked(string page)
        {
            // Open the requested page
            if (page == "BulkText")
            {
                Models.Permissions permissions = await TELDEVIAFunctions.GetPermissions();
                if (permissions.CanEmail == false)
                {
                    await DisplayAlert("Password Protected", "Your TroopMaster Web 'UserID' does not have access to send group emails/txt.", "OK");
                }
                else
                {
                    await Navigation.PushAsync(new BulkText());
                }
            }

            if (page == "Emailing")
            {
                Models.Permissions permissions = await TELDEVIAFunctions.GetPermissions();
                if (permissions.CanEmail == false)
                {
                    await DisplayAlert("Password Protected", "Your TroopMaster Web 'UserID' does not have access to send group emails/txt.", "OK");
                }
                else
                {
                    await Navigation.PushAsync(new BulkEmail());
                }
            }
        }


      // Function used to add a tag to an image
      private Image CreateButton(Image image, string page) 
      {
        // The lambda captures page, so each image sends its own key to button_Clicked.
        var tgr = new TapGestureRecognizer();
        tgr.Tapped += async (s, e) =>
        {
            await button_Clicked(page);
        };
        
        image.GestureRecognizers.Add(tgr);
        
        // Returns the same image it was given, now tappable; the constructor ignores this return
        // value.
        return image;
      }
	}
}
