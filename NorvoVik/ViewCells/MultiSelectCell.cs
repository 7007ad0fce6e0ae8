/*
 * Renders each selectable row as a single 30-unit-high label whose text comes from Name and whose
 * colour comes from Color. MultiSelectData raises PropertyChanged only for Color, so recolouring
 * an item updates its visible row without rebuilding the list. Id, Recno and Other are not bound
 * by this cell.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using NorvoVik.Formats;

namespace NorvoVik.ViewCells
{
    class MultiSelectCell : ViewCell
    {
        public MultiSelectCell()
        {
            TMLabel name = new TMLabel(true);
            name.SetBinding(Label.TextProperty, "Name");
            name.SetBinding(Label.TextColorProperty, "Color");
            name.HeightRequest = 30;

            View = name;

        }

    }

    public class MultiSelectData : INotifyPropertyChanged
    {
        public int Id { get; set; }
        public string Recno { get; set; }
        public string Name { get; set; }
        public string Other { get; set; }

        private Color _color;
        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                // to avoid uneccessary GUI redraws
                if (value.Equals(_color))
                    return;

                _color = value;
                OnPropertyChanged();
            }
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
