/*
 * Stores one person as a sqlite-net row: a type, several record-number strings including a parent
 * one, three relation fields, a name and filter, two emails, three phones and a selected flag.
 */
using System;
using SQLite;

namespace NorvoVik.Models
{
    public class Members
    {

        /// <summary>
        /// SQLite assigns ID on insert, separate from the record-number strings.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string Type { get; set; }
        public string TELDEVIARecno { get; set; }
        public string WebRecno { get; set; }
        public string ParentRecno { get; set; }
        public string Relation1 { get; set; }
        public string Relation2 { get; set; }
        public string Relation3 { get; set; }
        public string Name { get; set; }
        public string Filter { get; set; }
        public string Email1 { get; set; }
        public string Email2 { get; set; }
        public string CellPhone { get; set; }
        public string HomePhone { get; set; }
        public string WorkPhone { get; set; }
        /// <summary>
        /// With no ignore attribute, selected is saved as a column too.
        /// </summary>
        public bool selected { get; set; }

    }
}
