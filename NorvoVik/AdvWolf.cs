/*
 * Builds the Wolf requirements page for one scout from tab-separated labels and recorded values,
 * matched by position. Each row's date is overridden by any locally saved change from
 * TELDEVIAFunctions.CheckChanges, and the row is colored by whether that change is uploaded. Rows
 * 0 and 1, and the two buttons below the list, open AdvAdventures for "WolfCore" and
 * "WolfElective". Other eligible rows build a Changes record and open the datepicker page. Header
 * arrows lead to AdvTiger and AdvBear, and the whole page is rebuilt in OnAppearing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using NorvoVik.Models;
using Flurl;
using Flurl.Http;
using NorvoVik.Formats;
using NorvoVik.ViewCells;
using SQLite;

namespace NorvoVik {
	public class AdvWolf : TMContentPage
	{
		/// <summary>
		/// Passed on to AdvTiger, AdvBear and AdvAdventures, so all of them read and label the same
		/// scout's data.
		/// </summary>
		AdvPageData _pageData;
		/// <summary>
		/// Assigned during the background row build and used by the tap handler to reset the
		/// selection.
		/// </summary>
		TMAdvList LV;

		public AdvWolf(AdvPageData pageData) : base(true){

			_pageData = pageData;

			LoadToolBar ();

		}

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			Advancement.CheckPage ("AdvWolf");
			// Because the page rebuilds on every appearance, rows pick up stored changes made
			// while another page was shown.
			LoadPage (_pageData);
		}

		async void LoadToolBar() {

			ToolbarItems.Add (new ToolbarItem { 
				Icon = "home.png",
				Name = "Home",
				Command = new Command(goHome)
			});
				
		} //LoadToolBar

		async void goHome() {
			await Navigation.PopToRootAsync ();
		}
			

		async void LoadPage(AdvPageData pageData) {

			try {
				// The loading dialog closes only when this using block ends, after the background
				// build and the Content assignment.
				using (UserDialogs.Instance.Loading("Loading")) {

					TMHeader title = new TMHeader (true);
					title.Text = "Wolf";
					Title = "Wolf";

					TMHeaderGrid Header = new TMHeaderGrid ();

					Image prevpage = new Image ();
					prevpage.Source = "Previous.png";

					Image nextpage = new Image ();
					nextpage.Source = "Next.png";
					nextpage.HorizontalOptions = LayoutOptions.End;

					var prevpageClick = new TapGestureRecognizer ();
					prevpageClick.Tapped += async (s, e) => {
						// If CheckPage returns true for "AdvTiger" this page is popped; otherwise
						// "AdvWolf" is added to _PreviousPage and a new AdvTiger is pushed.
						if(Advancement.CheckPage("AdvTiger")) {
							await Navigation.PopAsync();
						} else {
							Advancement._PreviousPage.Add("AdvWolf");
							await Navigation.PushAsync(new AdvTiger(_pageData));
						}
					};
					prevpage.GestureRecognizers.Add(prevpageClick);

					var nextpageClick = new TapGestureRecognizer ();
					nextpageClick.Tapped += async (s, e) => {
						if(Advancement.CheckPage("AdvBear")) {
							await Navigation.PopAsync();
						} else {
							Advancement._PreviousPage.Add("AdvWolf");
							await Navigation.PushAsync(new AdvBear(_pageData));
						}
					};
					nextpage.GestureRecognizers.Add(nextpageClick);

					// Grid columns: previous arrow in column 0, title in column 1, next arrow in
					// column 2.
					Header.Children.Add (prevpage, 0, 0);
					Header.Children.Add (title, 1, 0);
					Header.Children.Add (nextpage, 2, 0);

					TMStackLayout layout = new TMStackLayout (true, true);
					await Task.Run (() => {

						// Labels drive the row count and values are taken at the same index, so
						// four labels produce rows 0 to 3.
						string[] pageLabels = pageData.pageAdvanceLabels.Wolf.Split (new char[] { '\t' });
						string[] requirementData = pageData.pageAdv.Wolf.Split(new char[] {'\t'});

						var itemSource = new List<NameDateData> ();

						for (int i = 0; i < pageLabels.Length; i++) {
							var item = new NameDateData ();
							item.name = pageLabels [i];
							item.date = TELDEVIAFunctions.RDate (requirementData [i]);
							item.id = i;

							// The key is record number, item "Wolf" and the row index as text,
							// e.g. "1"; a hit replaces the date and chooses between the uploaded
							// and not-uploaded colors.
							Changes check = TELDEVIAFunctions.CheckChanges (new Changes { TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno, Item = "Wolf", ItemNumber = item.id.ToString ()});
							if (check != null) {
								item.color = Changes.ColorNotUploaded;
								if (check.Uploaded) {
									item.color = Changes.ColorUploaded;
								}
								item.date = check.Value;
							}

							itemSource.Add (item);
						}

						LV = new TMAdvList ();
						LV.ItemTapped += LV_ItemTapped;
						LV.ItemsSource = itemSource;

						layout.Children.Add (LV);

					});

					// Added after the list, these buttons appear beneath it and duplicate the
					// navigation of rows 0 and 1.
					TMButton core = new TMButton ();
					core.Text = "Core Adventures";
					core.Clicked += CoreAdventures_Clicked;
					layout.Children.Add (core);

					TMButton elective = new TMButton ();
					elective.Text = "Elective Adventures";
					elective.Clicked += ElectiveAdventures_Clicked;
					layout.Children.Add (elective);

					TMLabel label = new TMLabel (true);
					label.FontAttributes = FontAttributes.Bold;
					label.Text = pageData.pageScout.Name;

					StackLayout final = new TMStackLayout (true, true);
					final.Children.Add (label);
					final.Children.Add (Header);
					final.Children.Add (layout);

					Content = final;


				}

			} catch (Exception e) {
				var message = e.InnerException;
				await DisplayAlert ("Error", e.Message, "OK");
			}
		} 

		async void CoreAdventures_Clicked (object sender, EventArgs e)
		{
			await Navigation.PushAsync (new AdvAdventures (_pageData,"WolfCore"));
		}

		async void ElectiveAdventures_Clicked (object sender, EventArgs e)
		{
			await Navigation.PushAsync (new AdvAdventures (_pageData,"WolfElective"));
		}
			

		async void LV_ItemTapped (object sender, ItemTappedEventArgs e) {
			var item = e.Item as NameDateData;

			if (item != null) {
				// The first two rows are shortcuts to the adventure lists and return before the
				// edit check, so they never open the date picker.
				if (item.id == 0) {
					await Navigation.PushAsync (new AdvAdventures(_pageData, "WolfCore"));
					return;
				}

				if (item.id == 1) {
					await Navigation.PushAsync (new AdvAdventures(_pageData, "WolfElective"));
					return;
				}

				// Editing is allowed only for rows with a change color or the date "__/__/__";
				// other taps are ignored and the selection stays.
				if (item.color == Changes.ColorNotUploaded || item.color == Changes.ColorUploaded || item.date == "__/__/__") {
					var change = new Changes ();
					// The description is prefixed with "Wolf - " ahead of the row label.
					change.Description = string.Format ("Wolf - {0}", item.name);
					change.TELDEVIARecno = _pageData.pageAdv.TELDEVIARecno;
					change.Item = "Wolf";
					change.ItemNumber = item.id.ToString ();
					change.Value = item.date;
					change.ScoutName = _pageData.pageScout.Name;

					var result = TELDEVIAFunctions.CheckRecordNumber (change.TELDEVIARecno);
					// A non-empty string from CheckRecordNumber is shown as an alert, and the
					// picker is not opened.
					if (result != "") {
						await DisplayAlert ("Important", result, "OK");
					} else {
						ShowPicker (change);
					}

					LV.SelectedItem = null;
				}
			}
		}

		public void ShowPicker(Changes change) {
			Navigation.PushAsync (new datepicker (change));
		}
	} 

}
