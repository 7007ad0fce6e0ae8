/*
 * Shows one attendance row as a two-column grid: the bound marker is centred in the narrower left
 * column and the name sits in a right column twice as wide. AttendData supplies the values. Only
 * Marker raises PropertyChanged, so changing it redraws a visible row, while changes to name after
 * binding do not. CompareTo orders items by SortString, which lets a list of them be sorted.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using NorvoVik.Formats;

namespace NorvoVik.ViewCells
{
    class AttendCell : ViewCell
    {
        public AttendCell()
        {

            var grid = new Grid
            {
                 Padding = new Thickness(5, 0, 0, 0),
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }
                        }
            };

            var marker = new TMLabel(true);
            var name = new TMLabel(true);

            // Binding paths are plain strings matched against AttendData's property names, case
            // included. Renaming Marker or name there silently leaves the label blank.
            marker.SetBinding(Label.TextProperty, "Marker");
            marker.HorizontalOptions = LayoutOptions.Center;
            name.SetBinding(Label.TextProperty, "name");


            grid.Children.Add(marker, 0, 0);
            grid.Children.Add(name, 1, 0);

            View = grid;


        }

    }

    public class AttendData : INotifyPropertyChanged, IComparable<AttendData>
    {
        private string _marker;
        public string Marker
        {
            get
            {
                return _marker;
            }
            set
            {
                // to avoid uneccessary GUI redraws
                if (value.Equals(_marker, StringComparison.Ordinal))
                    return;

                _marker = value;
                OnPropertyChanged();
            }
        }

        public int id { get; set; }
        public string TSIRecno { get; set; }
        public string name { get; set; }
        public string SortString { get; set; }

        public int CompareTo(AttendData other)
        {
            // String.CompareTo is culture-sensitive, and SortString must be set on this item or
            // the call throws.
            return SortString.CompareTo(other.SortString);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
