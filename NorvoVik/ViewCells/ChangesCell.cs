/*
 * Lays out one change row as a grid whose name column takes the remaining width and whose date
 * column sizes to its text. The cell binds name text and font weight, plus date text and colour,
 * from ChangesCellData. That class raises no change notifications, so values must be set before
 * the item reaches the list. CompareTo sorts rows by SortString.
 */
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

            var name = new TMLabel(true);
            var date = new TMLabel(true);

            name.SetBinding(Label.TextProperty, "name");
            name.SetBinding(Label.FontAttributesProperty, "font");
            date.SetBinding(Label.TextProperty, "date");
            date.SetBinding(Label.TextColorProperty, "color");


            grid.Children.Add(name, 0, 0);
            grid.Children.Add(date, 1, 0);

            View = grid;


        }

    }

    public class ChangesCellData : IComparable<ChangesCellData>
    {
        public ChangesCellData()
        {
            // Defaulting to black means a row whose colour is never set still has a defined date
            // colour.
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
