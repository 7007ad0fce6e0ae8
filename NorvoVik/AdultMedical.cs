/*
 * Builds a read-only, scrolling page of one adult's emergency contacts, doctor, insurance,
 * medications, tetanus and form entries, each as a label. Phone numbers are added through
 * AddPhone. On phones, AddPhone makes each number tappable, and PhoneClicked then asks whether to
 * call or text and shows any error message returned. AddEmail and EmailClicked build tappable
 * email labels in the same way.
 */
using System;
using Xamarin.Forms;
using NorvoVik.Formats;
using NorvoVik.Models;

namespace NorvoVik
{
	public class AdultMedical : TMContentPage
	{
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

		public AdultMedical(Adult adult) : base(true)
		{
			LoadToolBar();
			TMHeader header = new TMHeader(true) { Text = "Adult Medical" };
			// One variable is reused, but each assignment creates a new label that is added before
			// the next one replaces it.
			TMLabel label;

			Title = "Adult Medical";

			TMStackLayout outerStack = new TMStackLayout(false, true);
			label = new TMLabel(true)
			{
				Text = adult.Name
			};
			outerStack.Children.Add(label);

			// Labels holding a single space serve as vertical gaps between sections.
			label = new TMLabel(true)
			{
				Text = " "
			};
			outerStack.Children.Add(label);

			label = new TMLabel(true)
			{
				Text = "Emergency Contact 1: " + adult.Contact1Name
			};
			outerStack.Children.Add(label);
			outerStack.Children.Add(AddPhone("Phone", adult.Contact1Number, adult.Contact1Name));

			label = new TMLabel(true)
			{
				Text = "Emergency Contact 2: " + adult.Contact2Name
			};
			outerStack.Children.Add(label);
			outerStack.Children.Add(AddPhone("Phone", adult.Contact2Number, adult.Contact2Name));

			label = new TMLabel(true)
			{
				Text = " "
			};
			outerStack.Children.Add(label);

			label = new TMLabel(true)
			{
				Text = "Doctor: " + adult.DoctorName
			};
			outerStack.Children.Add(label);
			outerStack.Children.Add(AddPhone("Phone", adult.DoctorNumber, adult.DoctorName));

			label = new TMLabel(true)
			{
				Text = " "
			};
			outerStack.Children.Add(label);

			label = new TMLabel(true)
			{
				Text = "Insurance Co: " + adult.Insurance
			};
			outerStack.Children.Add(label);
			label = new TMLabel(true)
			{
				Text = "Policy Number: " + adult.PolicyNumber
			};
			outerStack.Children.Add(label);
			label = new TMLabel(true)
			{
				Text = "Policy Group: " + adult.PolicyGroup
			};
			outerStack.Children.Add(label);
			outerStack.Children.Add(AddPhone("Phone", adult.InsuranceNumber,adult.Insurance));

			label = new TMLabel(true)
			{
				Text = " "
			};
			outerStack.Children.Add(label);

			label = new TMLabel(true)
			{
				Text = "Medications: " + adult.Medications
			};
			outerStack.Children.Add(label);

			label = new TMLabel(true)
			{
				Text = "Allergies: " + adult.Allergies
			};
			outerStack.Children.Add(label);

			label = new TMLabel(true)
			{
				Text = "Other: " + adult.Other
			};
			outerStack.Children.Add(label);

			label = new TMLabel(true)
			{
				Text = "Tetanus: " + adult.Tetanus
			};
			outerStack.Children.Add(label);

			label = new TMLabel(true)
			{
				Text = "Form A: " + adult.FormA
			};
			outerStack.Children.Add(label);
			
			label = new TMLabel(true)
			{
				Text = "Form B: " + adult.FormB
			};
			outerStack.Children.Add(label);

			label = new TMLabel(true)
			{
				Text = "Form C: " + adult.FormC
			};
			outerStack.Children.Add(label);

			label = new TMLabel(true)
			{
				Text = "Form D: " + adult.FormD
			};
			outerStack.Children.Add(label);

			// The page is wrapped in a scroll view because the label list can be taller than the
			// screen.
			TMScrollView contentView = new TMScrollView(true);

			TMStackLayout stack = new TMStackLayout(false, true);
			stack.Children.Add(header);
			stack.Children.Add(outerStack);
			contentView.Content = stack;
			Content = contentView;
		}
		/// <summary>
		/// DisplayAlert returns true for "Call" and false for "Text". Call and Text return an empty
		/// string on success, and any other text is shown as the error.
		/// </summary>
		private async void PhoneClicked(string name, string number)
		{
			var result = "";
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
			// Only the address is given here. The other arguments are passed as empty strings,
			// false and null.
			TELDEVIAFunctions.Email("", "", false, email, null);
		}

		private TMLabel AddEmail(string Emailaddress)
		{
			TMLabel email = new TMLabel(true);
			// An empty address gives a blank label with no tap handler.
			if (Emailaddress == "")
			{
				return email;
			}
			email.Text = Emailaddress;
			email.TextColor = Color.Blue;
			var tapEmailGestureRecognizer = new TapGestureRecognizer();
			tapEmailGestureRecognizer.Tapped += (s, e) =>
			{
				EmailClicked(Emailaddress);
			};
			email.GestureRecognizers.Add(tapEmailGestureRecognizer);
			return email;
		}
		private TMLabel AddPhone(string type, string number, string name)
		{
			TMLabel phone = new TMLabel(true);
			// An empty number gives a blank label with no tap handler, so the caller's layout
			// keeps its place.
			if (number == "")
			{
				return phone;
			}
			phone.Text = type + ": " + number;
			phone.TextColor = Color.Blue;
			var tapGestureRecognizer = new TapGestureRecognizer();
			// The handler captures name and number, so each label calls PhoneClicked with its own
			// contact.
			tapGestureRecognizer.Tapped += (s, e) =>
			{
				PhoneClicked(name, number);
			};

			// The tap is attached only on the phone idiom. On other devices the number shows in
			// blue but cannot be tapped.
			if (Device.Idiom == TargetIdiom.Phone)
			{
				phone.GestureRecognizers.Add(tapGestureRecognizer);
			}
			return phone;
		}
	}
}
