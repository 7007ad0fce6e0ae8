/*
 * Edits a date that a Changes record stores as text, where "__/__/__" means no date. Opening the
 * page copies the current value into OldValue, and an empty date is replaced with today and saved
 * at once. OK stores the picked date as MM/dd/yy, and the second button writes "__/__/__" back.
 * Both buttons save the change as not uploaded and close the page.
 */
using System;
using Xamarin.Forms;
using NorvoVik.Models;

namespace NorvoVik
{
    public class datepicker : ContentPage
    {
        Button button;

        public datepicker(Changes change)
        {
           
            //save old value
            change.OldValue = change.Value;

            var labeltitle = new Label
            {
                Text = change.Description,
                FontAttributes = FontAttributes.Bold,
                FontSize = 25
            };
            var lbl = new Label
            {
                Text = "Select Date"
            };

            var StackMain = new StackLayout
            {
            };

            var datepicker = new DatePicker();
          

             button = new Button();
             button.Clicked += delegate
                {
                    change.Value = "__/__/__";
                    DateChanged(change);
                };
                button.Text = "Clear Date";

             // For an empty date the page saves today's date at once. The second button is
             // relabelled Cancel, and pressing it restores the empty marker.
             if (change.Value == "__/__/__")
             {
                        button.Text = "Cancel";
                        change.Value = DateTime.Today.ToString("MM/dd/yy");
                        change.Uploaded = false;
                        TELDEVIAFunctions.SaveChange(change, false);
              }
              // Only a value that TELDEVIAFunctions.IsDate accepts is parsed, and otherwise the
              // picker keeps its default date. Convert.ToDateTime uses the current culture, so
              // under a US culture "03/04/24" is read as 4 March.
              if (TELDEVIAFunctions.IsDate(change.Value))
              { 
                 datepicker.Date = Convert.ToDateTime(change.Value);
             }
             datepicker.Format = "MM/dd/yy";


            var buttonOK = new Button();
            buttonOK.Clicked += delegate 
            { 
                change.Value= datepicker.Date.ToString("MM/dd/yy");
               DateChanged(change);
            };
            buttonOK.Text = "OK";

            StackMain.Children.Add(labeltitle);
            StackMain.Children.Add(datepicker);
            StackMain.Children.Add(buttonOK);
            StackMain.Children.Add(button);

            // Set the 'Content' property of the ContentPage to be the StackLayout.
            StackMain.Spacing = 15;
            Content = StackMain;
        }

        /// <summary>
        /// Used by both buttons: it marks the change as not uploaded, saves it, then pops this
        /// page.
        /// </summary>
        private void DateChanged(Changes change)
        {
            //update the change
            change.Uploaded = false;
            TELDEVIAFunctions.SaveChange(change, false);
            Navigation.PopAsync();
        }
    }
}
