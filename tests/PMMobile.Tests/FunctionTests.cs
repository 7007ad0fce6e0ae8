/*
 * Runs TELDEVIAFunctions in the test process, each test pointing HOME at a fresh temporary folder
 * and clearing App's static database field so App.Database opens under that folder. Changes are
 * saved with SaveChange and read back through App.Database or the lookup functions. Dispose
 * deletes the folder, so no rows carry over between tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using NorvoVik;
using NorvoVik.Models;
using Xunit;

namespace PMMobile.Tests
{
    // TELDEVIAFunctions' rules, called in the test process against the head's SQLite file in a home folder of each test's own.
    public class FunctionTests : IDisposable
    {
        readonly string home = Directory.CreateTempSubdirectory("pm-mobile-").FullName;

        public FunctionTests()
        {
            Environment.SetEnvironmentVariable("HOME", home);
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            typeof(SQLite_Android).Assembly.GetTypes();
            // Clearing the private static field makes the next App.Database read build its
            // database anew, rather than reuse one opened under an earlier test's home.
            typeof(App).GetField("database", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Assert.NotNull(App.Database);
        }

        public void Dispose() => Directory.Delete(home, true);

        static Changes Change(string recno, string item, string number, string value, string description = null) =>
            new Changes { TELDEVIARecno = recno, Item = item, ItemNumber = number, Value = value, Description = description, ScoutName = "Scout " + recno };

        [Fact]
        public void ChangesAreFoundByScoutItemAndNumberAndASpecialAwardByName()
        {
            TELDEVIAFunctions.SaveChange(Change("11", "Bobcat", "1", "11/05/26"), false);
            TELDEVIAFunctions.SaveChange(Change("11", "SpecialAward", "0", "11/06/26", "Whittling Chip"), false);
            // A lookup matches on record number, item and item number, so another number or
            // another scout finds nothing, while the number "all" finds the Bobcat change saved
            // under "1".
            Assert.Equal("11/05/26", TELDEVIAFunctions.CheckChanges(Change("11", "Bobcat", "1", null)).Value);
            Assert.Null(TELDEVIAFunctions.CheckChanges(Change("11", "Bobcat", "2", null)));
            Assert.Null(TELDEVIAFunctions.CheckChanges(Change("12", "Bobcat", "1", null)));
            Assert.Equal("11/05/26", TELDEVIAFunctions.CheckChanges(Change("11", "Bobcat", "all", null)).Value);
            // A SpecialAward is matched by its Description, so number 7 still finds the award
            // saved under 0, and another award name finds nothing.
            Assert.Equal("11/06/26", TELDEVIAFunctions.CheckChanges(Change("11", "SpecialAward", "7", null, "Whittling Chip")).Value);
            Assert.Null(TELDEVIAFunctions.CheckChanges(Change("11", "SpecialAward", "0", null, "World Conservation")));
            // When a list is passed, it is searched instead of the stored changes, so the saved
            // Bobcat change is not found.
            Assert.Null(TELDEVIAFunctions.CheckChanges(Change("11", "Bobcat", "1", null), new[] { Change("11", "Tiger", "1", "x") }.ToList()));
        }

        [Fact]
        public void ASavedChangeReplacesTheStoredOneAndAWorkedOutDateKeepsItsUpload()
        {
            TELDEVIAFunctions.SaveChange(Change("11", "Lion", "0", "11/05/26"), false);
            var madeUp = Change("11", "Lion", "0", "11/07/26");
            madeUp.ID = 99;
            madeUp.Uploaded = true;
            // A change with another ID but the same scout, item and number replaces the stored row
            // instead of adding one.
            TELDEVIAFunctions.SaveChange(madeUp, false);
            Assert.Equal("11/07/26", App.Database.GetChanges().Single().Value);
            // With the second argument true, an identical value leaves the stored Uploaded flag
            // set, and a new value clears it.
            TELDEVIAFunctions.SaveChange(Change("11", "Lion", "0", "11/07/26"), true);
            Assert.True(App.Database.GetChanges().Single().Uploaded);
            TELDEVIAFunctions.SaveChange(Change("11", "Lion", "0", "11/08/26"), true);
            Assert.False(App.Database.GetChanges().Single().Uploaded);
            TELDEVIAFunctions.SaveChange(Change("11", "Lion", "1", "11/08/26"), false);
            Assert.Equal(2, App.Database.GetChanges().Count());
        }

        [Fact]
        public void AnAdventureIsCompleteOnItsLastRequirementsDateAPendingChangeWinning()
        {
            var adv = new Adv { TELDEVIARecno = "11", LionCore0 = "09/10/26\t09/17/26\t09/17/26", LionCore1 = "09/24/26\t09/24/26\t", LionCore2 = "09/24/26\t\t" };
            TELDEVIAFunctions.SaveChange(Change("11", "LionCore2", "2", "11/05/26"), false);
            TELDEVIAFunctions.SaveChange(Change("11", "LionCore1", "1", "11/06/26"), false);
            // The adventure's date is its last requirement's date, with a pending change replacing
            // that stored entry: LionCore0 ends 09/17/26. LionCore1 gets 11/06/26 at item 1, but
            // its last entry stays empty, giving __/__/__. LionCore2 gets 11/05/26 at item 2, its
            // last entry. LionCore3 has no field.
            var dates = TELDEVIAFunctions.GetAdventureCompleteDates(adv, "LionCore");
            Assert.Equal(new[] { "09/17/26", "__/__/__", "11/05/26", "__/__/__" }, dates.Take(4));
            Assert.Equal(10, dates.Count);
            Assert.Equal(30, TELDEVIAFunctions.GetAdventureCompleteDates(adv, "WolfElective").Count);
            Assert.Equal(13, TELDEVIAFunctions.GetNovaCompleteDates(adv).Count);
        }

        [Fact]
        public void TheVersionServerMessageRecordNumberAndDateChecks()
        {
            // In a fresh home with no settings saved, GetPermissions reports version -1.
            Assert.Equal(-1, TELDEVIAFunctions.GetPermissions().Result.DatabaseVersion);
            Assert.True(TELDEVIAFunctions.CheckDatabaseversion(new Permissions { DatabaseVersion = TELDEVIAFunctions.DatabaseVersion }));
            Assert.False(TELDEVIAFunctions.CheckDatabaseversion(new Permissions { DatabaseVersion = TELDEVIAFunctions.DatabaseVersion + 1 }));
            foreach (var code in new[] { null, "", "OK", "MOBILEOFF", "UPDATETMWEB", "UPDATEPMWEB" })
            {
                Assert.Equal("", TELDEVIAFunctions.CheckServerMessage(code).Title);
            }
            Assert.Equal("Invalid Login", TELDEVIAFunctions.CheckServerMessage("INVALIDLOGIN").Title);
            // Any other text is shown as it stands, under the title PackMaster Web with an OK
            // button.
            var other = TELDEVIAFunctions.CheckServerMessage("Closed for maintenance");
            Assert.Equal(("PackMaster Web", "Closed for maintenance", "OK"), (other.Title, other.Text, other.Accept));
            Assert.Equal("", TELDEVIAFunctions.CheckRecordNumber("12"));
            // An empty string means the record number is usable; null, empty, "0" and "new" each
            // give a message.
            Assert.All(new[] { null, "", "0", "new" }, recno => Assert.NotEqual("", TELDEVIAFunctions.CheckRecordNumber(recno)));
            // RDate pads month and day and keeps two year digits, so 11/5/2026 becomes 11/05/26;
            // empty and placeholder input both give __/__/__.
            Assert.Equal(("11/05/26", "__/__/__", "__/__/__"), (TELDEVIAFunctions.RDate("11/5/2026"), TELDEVIAFunctions.RDate(""), TELDEVIAFunctions.RDate("__/__/__")));
            // The sort key is year, month and day, with the two-digit year 26 read as 2026.
            Assert.Equal("20261105", TELDEVIAFunctions.ConvertToSortDate("11/05/26"));
        }
    }
}
