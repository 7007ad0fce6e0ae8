/*
 * Defines an SQLite-net row type whose integer key the database fills in on insert. Every other
 * field, dates, times and amounts included, is kept as a string column. ActivityData pairs a
 * message string with a list of such rows and carries no table attributes, so it is a plain
 * container rather than a stored table.
 */
using System;
using System.Collections.Generic;

using SQLite;

namespace NorvoVik.Models
{
    public class Activity
    {
        public Activity()
        {
        }

        /// <summary>
        /// AutoIncrement makes SQLite supply ID on insert.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string TSIRecno { get; set; }
        public string WebRecno { get; set; }
        public string Level { get; set; }
        public string Name { get; set; }
        public string Details { get; set; }
        public string Type { get; set; }
        public string Title { get; set; }
        public string StartDate { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string AmountLabel { get; set; }
        public string Amount { get; set; }
        public string Location { get; set; }
        public string Remarks { get; set; }
        public string Description { get; set; }
        public string SortString { get; set; }
        public string AdultRecnos { get; set; }
        public string ScoutRecnos { get; set; }
        public string AdultMarkers { get; set; }
        public string ScoutMarkers { get; set; }
        public string AdultUpdated { get; set; }
        public string ScoutUpdated { get; set; }
        public string Updated { get; set; }

    }

    public class ActivityData
    {
        public string Message{ get; set; }
        public List<Activity> Activity { get; set; }


    }
}
