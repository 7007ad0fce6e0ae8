/*
 * Drives the device program through Phone, each test with its own device database and its own
 * PackMaster Web server, typing taps, picks and answers. Each test then checks the printed
 * screens, the device's SQLite file and the server's data. SyncRuleTests covers what a sync leaves
 * behind and the alerts for refused logins and an unreachable server. PageRuleTests covers access
 * refusals, attendance markers and how the older settings page handles customer numbers.
 */
using System.Linq;
using NorvoVik.Models;
using Xunit;

namespace PMMobile.Tests
{
    // The rules and error paths the app rests on, run on the device as a user runs them.
    public class SyncRuleTests
    {
        [Fact]
        public void AChangeTheServerKeepsPendingStaysAsUploaded()
        {
            using (var phone = new Phone())
            {
                phone.SignIn("denleader", "Den#2");
                var output = phone.Run("tap ScoutManagement300w.png", "tap Baker, Ben", "tap Advancement.png", "tap RankAdv.png", "tap BobcatBoard.png",
                    "tap Learn the Scout Law", "date 1 11/05/2026", "tap OK", "tap Home", "tap Sync", "tap SyncBoard.png", "answer OK", "tap ChangesBoard.png");
                // After the sync, the server holds the typed date in its pending list for customer
                // 001234 rather than in the scout's record. The changes page therefore shows it in
                // red, and the synced Bobcat field keeps only its old first date.
                Assert.Contains("row: Learn the Scout Law | 11/05/26 (#FF0000)", Phone.After(output, "tap ChangesBoard.png"));
                Assert.Equal("09/01/26\t\t", (string)ScoutTests.Scout(phone, "12")["Bobcat"]);
                Assert.Equal("11/05/26", (string)phone.Server.Data["customers"]["001234"]["pending"].AsArray().Single()["Value"]);
            }
        }

        [Fact]
        public void RefusalsAndAnUnreachableServerEndInTheirAlerts()
        {
            using (var phone = new Phone())
            {
                Assert.Contains("alert: Invalid Login | Your PackMaster Web UserID or Password is incorrect.", phone.SignIn("cubmaster", "Akela!2"));
                Assert.Contains("alert: Mobile Access Denied |", phone.SignIn("away", "Away!1"));
                // Proxy is read at each Run, so only the next sync is sent to loopback port 9
                // instead of the server, and it ends in the Download error alert.
                phone.Proxy = "http://127.0.0.1:9";
                Assert.Contains("alert: Download error |", Phone.After(phone.Run("tap Sync", "tap SyncBoard.png"), "tap SyncBoard.png"));
            }
        }
    }

    public class PageRuleTests
    {
        [Fact]
        public void ARestrictedUserIsRefused()
        {
            using (var phone = new Phone())
            {
                phone.SignIn("denleader", "Den#2");
                // Each refusal is an alert answered with OK before the next page is opened.
                var output = phone.Run("tap ScoutManagement300w.png", "tap Baker, Ben", "tap MedicalInfo.png", "answer OK", "tap Home", "tap leader300w.png",
                    "tap Davis, Dana", "tap PersonalAdultBoard.png", "answer OK", "tap Home", "tap Activities.png", "tap Add", "answer OK",
                    "tap Pack Meeting / Church Hall", "tap Attendance", "answer OK", "tap Home", "tap MiscSign.png", "tap SMSBoard.png");
                Assert.Contains("does not have access to Scout Medical data.", Phone.After(output, "tap MedicalInfo.png"));
                Assert.Contains("does not have access to Adult Personal data.", Phone.After(output, "tap PersonalAdultBoard.png"));
                // For this user, the Activities filter starts at Pack.
                Assert.Contains("picker 1 Filter: Pack", Phone.After(output, "tap Activities.png"));
                Assert.Contains("does not have add/delete access to Activities.", Phone.After(output, "tap Add"));
                Assert.Contains("does not have write access to Activities.", Phone.After(output, "tap Attendance"));
                Assert.Contains("does not have access to send group emails/txt.", Phone.After(output, "tap SMSBoard.png"));
            }
        }

        [Fact]
        public void AttendanceMarkersToggleAndAreShortened()
        {
            using (var phone = new Phone())
            {
                phone.SignIn();
                // A typed marker applies to the next scout tapped. "yes" gives Y, and tapping
                // Baker again clears it. 12.34 is shown as 12.3, and 20000 is shown as 9999.9.
                var output = phone.Run("tap Activities.png", "tap Pack Meeting / Church Hall", "tap Attendance", "type 1 yes", "tap Baker, Ben", "tap Baker, Ben",
                    "type 1 12.34", "tap Adams, Alex", "type 1 20000", "tap Carter, Cody", "tap Home", "tap Activities.png", "pick 1 Tiger Den",
                    "tap Hike / Zilker Park", "tap Attendance");
                Assert.Contains("row: Y | Baker, Ben", Phone.After(output, "tap Baker, Ben"));
                Assert.Contains("row: Baker, Ben", Phone.After(output, "tap Baker, Ben", 2));
                Assert.Contains("row: 12.3 | Adams, Alex", Phone.After(output, "tap Adams, Alex"));
                Assert.Contains("row: 9999.9 | Carter, Cody", Phone.After(output, "tap Carter, Cody"));
                // The Tiger Den hike's attendance lists Baker, Ben under the Scouts filter with no
                // marker.
                Assert.Contains("picker 1 Filter: Scouts\nrow: Baker, Ben\n", Phone.After(output, "tap Attendance", 2));
            }
        }

        [Fact]
        public void AnOlderServersCustomerNumberIsNormalised()
        {
            using (var phone = new Phone())
            {
                // The older settings page rejects customer number p12 with an alert. After OK,
                // 12345 is accepted and stored zero-padded to six digits as 012345.
                var output = phone.Run("tap Settings", "tap PackMaster Web Settings", "answer OK", "pick 1 PackMasterWeb2", "type 1 p12", "type 2 secretary",
                    "type 3 Pack(101)", "tap Save Changes", "answer OK", "type 1 12345", "tap Save Changes", "answer No");
                Assert.Contains("alert: Customer Number incorrect |", Phone.After(output, "tap Save Changes"));
                Assert.Equal("012345", phone.Database.Table<Settings>().Single().CustomerNumber);
                // test7 is stored unchanged, so the padding applied to 12345 does not apply to
                // this value.
                phone.Run("tap Settings", "tap PackMaster Web Settings", "type 1 test7", "tap Save Changes");
                Assert.Equal("test7", phone.Database.Table<Settings>().Single().CustomerNumber);
            }
        }
    }
}
