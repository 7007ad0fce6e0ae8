/*
 * Each test drives the app through a Phone: Run takes scripted steps such as tap, pick, type,
 * date, answer, prompt and back, and returns a text transcript of screens, rows, alerts and device
 * intents. Phone.After cuts that transcript down to what follows a given step, or its nth repeat.
 * Tests also seed the app's SQLite Database or the in-memory Server.Data directly, before or
 * between runs, to set up a case and to check what ended up on each side. SignIn gives the
 * transcript of a first sign-in and sync, which most scout and pack tests need before they can
 * navigate.
 */
using System.Linq;
using System.Text.Json.Nodes;
using NorvoVik.Models;
using Xunit;

namespace PMMobile.Tests
{
    // What a user does with the app, each run from MainActivity on the device against PackMaster Web.
    public class SettingsTests
    {
        [Fact]
        public void StartShowsTheMainPageAndAsksForThePinUntilItIsRight()
        {
            using (var phone = new Phone())
            {
                // With no steps, Run gives the start screen, which lists the main page's toolbar
                // and images.
                Assert.Contains("== PackMaster Mobile ==\ntoolbar: Settings | Sync\nimage: ScoutManagement300w.png\nimage: MiscSign.png\nimage: Activities.png\nimage: leader300w.png\n", phone.Run());
                phone.Settings(pin: "2468");
                // A wrong pin brings the prompt back, the right one clears it, and sleeping then
                // resuming asks for the pin again.
                var output = phone.Run("prompt 1111", "prompt 2468", "sleep", "resume");
                Assert.Contains("prompt: Enter Pin", Phone.After(output, "prompt 1111"));
                Assert.DoesNotContain("prompt:", Phone.After(output, "prompt 2468"));
                Assert.Contains("prompt: Enter Pin", Phone.After(output, "resume"));
            }
        }

        [Fact]
        public void AccountSettingsLookUpTheUnitAndSaveIt()
        {
            using (var phone = new Phone())
            {
                // Each pick number matches one stage of the server's LookUp: state first, then
                // unit, then city. The first save lacks a password and is refused; the second save
                // asks about a new user ID, and answering Yes opens Sync.
                var output = phone.Run("tap Settings", "tap PackMaster Web 2.0 Settings", "tap Select Account", "pick 1 TX", "pick 2 101", "pick 3 Austin",
                    "type 1 cubmaster", "tap Save Changes", "answer OK", "type 2 Akela!1", "tap Save Changes", "answer Yes");
                Assert.Contains("label: Selected Account: Pack 101 - Austin, TX", Phone.After(output, "pick 3 Austin"));
                Assert.Contains("alert: Incomplete Settings | Please enter your Password | [OK]", Phone.After(output, "tap Save Changes"));
                // The 2 means this checks the output after the second Save Changes tap.
                Assert.Contains("alert: New UserID", Phone.After(output, "tap Save Changes", 2));
                Assert.Contains("== Sync ==", Phone.After(output, "answer Yes"));
                var settings = phone.Database.Table<Settings>().Single();
                Assert.Equal(("TMWeb", "001234", "cubmaster"), (settings.Server, settings.CustomerNumber, settings.UserID));
                // The server casts each UnitNumber to string, and a JSON number can't be cast that
                // way, so listing units for that state throws on the server and the app reports a
                // download error.
                phone.Server.Data["accounts"][2]["UnitNumber"] = 202; // the look-up of the TX units now fails on the server
                output = phone.Run("tap Settings", "tap PackMaster Web 2.0 Settings", "tap Save Changes", "answer OK", "tap PackMaster Web 2.0 Settings",
                    "tap Select Account", "pick 1 TX");
                // Saving the settings again unchanged only confirms the save.
                Assert.Contains("alert: Settings Saved", Phone.After(output, "tap Save Changes"));
                Assert.Contains("alert: Download error |", Phone.After(output, "pick 1 TX"));
            }
        }

