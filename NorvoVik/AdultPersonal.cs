/*
 * Builds a read-only, scrolling detail page for one adult. It shows name, ID, spouse, address,
 * phones, emails and a combined leadership line as labels under a header. Phone and email labels
 * come from helper methods that attach tap handlers. A phone tap asks whether to call or text and
 * passes the number to TELDEVIAFunctions, showing any non-empty string it returns as an error,
 * while an email tap hands the address on for sending. The toolbar's home button pops the whole
 * navigation stack back to its root page.
 */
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
            // The command pops to the root, so the user returns to the first page from any depth
            // rather than one page back.
            var homeButton = new ToolbarItem
                {
                    Icon = "home.png",
                    Name = "Home",
                    Command = new Command(goHome)
                };
            ToolbarItems.Add(homeButton);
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
            var outerStack = new TMStackLayout(false,true);
            TMLabel namelabel = new TMLabel(true);
            namelabel.Text = adult.Name;
            outerStack.Children.Add(namelabel);
            TMLabel bsa = new TMLabel(true);
            bsa.Text = "BSA ID: " + adult.BSAID;
            outerStack.Children.Add(bsa);
            TMLabel spouse = new TMLabel(true);
            spouse.Text = "Spouse: " + adult.Spouse;
            outerStack.Children.Add(spouse);
            Label lbaddress1 = new TMLabel(true);
            lbaddress1.Text = adult.Address1;
            outerStack.Children.Add(lbaddress1);
            // The second address line gets a row only when it is not the empty string, so a blank
            // line takes no space.
            if (adult.Address2 != "")
            {
                Label lbaddress2 = new TMLabel(true);
                lbaddress2.Text = adult.Address2;
                outerStack.Children.Add(lbaddress2);
            }
            TMLabel lbcsz = new TMLabel(true);
            // City, state and zip share one label, joined by single spaces in that order.
            lbcsz.Text = adult.City + " " + adult.State + " " + adult.Zip;
            outerStack.Children.Add(lbcsz);
            // Each of up to four phone slots gets a row only when its number is non-empty; the
            // adult's name goes along so a call can be labelled with it.
            if (!string.IsNullOrEmpty(adult.Phone1Number))
            {
                outerStack.Children.Add(AddPhone(adult.Phone1Type, adult.Phone1Number, adult.Name));
            }
            if (!string.IsNullOrEmpty(adult.Phone2Number))
            {
                outerStack.Children.Add(AddPhone(adult.Phone2Type, adult.Phone2Number, adult.Name));
            }
            if (!string.IsNullOrEmpty(adult.Phone3Number))
            {
                outerStack.Children.Add(AddPhone(adult.Phone3Type, adult.Phone3Number, adult.Name));
            }
            if (!string.IsNullOrEmpty(adult.Phone4Number))
            {
                outerStack.Children.Add(AddPhone(adult.Phone4Type, adult.Phone4Number, adult.Name));
            }

            if (!string.IsNullOrEmpty(adult.Email1))
            {
                outerStack.Children.Add(AddEmail(adult.Email1));
            }
            if (!string.IsNullOrEmpty(adult.Email2))
            {
                outerStack.Children.Add(AddEmail(adult.Email2));
            }
            // A single-space label acts as a spacer between the contact block and the leadership
            // line.
            var emptylabel = new TMLabel(true);
            emptylabel.Text = " ";
            outerStack.Children.Add(emptylabel);
            // Non-empty positions are joined with " / "; for example POS1 "Committee" and POS3
            // "Treasurer" give "Committee / Treasurer", and with none set the label reads just
            // "Leadership: ".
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
            var leaderlabel = new TMLabel(true);
            leaderlabel.Text = "Leadership: " + leader;
            outerStack.Children.Add(leaderlabel);

            // Header and details sit in one stack inside a scroll view, so a long list of phones
            // and emails can scroll.
            var scroll = new TMScrollView(true);
            var stack = new TMStackLayout(false, true);
            stack.Children.Add(Header);
            stack.Children.Add(outerStack);
            scroll.Content = stack;
            Content = scroll;
        }
        /// <summary>
        /// Formats the phone number labels
        /// </summary>
        private TMLabel AddPhone(string type, string number, string name)
        {
            TMLabel label = new TMLabel(true);
            // An empty number returns a blank label with no tap handler.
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
                // On tablets and desktops the number stays plain blue text with no tap action.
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
            // An empty address returns a blank label with no tap handler.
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
            // Only the recipient address is filled; the other arguments are passed as empty
            // strings, false and null.
            TELDEVIAFunctions.Email("", "", false, email, null);
        }
        private async void PhoneClicked(string name, string number)
        {
            string result = "";
            // DisplayAlert returns true for the accept button ("Call") and false for the cancel
            // button ("Text").
            if (await DisplayAlert("Call or Text", "Would you like to call or text " + number + "?", "Call", "Text"))
            {
                result = TELDEVIAFunctions.Call(name, number);
            }
            else
            {
                result = TELDEVIAFunctions.Text(number);
            }
            // Call and Text report problems as a message string; an empty string means there is
            // nothing to show.
            if (result != "")
                await DisplayAlert("error", result, "OK");
        }
    }
}
