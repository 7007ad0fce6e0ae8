using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using NorvoVik.Formats;
using NorvoVik.Models;

namespace NorvoVik
{
	public class ActivityDetails : TMContentPage
	{
		Activity _activity;
		TMHeader hdr1 = new TMHeader(true);
		TMLabel lbl1 = new TMLabel(true);

		private async void LoadToolBar()
		{
			ToolbarItem ti1 = new ToolbarItem
			{
				Icon = "home.png",
				Name = "Home",
				Command = new Command(goHome)
			};
			this.ToolbarItems.Add(ti1);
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
				if (await CanWrite())
				{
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
			TMStackLayout sl1 = new TMStackLayout(false, true);
			sl1.Children.Add(hdr1);
			sl1.Children.Add(lbl1);
			sl1.Children.Add(edit);
			sl1.Children.Add(attendance);
			Content = sl1;
		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
			hdr1.Text = _activity.Name;
			lbl1.Text = _activity.Details;
		}
		private async Task<bool> CanWrite()
		{
			var permissions = await TELDEVIAFunctions.GetPermissions();
			if (permissions.Activities.ToUpper() == "WRITE" || permissions.Activities.ToUpper() == "ADD")
			{
				return true;
			}
			await DisplayAlert("Password Protected", "Your PackMaster Web 'UserID' does not have write access to Activities.", "OK");
			return false;
		}
	}
}
