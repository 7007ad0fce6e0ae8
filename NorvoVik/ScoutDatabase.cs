/*
 * Wraps the single SQLite connection that the platform's ISQLite service hands out, and makes sure
 * every table the app uses exists before any query runs. The Get methods read whole tables into
 * lists, so callers get a snapshot that later writes do not change. The label look-ups treat their
 * tables as holding one row. SaveItem is an update-or-insert keyed on the row's primary key, and
 * DeleteChange removes one pending change by that key.
 */
using System.Collections.Generic;
using System.Linq;
using SQLite;
using Xamarin.Forms;
using NorvoVik.Models;

namespace NorvoVik
{
    public class ScoutDatabase
    {
        SQLiteConnection database;

        public ScoutDatabase()
        {
            // The constructor needs this connection before any CreateTable call can run.
            database = DependencyService.Get<ISQLite>().GetConnection();

            // A fresh install has no tables yet
            database.CreateTable<Settings>();
            // CreateTable leaves an existing table and its rows in place, so running these on
            // every start does no harm to stored data.
            database.CreateTable<Permissions>();
            database.CreateTable<Members>();
            database.CreateTable<Scout>();
            database.CreateTable<Adult>();
            database.CreateTable<Adv>();
            database.CreateTable<AdvLabels>();
            database.CreateTable<MiscLabels>();
            database.CreateTable<Activity>();
            database.CreateTable<Changes>();
        }

        public IEnumerable<Settings> GetSettings()
        {
            return database.Table<Settings>().ToList();
        }

        public IEnumerable<Scout> GetScouts()
        {
            return database.Table<Scout>().ToList();
        }

        public IEnumerable<Adult> GetAdults()
        {
            return database.Table<Adult>().ToList();
        }

        public IEnumerable<Members> GetMembers()
        {
            return database.Table<Members>().ToList();
        }

        public IEnumerable<Activity> GetActivities()
        {
            return database.Table<Activity>().ToList();
        }

        public IEnumerable<Changes> GetChanges()
        {
            return database.Table<Changes>().ToList();
        }

        public Adv GetAdv(string recno)
        {
            // Gives null when no row has that record number, and the first row found when several
            // do.
            return database.Table<Adv>().FirstOrDefault(a => a.TELDEVIARecno == recno);
        }

        public AdvLabels GetAdvLabels()
        {
            // Null when the table is empty, for example before the labels have been synced.
            return database.Table<AdvLabels>().FirstOrDefault();
        }

        public MiscLabels GetMiscLabels()
        {
            return database.Table<MiscLabels>().FirstOrDefault();
        }

        // Updates the row with the item's ID, or inserts the item when there is none
        public int SaveItem<T>(T item)
        {
            // Update matches on the primary key and returns the number of rows it changed; an item
            // whose key is on no row, such as a change with ID 0, gives 0 and is inserted instead.
            if (database.Update(item) == 0)
            {
                return database.Insert(item);
            }
            // This is 1 whatever count Update returned, so callers only learn that the item was
            // stored.
            return 1;
        }

        public int DeleteChange(int id)
        {
            // Deletes by primary key and returns 0 when no change has that ID.
            return database.Delete<Changes>(id);
        }
    }
}
