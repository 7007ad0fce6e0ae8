/*
 * Shows one adult's management hub as two image tiles, one for personal data and one for medical
 * data. Permissions are fetched again on every tap, not cached. Each tap either pushes the
 * matching detail page or shows an access alert. A toolbar home button pops back to the root page.
 */
using System;
using Xamarin.Forms;
using NorvoVik.Formats;
using NorvoVik.Models;

namespace NorvoVik
{
	public class AdultDetails : TMContentPage
	{
		private async void LoadToolBar()
		{
            ToolbarItem homeButton = new ToolbarItem
			{
				Icon = "home.png",
				Name = "Home",
				Command = new Command(goHome)
			};
			this.ToolbarItems.Add(homeButton);
			
		}
		private async void goHome()
		{
			await Navigation.PopToRootAsync();
		}
		public AdultDetails(Adult adult) : base(true)
		{
			LoadToolBar();
			TMHeader header = new TMHeader(true) { Text = adult.Name };

			Title = "Adult Management";

			// The two rows have equal star heights, so the two images share the vertical space
			// evenly.
			Grid mygrid = new Grid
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

            Image ImageAdultPersonal = new Image { BackgroundColor = Color.White, Source = "PersonalAdultBoard.png" };
            Image ImageAdultMedical = new Image { BackgroundColor = Color.White, Source = "MedicalInfo.png" };

            mygrid.Children.Add(ImageAdultPersonal, 0, 0);
            mygrid.Children.Add(ImageAdultMedical, 0, 1);
			
			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += async (s, e) =>
			{
				var permissions = await TELDEVIAFunctions.GetPermissions();
				// Access is refused only when the personal level is "NONE" (compared
				// case-insensitively) and contact info is also not allowed. Either one alone is
				// enough to open AdultPersonal.
				if (permissions.AdultPersonal.ToUpper() == "NONE" && !permissions.AdultContactInfo)
				{
					await DisplayAlert("Password Protected", "Your PackMaster Web 'UserID' does not have access to Adult Personal data.", "OK");
				}
				else
				{
					Navigation.PushAsync(new AdultPersonal(adult));
				}
			};
			ImageAdultPersonal.GestureRecognizers.Add(tapGestureRecognizer);

			// A new recognizer is created so each image gets its own handler. Reusing the first
			// one would add the personal handler to the medical image.
			tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += async (s, e) =>
			{
				var permissions = await TELDEVIAFunctions.GetPermissions();
				// Medical access needs the medical flag and a personal level other than "NONE". It
				// is also refused when this adult's DoctorName reads "PROTECTED".
				if (!permissions.AdultMedical || permissions.AdultPersonal.ToUpper() == "NONE" || adult.DoctorName.ToUpper() == "PROTECTED")
				{
					// The per-adult "PROTECTED" case is checked first, so its specific message
					// wins even when a general permission is also missing.
					if (adult.DoctorName.ToUpper() == "PROTECTED")
					{
						await DisplayAlert("Password Protected", "Your PackMaster Web 'UserID' does not have access to this Adult's Medical data.", "OK");
					}
					else
					{ 
						await DisplayAlert("Password Protected", "Your PackMaster Web 'UserID' does not have access to Adult Medical data.", "OK");
					}
				}
				else
				{
					Navigation.PushAsync(new AdultMedical(adult));
				}
			};
			ImageAdultMedical.GestureRecognizers.Add(tapGestureRecognizer);
			TMStackLayout stack = new TMStackLayout(false, true);
			stack.Children.Add(header);
			stack.Children.Add(mygrid);
			Content = stack;
		}
	}
}
