/*
 * Stores one edited item for a named scout as a sqlite-net row, keeping the new and old values and
 * an Uploaded flag.
 */
using SQLite;
using Xamarin.Forms;

namespace NorvoVik.Models
{
    public class Changes
    {

        /// <summary>
        /// These are static fields, so they are not table columns; uploaded is red, not uploaded is
        /// green (RGB 0,192,0).
        /// </summary>
        public static Color ColorUploaded = Color.Red;
        public static Color ColorNotUploaded =  Color.FromRgb(0, 192, 0);

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string TELDEVIARecno { get; set; }
        public string ScoutName { get; set; }
        public string Item { get; set; }
        public string ItemNumber { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
        public string OldValue { get; set; }
        public bool Uploaded { get; set; }

    }
}