        [Fact]
        public void OlderServerSettingsSyncAndSwitchingWithChangesIsRefused()
        {
            using (var phone = new Phone())
            {
                // This goes through the older server's settings form, then syncs and opens the
                // scout list to check that data came down.
                var output = phone.Run("tap Settings", "tap PackMaster Web Settings", "answer OK", "pick 1 PackMasterWeb1", "type 1 P1234", "type 2 secretary",
                    "type 3 Pack(101)", "tap Save Changes", "answer Yes", "tap SyncBoard.png", "answer OK", "tap Home", "tap ScoutManagement300w.png");
                Assert.Contains("row: Adams, Alex | Lion Den", Phone.After(output, "tap ScoutManagement300w.png"));
                // A pending change written straight into the local table is enough to block
                // switching to the 2.0 settings.
                phone.Database.Insert(new Changes { TELDEVIARecno = "11", ScoutName = "Adams, Alex", Item = "Bobcat", ItemNumber = "0", Value = "11/05/26" });
                output = phone.Run("tap Settings", "tap PackMaster Web 2.0 Settings");
                Assert.Contains("alert: Unsynced Changes |", Phone.After(output, "tap PackMaster Web 2.0 Settings"));
            }
        }

        [Fact]
        public void APinMustBeNumeric()
        {
            using (var phone = new Phone())
            {
                phone.Settings();
                // A pin with a letter is refused; a numeric one is stored and changes the button's
                // label.
                var output = phone.Run("tap Settings", "tap PackMaster Web 2.0 Settings", "tap Require Pin on Startup", "prompt 12a", "answer OK",
                    "tap Require Pin on Startup", "prompt 2468");
                Assert.Contains("alert: Invalid Pin | Your Pin must be numeric. | [OK]", Phone.After(output, "prompt 12a"));
                Assert.Contains("button: Change Startup Pin", Phone.After(output, "prompt 2468"));
                Assert.Equal("2468", phone.Database.Table<Settings>().Single().Pin);
            }
        }

        [Fact]
        public void ViewChangesGroupsByScoutAndClears()
        {
            using (var phone = new Phone())
            {
                phone.Settings();
                // The second change is marked as uploaded, which is why its row shows in #FF0000
                // rather than #00C000.
                phone.Database.InsertAll(new[] {
                    new Changes { TELDEVIARecno = "11", ScoutName = "Adams, Alex", Item = "Bobcat", ItemNumber = "0", Description = "Learn the Scout Oath", Value = "11/05/26" },
                    new Changes { TELDEVIARecno = "12", ScoutName = "Baker, Ben", Item = "Bobcat", ItemNumber = "1", Description = "Learn the Scout Law", Value = "11/06/26", Uploaded = true },
                    new Changes { TELDEVIARecno = "12", ScoutName = "Baker, Ben", Item = "Tiger", ItemNumber = "2", Description = "Tiger - Earn the Cyber Chip", Value = "11/07/26" } });
                var output = phone.Run("tap Sync", "tap ChangesBoard.png", "tap Learn the Scout Law", "tap Clear Selected", "tap Clear All Changes", "answer Yes");
                // Rows are grouped under a "---" header per scout, and each row shows its change's
                // description and date.
                Assert.Contains("row: ---Adams, Alex\nrow: Learn the Scout Oath | 11/05/26 (#00C000)\nrow: ---Baker, Ben\nrow: Learn the Scout Law | 11/06/26 (#FF0000)\n" +
                    "row: Tiger - Earn the Cyber Chip | 11/07/26 (#00C000)\n", Phone.After(output, "tap ChangesBoard.png"));
                // Clear Selected removes only the tapped change; clearing all and confirming
                // leaves no rows.
                Assert.DoesNotContain("Learn the Scout Law", Phone.After(output, "tap Clear Selected"));
                Assert.Contains("row: Tiger - Earn the Cyber Chip", Phone.After(output, "tap Clear Selected"));
                Assert.DoesNotContain("row:", Phone.After(output, "answer Yes"));
                // Eleven scouts, each with one change, with names zero-padded.
                phone.Database.InsertAll(Enumerable.Range(1, 11).Select(n => new Changes { TELDEVIARecno = n.ToString(), ScoutName = "Scout " + n.ToString("00"),
                    Item = "Bobcat", ItemNumber = "0", Description = "Oath " + n.ToString("00"), Value = "11/05/26" }));
                // Even with this many scouts, each header sits right above its single row and then
                // the next scout's header.
                Assert.Contains("row: ---Scout 02\nrow: Oath 02 | 11/05/26 (#00C000)\nrow: ---Scout 03", phone.Run("tap Sync", "tap ChangesBoard.png"));
            }
        }
    }

