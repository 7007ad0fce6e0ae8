/*
 * Builds a read-only, scrollable page of one scout's personal details: name, BSA ID, mailing
 * address, phones, e-mail addresses and up to three parent or guardian blocks. Optional items are
 * skipped rather than shown blank. Each phone and e-mail row is added only when its value is
 * non-empty, and a parent block only when that parent's trimmed name is non-empty. AddPhone and
 * AddEmail turn values into blue tappable labels that lead to PhoneClicked and EmailClicked. A
 * Home toolbar button returns to the root of the navigation stack.
 */
using NorvoVik.Formats;
using System;
using Xamarin.Forms;

namespace NorvoVik
{
    public class ScoutPersonal : TMContentPage
    {
        /// <summary>
        /// Adds the single Home toolbar item, whose Command calls goHome.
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
            // Removes every page above the root of the navigation stack, not just this one.
            await Navigation.PopToRootAsync();
        }

        public ScoutPersonal(NorvoVik.Models.Scout scout): base(true)
        {
            LoadToolBar();
            // Header
            TMHeader Hdr = new TMHeader()
            {
                Text = "Scout Personal",
            };

            Title = "Scout Personal";

            // Collects all detail rows in order; the header goes above it in the outer stack built
            // at the end.
            TMStackLayout outerStack = new TMStackLayout(false, true);


            // Name

            TMLabel namelabel = new TMLabel()
            {
                Text = scout.Name
            };
            outerStack.Children.Add(namelabel);

            TMLabel BSAIDlabel = new TMLabel()
            {
                Text = "BSA ID: " + scout.BSAID
            };
            outerStack.Children.Add(BSAIDlabel);

            // The variable has the base Label type but holds a TMLabel, like every other row.
            Label Addresslabel = new TMLabel()
            {
                Text = scout.Address1
            };

            outerStack.Children.Add(Addresslabel);
            // Only the exact empty string suppresses the second address line, unlike the phone and
            // e-mail checks below, which also skip null.
            if (scout.Address2 != "")
            {
                TMLabel Address2label = new TMLabel()
                {
                    Text = scout.Address2
                };

                outerStack.Children.Add(Address2label);
            }

            // City, state and zip are joined with single spaces and no punctuation, so an empty
            // part leaves a double space; for example, 'A', '' and '1' give 'A  1'.
            TMLabel csz = new TMLabel()
            {
                Text = scout.City + " " + scout.State + " " + scout.Zip
            };

            outerStack.Children.Add(csz);

            // Each of the four phone slots is shown only when it has a number, and its type
            // becomes the row caption. For example, type 'Cell' and number '123' give 'Cell: 123',
            // and a tap calls or texts using the scout's name.
            if (!string.IsNullOrEmpty(scout.Phone1Number))
            {
                outerStack.Children.Add(AddPhone(scout.Phone1Type, scout.Phone1Number, scout.Name));
            }

            if (!string.IsNullOrEmpty(scout.Phone2Number))
            {
                outerStack.Children.Add(AddPhone(scout.Phone2Type, scout.Phone2Number, scout.Name));
            }

            if (!string.IsNullOrEmpty(scout.Phone3Number))
            {
                outerStack.Children.Add(AddPhone(scout.Phone3Type, scout.Phone3Number, scout.Name));
            }

            if (!string.IsNullOrEmpty(scout.Phone4Number))
            {
                outerStack.Children.Add(AddPhone(scout.Phone4Type, scout.Phone4Number, scout.Name));
            }

            // E-mail rows carry no caption, only the address itself.
            if (!string.IsNullOrEmpty(scout.Email1))
            {
                outerStack.Children.Add(AddEmail(scout.Email1));
            }

            if (!string.IsNullOrEmpty(scout.Email2))
            {
                outerStack.Children.Add(AddEmail(scout.Email2));
            }

            // Spacer separating the scout's own details from the first parent block that is shown.
            TMLabel emptylabel = new TMLabel()
            {
                Text = " "
            };
            outerStack.Children.Add(emptylabel);


            // Trim runs before the emptiness test, so a name of only spaces hides the whole block;
            // the name must not be null, since Trim is called on it directly. The block holds the
            // relation and name, then the same four-phone, two-email pattern as the scout, with
            // this parent's name used for calls.
            if (!string.IsNullOrEmpty(scout.Parent1Name.Trim()))
            {
                TMLabel Parentlabel = new TMLabel()
                {
                    Text = scout.Parent1Relation + ": " + scout.Parent1Name
                };
                outerStack.Children.Add(Parentlabel);

                if (!string.IsNullOrEmpty(scout.Parent1Phone1Number))
                {
                    outerStack.Children.Add(AddPhone(scout.Parent1Phone1Type, scout.Parent1Phone1Number, scout.Parent1Name));
                }

                if (!string.IsNullOrEmpty(scout.Parent1Phone2Number))
                {
                    outerStack.Children.Add(AddPhone(scout.Parent1Phone2Type, scout.Parent1Phone2Number, scout.Parent1Name));
                }

                if (!string.IsNullOrEmpty(scout.Parent1Phone3Number))
                {
                    outerStack.Children.Add(AddPhone(scout.Parent1Phone3Type, scout.Parent1Phone3Number, scout.Parent1Name));
                }

                if (!string.IsNullOrEmpty(scout.Parent1Phone4Number))
                {
                    outerStack.Children.Add(AddPhone(scout.Parent1Phone4Type, scout.Parent1Phone4Number, scout.Parent1Name));
                }

                if (!string.IsNullOrEmpty(scout.Parent1Email1))
                {
                    outerStack.Children.Add(AddEmail(scout.Parent1Email1));
                }

                if (!string.IsNullOrEmpty(scout.Parent1Email2))
                {
                    outerStack.Children.Add(AddEmail(scout.Parent1Email2));
                }
            }


            if (!string.IsNullOrEmpty(scout.Parent2Name.Trim()))
            {
                // Parents 2 and 3 each add their own spacer first, while parent 1 relies on the
                // spacer above. So if parent 1 is absent and parent 2 present, two spacer rows
                // appear back to back.
                emptylabel = new TMLabel()
                {
                    Text = " "
                };
                outerStack.Children.Add(emptylabel);

                TMLabel Parentlabel = new TMLabel()
                {
                    Text = scout.Parent2Relation + ": " + scout.Parent2Name
                };
                outerStack.Children.Add(Parentlabel);

                if (!string.IsNullOrEmpty(scout.Parent2Phone1Number))
                {
                    outerStack.Children.Add(AddPhone(scout.Parent2Phone1Type, scout.Parent2Phone1Number, scout.Parent2Name));
                }

                if (!string.IsNullOrEmpty(scout.Parent2Phone2Number))
                {
                    outerStack.Children.Add(AddPhone(scout.Parent2Phone2Type, scout.Parent2Phone2Number, scout.Parent2Name));
                }

                if (!string.IsNullOrEmpty(scout.Parent2Phone3Number))
                {
                    outerStack.Children.Add(AddPhone(scout.Parent2Phone3Type, scout.Parent2Phone3Number, scout.Parent2Name));
                }

                if (!string.IsNullOrEmpty(scout.Parent2Phone4Number))
                {
                    outerStack.Children.Add(AddPhone(scout.Parent2Phone4Type, scout.Parent2Phone4Number, scout.Parent2Name));
                }

                if (!string.IsNullOrEmpty(scout.Parent2Email1))
                {
                    outerStack.Children.Add(AddEmail(scout.Parent2Email1));
                }

                if (!string.IsNullOrEmpty(scout.Parent2Email2))
                {
                    outerStack.Children.Add(AddEmail(scout.Parent2Email2));
                }
            }

            // Same as the parent 2 block, reading the Parent3 fields.
            if (!string.IsNullOrEmpty(scout.Parent3Name.Trim()))
            {
                emptylabel = new TMLabel()
                {
                    Text = " "
                };
                outerStack.Children.Add(emptylabel);

                TMLabel Parentlabel = new TMLabel()
                {
                    Text = scout.Parent3Relation + ": " + scout.Parent3Name
                };
                outerStack.Children.Add(Parentlabel);

                if (!string.IsNullOrEmpty(scout.Parent3Phone1Number))
                {
                    outerStack.Children.Add(AddPhone(scout.Parent3Phone1Type, scout.Parent3Phone1Number, scout.Parent3Name));
                }

                if (!string.IsNullOrEmpty(scout.Parent3Phone2Number))
                {
                    outerStack.Children.Add(AddPhone(scout.Parent3Phone2Type, scout.Parent3Phone2Number, scout.Parent3Name));
                }

                if (!string.IsNullOrEmpty(scout.Parent3Phone3Number))
                {
                    outerStack.Children.Add(AddPhone(scout.Parent3Phone3Type, scout.Parent3Phone3Number, scout.Parent3Name));
                }

                if (!string.IsNullOrEmpty(scout.Parent3Phone4Number))
                {
                    outerStack.Children.Add(AddPhone(scout.Parent3Phone4Type, scout.Parent3Phone4Number, scout.Parent3Name));
                }

                if (!string.IsNullOrEmpty(scout.Parent3Email1))
                {
                    outerStack.Children.Add(AddEmail(scout.Parent3Email1));
                }

                if (!string.IsNullOrEmpty(scout.Parent3Email2))
                {
                    outerStack.Children.Add(AddEmail(scout.Parent3Email2));
                }
            }


            // The header and detail stack are combined in one vertical stack and wrapped in a
            // scroll view, so content taller than the screen can be scrolled.
            TMScrollView contentView = new TMScrollView();

            TMStackLayout stack = new TMStackLayout(false, true);
            stack.Children.Add(Hdr);
            stack.Children.Add(outerStack);
            TMStackLayout content = stack;
            
            contentView.Content = content;

            Content = contentView;

        }


        /// <summary>
        /// DisplayAlert returns true for 'Call' (accept) and false for 'Text' (cancel), choosing
        /// TELDEVIAFunctions.Call with name and number, or Text with the number only. A non-empty
        /// returned string is shown in an 'error' alert; an empty one ends the handler silently.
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

            // Hands the address to TELDEVIAFunctions.Email after two empty strings and false; no
            // result comes back to the page.
            TELDEVIAFunctions.Email("", "", false, email);
        }



        /// <summary>
        /// Yields a blue label whose tap opens EmailClicked for the address, or an empty,
        /// untappable label when the address is the empty string.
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
        /// Returns a 'type: number' label in blue; the tap handler captures name and number, so
        /// each row calls or texts its own contact.
        /// </summary>
        private TMLabel AddPhone(string type, string number, string name )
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

            // Tapping is wired only on phone-idiom devices; elsewhere the number still shows but
            // is not interactive.
            if (Xamarin.Forms.Device.Idiom == TargetIdiom.Phone)
            {
                label.GestureRecognizers.Add(tap);
            }

            return label;

        }
    }
}
