/*
 * Builds an editing page for one activity record: a scrollable form of pickers and entries for
 * type, title, level, date, start and end time, amount, location and remarks. The constructor
 * fills the type and level pickers from the stored misc labels and the user's permissions. It then
 * either loads the given activity into the controls or, when given null, creates a new one seeded
 * with tab-separated lists of the scout and adult members. The activity object is the shared
 * state: OnSave copies the controls back into it, derives display and sort fields, saves it to
 * App.Database and pops the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using NorvoVik.Models;
using NorvoVik.Formats;

namespace NorvoVik
{
    public class ActivityEdit : ContentPage
    {
        Picker PickerType;
        Entry EntryTitle;
        Picker PickerLevel;
        Label LabelAmount;
        Entry EntryAmount;
        Entry EntryLocation;
        Entry EntryRemarks;
        TimePicker StartTime;
        TimePicker EndTime;
        DatePicker datepicker;
        Button saveButton;
        /// <summary>
        /// Type and amount-label pairs built by LoadActivityTypes in picker order;
        /// GetActivityAmountLabel searches them when saving.
        /// </summary>
        List<ActivityLabel> ActivityLabels;
        /// <summary>
        /// The record being edited; the constructor replaces null with a new Activity, and OnSave
        /// writes the form fields back into it before saving.
        /// </summary>
        Models.Activity _activity;

        /// <summary>
        /// activityLevel only matters for a new activity: it preselects the matching level, and the
        /// level stays at index 0 (Pack) when no item matches.
        /// </summary>
        public ActivityEdit(Models.Activity activity, string activityLevel = "Pack")
        {
            _activity = activity;

            var stacklayout = new StackLayout();
            var header = new TMHeader(false);
            header.Text = "Activity";
            Title = "Activity";
            stacklayout.Children.Add(header);

            var labelType = new Label();
            labelType.Text = "Activity Type:";
            stacklayout.Children.Add(labelType);

            PickerType = new Picker
            {
                Title = "Activty Type",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            // The type picker must be filled here, before LoadActivityData runs at the end of the
            // constructor, because that method selects by searching the picker items.
            LoadActivityTypes();
            stacklayout.Children.Add(PickerType);


            var labelTitle = new Label();
            labelTitle.Text = "Title:";
            stacklayout.Children.Add(labelTitle);

            this.EntryTitle = new Entry();
            stacklayout.Children.Add(EntryTitle);


            var LabelLevel = new Label();
            LabelLevel.Text = "Activity Level:";
            stacklayout.Children.Add(LabelLevel);

            PickerLevel = new Picker
            {
                Title = "Activty Level",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            
            LoadActivityLevels();
            stacklayout.Children.Add(PickerLevel);


            var labelDate = new Label();
            labelDate.Text = "Activity Date:";
            stacklayout.Children.Add(labelDate);

            datepicker = new DatePicker();
            stacklayout.Children.Add(this.datepicker);

            // Both time pickers start at the current hour with zero minutes, e.g. 14:37 gives
            // 14:00; LoadActivityData overwrites them for an existing activity.
            DateTime dt = DateTime.Now;
            int Hours = dt.Hour;
            TimeSpan time = new TimeSpan(Hours, 0, 0);

            var labelstartTime = new Label();
            labelstartTime.Text = "Start Time:";
            stacklayout.Children.Add(labelstartTime);

            this.StartTime = new TimePicker();
            stacklayout.Children.Add(this.StartTime);
            this.StartTime.Time = time;

            var labelendTime = new Label();
            labelendTime.Text = "End Time:";
            stacklayout.Children.Add(labelendTime);

            this.EndTime = new TimePicker();
            stacklayout.Children.Add(this.EndTime);
            this.EndTime.Time = time;


            LabelAmount = new Label
            {
                Text = "Amount:",
            };

            stacklayout.Children.Add(LabelAmount);

            this.EntryAmount = new Entry();

            stacklayout.Children.Add(EntryAmount);

            var LabelLocation = new Label();
            LabelLocation.Text = "Location:";
            stacklayout.Children.Add(LabelLocation);

            this.EntryLocation = new Entry();
            stacklayout.Children.Add(EntryLocation);

            var LabelRemarks = new Label();
            LabelRemarks.Text = "Remarks:";
            stacklayout.Children.Add(LabelRemarks);

            this.EntryRemarks = new Entry();
            stacklayout.Children.Add(EntryRemarks);


            this.saveButton = new Button{ Text = "Save"};
            stacklayout.Children.Add(saveButton);
            saveButton.Clicked += OnSave;


            ///blank
            var blanklabel = new Label();
            blanklabel.Text = " ";
            stacklayout.Children.Add(blanklabel);

            var blanklabel2 = new Label();
            blanklabel2.Text = " ";
            stacklayout.Children.Add(blanklabel2);

            // Wrapping the stack in a ScrollView lets the long form scroll; the two blank labels
            // above add space below the Save button.
            var SV = new ScrollView();
            SV.Content = stacklayout;
            
            this.Content = SV;

            ///// Load Activity or init for a new one
            int Ccount;
            if (_activity == null) 
            {
                header.Text = "New Activity";
                _activity = new Activity();
                _activity.TSIRecno = "-1";

                // Every list field starts as an empty string so the loop below can test for "" to
                // detect the first member of each kind.
                _activity.ScoutRecnos = "";
                _activity.ScoutMarkers = "";
                _activity.Title = "";
                _activity.ScoutUpdated = "";
                _activity.AdultRecnos = "";
                _activity.AdultMarkers = "";
                _activity.AdultUpdated = "";

                List<Members> members = App.Database.GetMembers().ToList<Members>();
                for (int i = 0; i < members.Count; i++) 
                {
                    if (members[i].Type == "scout" )
                    {
                        // Recnos are tab-separated in member order, while the markers and updated
                        // lists gain one tab per member after the first, so three scouts give
                        // "a\tb\tc" and two tabs, i.e. three empty fields aligned with the recnos.
                        if (_activity.ScoutRecnos == "")
                        {
                            _activity.ScoutRecnos = members[i].TELDEVIARecno;
                            _activity.ScoutMarkers = "";
                            _activity.ScoutUpdated = "";
                        }
                        else 
                        {
                            _activity.ScoutRecnos = _activity.ScoutRecnos + "\t" + members[i].TELDEVIARecno;
                            _activity.ScoutMarkers = _activity.ScoutMarkers + "\t";
                            _activity.ScoutUpdated = _activity.ScoutUpdated + "\t";
                        }
                    }
                    else 
                    {
                        // Any member whose Type is not exactly "scout" goes into the adult lists.
                        if (_activity.AdultRecnos == "")
                        {
                            _activity.AdultRecnos = members[i].TELDEVIARecno;
                            _activity.AdultMarkers = "";
                            _activity.AdultUpdated = "";
                        }
                        else 
                        {
                            _activity.AdultRecnos = _activity.AdultRecnos + "\t" + members[i].TELDEVIARecno;
                            _activity.AdultMarkers = _activity.AdultMarkers + "\t";
                            _activity.AdultUpdated = _activity.AdultUpdated + "\t";
                        }
                    }
                } 

                // Matching against the level items is exact and case-sensitive.
                Ccount = PickerLevel.Items.Count;
                for (int i = 0; i < Ccount; i++)
                    if (PickerLevel.Items[i] == activityLevel) {
                        PickerLevel.SelectedIndex = i;
                        break;
                    }
            }
            else
                LoadActivityData();

        }

        private void EntryAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            updatemarker();
        }

        /// <summary>
        /// Linear search of the pairs built by LoadActivityTypes; an unknown type falls back to
        /// "Amount".
        /// </summary>
        private string GetActivityAmountLabel(string type)
        {
            for (int i = 0; i < ActivityLabels.Count; i++)
                if (ActivityLabels[i].Type == type)
                    return ActivityLabels[i].Label;
            return "Amount";
        }

        private void LoadActivityData()
        {
            // Selects the picker items equal to the stored type and level; if none matches, the
            // index 0 set by the loaders stays selected.
            int Ccount = PickerType.Items.Count;
            for (int i = 0; i < Ccount; i++)
                if (PickerType.Items[i] == _activity.Type)
                {
                    PickerType.SelectedIndex = i;
                    break;
                }

            Ccount = PickerLevel.Items.Count;
            for (int i = 0; i < Ccount; i++)
                if (PickerLevel.Items[i] == _activity.Level)
                {
                    PickerLevel.SelectedIndex = i;
                    break;
                }

            // StartDate is parsed with the current culture; OnSave writes it in the MM/dd/yy
            // pattern.
            this.datepicker.Date = Convert.ToDateTime(_activity.StartDate);

            // Defaults of 0:00 and 11:59 remain when the stored start or end time is not a date;
            // from a valid one only the hour and minute are kept.
            StartTime.Time = new TimeSpan(0, 0, 0);
            EndTime.Time = new TimeSpan(11, 59, 0);

            if (TELDEVIAFunctions.IsDate(_activity.StartTime))
            {
                DateTime ttime = Convert.ToDateTime(_activity.StartTime);
                int Hours = ttime.Hour;
                int Minutes = ttime.Minute;
                this.StartTime.Time = new TimeSpan(Hours, Minutes, 0);
            }

            if (TELDEVIAFunctions.IsDate(_activity.EndTime))
            {
                DateTime ttime = Convert.ToDateTime(_activity.EndTime);
                int Hours = ttime.Hour;
                int Minutes = ttime.Minute;
                this.EndTime.Time = new TimeSpan(Hours, Minutes, 0);
            }

            this.EntryTitle.Text = _activity.Title;
            this.EntryAmount.Text = _activity.Amount;
            // The amount label comes from the stored record, not from the currently selected type.
            this.LabelAmount.Text = _activity.AmountLabel + ":";
            this.EntryLocation.Text = _activity.Location;
            this.EntryRemarks.Text = _activity.Remarks;

        }

        private void LoadActivityTypes()
        {
            ActivityLabels = new List<ActivityLabel>();
            MiscLabels miscLabels = App.Database.GetMiscLabels();

            // Types and amount labels are tab-separated lists paired by position, so labels[i]
            // must exist for every type index; skipping empty type entries does not break the
            // pairing.
            List<string> types = miscLabels.ActivityTypes.Split('\t').ToList<string>();
            List<string> labels = miscLabels.ActivityAmountLabels.Split('\t').ToList<string>();

            for (int i = 0; i < types.Count; i++)
            {
                if (!(String.IsNullOrEmpty(types[i])))
                {
                    var activitylabel = new ActivityLabel();
                    activitylabel.Type = types[i];
                    activitylabel.Label = labels[i];
                    ActivityLabels.Add(activitylabel);
                }
            }

            // Picker items follow ActivityLabels order, so picker index i and ActivityLabels[i]
            // describe the same type.
            for (int i = 0; i < ActivityLabels.Count; i++)
            {
                PickerType.Items.Add(ActivityLabels[i].Type);
            }
            PickerType.SelectedIndex = 0;
        }

        private void LoadActivityLevels()
        {
            string denNames = App.Database.GetMiscLabels().DenNames;
            List<string> LevelList = denNames.Split('\t').ToList<string>();

            // Pack is always the first level, which is what SelectedIndex 0 picks below.
            PickerLevel.Items.Add("Pack");

            // Waits synchronously on the permissions call. Only the first comma-separated entry of
            // ScoutList is read, split on tabs; if its first field is "den", the second is a
            // 1-based index into the den names, e.g. "den\t2" picks LevelList[1], and that den
            // becomes the only choice after Pack.
            Permissions permissions = TELDEVIAFunctions.GetPermissions().Result;
            string[] perms = permissions.ScoutList.Split(',')[0].Split('\t');
            string DenName = "";
            if (perms[0] == "den") DenName = LevelList[Convert.ToInt32(perms[1]) - 1];

            if (DenName != "")
                PickerLevel.Items.Add(DenName);
            else
            {
                // Without a den restriction every den name is offered in sorted order, skipping
                // empty entries and "Unassigned".
                LevelList.Sort();
                for (int i = 0; i < LevelList.Count; i++)
                {
                    if ((!String.IsNullOrEmpty(LevelList[i])) & (LevelList[i] != "Unassigned"))
                    {
                        PickerLevel.Items.Add(LevelList[i]);
                    }

                }
            }
            PickerLevel.SelectedIndex = 0;
        }


        /// <summary>
        /// Normalizes EntryAmount.Text in place to a number no larger than 9999.9 with at most one
        /// decimal digit: empty or non-numeric text becomes "0", and spaces are removed before the
        /// numeric test.
        /// </summary>
        private void updatemarker()
        {

            if (String.IsNullOrEmpty(this.EntryAmount.Text))
                this.EntryAmount.Text = "0";

            this.EntryAmount.Text = this.EntryAmount.Text.Replace(" ", "");
            this.EntryAmount.Text = this.EntryAmount.Text.ToUpper();

            if (TELDEVIAFunctions.IsNumeric(this.EntryAmount.Text))
            {
                double number = Convert.ToDouble(this.EntryAmount.Text);
                // Values above the limit are clamped, e.g. 12000 becomes "9999.9"; whole numbers
                // such as "250" are left as typed.
                if (number <= 9999.9)
                {
                    if (EntryAmount.Text.Contains("."))
                    {
                        // A trailing dot, as in "12." while still typing, is kept with the text
                        // cut by Left to four characters; otherwise the value is reformatted to
                        // one decimal, e.g. "3.14" becomes "3.1".
                        if (this.EntryAmount.Text.IndexOf(".") == this.EntryAmount.Text.Length - 1)
                            this.EntryAmount.Text = TELDEVIAFunctions.Left(this.EntryAmount.Text, 4);
                        else
                            this.EntryAmount.Text = number.ToString("####.#");
                    }
                }
                else
                    this.EntryAmount.Text = "9999.9";
            }
            else
                this.EntryAmount.Text = "0";

        }

        /// <summary>
        /// updatemarker runs first so the amount copied into the record below is already
        /// normalized.
        /// </summary>
        async void OnSave(object sender, EventArgs e)
        {
            ////Save Changes
            updatemarker();

            // Reads the selected item by index, so both pickers need a selection here.
            _activity.Type = this.PickerType.Items[this.PickerType.SelectedIndex];

            // An empty title falls back to the activity type and is also written back into the
            // entry.
            if (String.IsNullOrEmpty(this.EntryTitle.Text))
                this.EntryTitle.Text = _activity.Type;
            _activity.Title = this.EntryTitle.Text;

            _activity.AmountLabel = GetActivityAmountLabel(_activity.Type);

            _activity.Level = this.PickerLevel.Items[this.PickerLevel.SelectedIndex];

            _activity.StartDate = this.datepicker.Date.ToString("MM/dd/yy");

            // The picker TimeSpan is turned into an H:M:S string, parsed onto today's date and
            // stored in the culture's short time pattern, e.g. 14:5:0 becomes "2:05 PM" under
            // en-US.
            DateTime ttime = Convert.ToDateTime(StartTime.Time.Hours.ToString() + ":" + StartTime.Time.Minutes.ToString() + ":" + StartTime.Time.Seconds.ToString());
            _activity.StartTime = ttime.ToString("t");

            ttime = Convert.ToDateTime(EndTime.Time.Hours.ToString() + ":" + EndTime.Time.Minutes.ToString() + ":" + EndTime.Time.Seconds.ToString());
            _activity.EndTime = ttime.ToString("t");

            _activity.Amount = this.EntryAmount.Text;

            // Null entry text is replaced with "" so the Length checks further down can run.
            if (String.IsNullOrEmpty(this.EntryLocation.Text))
                EntryLocation.Text = "";
            _activity.Location = this.EntryLocation.Text;

            if (String.IsNullOrEmpty(this.EntryRemarks.Text))
                EntryRemarks.Text = "";
            _activity.Remarks = this.EntryRemarks.Text;

            _activity.Updated = "yes";
        
            // Name is the list caption: abbreviated weekday, abbreviated month and day, then the
            // start time in parentheses after three spaces.
            var newdate = this.datepicker.Date.ToString("ddd, MMM d");
            if (!String.IsNullOrEmpty(_activity.StartTime))
                newdate = newdate +"   (" + _activity.StartTime + ")";

            _activity.Name = newdate;
            // Details uses the full location, since truncation happens only afterwards.
            _activity.Details = _activity.Type;

            if (!String.IsNullOrEmpty(_activity.Location))
                _activity.Details = _activity.Details + " / " + _activity.Location;

            // StartDate and StartTime are reparsed and written in the sortable "s" pattern
            // (yyyy-MM-ddTHH:mm:ss), so ordering the strings orders activities by date and time.
            _activity.SortString = _activity.StartDate;
            if (!String.IsNullOrEmpty(_activity.StartTime))
                _activity.SortString = _activity.StartDate + " " + _activity.StartTime;
            
            _activity.SortString = Convert.ToDateTime(_activity.SortString).ToString("s");

            // Location is stored as at most 29 characters and Remarks as at most 50; the entries
            // themselves keep the full text.
            if (this.EntryLocation.Text.Length >= 29)
                _activity.Location = this.EntryLocation.Text.Substring(0, 29);
            if (this.EntryRemarks.Text.Length >= 50)
                _activity.Remarks = this.EntryRemarks.Text.Substring(0, 50);

            // Saves the record, then returns to the previous page.
            App.Database.SaveItem(_activity);
            await Navigation.PopAsync();
        }



    }

    /// <summary>
    /// Pairs an activity type with the label shown for its amount field.
    /// </summary>
    public class ActivityLabel
    {
        public string Type { get; set; }
        public string Label { get; set; }
    }




}