    public class ScoutTests
    {
        [Fact]
        public void SyncUploadsAChangeTheServerAppliesAndDropsIt()
        {
            using (var phone = new Phone())
            {
                Assert.Contains("alert: Sync Complete | Sync Complete | [OK]", phone.SignIn());
                // Dates the second Bobcat requirement, syncs, and then opens the change list,
                // which the sync should have emptied.
                var output = phone.Run("tap ScoutManagement300w.png", "tap Adams, Alex", "tap Advancement.png", "tap RankAdv.png", "tap BobcatBoard.png",
                    "tap Learn the Scout Law", "date 1 11/05/2026", "tap OK", "tap Home", "tap Sync", "tap SyncBoard.png", "answer OK", "tap ChangesBoard.png");
                Assert.Contains("alert: Sync Complete | Sync Complete | [OK]", Phone.After(output, "tap SyncBoard.png"));
                Assert.DoesNotContain("row:", Phone.After(output, "tap ChangesBoard.png"));
                // The server applied the upload to the second tab field only, with the date in
                // MM/dd/yy form; its Apply pads the field with empty entries up to ItemNumber when
                // needed.
                Assert.Equal("\t11/05/26\t", (string)Scout(phone, "11")["Bobcat"]);
            }
        }

        [Fact]
        public void ScoutPersonalCallsTextsAndMailsAndMedicalShows()
        {
            using (var phone = new Phone())
            {
                phone.SignIn();
                var output = phone.Run("tap ScoutManagement300w.png", "tap Baker, Ben", "tap PersonalScoutBoard.png", "tap Home: 512-555-0112", "answer Call",
                    "tap Home: 512-555-0112", "answer Text", "tap ben@example.com", "back", "tap MedicalInfo.png");
                // Call gives a DIAL intent, while Text goes through Device.OpenUri, which the
                // Android stub's Forms.Init turns into a VIEW intent on the sms: URI.
                Assert.Contains("device: start android.intent.action.DIAL tel:512-555-0112", Phone.After(output, "answer Call"));
                Assert.Contains("device: start android.intent.action.VIEW sms:512-555-0112", Phone.After(output, "answer Text"));
                Assert.Contains("device: start android.intent.action.SEND type=text/plain email=ben@example.com", Phone.After(output, "tap ben@example.com"));
                Assert.Contains("label: Allergies: Peanuts", Phone.After(output, "tap MedicalInfo.png"));
            }
        }

        [Fact]
        public void RankRequirementsAreDatedAndRanksFollowEachOther()
        {
            using (var phone = new Phone())
            {
                phone.SignIn();
                // Going back twice from Tiger reaches Lion, and Next then moves forward to Bobcat.
                // Cancelling the date picker leaves that requirement at the placeholder.
                var output = phone.Run("tap ScoutManagement300w.png", "tap Baker, Ben", "tap Advancement.png", "tap RankAdv.png", "tap TigerBoard.png",
                    "tap Previous.png", "tap Previous.png", "tap Next.png", "tap Learn the Scout Law", "date 1 11/05/2026", "tap OK", "tap Show the Cub Scout sign", "tap Cancel");
                Assert.Contains("== Lion ==", Phone.After(output, "tap Previous.png", 2));
                Assert.Contains("== Bobcat ==", Phone.After(output, "tap Next.png"));
                Assert.Contains("row: Learn the Scout Law | 11/05/26 (#00C000)", Phone.After(output, "tap OK"));
                Assert.Contains("row: Show the Cub Scout sign | __/__/__ (#00C000)", Phone.After(output, "tap Cancel"));
            }
        }

