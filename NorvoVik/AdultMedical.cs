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
			ToolbarItem ti1 = new ToolbarItem
			{
				Icon = "home.png",
				Name = "Home",
				Command = new Command(goHome)
			};
			this.ToolbarItems.Add(ti1);

		}
		private async void goHome()
		{
			await Navigation.PopToRootAsync();
		}

		public AdultMedical(Adult adult) : base(true)
		{
			LoadToolBar();
			TMHeader hdr1 = new TMHeader(true) { Text = "Adult Medical" };
			TMLabel Label1;

			Title = "Adult Medical";

			NorvoVik.Formats.TMStackLayout mygrid = new NorvoVik.Formats.TMStackLayout(false, true);
			Label1 = new TMLabel(true)
			{
				Text = adult.Name
			};
			mygrid.Children.Add(Label1);

			Label1 = new TMLabel(true)
			{
				Text = " "
			};
			mygrid.Children.Add(Label1);

			Label1 = new TMLabel(true)
			{
				Text = "Emergency Contact 1: " + adult.Contact1Name
			};
			mygrid.Children.Add(Label1);
			mygrid.Children.Add(AddPhone("Phone", adult.Contact1Number, adult.Contact1Name));

			Label1 = new TMLabel(true)
			{
				Text = "Emergency Contact 2: " + adult.Contact2Name
			};
			mygrid.Children.Add(Label1);
			mygrid.Children.Add(AddPhone("Phone", adult.Contact2Number, adult.Contact2Name));

			Label1 = new TMLabel(true)
			{
				Text = " "
			};
			mygrid.Children.Add(Label1);

			Label1 = new TMLabel(true)
			{
				Text = "Doctor: " + adult.DoctorName
			};
			mygrid.Children.Add(Label1);
			mygrid.Children.Add(AddPhone("Phone", adult.DoctorNumber, adult.DoctorName));

			Label1 = new TMLabel(true)
			{
				Text = " "
			};
			mygrid.Children.Add(Label1);

			Label1 = new TMLabel(true)
			{
				Text = "Insurance Co: " + adult.Insurance
			};
			mygrid.Children.Add(Label1);
			Label1 = new TMLabel(true)
			{
				Text = "Policy Number: " + adult.PolicyNumber
			};
			mygrid.Children.Add(Label1);
			Label1 = new TMLabel(true)
			{
				Text = "Policy Group: " + adult.PolicyGroup
			};
			mygrid.Children.Add(Label1);
			mygrid.Children.Add(AddPhone("Phone", adult.InsuranceNumber,adult.Insurance));

			Label1 = new TMLabel(true)
			{
				Text = " "
			};
			mygrid.Children.Add(Label1);

			Label1 = new TMLabel(true)
			{
				Text = "Medications: " + adult.Medications
			};
			mygrid.Children.Add(Label1);

			Label1 = new TMLabel(true)
			{
				Text = "Allergies: " + adult.Allergies
			};
			mygrid.Children.Add(Label1);

			Label1 = new TMLabel(true)
			{
				Text = "Other: " + adult.Other
			};
			mygrid.Children.Add(Label1);

			Label1 = new TMLabel(true)
			{
				Text = "Tetanus: " + adult.Tetanus
			};
			mygrid.Children.Add(Label1);

			Label1 = new TMLabel(true)
			{
				Text = "Form A: " + adult.FormA
			};
			mygrid.Children.Add(Label1);
			
			Label1 = new TMLabel(true)
			{
				Text = "Form B: " + adult.FormB
			};
			mygrid.Children.Add(Label1);

			Label1 = new TMLabel(true)
			{
				Text = "Form C: " + adult.FormC
			};
			mygrid.Children.Add(Label1);

			Label1 = new TMLabel(true)
			{
				Text = "Form D: " + adult.FormD
			};
			mygrid.Children.Add(Label1);

			TMScrollView sv1 = new TMScrollView(true);

			NorvoVik.Formats.TMStackLayout sl1 = new TMStackLayout(false, true);
			sl1.Children.Add(hdr1);
			sl1.Children.Add(mygrid);
			sv1.Content = sl1;
			Content = sv1;
		}
		private async void PhoneClicked(string name, string number)
		{
			var val = "";
			if (await DisplayAlert("Call or Text", "Would you like to call or text " + number + "?", "Call", "Text"))
			{
				val = TELDEVIAFunctions.Call(name, number);
			}
			else
			{
				val = TELDEVIAFunctions.Text(number);
			}

			if (val != "")
			{
				await DisplayAlert("error", val, "OK");
			}
		}
		private async void EmailClicked(string email)
		{
			TELDEVIAFunctions.Email("", "", false, email, null);
		}

		private TMLabel AddEmail(string Emailaddress)
		{
			TMLabel email = new TMLabel(true);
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
			if (number == "")
			{
				return phone;
			}
			phone.Text = type + ": " + number;
			phone.TextColor = Color.Blue;
			var tapGestureRecognizer = new TapGestureRecognizer();
			tapGestureRecognizer.Tapped += (s, e) =>
			{
				PhoneClicked(name, number);
			};

			if (Device.Idiom == TargetIdiom.Phone)
			{
				phone.GestureRecognizers.Add(tapGestureRecognizer);
			}
			return phone;
		}
	}
}
