/*
 * Shows one activity's name and details on a page, with a toolbar button that returns to the root
 * page and two buttons that open the edit page and the attendance page. The labels are filled in
 * OnAppearing, not in the constructor, so they are read again from the held activity each time the
 * page comes back into view. Both buttons go through CanWrite first, so nothing opens unless the
 * stored Activities permission allows writing.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using NorvoVik.Formats;
using NorvoVik.Models;

namespace NorvoVik
{
	public class ActivityDetails : TMContentPage
	{
		/// <summary>
		/// The one activity this page shows; OnAppearing and both button handlers read it.
		/// </summary>
		Activity _activity;
		TMHeader header = new TMHeader(true);
		TMLabel details = new TMLabel(true);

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
		public ActivityDetails(Activity activity) : base(true)
		{
			LoadToolBar();
			_activity = activity;
			Title = "Activity Management";

			TMButton edit = new TMButton { Text = "Edit Activity" };
			edit.Clicked += async (s, e) =>
			{
				// The permission is read again from the database on every tap, not once when the
				// page is built.
				if (await CanWrite())
				{
					// The edit page gets both the activity and its Level.
					await Navigation.PushAsync(new ActivityEdit(_activity, _activity.Level));
				}
			};
			TMButton attendance = new TMButton { Text = "Attendance" };
			attendance.Clicked += async (s, e) =>
			{
				if (await CanWrite())
				{
					await Navigation.PushAsync(new Attendance(_activity));
				}
			};
			TMStackLayout stack = new TMStackLayout(false, true);
			stack.Children.Add(header);
			stack.Children.Add(details);
			stack.Children.Add(edit);
			stack.Children.Add(attendance);
			Content = stack;
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
			header.Text = _activity.Name;
			details.Text = _activity.Details;
		}
		private async Task<bool> CanWrite()
		{
			var permissions = await TELDEVIAFunctions.GetPermissions();
			// ToUpper makes the check ignore letter case, so "write" and "Add" pass as well as
			// "WRITE" and "ADD"; any other value shows the alert and returns false.
			if (permissions.Activities.ToUpper() == "WRITE" || permissions.Activities.ToUpper() == "ADD")
			{
				return true;
			}
			await DisplayAlert("Password Protected", "Your PackMaster Web 'UserID' does not have write access to Activities.", "OK");
			return false;
		}
	}
}
