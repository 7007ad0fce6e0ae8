/*
 * Lists every scout from the local database, sorted by name, and opens that scout's detail page
 * when a row is tapped. A home toolbar item returns to the navigation root.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Flurl;
using Flurl.Http;
using NorvoVik.Models;
using System.Linq;
using UserDialogs=Acr.UserDialogs.UserDialogs;
using NorvoVik.Formats;

namespace NorvoVik
{
	public class ScoutManagement : TMContentPage
	{
        TMTextCellListView LV; 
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


        public ScoutManagement(): base(true)
        {
            // Create the page toolbar
            LoadToolBar();


            TMHeader header = new TMHeader(true) { 
                Text = "Select Scout..."
            };

            // Page Title
            Title = "Scout Management";


            // Create ListView
            LV = new TMTextCellListView {};
            // OrderBy is a stable sort, so scouts that share a name keep their database order; for
            // example Ben, Al, Cy is shown as Al, Ben, Cy. The list is read once, when the page is
            // built.
            List<Scout> scoutdata = App.Database.GetScouts().ToList().OrderBy(o=>o.Name).ToList();
            LV.ItemsSource = scoutdata;

            
            // The row is deselected after the push, so it does not stay highlighted and can be
            // tapped again. The as cast yields null for an item that is not a Scout, and that item
            // is skipped.
            LV.ItemTapped += (object sender, ItemTappedEventArgs args) =>
            {
                var selectedScout = args.Item as Scout;
                if (selectedScout == null)
                    return; // has been set to null, do not 'process' tapped event

                // Open Scout Info Page
                Navigation.PushAsync(new ScoutDetails(selectedScout));

                // de-select the row
                LV.SelectedItem = null;
            };




            var stack = new TMStackLayout(true, true)
            {
               Children ={
                    header,
                    LV
                }
            };

            Content = stack;
		}

    }
}
