using System;
using NorvoVik.ViewCells;
using Xamarin.Forms;
using NorvoVik.Formats;
using Acr.UserDialogs;
using NorvoVik.Models;

namespace NorvoVik
{
    public class AdultPersonal: TMContentPage
    {
        /// <summary>
        /// Load the tool bar at the top of the page
        /// </summary>
        private async void LoadToolBar()
        {
            var SaveToolBar = new ToolbarItem
                {
                    Icon = "home.png",
                    Name = "Home",
                    Command = new Command(goHome)
                };
            ToolbarItems.Add(SaveToolBar);
        }
        private async void goHome()
        {
            await Navigation.PopToRootAsync();
        }
        /// <summary>
        /// Show a selected adults information
        /// </summary>
        public AdultPersonal(Adult adult) : base(true)
        {
            LoadToolBar();
            TMHeader Header = new TMHeader(true);
            Header.Text = "Adult Personal";
            Title = "Adult Personal";
            var layout1 = new TMStackLayout(false,true);
            TMLabel xx = new TMLabel(true);
            xx.Text = adult.Name;
            layout1.Children.Add(xx);
            TMLabel bsa = new TMLabel(true);
            bsa.Text = "BSA ID: " + adult.BSAID;
            layout1.Children.Add(bsa);
            TMLabel spouse = new TMLabel(true);
            spouse.Text = "Spouse: " + adult.Spouse;
            layout1.Children.Add(spouse);
            Label lbaddress1 = new TMLabel(true);
            lbaddress1.Text = adult.Address1;
            layout1.Children.Add(lbaddress1);
            if (adult.Address2 != "")
            {
                Label lbaddress2 = new TMLabel(true);
                lbaddress2.Text = adult.Address2;
                layout1.Children.Add(lbaddress2);
            }
            TMLabel lbcsz = new TMLabel(true);
            lbcsz.Text = adult.City + " " + adult.State + " " + adult.Zip;
            layout1.Children.Add(lbcsz);
            if (!string.IsNullOrEmpty(adult.Phone1Number))
            {
                layout1.Children.Add(AddPhone(adult.Phone1Type, adult.Phone1Number, adult.Name));
            }
            if (!string.IsNullOrEmpty(adult.Phone2Number))
            {
                layout1.Children.Add(AddPhone(adult.Phone2Type, adult.Phone2Number, adult.Name));
            }
            if (!string.IsNullOrEmpty(adult.Phone3Number))
            {
                layout1.Children.Add(AddPhone(adult.Phone3Type, adult.Phone3Number, adult.Name));
            }
            if (!string.IsNullOrEmpty(adult.Phone4Number))
            {
                layout1.Children.Add(AddPhone(adult.Phone4Type, adult.Phone4Number, adult.Name));
            }

            if (!string.IsNullOrEmpty(adult.Email1))
            {
                layout1.Children.Add(AddEmail(adult.Email1));
            }
            if (!string.IsNullOrEmpty(adult.Email2))
            {
                layout1.Children.Add(AddEmail(adult.Email2));
            }
            var xlabel = new TMLabel(true);
            xlabel.Text = " ";
            layout1.Children.Add(xlabel);
            string leader = "";
            if (!string.IsNullOrEmpty(adult.LeaderPOS1))
            {
                leader = leader + adult.LeaderPOS1 ;
            }
            if (!string.IsNullOrEmpty(adult.LeaderPOS2))
            {
                leader = leader + " / " + adult.LeaderPOS2;
            }
            if (!string.IsNullOrEmpty(adult.LeaderPOS3))
            {
                leader = leader + " / " + adult.LeaderPOS3;
            }
            if (!string.IsNullOrEmpty(adult.LeaderPOS4))
            {
                leader = leader + " / " + adult.LeaderPOS4;
            }
            var ldlabel = new TMLabel(true);
            ldlabel.Text = "Leadership: " + leader;
            layout1.Children.Add(ldlabel);

            var scroll = new TMScrollView(true);
            var layout2 = new TMStackLayout(false, true);
            layout2.Children.Add(Header);
            layout2.Children.Add(layout1);
            scroll.Content = layout2;
            Content = scroll;
        }
        /// <summary>
        /// Formats the phone number labels
        /// </summary>
        private TMLabel AddPhone(string type, string number, string name)
        {
            TMLabel label = new TMLabel(true);
            if (number == "")
                return label;
            label.Text = type + ": " + number;
            label.TextColor = Color.Blue;
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                PhoneClicked(name, number);
            };
            //if on a phone - let them tap on the number
            if (Device.Idiom == TargetIdiom.Phone)
            {
                label.GestureRecognizers.Add(tapGestureRecognizer);
            }
            return label;
        }
        /// <summary>
        /// Format the email addlresses
        /// </summary>
        private TMLabel AddEmail(string Emailaddress)
        {
            TMLabel label = new TMLabel(true);
            if (Emailaddress == "")
                return label;
            label.Text = Emailaddress;
            label.TextColor = Color.Blue;
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                EmailClicked(Emailaddress);
            };
            label.GestureRecognizers.Add(tapGestureRecognizer);
            return label;
        }
        private async void EmailClicked(string email)
        {
            TELDEVIAFunctions.Email("", "", false, email, null);
        }
        private async void PhoneClicked(string name, string number)
        {
            string result = "";
            if (await DisplayAlert("Call or Text", "Would you like to call or text " + number + "?", "Call", "Text"))
            {
                result = TELDEVIAFunctions.Call(name, number);
            }
            else
            {
                result = TELDEVIAFunctions.Text(number);
            }
            if (result != "")
                await DisplayAlert("error", result, "OK");
        }
    }
}
