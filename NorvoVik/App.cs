namespace NorvoVik
{
	using NorvoVik.Models;
	using System;
	using System.Linq;
	using Xamarin.Forms;
	using Acr.UserDialogs;

	/// <summary>
	/// Main NorvoVik app.
	/// </summary>
	public class App : Xamarin.Forms.Application
	{
		#region Fields

		/// <summary>
		/// The database.
		/// </summary>
		private static ScoutDatabase database;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NorvoVik.App"/> class.
		/// </summary>
		public App()
		{
			this.MainPage = new NavigationPage(new MainPage());
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the database.
		/// </summary>
		/// <value>The database.</value>
		public static ScoutDatabase Database
		{
			get
			{
				// Created on first access, then shared by every caller.
				if (database == null)
				{
					database = new ScoutDatabase();
				}
					
				return database;
			}
		}		

		#endregion

		#region Methods

		/// <summary>
		/// When the application is started.
		/// </summary>
		protected override void OnStart()
		{
			var userSettings = Database.GetSettings();
			if (userSettings.Count() > 0)
			{
				// Only the first settings row's PIN counts. A null or empty PIN means no prompt.
				var pin = userSettings.ToList()[0].Pin;
				if (!string.IsNullOrEmpty(pin))
				{
					this.PromptForPin(pin);
				}
			}
		}

		/// <summary>
		/// When the application sleeps.
		/// </summary>
		protected override void OnSleep()
		{
		}

		/// <summary>
		/// When the application is resumed.
		/// </summary>
		protected override void OnResume()
		{
			// The same check as OnStart, so the PIN is asked again after returning from the
			// background.
			var userSettings = Database.GetSettings();
			if (userSettings.Count() > 0)
			{
				var pin = userSettings.ToList()[0].Pin;
				if (!string.IsNullOrEmpty(pin))
				{
					this.PromptForPin(pin);
				}
			}
		}

		/// <summary>
		/// Prompts the user for PIN.
		/// </summary>
		/// <param name="pin">Pin.</param>
		public async void PromptForPin(string pin)
		{
			var prompt = new PromptConfig();
			prompt.Message = "";
			prompt.OkText = "OK";
			prompt.Title = "Enter Pin";
			// Without a cancel button, OK is the only way out of the dialog, and OK checks the
			// text.
			prompt.IsCancellable = false;
			prompt.SetInputMode(InputType.Number);

			var userInput = await Acr.UserDialogs.UserDialogs.Instance.PromptAsync(prompt);
			var userResponse = userInput.Text;

			if (pin != userResponse)
			{
				// A wrong entry opens the prompt again, with no limit on attempts, so the user
				// stays at the dialog until the text matches exactly.
				this.PromptForPin(pin);
			}
		}

		#endregion
	}
}
