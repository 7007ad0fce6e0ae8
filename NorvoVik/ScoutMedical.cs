/*
 * Builds a read-only, scrollable page of one scout's emergency details: contacts, doctor,
 * insurance, medications, allergies and form values. Each detail is a label made of a fixed
 * caption followed by the scout's field. AddPhone turns each phone number into a blue label; on
 * phone devices, tapping it opens the call-or-text prompt in PhoneClicked. Labels get plain
 * strings copied from the Scout passed in, so later changes to that object do not show on the
 * page.
 */
using NorvoVik.Formats;
using System;
using Xamarin.Forms;

namespace NorvoVik
{
    public class ScoutMedical : TMContentPage
    {
        /// <summary>
        /// Adds the single Home toolbar item, whose Command runs goHome when tapped.
        /// </summary>
        async void LoadToolBar()
        {
            ToolbarItem homeButton = new ToolbarItem()
            {
                Icon = "home.png",
                Name = "Home",
                Command = new Command(goHome),
            };

            ToolbarItems.Add(homeButton);
        }
        async void goHome()
        {
            // Removes every page above the root of the navigation stack, not just this one, so the
            // user lands on the root page however deep this page was pushed.
            await Navigation.PopToRootAsync();
        }

        public ScoutMedical(NorvoVik.Models.Scout scout): base(true)
        {
            LoadToolBar();
            // Header
            TMHeader Hdr = new TMHeader()
            {
                Text = "Scout Medical",
            };

            Title = "Scout Medical";

            // Holds every information row in display order; the header is kept out of it and
            // joined above it at the end.
            TMStackLayout outerStack = new TMStackLayout(false, true);

            // Name

            TMLabel namelabel = new TMLabel()
            {
                Text = scout.Name
            };
            outerStack.Children.Add(namelabel);

            // A label holding a single space acts as a blank spacer row between groups; the
            // variable is reused for later spacers, each a new label object.
            TMLabel emptylabel = new TMLabel()
            {
                Text = " "
            };
            outerStack.Children.Add(emptylabel);

            // String concatenation treats a null field as empty, so a missing value shows just the
            // caption, such as 'Emergency Contact 1: '.
            TMLabel Contact1label = new TMLabel()
            {
                Text = "Emergency Contact 1: " + scout.Contact1Name
            };

            outerStack.Children.Add(Contact1label);


            // The number is passed without a null or empty check; for an empty string AddPhone
            // returns a blank, non-tappable label, which still takes a row in the stack.
            outerStack.Children.Add(AddPhone("Phone", scout.Contact1Number, scout.Contact1Name));

            TMLabel Contact2label = new TMLabel()
            {
                Text = "Emergency Contact 2: " + scout.Contact2Name
            };
            outerStack.Children.Add(Contact2label);

            outerStack.Children.Add(AddPhone("Phone", scout.Contact2Number, scout.Contact2Name));


            emptylabel = new TMLabel()
            {
                Text = " "
            };
            outerStack.Children.Add(emptylabel);


            TMLabel Doctorlabel = new TMLabel()
            {
                Text = "Doctor: " + scout.DoctorName
            };

            outerStack.Children.Add(Doctorlabel);

            outerStack.Children.Add(AddPhone("Phone", scout.DoctorNumber, scout.DoctorName));


            emptylabel = new TMLabel()
            {
                Text = " "
            };
            outerStack.Children.Add(emptylabel);

            TMLabel Insurancelabel = new TMLabel()
            {
                Text = "Insurance Co: " + scout.Insurance
            };

            outerStack.Children.Add(Insurancelabel);

            TMLabel PolicyNumberlabel = new TMLabel()
            {
                Text = "Policy Number: " + scout.PolicyNumber
            };

            outerStack.Children.Add(PolicyNumberlabel);

            TMLabel PolicyGrouplabel = new TMLabel()
            {
                Text = "Policy Group: " + scout.PolicyGroup
            };

            outerStack.Children.Add(PolicyGrouplabel);
            outerStack.Children.Add(AddPhone("Phone", scout.InsuranceNumber, scout.Insurance));


            emptylabel = new TMLabel()
            {
                Text = " "
            };
            outerStack.Children.Add(emptylabel);

            TMLabel Medicationlabel = new TMLabel()
            {
                Text = "Medications: " + scout.Medications
            };

            outerStack.Children.Add(Medicationlabel);

            TMLabel Allergylabel = new TMLabel()
            {
                Text = "Allergies: " + scout.Allergies
            };

            outerStack.Children.Add(Allergylabel);

            TMLabel Otherlabel = new TMLabel()
            {
                Text = "Other: " + scout.Other
            };

            outerStack.Children.Add(Otherlabel);

            TMLabel Tetanuslabel = new TMLabel()
            {
                Text = "Tetanus: " + scout.Tetanus
            };

            outerStack.Children.Add(Tetanuslabel);

            TMLabel FormAlabel = new TMLabel()
            {
                Text = "Form A: " + scout.FormA
            };

            outerStack.Children.Add(FormAlabel);

            TMLabel FormBlabel = new TMLabel()
            {
                Text = "Form B: " + scout.FormB
            };

            outerStack.Children.Add(FormBlabel);

            TMLabel FormClabel = new TMLabel()
            {
                Text = "Form C: " + scout.FormC
            };

            outerStack.Children.Add(FormClabel);

            TMLabel FormDlabel = new TMLabel()
            {
                Text = "Form D: " + scout.FormD
            };

            outerStack.Children.Add(FormDlabel);


            // The header and the information stack share one vertical stack, wrapped in a scroll
            // view so long lists can be scrolled.
            TMScrollView contentView = new TMScrollView();

            TMStackLayout stack = new TMStackLayout(false, true);
            stack.Children.Add(Hdr);
            stack.Children.Add(outerStack);
            TMStackLayout content = stack;

            contentView.Content = content;

            Content = contentView;

        }



