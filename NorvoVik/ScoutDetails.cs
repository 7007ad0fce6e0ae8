/*
 * Shows the chosen scout's name above three tappable images for personal, medical and advancement
 * data. Each tap fetches permissions again and either shows a Password Protected alert or pushes
 * the matching detail page with the same Scout object. The three checks differ: personal data is
 * refused only when ScoutPersonal is NONE and contact info is also denied. Medical data is refused
 * when medical access is off or ScoutPersonal is NONE, and advancement depends on the Advancement
 * level alone.
 */
using System;
using Xamarin.Forms;
using Flurl;
using Flurl.Http;
using NorvoVik.Models;
using UserDialogs=Acr.UserDialogs.UserDialogs;
using NorvoVik.Formats;

namespace NorvoVik
{
    public class ScoutDetails : TMContentPage
    {
        Image ScoutPersonal, ScoutMedical, Advancement;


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

        private async void goHome()
        {
            await Navigation.PopToRootAsync();
        }


        /// <summary>
        /// scout's Name fills the title label, and the same object is handed to whichever detail
        /// page is opened.
        /// </summary>
        public ScoutDetails(Scout scout) : base(true) 
        {
            // Create the page toolbar
            LoadToolBar();

            // Page Title
            Title = "Scout Management";


            // Three equal star rows in one column give each image a third of the height.
            Grid templateGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,

                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(.5, GridUnitType.Star) },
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
            
            ScoutPersonal = new Image {
                Source = "PersonalScoutBoard.png",
                BackgroundColor=Color.White};
            
            ScoutMedical = new Image {
                Source = "MedicalInfo.png",
                BackgroundColor=Color.White};

            Advancement = new Image {
                Source = "Advancement.png",
                BackgroundColor=Color.White
            };

            templateGrid.Children.Add(ScoutPersonal, 0, 0);
            templateGrid.Children.Add(ScoutMedical, 0, 1);
            templateGrid.Children.Add(Advancement, 0, 2);


            // Click row
            TapGestureRecognizer imageTapped = new TapGestureRecognizer();
            imageTapped.Tapped += async (s, e) =>
            {
                Permissions permissions = await TELDEVIAFunctions.GetPermissions();
                // ToUpper makes the NONE test case-insensitive, so "none" or "None" also count.
                // For example, ScoutPersonal NONE with ScoutContactInfo true still opens the page,
                // because both conditions must hold to refuse.
                if ((permissions.ScoutPersonal.ToUpper() == "NONE") && (permissions.ScoutContactInfo == false))
                {
                    await DisplayAlert("Password Protected", "Your PackMaster Web 'UserID' does not have access to Scout Personal data.", "OK");
                }
                else
                {
                    Navigation.PushAsync(new ScoutPersonal(scout));
                }
            };
            ScoutPersonal.GestureRecognizers.Add(imageTapped);


            // Click row
            imageTapped = new TapGestureRecognizer();
            imageTapped.Tapped += async (s, e) =>
            {
                Permissions permissions = await TELDEVIAFunctions.GetPermissions();
                // Either condition alone refuses access: medical access set to true still shows
                // the alert when ScoutPersonal is NONE.
                if ((permissions.ScoutMedical == false) || (permissions.ScoutPersonal.ToUpper() == "NONE"))
                {
                    await DisplayAlert("Password Protected", "Your PackMaster Web 'UserID' does not have access to Scout Medical data.", "OK");
                }
                else
                // Open the ScoutMedical page
                Navigation.PushAsync(new ScoutMedical(scout));
            };
            ScoutMedical.GestureRecognizers.Add(imageTapped);


            // Click row
            imageTapped = new TapGestureRecognizer();
            imageTapped.Tapped += async (s, e) =>
            {
                Permissions permissions = await TELDEVIAFunctions.GetPermissions();
                // Only the Advancement level is consulted here; the personal and contact flags
                // play no part.
                if (permissions.Advancement.ToUpper() == "NONE")
                {
                    await DisplayAlert("Password Protected", "Your PackMaster Web 'UserID' does not have access to Scout Advancement data.", "OK");
                }
                else
                {

                    Navigation.PushAsync(new Advancement(scout));
                }
            };
            Advancement.GestureRecognizers.Add(imageTapped);

            // A bold label placed above the grid shows which scout the three options apply to.
            TMLabel TitleText = new TMLabel(true);
            TitleText.FontAttributes = FontAttributes.Bold;
            TitleText.Text = scout.Name;

            var stack = new TMStackLayout(false, true)
            {
                Children ={
                    TitleText,
                    templateGrid
                }
            };

            Content = stack;
        }
    }
}
