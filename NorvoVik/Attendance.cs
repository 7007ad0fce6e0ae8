/*
 * Records attendance markers for one activity by tapping members in a list, writing the results
 * into the activity's tab-separated fields and saving it. The constructor loads all members and
 * builds the filter picker, which also reads the user's permissions into a field that LoadList
 * needs. Only after that does it subscribe to the picker and build the page. LoadList picks the
 * members to show and reads each current marker with GetMarker. A tap normalizes the marker text
 * with updatemarker, toggles the member's marker and persists it through SetMarker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoVik.Models;
using Xamarin.Forms;
using NorvoVik.ViewCells;

namespace NorvoVik
{
    public class Attendance : Formats.TMContentPage
    {

        /// <summary>
        /// Set in LoadPicker and read by LoadList; its ScoutList decides whether the user is
        /// limited to one den.
        /// </summary>
        Permissions permission;

        Formats.TMPicker picker;
        Formats.TMEntry Entrymarker;

        Activity _activity;

        Formats.TMAttendList data;

        /// <summary>
        /// Loaded once in the constructor; an AttendData id is the member's index in this list.
        /// </summary>
        List<Members> members;


        async void LoadToolBar()
        {
            ToolbarItem homeButton = new ToolbarItem
            {
                Icon = "home.png",
                Name = "Home",
                Command = new Command(goHome)
            };
            this.ToolbarItems.Add(homeButton);
        }

        async void goHome()
        {
            await Navigation.PopToRootAsync();
        }


        public Attendance(Activity activity) : base(true)
        {
            LoadToolBar();

            _activity = activity;

            Entrymarker = new Formats.TMEntry()
            {
                Text = "X",
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 70
            };

            members = App.Database.GetMembers().ToList();

            LoadPicker();

            // Subscribed after LoadPicker sets SelectedIndex to 0, so that initial selection does
            // not run LoadList before data, the list view, exists.
            picker.SelectedIndexChanged += this.picker_SelectedIndexChanged;
            LoadPage();
        }

        private void picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            data.ItemsSource = LoadList();
        }

        private void LoadPicker()
        {

            picker = new Formats.TMPicker
            {
                Title = "Filter"
            };

            // When the first tab field of the first comma-separated ScoutList entry is "den", the
            // second field is a 1-based index into the tab-separated DenNames. For example, "den",
            // tab, "2" with DenNames Lions, Tigers, Wolves gives CurDen "Tigers".
            string names = App.Database.GetMiscLabels().DenNames;
            List<string> LevelList = names.Split('\t').ToList();
            permission = TELDEVIAFunctions.GetPermissions().Result;

            string[] CurList;
            string CurDen = "";
            CurList = permission.ScoutList.Split(',')[0].Split('\t');
            if (CurList[0] == "den")
            {
                CurDen = LevelList[Convert.ToInt32(CurList[1]) - 1];
            }

            picker.Items.Add("Scouts");
            // Adults is offered only for pack-level activities when the user is not limited to a
            // den; otherwise Scouts is the single choice.
            if (_activity.Level == "Pack" & CurDen == "") { picker.Items.Add("Adults"); }

            picker.SelectedIndex = 0;

        }

        private void LoadPage()
        {
            Formats.TMHeader header = new Formats.TMHeader(true)
            {
                Text = _activity.Type + " " + _activity.StartDate
            };
            Title = "Attendance";

            Formats.TMStackLayout layout = new Formats.TMStackLayout(true, true);
            layout.Children.Add(header);

            Grid markergrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                        {
                            new RowDefinition { Height = GridLength.Auto },
                        },

                ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition { Width = new GridLength(.75, GridUnitType.Star)},
                            new ColumnDefinition { Width = new GridLength(.4, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                        }
            };

            Formats.TMLabel markerlabel = new Formats.TMLabel(true)
            {
                Text = "Attend Marker",
                VerticalOptions = LayoutOptions.Center
            };


            markergrid.Children.Add(markerlabel, 1, 0);
            // The entry sits in the first column, the label in the second and the picker in the
            // third, whatever the order of these calls.
            markergrid.Children.Add(Entrymarker, 0, 0);
            markergrid.Children.Add(picker, 2, 0);
            markergrid.VerticalOptions = LayoutOptions.Center;

            layout.Children.Add(markergrid);


            data = new Formats.TMAttendList
            {
                ItemsSource = LoadList()
            };

            // updatemarker runs before the comparison so the toggle uses the normalized text. A
            // member whose marker already equals it is cleared, otherwise it gets that text, and
            // SetMarker saves the result either way.
            data.ItemTapped += (object sender, ItemTappedEventArgs args) =>
            {

                AttendData selected = args.Item as AttendData;
                if (selected == null)
                {
                    return;
                }

                updatemarker();

                if (selected.Marker == Entrymarker.Text)
                {
                    selected.Marker = "";
                }
                else
                {
                    selected.Marker = Entrymarker.Text;
                }

                SetMarker(selected);

            };

            layout.Children.Add(data);
            this.Content = layout;

        }

        /// <summary>
        /// Removes spaces and upper-cases the text, leaving empty text as it is. Numbers above
        /// 9999.9 become "9999.9". A number whose decimal point is last is cut by Left to four
        /// characters, and other decimals are formatted to one place, so "12.34" becomes "12.3".
        /// Whole numbers like "25" stay, and non-numeric text keeps its first character, so "abc"
        /// becomes "A".
        /// </summary>
        void updatemarker()
        {
            Entrymarker.Text = Entrymarker.Text.Replace(" ", "");
            if (string.IsNullOrEmpty(Entrymarker.Text)) { return; }

            Entrymarker.Text = Entrymarker.Text.ToUpper();

            if (TELDEVIAFunctions.IsNumeric(Entrymarker.Text))

            {
                double number = Convert.ToDouble(Entrymarker.Text);
                if (number <= 9999.9)
                {
                    if (Entrymarker.Text.Contains("."))
                    {
                        if (Entrymarker.Text.IndexOf(".") == Entrymarker.Text.Length - 1)
                        {
                            Entrymarker.Text = TELDEVIAFunctions.Left(Entrymarker.Text, 4);
                        }
                        else
                        {
                            Entrymarker.Text = number.ToString("####.#");
                        }
                        return;
                    }
                }
                else
                {
                    Entrymarker.Text = "9999.9";
                }
            }
            else
            {
                Entrymarker.Text = Entrymarker.Text[0].ToString();
            }

        }

        private List<AttendData> LoadList()
        {
            // Recomputes the den restriction the same way LoadPicker does.
            List<string> names = App.Database.GetMiscLabels().DenNames.Split('\t').ToList();
            string[] CurList;
            string CurDen = "";
            CurList = permission.ScoutList.Split(',')[0].Split('\t');
            if (CurList[0] == "den")
            {
                CurDen = names[Convert.ToInt32(CurList[1]) - 1];
            }

            List<AttendData> data = new List<AttendData>();

            string PickerSelection = picker.Items[picker.SelectedIndex];
            string type = "scout";
            if (PickerSelection == "Adults")
            {
                type = "adult";
            }

            // A member is listed when its Type matches the chosen group and, if a den restriction
            // exists, its Filter equals that den. For scouts at a non-pack activity, its Filter
            // must also equal the activity level, while adults skip that last test.
            for (int i = 0; i < members.Count; i++)
            {
                if (members[i].Type == type)
                {
                    if (type != "scout" || PickerSelection == "Scouts" || members[i].Filter == PickerSelection )
                    {
                        if (CurDen == "" || members[i].Filter == CurDen)
                        {
                            if (_activity.Level == "Pack" || type != "scout" || members[i].Filter == _activity.Level)
                            {
                                AttendData d = new AttendData
                                {
                                    name = members[i].Name,
                                    TSIRecno = members[i].TELDEVIARecno,
                                    id = i
                                };
                                d.SortString = d.name;
                                d.Marker = GetMarker(type, d.TSIRecno);

                                data.Add(d);
                            }
                        }
                    }
                }



            }
            data.Sort();
            return data;
        }

        /// <summary>
        /// Chooses the adult or scout pair of parallel tab-separated strings from the picker and
        /// returns the marker at the first position whose record number matches; a member with no
        /// entry gets an empty marker.
        /// </summary>
        string GetMarker(string type, string TSIRecno)
        {

            string PickerSelection = picker.Items[picker.SelectedIndex];

            string recnos = "";
            string markers = "";

            recnos = _activity.AdultRecnos;
            markers = _activity.AdultMarkers;

            if (PickerSelection != "Adults")
            {
                recnos = _activity.ScoutRecnos;
                markers = _activity.ScoutMarkers;
            }

            string[] Recno = recnos.Split('\t');
            string[] marker = markers.Split('\t');

            for (int i = 0; i < Recno.Length; i++)
            {
                if (Recno[i] == TSIRecno)
                {
                    return marker[i];
                }
            }

            return "";
        }

        void SetMarker(AttendData selected)
        {
            //only pass adults or scouts.  
            string PickerSelection = picker.Items[picker.SelectedIndex];
            bool isAdult = true;

            string recnos = "";
            string markers = "";
            string updated = "";


            recnos = _activity.AdultRecnos;
            markers = _activity.AdultMarkers;
            updated = _activity.AdultUpdated;

            if (PickerSelection != "Adults")
            {
                recnos = _activity.ScoutRecnos;
                markers = _activity.ScoutMarkers;
                updated = _activity.ScoutUpdated;
                isAdult = false;
            }


            string[] Recno = recnos.Split('\t');
            string[] marker = markers.Split('\t');

            // With no update flags yet, builds Recno.Length - 1 tabs so splitting yields one empty
            // flag per record number, e.g. three record numbers give two tabs and three empty
            // flags.
            if (updated == "")
            {
                for (int i = 0; i < Recno.Length; i++) 
                {
                    if (i != 0)
                    {
                        updated = "\t" + updated;
                    }
                }
            }
    
            string[] updater = updated.Split('\t');

            bool found = false;
            // Every position whose record number matches gets the new marker and a flag of "1".
            for (int i = 0; i < Recno.Length; i++)
            {
                if (Recno[i] == selected.TSIRecno)
                {
                    marker[i] = selected.Marker;
                    updater[i] = "1";
                    found = true;
                }
            }

            List<string> newRecno = Recno.ToList();
            List<string> newMarker = marker.ToList();
            List<string> newupdater = updater.ToList();
            // A member not yet listed is appended with the entry's current text as marker and a
            // flag of "1", keeping the three lists the same length.
            if (!found)
            {
                newRecno.Add(selected.TSIRecno);
                newMarker.Add(Entrymarker.Text);
                newupdater.Add("1");
            }

            string BCRecno = "";
            string BCMarker = "";
            string BCupdater = "";

            // Rejoins each list with tabs, the same layout that GetMarker and this method split
            // on.
            for (int i = 0; i < newRecno.Count; i++)

            {
                if (i == 0)
                {
                    BCRecno = newRecno[i];
                    BCMarker = newMarker[i];
                    BCupdater = newupdater[i];
                }
                else
                {
                    BCRecno += "\t" + newRecno[i];
                    BCMarker += "\t" + newMarker[i];
                    BCupdater += "\t" + newupdater[i];
                }
            }

            if (isAdult)
            {
                _activity.AdultRecnos = BCRecno;
                _activity.AdultMarkers = BCMarker;
                _activity.AdultUpdated = BCupdater;
            }
            else
            {
                _activity.ScoutRecnos = BCRecno;
                _activity.ScoutMarkers = BCMarker;
                _activity.ScoutUpdated = BCupdater;
            }

            // Saves the whole activity, so markers persist as soon as a member is tapped.
            App.Database.SaveItem(_activity);


        }

    }
}