        [Fact]
        public void DatingTheLastCoreAdventureDatesTheRank()
        {
            using (var phone = new Phone())
            {
                // Emptying this field on the server before sign-in sets up the error alert that
                // the last assertion expects.
                Scout(phone, "11")["LionElective0"] = "";
                phone.SignIn();
                var output = phone.Run("tap ScoutManagement300w.png", "tap Adams, Alex", "tap Advancement.png", "tap RankAdv.png", "tap LionBoard.png",
                    "tap Core Adventures", "tap King of the Jungle", "tap Adventure Completed", "date 1 11/05/2026", "tap OK", "back", "back",
                    "tap Elective Adventure", "tap Mountain Lion");
                // A core adventure's date is the date of its last requirement, as in
                // GetAdventureCompleteDates, so dating "Adventure Completed" dates the adventure.
                // With that, every core adventure is dated and Core Adventures shows a date too.
                Assert.Contains("row: Fun on the Run | 09/17/26\nrow: King of the Jungle | __/__/__\n", Phone.After(output, "tap Core Adventures"));
                Assert.Contains("row: Adventure Completed | 11/05/26 (#00C000)", Phone.After(output, "tap OK"));
                Assert.Contains("row: Core Adventures | 11/05/26 (#00C000)", Phone.After(output, "back", 2));
                Assert.Contains("alert: Error |", Phone.After(output, "tap Mountain Lion"));
            }
        }

        [Fact]
        public void ANovaRequirementIsDated()
        {
            using (var phone = new Phone())
            {
                // Emptying this Nova field on the server before sign-in sets up the error alert
                // for the second Nova award.
                Scout(phone, "13")["Nova1"] = "";
                phone.SignIn();
                var output = phone.Run("tap ScoutManagement300w.png", "tap Carter, Cody", "tap Advancement.png", "tap NovaBoard.png", "tap Science Everywhere",
                    "tap Do two activities", "date 1 11/05/2026", "tap OK", "back", "tap Tech Talk");
                // The first award shows the placeholder even though some of its requirements are
                // dated, because only its last requirement, Award Earned, sets the award's date.
                Assert.Contains("row: Science Everywhere | __/__/__\nrow: Tech Talk | __/__/__", Phone.After(output, "tap NovaBoard.png"));
                Assert.Contains("row: Watch a science show | 10/01/26\nrow: Do two activities | 11/05/26 (#00C000)\nrow: Award Earned | __/__/__", Phone.After(output, "tap OK"));
                Assert.Contains("alert: Error |", Phone.After(output, "tap Tech Talk"));
            }
        }

        [Fact]
        public void SpecialAwardsAreAddedWithADateOrWithout()
        {
            using (var phone = new Phone())
            {
                phone.SignIn();
                // One award is added with a date and one with Clear Date. The second shows the
                // placeholder, and the list comes back in name order.
                var output = phone.Run("tap ScoutManagement300w.png", "tap Carter, Cody", "tap Advancement.png", "tap SpecialAwards.png", "tap Add New Award",
                    "pick 1 World Conservation", "date 1 11/05/2026", "tap OK", "tap Add New Award", "pick 1 Emergency Preparedness", "tap Clear Date");
                Assert.Contains("row: Whittling Chip | 11/02/26", Phone.After(output, "tap SpecialAwards.png"));
                Assert.Contains("row: Emergency Preparedness | __/__/__ (#00C000)\nrow: Whittling Chip | 11/02/26\nrow: World Conservation | 11/05/26 (#00C000)",
                    Phone.After(output, "tap Clear Date"));
            }
        }

        /// <summary>
        /// Gives the server-side advancement row of one scout in the test customer; Single throws
        /// unless exactly one row has that record number. Tests change it before SignIn to shape
        /// what the app downloads, or read it afterwards to see what was uploaded.
        /// </summary>
        internal static JsonNode Scout(Phone phone, string recno) =>
            phone.Server.Data["customers"]["001234"]["AdvList"].AsArray().Single(a => (string)a["TELDEVIARecno"] == recno);
    }

