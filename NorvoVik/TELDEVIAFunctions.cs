/*
 * Static helpers shared by the app's pages: permission and data-version checks, turning a server
 * status word into an alert, string and date formatting, the local store of pending advancement
 * changes, and handing calls, texts and email to the phone. CheckChanges is the single rule for
 * matching pending changes. SaveChange uses it to overwrite a change instead of adding a
 * duplicate, and GetAdventureCompleteDates uses it so that a pending change overrides the synced
 * date. Most helpers go through App.Database, but GetPermissions opens its own connection through
 * the ISQLite service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using NorvoVik.Models;

namespace NorvoVik
{
    public static class TELDEVIAFunctions
    {
        // The version of the synced data that this app is built for
        public const int DatabaseVersion = 3;

        public static Task<Permissions> GetPermissions()
        {
            // The query runs on the calling thread; Task.FromResult only wraps the row for
            // awaiting callers. When no permissions are stored, the fallback's version of -1 can
            // never equal DatabaseVersion, so CheckDatabaseversion fails.
            var permissions = DependencyService.Get<ISQLite>().GetConnection().Table<Permissions>().FirstOrDefault();
            return Task.FromResult(permissions ?? new Permissions { DatabaseVersion = -1 });
        }

        public static bool CheckDatabaseversion(Permissions permissions)
        {
            return permissions.DatabaseVersion == DatabaseVersion;
        }

        public static AlertMessage CheckServerMessage(string message)
        {
            var alert = new AlertMessage();
            // A null message is treated as empty. The first five words return the alert with no
            // Title, Text or Accept set.
            switch (message ?? "")
            {
                case "":
                case "OK":
                case "MOBILEOFF":
                case "UPDATETMWEB":
                case "UPDATEPMWEB":
                    return alert;
                case "INVALIDCUSTOMER":
                    alert.Title = "Invalid Customer Number";
                    alert.Text = "Your customer number was not found on PackMaster Web. Please check your Settings.";
                    break;
                case "INVALIDLOGIN":
                    alert.Title = "Invalid Login";
                    alert.Text = "Your PackMaster Web UserID or Password is incorrect. Please check your Settings.";
                    break;
                default:
                    alert.Title = "PackMaster Web";
                    // Any unknown word is shown to the user exactly as the server sent it.
                    alert.Text = message;
                    break;
            }
            alert.Accept = "OK";
            return alert;
        }

        public static string EncodeString(string value)
        {
            // Null becomes an empty string; reserved characters are percent-encoded, so a space
            // becomes %20.
            return Uri.EscapeDataString(value ?? "");
        }

        public static bool IsDate(string value)
        {
            DateTime date;
            // Parsing follows the current culture's date rules.
            return DateTime.TryParse(value, out date);
        }

        public static bool IsNumeric(string value)
        {
            double number;
            return double.TryParse(value, out number);
        }

        public static string Left(string text, int length)
        {
            // Null or empty text comes back as it is, and text no longer than length comes back
            // whole; Left("abcdef", 3) gives "abc".
            return string.IsNullOrEmpty(text) || text.Length <= length ? text : text.Substring(0, length);
        }

        public static string RDate(string date)
        {
            // Anything that doesn't parse as a date becomes the placeholder "__/__/__", which the
            // app shows for undated items.
            return IsDate(date) ? Convert.ToDateTime(date).ToString("MM/dd/yy") : "__/__/__";
        }

        public static string ConvertToSortDate(string date)
        {
            // The yyyyMMdd form makes string order match date order. Text that is not a date is
            // passed through unchanged.
            return IsDate(date) ? Convert.ToDateTime(date).ToString("yyyyMMdd") : date;
        }

        // The stored change for the same scout and item: a SpecialAward by its Description, others by ItemNumber ("all": any)
        public static Changes CheckChanges(Changes probe, List<Changes> list = null)
        {
            // Callers that probe many times pass the list they already loaded, so the table is
            // read only once.
            var changes = list ?? App.Database.GetChanges().ToList();
            return changes.FirstOrDefault(c => c.TELDEVIARecno == probe.TELDEVIARecno && c.Item == probe.Item &&
                (probe.Item == "SpecialAward" ? c.Description == probe.Description : probe.ItemNumber == "all" || c.ItemNumber == probe.ItemNumber));
        }

        // Stores the change in place of the one it replaces; a worked-out rank date that is stored already stays as it is
        public static void SaveChange(Changes change, bool derived)
        {
            var stored = CheckChanges(change);
            // A derived value that equals the stored one leaves the table untouched, so a rank
            // date that has already been worked out is not written again.
            if (derived && stored != null && stored.Value == change.Value)
            {
                return;
            }
            // Taking the stored ID makes SaveItem's Update overwrite that row; with no match, ID 0
            // makes Update find nothing, and SaveItem inserts. The caller's change object keeps
            // this ID.
            change.ID = stored == null ? 0 : stored.ID;
            App.Database.SaveItem(change);
        }

        public static List<Changes> GetItemsFromChanges(string recno, string item)
        {
            // Every pending change for one scout and one item, in table order.
            return App.Database.GetChanges().Where(c => c.TELDEVIARecno == recno && c.Item == item).ToList();
        }

        // One date per adventure (fields LionCore0, LionCore1...): its last requirement's date, a pending change winning
        public static List<string> GetAdventureCompleteDates(Adv adv, string adventure)
        {
            var changes = App.Database.GetChanges().ToList();
            var dates = new List<string>();
            // After the first pass, the next property is named with dates.Count, which is the next
            // index because each pass adds one date. The loop stops at the first missing property;
            // if Adv had Nova0 to Nova2 but no Nova3, "Nova" would give three dates.
            for (var field = typeof(Adv).GetProperty(adventure + "0"); field != null; field = typeof(Adv).GetProperty(adventure + dates.Count))
            {
                // Each field holds tab-separated requirement dates. A null field becomes one empty
                // entry, so last is 0 and the date shows as the placeholder.
                var requirements = ((string)field.GetValue(adv) ?? "").Split('\t');
                var last = requirements.Length - 1;
                // Looks for a pending change to the field's last requirement; if one exists, its
                // value is used instead of the synced one.
                var change = CheckChanges(new Changes { TELDEVIARecno = adv.TELDEVIARecno, Item = field.Name, ItemNumber = last.ToString() }, changes);
                dates.Add(RDate(change == null ? requirements[last] : change.Value));
            }
            return dates;
        }

        public static List<string> GetNovaCompleteDates(Adv adv)
        {
            return GetAdventureCompleteDates(adv, "Nova");
        }

        public static string CheckRecordNumber(string recno)
        {
            int number;
            // Only a positive whole number counts as a record number. The empty string means the
            // scout may be recorded; any other return is the message to show.
            if (int.TryParse(recno, out number) && number > 0)
            {
                return "";
            }
            return "This scout has no PackMaster record number yet. Sync after the scout has been added in PackMaster to record advancement.";
        }

        public static string Call(string name, string number)
        {
            try
            {
                // Returns "" on success, or the exception's message for the caller to show.
                DependencyService.Get<MyPhoneService>().Call(name, number);
                return "";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        public static string Text(string numbers)
        {
            try
            {
                // The numbers are put after "sms:" unescaped and opened by the platform; any
                // failure comes back as its message.
                Device.OpenUri(new Uri("sms:" + numbers));
                return "";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        public static void Email(string subject, string body, bool html, string to, IEnumerable<string> attachments = null)
        {
            // Unlike Call and Text, the Email overloads catch nothing, so a failure reaches the
            // caller.
            DependencyService.Get<MyPhoneService>().Email(subject, body, html, to, attachments);
        }

        public static void Email(string subject, string body, bool html, string[] to, string[] cc, string[] bcc, IEnumerable<string> attachments = null)
        {
            DependencyService.Get<MyPhoneService>().Email(subject, body, html, to, cc, bcc, attachments);
        }
    }
}
