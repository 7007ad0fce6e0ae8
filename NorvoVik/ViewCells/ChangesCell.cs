using System;

using Xamarin.Forms;
using NorvoVik.Formats;

namespace NorvoVik.ViewCells
{
    class ChangesCell : ViewCell
    {
        public ChangesCell()
        {

            var grid = new Grid
            {
                 Padding = new Thickness(5, 0, 0, 0),
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = GridLength.Auto }
                        }
            };

            var lbl1 = new TMLabel(true);
            var lbl2 = new TMLabel(true);

            lbl1.SetBinding(Label.TextProperty, "name");
            lbl1.SetBinding(Label.FontAttributesProperty, "font");
            lbl2.SetBinding(Label.TextProperty, "date");
            lbl2.SetBinding(Label.TextColorProperty, "color");


            grid.Children.Add(lbl1, 0, 0);
            grid.Children.Add(lbl2, 1, 0);

            View = grid;


        }

    }

    public class ChangesCellData : IComparable<ChangesCellData>
    {
        public ChangesCellData()
        {
            color = Color.Black;
        }

        public int id { get; set; }
        public string name { get; set; }
        public string date { get; set; }
        public Color color { get; set; }

        public FontAttributes font { get; set; }

        public string SortString { get; set; }

        public int CompareTo(ChangesCellData other)
        {
            return SortString.CompareTo(other.SortString);
        }
    }
}
