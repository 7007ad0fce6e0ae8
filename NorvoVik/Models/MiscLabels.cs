/*
 * SQLite-net row with an auto-increment key and three string columns for activity types, amount
 * labels and den names.
 */
using SQLite;

namespace NorvoVik.Models
{
    public class MiscLabels
    {
        public MiscLabels()
        {
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string ActivityTypes { get; set; }
        public string ActivityAmountLabels { get; set; }
        public string DenNames { get; set; }
    }

}
