/*
 * Builds a page that records a dated special award for one scout. Award names come from a
 * tab-separated string, are sorted and fill a picker, with the first one preselected. When the
 * page is built it also works out the ID for the new record from the scout's existing
 * "SpecialAward" changes. OK saves the picked date and Clear Date saves a blank date marker. Both
 * buttons go through DateChanged, which saves the record and closes the page.
 */
using NorvoVik.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace NorvoVik
{
    public class AddScoutSpecialAward : ContentPage
    {
        private Picker PickerAwards;
        public AddScoutSpecialAward(AdvPageData pageData) 
        {
            NorvoVik.Formats.TMHeader LabelHeader = new NorvoVik.Formats.TMHeader(false);
            LabelHeader.Text = "Add Special Award";

            StackLayout stacklayout = new NorvoVik.Formats.TMStackLayout(false, false); 

            NorvoVik.Formats.TMLabel LabelAward = new NorvoVik.Formats.TMLabel(false);
            LabelAward.Text = "Select Award:";

            PickerAwards = new NorvoVik.Formats.TMPicker();
            PickerAwards.Title = "Special Awards";
            PickerAwards.VerticalOptions = LayoutOptions.CenterAndExpand;

            // Splitting on tab turns an empty SpecialAwards string into one empty entry, so the
            // picker then shows a single blank item.
            List<string> awards = pageData.pageAdvanceLabels.SpecialAwards.Split(new char[] { '\t' }).ToList<string>(); // tab delimited
            awards.Sort();
            for (int i = 0; i < awards.Count; i++)
            {
                PickerAwards.Items.Add(awards[i]);
            }

            // When the picker has items, preselecting the first gives OK a valid index without
            // user action. With no items, SelectedIndex stays -1.
            if (PickerAwards.Items.Count > 0)
            {
                PickerAwards.SelectedIndex = 0;
            }


            // The new ID is one more than the highest existing ID. For IDs 0, 3 and 1 it goes 1,
            // then 4, and stays 4. With no changes it is 0.
            List<Changes> changes = TELDEVIAFunctions.GetItemsFromChanges(pageData.pageScout.TELDEVIARecno, "SpecialAward");
            int Id = 0;
            for (int i = 0; i < changes.Count; i++) 
            {
                if (Id <= changes[i].ID)
                {
                    Id = changes[i].ID + 1;
                }
            }

            var _datepicker = new DatePicker
            {
                Format = "MM/dd/yy",
            };

            Button buttonClear = new Button();
            buttonClear.Clicked += (s, e) =>
            {
                // With nothing selected there is no award to clear, so the page closes without
                // saving.
                if (PickerAwards.SelectedIndex == -1)
                {
                    Navigation.PopAsync();
                    return;
                }

                // The date is replaced by the literal "__/__/__" instead of a formatted date.
                Changes change = new Changes { ID = Id, TELDEVIARecno = pageData.pageScout.TELDEVIARecno, ScoutName = pageData.pageScout.Name, Item = "SpecialAward", ItemNumber = " ", 
                    Description = PickerAwards.Items[PickerAwards.SelectedIndex], Value = "__/__/__" };
                DateChanged(change);
            };
            buttonClear.Text = "Clear Date";

            Button buttonOK = new Button();
            buttonOK.Clicked += (s, e) => 
            {
                // The date is stored in the same MM/dd/yy form the date picker displays.
                Changes change = new Changes { ID = Id, TELDEVIARecno = pageData.pageScout.TELDEVIARecno, ScoutName = pageData.pageScout.Name, Item = "SpecialAward", ItemNumber = " ", 
                Description = PickerAwards.Items[PickerAwards.SelectedIndex], Value= _datepicker.Date.ToString("MM/dd/yy")};
                DateChanged(change);
            };
            buttonOK.Text = "OK";

            stacklayout.Children.Add(LabelHeader);
            stacklayout.Children.Add(LabelAward);
            stacklayout.Children.Add(PickerAwards);
            stacklayout.Children.Add(_datepicker);
            stacklayout.Children.Add(buttonClear);
            stacklayout.Children.Add(buttonOK);

            stacklayout.Spacing = 15;

            this.Content = stacklayout;
        }

        /// <summary>
        /// Each record is marked not uploaded, saved with the false flag and then the page is
        /// popped. Because the page closes, the Id worked out in the constructor is used for at
        /// most one save.
        /// </summary>
        void DateChanged(Changes change)
        {
            change.Uploaded = false;

            TELDEVIAFunctions.SaveChange(change, false);

            Navigation.PopAsync();
        }
    }


}