        /// <summary>
        /// DisplayAlert returns true for the accept button 'Call' and false for the cancel button
        /// 'Text', choosing TELDEVIAFunctions.Call or Text. Any non-empty string returned is shown
        /// in an 'error' alert; an empty one ends the handler with nothing shown.
        /// </summary>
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
            {
                await DisplayAlert("error", result, "OK");
            }
        }



        private async void EmailClicked(string email)
        {

            // Forwards the address to TELDEVIAFunctions.Email after two empty strings and false;
            // nothing comes back to the page.
            TELDEVIAFunctions.Email("", "", false, email);
        }


        /// <summary>
        /// Returns a blue label showing the address that calls EmailClicked on tap, or a blank
        /// label with no tap handler when the address is the empty string.
        /// </summary>
        private TMLabel AddEmail(string Emailaddress)
        {
            TMLabel label = new TMLabel()
            {
                Text = "",
            };

            if (Emailaddress == "")
            {
                return label;
            }

            label.Text = Emailaddress;


            label.TextColor = Xamarin.Forms.Color.Blue;

            TapGestureRecognizer tap = new TapGestureRecognizer();

            tap.Tapped += (s, e) =>
            {
                EmailClicked(Emailaddress);
            };

            label.GestureRecognizers.Add(tap);
            return label;
        }


        /// <summary>
        /// Builds a phone row as 'type: number'; for example, type 'Phone' and number '123' give
        /// 'Phone: 123' in blue. Only an exact empty string takes the early return with a blank
        /// label. The tap handler captures name and number for PhoneClicked.
        /// </summary>
        private TMLabel AddPhone(string type, string number, string name)
        {
            TMLabel label = new TMLabel()
            {
                Text = "",
            };

            if (number == "")
            {
                return label;
            }

            label.Text = type + ": " + number;


            label.TextColor = Xamarin.Forms.Color.Blue;

            TapGestureRecognizer tap = new TapGestureRecognizer();

            tap.Tapped += (s, e) =>
            {
                PhoneClicked(name, number);
            };

            // The tap handler is attached only on phone-idiom devices; on tablets and desktops the
            // number still shows in blue, but tapping it does nothing.
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
            {
                label.GestureRecognizers.Add(tap);
            }

            return label;

        }
    }
}
