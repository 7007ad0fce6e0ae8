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
            TMLabel lbl1 = new TMLabel(true);
            lbl1.SetBinding(Label.TextProperty, "Name");
            lbl1.SetBinding(Label.TextColorProperty, "Color");
            lbl1.HeightRequest = 30;

            View = lbl1;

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
