/*
 * Shows a scout's name above a column of seven tappable rank board images, Lion through Arrow, and
 * opens the matching advancement page when one is tapped. The constructor builds each image
 * through CreateButton, which attaches a tap recognizer that calls button_Clicked with the rank's
 * label. button_Clicked then pushes the page for that label, passing along the same AdvPageData.
 * The scout's current rank decides which board gets a gray background instead of white, and a
 * toolbar Home item returns to the root page.
 */
using System;
using System.Threading.Tasks;
using NorvoVik.Models;
using Acr.UserDialogs;
using Xamarin.Forms;


namespace NorvoVik
{
    public class AdvRank : Formats.TMContentPage
    {

        /// <summary>
        /// Holds the scout and advancement data handed to the constructor; it is passed on to every
        /// rank page pushed from here.
        /// </summary>
        AdvPageData _pageData;

        /// <summary>
        /// Adds a Home toolbar item whose command runs goHome; it is called from the constructor,
        /// so each page instance gets one such item.
        /// </summary>
        async void LoadToolBar()
        {
            ToolbarItem homeButton = new ToolbarItem
            {
                Icon = "home.png",
                Name = "Home",
                Command = new Command(goHome)
            };
            this.ToolbarItems.Add(homeButton);
        }

        /// <summary>
        /// Pops every page above the root off the navigation stack.
        /// </summary>
        async void goHome()
        {
            await Navigation.PopToRootAsync();
        }

        public AdvRank(AdvPageData pageData)
        : base(true)
        {
            LoadToolBar();
            Title = "Rank Advancements";
            _pageData = pageData;

            // Eight equal rows are defined while the images fill rows 0 to 6, so each image takes
            // one eighth of the height left after spacing.
            var grid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.5, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.5, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.5, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.5, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.5, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.5, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.5, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(.5, GridUnitType.Star) });

            grid.RowSpacing = 10;
            grid.ColumnSpacing = 10;

            // CreateButton returns the same Image it was given, now tappable; the label string
            // must match a case in button_Clicked or taps do nothing.
            var Lion = new Image();
            Lion = CreateButton(Lion, "Lion");
            Lion.BackgroundColor = Xamarin.Forms.Color.White;
            Lion.Source = "LionBoard.png";

            var Bobcat = new Image();
            Bobcat = CreateButton(Bobcat, "Bobcat");
            Bobcat.BackgroundColor = Xamarin.Forms.Color.White;
            Bobcat.Source = "BobcatBoard.png";

            var Tiger = new Image();
            Tiger = CreateButton(Tiger, "Tiger");
            Tiger.BackgroundColor = Xamarin.Forms.Color.White;
            Tiger.Source = "TigerBoard.png";

            var Wolf = new Image();
            Wolf = CreateButton(Wolf, "Wolf");
            Wolf.BackgroundColor = Xamarin.Forms.Color.White;
            Wolf.Source = "WolfBoard.png";

            var Bear = new Image();
            Bear = CreateButton(Bear, "Bear");
            Bear.BackgroundColor = Xamarin.Forms.Color.White;
            Bear.Source = "BearBoard.png";

            var Webelos = new Image();
            Webelos = CreateButton(Webelos, "Webelos");
            Webelos.BackgroundColor = Xamarin.Forms.Color.White;
            Webelos.Source = "WebelosBoard.png";

            var Arrow = new Image();
            Arrow = CreateButton(Arrow, "Arrow");
            Arrow.BackgroundColor = Xamarin.Forms.Color.White;
            Arrow.Source = "ArrowBoard.png";

            // Grays the board of the rank after the scout's current one, compared through ToUpper
            // so case does not matter. An empty rank grays Lion, "Wolf" grays Bear and "Webelos"
            // grays Arrow. At most one board matches because each check tests a different value,
            // and any other rank leaves all seven white.
            if (_pageData.pageScout.Rank.ToUpper() == "")
            {
                Lion.BackgroundColor = Color.FromRgb(220, 220, 220); ;
            }
            if (_pageData.pageScout.Rank.ToUpper() == "LION")
            {
                Bobcat.BackgroundColor = Color.FromRgb(220, 220, 220); ;
            }
            if (_pageData.pageScout.Rank.ToUpper() == "BOBCAT")
            {
                Tiger.BackgroundColor = Color.FromRgb(220, 220, 220); ;
            }
            if (_pageData.pageScout.Rank.ToUpper() == "TIGER")
            {
                Wolf.BackgroundColor = Color.FromRgb(220, 220, 220); ;
            }
            if (_pageData.pageScout.Rank.ToUpper() == "WOLF")
            {
                Bear.BackgroundColor = Color.FromRgb(220, 220, 220); ;
            }
            if (_pageData.pageScout.Rank.ToUpper() == "BEAR")
            {
                Webelos.BackgroundColor = Color.FromRgb(220, 220, 220); ;
            }
            if (_pageData.pageScout.Rank.ToUpper() == "WEBELOS")
            {
                Arrow.BackgroundColor = Color.FromRgb(220, 220, 220); ;
            }


            grid.Children.Add(Lion, 0, 0);
            grid.Children.Add(Bobcat, 0, 1);
            grid.Children.Add(Tiger, 0, 2);
            grid.Children.Add(Wolf, 0, 3);
            grid.Children.Add(Bear, 0, 4);
            grid.Children.Add(Webelos, 0, 5);
            grid.Children.Add(Arrow, 0, 6);

            Formats.TMLabel header = new Formats.TMLabel(true)
            {
                FontAttributes = FontAttributes.Bold,
                Text = pageData.pageScout.Name
            };

            Formats.TMStackLayout layout = new Formats.TMStackLayout(false, true)
            {
                Children = { header,
                         grid
                    }
            };

            this.Content = layout;
        }

        /// <summary>
        /// Matches the tapped label by exact, case-sensitive comparison and pushes a new page for
        /// that rank; an unknown label pushes nothing.
        /// </summary>
        async Task button_Clicked(String page)
        {

            if (page == "Lion")
            {
                await Navigation.PushAsync(new AdvLion(_pageData));

            }
            if (page == "Bobcat")
            {
                await Navigation.PushAsync(new AdvBobcat(_pageData));

            }
            if (page == "Tiger")
            {
                await Navigation.PushAsync(new AdvTiger(_pageData));

            }
            if (page == "Wolf")
            {
                await Navigation.PushAsync(new AdvWolf(_pageData));

            }
            if (page == "Bear")
            {
                await Navigation.PushAsync(new AdvBear(_pageData));

            }
            if (page == "Webelos")
            {
                await Navigation.PushAsync(new AdvWebelos(_pageData));

            }
            if (page == "Arrow")
            {
                await Navigation.PushAsync(new AdvArrow(_pageData));

            }

        }

        /// <summary>
        /// The tap handler captures this image's label and awaits button_Clicked with it; the same
        /// image is handed back so callers can keep configuring it.
        /// </summary>
        Xamarin.Forms.Image CreateButton(Xamarin.Forms.Image image, string page)
        {
            var buttonTap = new TapGestureRecognizer();
            buttonTap.Tapped += async (s, e) => {
                await button_Clicked(page);
            };
            image.GestureRecognizers.Add(buttonTap);

            return image;
        }
    }
}