    public class PackTests
    {
        [Fact]
        public void AdultsShowButAProtectedAdultsMedicalIsRefused()
        {
            using (var phone = new Phone())
            {
                phone.SignIn();
                // One adult's medical data is refused by permission, while the other's opens, and
                // its phone number can still be called.
                var output = phone.Run("tap leader300w.png", "tap Evans, Eric", "tap MedicalInfo.png", "answer OK", "back", "tap Davis, Dana",
                    "tap PersonalAdultBoard.png", "back", "tap MedicalInfo.png", "tap Phone: 512-555-0199", "answer Call");
                Assert.Contains("row: Davis, Dana | Cubmaster\nrow: Evans, Eric | Den Leader", Phone.After(output, "tap leader300w.png"));
                Assert.Contains("alert: Password Protected | Your PackMaster Web 'UserID' does not have access to this Adult's Medical data.", Phone.After(output, "tap MedicalInfo.png"));
                Assert.Contains("label: Leadership: Cubmaster", Phone.After(output, "tap PersonalAdultBoard.png"));
                Assert.Contains("label: Doctor: Dr. Green", Phone.After(output, "tap MedicalInfo.png", 2));
                Assert.Contains("device: start android.intent.action.DIAL tel:512-555-0199", Phone.After(output, "answer Call"));
            }
        }

        [Fact]
        public void ActivitiesAreFilteredEditedAttendedAddedAndSynced()
        {
            using (var phone = new Phone())
            {
                phone.SignIn();
                // Filters by den and then by pack, edits a meeting's location, marks attendance,
                // adds a new activity and syncs, which reaches the server's UploadActivities.
                var output = phone.Run("tap Activities.png", "pick 1 Tiger Den", "pick 1 Pack", "tap Pack Meeting / Church Hall", "tap Edit Activity", "type 3 Park",
                    "tap Save", "tap Attendance", "tap Baker, Ben", "pick 1 Adults", "tap Evans, Eric", "back", "back", "tap Add", "type 1 Spring Picnic", "tap Save",
                    "tap Home", "tap Sync", "tap SyncBoard.png");
                Assert.Contains("| Hike / Zilker Park", Phone.After(output, "pick 1 Tiger Den"));
                Assert.DoesNotContain("Hike / Zilker Park", Phone.After(output, "pick 1 Pack"));
                Assert.Contains("row: X | Evans, Eric", Phone.After(output, "tap Evans, Eric"));
                Assert.Contains("| Den Meeting", Phone.After(output, "tap Save", 2));
                var activities = phone.Server.Data["customers"]["001234"]["activities"].AsArray();
                var meeting = activities.Single(a => (string)a["TSIRecno"] == "501");
                // The edited meeting comes back with its new location and one X per person marked
                // present, separated by tabs.
                Assert.Equal(("Park", "X\tX\tX", "X\tX"), ((string)meeting["Location"], (string)meeting["ScoutMarkers"], (string)meeting["AdultMarkers"]));
                // The server replaces a TSIRecno of -1 with one more than the highest stored, so
                // 504 means the new activity was numbered after 503.
                Assert.Equal("504", (string)activities.Single(a => (string)a["Title"] == "Spring Picnic")["TSIRecno"]);
            }
        }

        [Fact]
        public void TextAndEmailComposeForTheChosenRecipients()
        {
            using (var phone = new Phone())
            {
                phone.SignIn();
                var output = phone.Run("tap MiscSign.png", "tap SMSBoard.png", "pick 1 Parents - Tiger Den", "tap Baker, Beth", "pick 1 All Parents", "tap Compose msg", "back",
                    "tap EmailBoard.png", "pick 1 All Scouts", "tap Baker, Ben", "tap CC", "pick 1 All Adults", "tap Davis, Dana", "tap Compose msg");
                // A recipient tapped under one list keeps its #0000FF marking after switching to
                // the all-parents list.
                Assert.Contains("row: Baker, Beth (#0000FF)", Phone.After(output, "pick 1 All Parents"));
                Assert.Contains("device: start android.intent.action.VIEW sms:512-555-0122", output);
                // The email intent is HTML with the chosen scout in To, the chosen adult in CC and
                // an empty BCC.
                Assert.Contains("device: start android.intent.action.SEND type=text/html email=ben@example.com cc=dana.davis@example.com bcc= subject=", output);
            }
        }
    }
}
