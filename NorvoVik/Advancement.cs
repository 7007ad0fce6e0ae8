/*
 * Builds the advancement hub for one scout, where three tappable images in a grid open the rank,
 * Nova and special awards pages. The constructor loads the scout's advancement record and the
 * label set from App.Database once into an AdvPageData object, and that same object is passed to
 * each pushed page. The class also owns a static list of page names that other pages use as a
 * stack of navigation markers, and CheckPage pops the top entry when it matches.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;

namespace NorvoVik
{
    public class Advancement : Formats.TMContentPage
    {
        Models.Scout _scout;
        /// <summary>
        /// Static, so one list is shared by every page in the app for as long as the process runs;
        /// the setter can replace it.
        /// </summary>
        static List<string> PreviousPage = new List<string>();
        #region Setters and Getters
        public static List<string> _PreviousPage
        {
            get { return PreviousPage; }
            set { PreviousPage = value; }
        }

        Models.AdvPageData _pageData;

        Image Progress;

        Image RankAdv;

        Image Nova;

        Image SpecialAwards;

        /// <summary>
        /// Removes and reports the last entry only when it equals page. E.g. with [AdvWebelos,
        /// AdvArrow], CheckPage(AdvArrow) leaves [AdvWebelos] and returns true, while
        /// CheckPage(AdvWebelos) returns false and changes nothing; an empty list returns false.
        /// </summary>
        public static bool CheckPage(string page)
        {
            if (_PreviousPage.Count > 0)
            {
                if (_PreviousPage[_PreviousPage.Count - 1] == page)
                {
                    _PreviousPage.RemoveAt(_PreviousPage.Count - 1);
                    return true;
                }
            }
            return false;
        }

        async void LoadToolBar()
        {
            ToolbarItem homeButton = new ToolbarItem
            {
                Icon = "home.png",
                Name = "Home",
                Command = new Xamarin.Forms.Command(goHome)
            };

            this.ToolbarItems.Add(homeButton);
        }

        async void goHome()
        {
            await this.Navigation.PopToRootAsync();
        }

        #endregion


        public Advancement (Models.Scout scout)
            : base(true)
        {
            LoadToolBar();

            _scout = scout;

            Title = "Advancement";

            // Loaded once here, so every page pushed later shares this snapshot.
            _pageData = new Models.AdvPageData();
            _pageData.pageAdv = App.Database.GetAdv(_scout.TELDEVIARecno);
            _pageData.pageAdvanceLabels = App.Database.GetAdvLabels();
            _pageData.pageScout = _scout;

            // Three equal star rows (.5 each, so each takes a third of the height) in a single
            // column.
            var LayoutGrid = new Grid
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
                }
            };
            LayoutGrid.RowSpacing = 10;
            LayoutGrid.ColumnSpacing = 10;

            RankAdv = new Image();
            // CreateButton returns the image it was given, so this assignment only attaches the
            // tap handler.
            RankAdv = CreateButton(RankAdv, "AdvRank");
            RankAdv.BackgroundColor = Color.White;
            RankAdv.Source = "RankAdv.png";

            Nova = new Image();
            Nova = CreateButton(Nova, "AdvNova");
            Nova.BackgroundColor = Color.White;
            Nova.Source = "NovaBoard.png";


            SpecialAwards = new Image();
            SpecialAwards = CreateButton(SpecialAwards, "AdvSpecialAwards");
            SpecialAwards.BackgroundColor = Color.White;
            SpecialAwards.Source = "SpecialAwards.png";

            

            LayoutGrid.Children.Add(RankAdv, 0, 0);
            LayoutGrid.Children.Add(Nova, 0, 1);
            LayoutGrid.Children.Add(SpecialAwards, 0, 2);

            var LabelName = new Formats.TMLabel(true){FontAttributes = FontAttributes.Bold, Text=_scout.Name};


            Content = new Formats.TMStackLayout(false, true)
            {
                Children ={LabelName, LayoutGrid}

            };


        }


        /// <summary>
        /// Maps a page key to a new page; an unknown key pushes nothing.
        /// </summary>
        async System.Threading.Tasks.Task button_Clicked(string page)
        {
            if (page == "AdvRank")
            {
                await Navigation.PushAsync(new AdvRank(_pageData));
            }

            if (page == "AdvNova")
            {
                await Navigation.PushAsync(new AdvNova(_pageData));
            }

            if (page == "AdvSpecialAwards")
            {
                await Navigation.PushAsync(new AdvSpecialAwards(_pageData));
            }
        }


        /// <summary>
        /// Wires a tap on the image to button_Clicked with the given page key and returns the same
        /// image.
        /// </summary>
        Image CreateButton(Image image, string page)
        {
            var tapped = new TapGestureRecognizer();


            tapped.Tapped += async (s, e) =>
            {
                await button_Clicked(page);
            };

            image.GestureRecognizers.Add(tapped);

            return image;
        }
    }
}
