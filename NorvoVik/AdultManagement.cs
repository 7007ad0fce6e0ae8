/*
 * Lists every adult from App.Database sorted by name. Tapping one pushes its AdultDetails page.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using NorvoVik.Formats;
using NorvoVik.Models;

namespace NorvoVik
{
	public class AdultManagement : TMContentPage
	{
		private TMTextCellListView LV;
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
		public AdultManagement() : base(true)
		{
			LoadToolBar();
			TMHeader header = new TMHeader(true) { Text = "Select Adult..." };

			Title = "Adult Management";
			LV = new TMTextCellListView();
			// OrderBy uses the default string comparison on Name.
			var Adults = App.Database.GetAdults().ToList().OrderBy(o => o.Name).ToList();
			LV.ItemsSource = Adults;
			LV.ItemTapped += (object sender, ItemTappedEventArgs args) =>
			{
				var adult = args.Item as Adult;
				// Items that are not Adult cast to null and are ignored.
				if (adult == null)
				{
					return;
				}
				Navigation.PushAsync(new AdultDetails(adult));
				// Clearing the selection lets the same row be tapped again after returning.
				LV.SelectedItem = null;
			};
			TMStackLayout stack = new TMStackLayout(true, true);
			stack.Children.Add(header);
			stack.Children.Add(LV);
			Content = stack;
		}
	}
}
