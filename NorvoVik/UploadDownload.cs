/*
 * Runs the sync screen: one tappable image starts a full two-way sync with a remote web service,
 * and a second one opens the screen that lists local changes. A sync first reads credentials from
 * the local settings table and chooses a base URL. It then downloads and checks permissions,
 * uploads pending changes and activities when those permissions allow it, and downloads members,
 * adults, scouts, labels, advancement areas, activities and advancement labels. Each downloaded
 * set replaces its local table. Private fields carry the base URL, the last request URL, the
 * credentials and a snapshot of the changes table from one step to the next, so GetSettings and
 * the base URL choice must come before any request is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.IO;
using System.Text;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json;
using SQLite;
using NorvoVik;
using System.IO.Compression;
using NorvoVik.Formats;
using Acr.UserDialogs;

namespace NorvoVik
{
    public class UploadDownload : TMContentPage
    {
        /// <summary>
        /// URL of the most recent request. Each builder overwrites it before sending, and the catch
        /// blocks replace this exact text inside exception messages with a fixed label, so the
        /// alert does not show the URL or the encoded credentials it carries.
        /// </summary>
        string webstring;
        /// <summary>
        /// Set once per sync in syncData. Every request URL is this prefix plus an endpoint name,
        /// then the encoded server, customer number, user ID and password as path segments.
        /// </summary>
        string webstringBase;
        bool _downloadAdvLabels = false;
        /// <summary>
        /// Filled by GetSettings. UserID and Password hold the ConvertSpecialToASCII form, not the
        /// raw values typed into settings.
        /// </summary>
        string UserID;
        string Password;
        string Server;
        string CustomerNumber;
        /// <summary>
        /// Snapshot of the changes table, taken at the start of DownloadData and again in
        /// DownloadAdvLabels. RemoveFromChangesTable matches against this in-memory list rather
        /// than rereading the database, so rows deleted during a sync stay in the list until the
        /// next snapshot.
        /// </summary>
        IEnumerable<Models.Changes> changesdata;
        List<Models.Changes> changeslist;

        /// <summary>
        /// Has no await, so it runs to completion synchronously inside the constructor, which means
        /// the Home item exists before the page is shown.
        /// </summary>
        async void LoadToolBar()
        {
            var homeButton = new ToolbarItem
            {
                Icon = "home.png",
                Name = "Home",
                Command = new Command(goHome),
            };
            ToolbarItems.Add(homeButton);
        }


        /// <summary>
        /// Used as the Home toolbar command. It returns to the first page of the navigation stack,
        /// leaving this page and any pages between.
        /// </summary>
        async void goHome()
        {
            await Navigation.PopToRootAsync();
        }


        /// <summary>
        /// Builds the whole UI in code: two explanatory labels and two tappable images stacked
        /// vertically. All sync work starts from the first image's tap handler.
        /// </summary>
        public UploadDownload() : base(true)
        {
            LoadToolBar();

            Title = "Sync";

            TMLabel label = new TMLabel(true)
            {
                Text = "Click 'Sync' to upload new data changes and download latest data from PackMaster Web."
            };

            TMLabel label2 = new TMLabel(true)
            {
                Text = "Click 'View Changes' to view/clear changes made to the database on this device."
            };

            var image = new Image
            {
                Source = "SyncBoard.png",
                BackgroundColor = Color.White,
            };

            var tapGestureRecognizer = new TapGestureRecognizer();
            // The using block keeps the "Syncing..." indicator up for the whole sync, and
            // disposing it hides the indicator once syncData has finished or returned early.
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                using (UserDialogs.Instance.Loading("Syncing...", null, null, true))
                {
                    await syncData();
                    // Undoes the iOS KeepAwake(true) set inside syncData. It runs after syncData
                    // returns by any path, including the early returns for failed checks.
                    if (Device.OS == TargetPlatform.iOS)
                        DependencyService.Get<KeepAwakeService>().KeepAwake(false);
                }
            };
            image.GestureRecognizers.Add(tapGestureRecognizer);

            var image2 = new Image
            {
                Source = "ChangesBoard.png",
                BackgroundColor = Color.White,
            };
            // The variable is reused for a second recognizer. The first one is already attached to
            // the sync image, so reassigning the variable does not detach it.
            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                // Opens the change list screen on top of this page; the Home toolbar item pops
                // back from there.
                await Navigation.PushAsync(new Views.ViewChanges());
            };
            image2.GestureRecognizers.Add(tapGestureRecognizer);


            // Children appear in the order label, sync image, label, changes image.
            StackLayout SyncLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 8, 0, 8),
                Children =
                {
                    label, image, label2, image2
                }
            };

            // Device.OnPlatform picks the top padding by platform: 20 on iOS and 0 on Android and
            // Windows Phone. The left, right and bottom padding are the same everywhere.
            Padding = new Thickness(10, Device.OnPlatform(20, 0, 0), 10, 5);

            Content = SyncLayout;
        }

        /// <summary>
        /// Reads the changes table fresh from the database on each call. After DownloadData it
        /// reports whether any change rows are left that RemoveFromChangesTable did not delete.
        /// </summary>
        bool IsChanges()
        {
            var changes = App.Database.GetChanges();
            var changeslist = changes.ToList();

            if (changeslist.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Fixed order: settings, base URL, permissions download, permission checks, uploads, then
        /// downloads. Each check that fails shows an alert and returns, so nothing after it runs.
        /// Uploads come before downloads because DownloadData drops and rebuilds the local tables
        /// that hold the edits being uploaded.
        /// </summary>
        private async Task syncData()
        {
            if (!await GetSettings())
                return;

            // Keeps an iOS device awake during the network steps. The tap handler turns this off
            // after syncData returns.
            if (Device.OS == TargetPlatform.iOS)
                DependencyService.Get<KeepAwakeService>().KeepAwake(true);

            // The later checks override the earlier ones. For example, a Server of "TMWeb" with
            // CustomerNumber "test" first gets the test path, then ends on the fixed sync API
            // address, because the Server check runs last and compares case-insensitively.
            webstringBase = "http://" + Server + ".com/NorvoVikWebService/NorvoVikScout.svc/";
            if (CustomerNumber== "test")
            {
                webstringBase = "http://" + Server + ".com/TestWebService/NorvoVikScout.svc/";
            }
            if (CustomerNumber == "local")
            {
                // A CustomerNumber of "local" ignores Server and points at a web service on the
                // device's own localhost port.
                webstringBase = "http://localhost:55376/NorvoVikScout.svc/";
            }
            if (Server.ToLower() == "tmweb")
            {
                webstringBase = "http://pmweb.lanrolix.com/api/Sync/";
            }


            //Permissions table:
            if (!await DownloadPermissions())
                return;

            // The permissions object returned here drives every later gate in this method: message
            // codes, the version check, CanUpload, Activities and AutoProcess.
            Models.Permissions permission = await TELDEVIAFunctions.GetPermissions();
            // These message codes end the sync before any upload. DisplayAlert's task is not
            // awaited, so the method returns right away while the alert is still on screen.
            if (permission.Message == "MOBILEOFF")
            {
                DisplayAlert("Mobile Access Denied", "Please have your administrator turn on mobile access under File-PM Mobile on your PM Web site.", "OK");
                return;
            }
            if (permission.Message == "UPDATETMWEB")
            {
                DisplayAlert("New Features Added", "New features have been added.  Please have your administrator complete the following steps from the main PackMaster program.  1: Update PackMaster to the lastest version.  2: Go to File>PackMaster Web and click the sync button.", "OK");
                return;
            }
            if (permission.Message == "UPDATEPMWEB")
            {
                DisplayAlert("New Features Added", "New features have been added.  Please have your administrator complete the following steps from the main PackMaster program.  1: Update PackMaster to the lastest version.  2: Go to File>PackMaster Web and click the sync button.", "OK");
                return;
            }
            // A false result from the version check stops the sync before any upload, so local
            // changes stay in place until the versions agree.
            if (TELDEVIAFunctions.CheckDatabaseversion(permission) == false)  //Version Issue
            {
                DisplayAlert("New Features Added", "Please make sure you have the lastest update for PM Mobile and sync your data to get the latest database changes.", "OK");
                return;
            }

            //Upload data changes:
            if (permission.CanUpload)
                await UploadData();

            // The comparison is case-insensitive through ToUpper, so values such as "write" or
            // "Add" also enable the activities upload.
            if (permission.Activities.ToUpper() == "WRITE" || permission.Activities.ToUpper() == "ADD")
                await UploadActivities();

            // The closing message is chosen only when the download succeeded; on failure
            // DownloadData has already shown its own alert. IsChanges runs after
            // RemoveFromChangesTable has deleted the changes the server now reflects. For example,
            // with CanUpload true, AutoProcess false and changes left over, the plain "Sync
            // Complete" alert is shown.
            if (await DownloadData())
            {
                if (permission.AutoProcess && IsChanges())
                {
                    DisplayAlert("Sync Complete", "Data changes have been uploaded. If any advancement/date conflicts were detected, these can be viewed through the File>PM Mobile option on your PackMaster Web site.", "OK");
                    return;
                }
                else if (!permission.CanUpload && IsChanges())
                {
                    DisplayAlert("Sync Complete", "Your account currently does not have update authorization for Advancement. Changes to your data have not been uploaded.", "OK");
                    return;
                }
                else
                {
                    DisplayAlert("Sync Complete", "Sync Complete", "OK");
                }
            }
        }

        /// <summary>
        /// Fetches the permissions record for these credentials and makes it the only row in the
        /// local Permissions table. It returns false, after showing an alert, on a server message,
        /// a timeout, an HTTP error or any other exception, and syncData stops on false.
        /// </summary>
        async Task<bool> DownloadPermissions()
        {
            try
            {
                await TELDEVIAFunctions.GetPermissions();
                DateTime time = DateTime.Now;
                // DateTime.Ticks counts 100-nanosecond intervals, so the query string differs on
                // every request and a cached response can't be reused for the same path.
                long ticks = time.Ticks;
                webstring = webstringBase + "GetPermissionData" + "/" + TELDEVIAFunctions.EncodeString(Server) + "/" + TELDEVIAFunctions.EncodeString(CustomerNumber) + "/" + TELDEVIAFunctions.EncodeString(UserID) + "/" + TELDEVIAFunctions.EncodeString(Password) + "?" + ticks.ToString();
                var db = DependencyService.Get<ISQLite>().GetConnection();
                // The true argument lets StreamReader detect the text encoding from a byte order
                // mark, with UTF-8 used when there is none.
                using (var textReader = new StreamReader(await webstring.GetStreamAsync(), true))
                {
                    var jsonstring = textReader.ReadToEnd();

                    Models.Permissions permissions = JsonConvert.DeserializeObject<Models.Permissions>(jsonstring);
                    Models.AlertMessage message = TELDEVIAFunctions.CheckServerMessage(permissions.Message);
                    // CheckServerMessage maps the server's Message field to an alert. Any title
                    // other than the empty string means the server sent a message to show, and the
                    // local table is left untouched.
                    if (message.Title != "")
                    {
                        DisplayAlert(message.Title, message.Text, message.Accept);
                        return false;
                    }

                    _downloadAdvLabels = true;
                    // Dropping and recreating the table before the save leaves exactly one
                    // permissions row, the one just downloaded.
                    db.DropTable<Models.Permissions>();
                    db.CreateTable<Models.Permissions>();
                    App.Database.SaveItem(permissions);
                    return true;
                }
            }
            catch (FlurlHttpTimeoutException)
            {
                DisplayAlert("Download error", "Connection has timed out.", "OK");
                return false;
            }
            catch (FlurlHttpException exception)
            {
                // Removes the request URL from Flurl's message, since that message usually
                // includes the full URL, credentials segments included.
                string errorMessage = exception.Message.Replace(webstring, "PackMaster Web Service");
                DisplayAlert("Download error", errorMessage, "OK");
                return false;
            }
            catch (Exception exception)
            {
                string errorMessage = exception.Message.Replace(webstring, "PackMaster Web Service");
                DisplayAlert("Download error", errorMessage, "OK");
                return false;
            }
        }

        /// <summary>
        /// Sends every pending change as one JSON array. When the server's reason phrase is exactly
        /// "OK", each change is passed back to SaveChange with Uploaded set to true. Any failure
        /// shows an alert and returns normally, so syncData still goes on to the downloads.
        /// </summary>
        private async Task UploadData()
        {
            var changes = App.Database.GetChanges();

            var changeslist = changes.ToList();

            // With nothing pending, no request is made.
            if (changeslist.Count == 0)
                return;

            try
            {
                webstring = webstringBase + "UploadFile" + "/" + TELDEVIAFunctions.EncodeString(Server) + "/" + TELDEVIAFunctions.EncodeString(CustomerNumber) + "/" + TELDEVIAFunctions.EncodeString(UserID) + "/" + TELDEVIAFunctions.EncodeString(Password);

                // Flurl throws on a non-success status by default, so an error response ends up in
                // the catch below. A success status with a reason phrase other than "OK" leaves
                // the local changes as they are.
                if ((await webstring.PostJsonAsync(changeslist)).ReasonPhrase == "OK")
                {
                    for (int i = 0; i < changeslist.Count; i++)
                    {
                        TELDEVIAFunctions.SaveChange(
                            new Models.Changes()
                            {

                                TELDEVIARecno = changeslist[i].TELDEVIARecno,
                                Description = changeslist[i].Description,
                                Item = changeslist[i].Item,
                                ItemNumber = changeslist[i].ItemNumber,
                                Value = changeslist[i].Value,
                                OldValue = changeslist[i].Value,
                                ScoutName = changeslist[i].ScoutName,
                                Uploaded = true
                            }, false);

                    }
                }
            }
            catch (Exception e)
            {
                // The raw exception message is shown here, without the URL replacement the
                // download methods do.
                string error = e.Message;
                DisplayAlert("Upload Error", error, "OK");
            }
        }

        /// <summary>
        /// Uploads only the activity rows that carry an edit marker. The local Activity table is
        /// then dropped and reloaded from the server later in DownloadData, whatever this upload's
        /// response was.
        /// </summary>
        private async Task UploadActivities()
        {
            var activities = App.Database.GetActivities();

            var activitieslist = activities.ToList();
            var activitiesNew = new List<Models.Activity>();

            //only upload the datapoints that have been updated
            for (int i = 0; i < activitieslist.Count; i++)
            {
                // A row qualifies if Updated is non-empty or either per-person flag string
                // contains a "1" anywhere. For example, an AdultUpdated of "0010" qualifies and
                // "0000" does not.
                if (!string.IsNullOrEmpty(activitieslist[i].Updated) || activitieslist[i].AdultUpdated.Contains("1") || activitieslist[i].ScoutUpdated.Contains("1"))
                    activitiesNew.Add(activitieslist[i]);
            }

            // No request is made when no row has changed.
            if (activitiesNew.Count == 0)
                return;

            try
            {
                webstring = webstringBase + "UploadActivities" + "/" + TELDEVIAFunctions.EncodeString(Server) + "/" + TELDEVIAFunctions.EncodeString(CustomerNumber) + "/" + TELDEVIAFunctions.EncodeString(UserID) + "/" + TELDEVIAFunctions.EncodeString(Password);
                // Only the awaited round trip matters here; any server-side failure status arrives
                // as an exception in the catch below.
                if ((await webstring.PostJsonAsync(activitiesNew)).ReasonPhrase == "OK")
                {

                }


            }
            catch (Exception e)
            {
                string error = e.Message;
                DisplayAlert("Upload Error", error, "OK");
            }
        }

        /// <summary>
        /// Reads only the first row of the settings table, so at least one settings row must exist
        /// before a sync. In the shown code it returns true on every path that does not throw.
        /// </summary>
        async Task<bool> GetSettings()
        {
            //Make sure we have a connection
            DependencyService.Get<ISQLite>().GetConnection();

            var settings = App.Database.GetSettings();
            var settingsList = settings.ToList();

            CustomerNumber = settingsList[0].CustomerNumber;

            //Settings: 
            UserID = settingsList[0].UserID;
            Password = settingsList[0].Password;
            // The encoded forms are what go into every request URL, and
            // TELDEVIAFunctions.EncodeString is applied to them after this.
            UserID = ConvertSpecialToASCII(UserID);
            Password = ConvertSpecialToASCII(Password);

            Server = settingsList[0].Server;

            return true;
        }

        /// <summary>
        /// Rewrites each character whose numeric code appears in the array as that code in
        /// parentheses, and copies every other character unchanged. Letters and digits are not in
        /// the array. For example, "x" followed by the character with code 46 becomes "x(46)".
        /// Because the parenthesis codes 40 and 41 are in the array too, a parenthesis in the input
        /// is itself encoded, so every "(" in the output starts an inserted code.
        /// </summary>
        private string ConvertSpecialToASCII(string text)
        {
            string textreturn = "";
            int[] array = new int[] { 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 58, 59, 60, 61, 62, 63, 64, 91, 92, 93, 94, 95, 96, 123, 124, 125, 126 };
            var chars = text.ToCharArray();
            foreach (char c in chars)
            {
                var converted = false;
                for (var i = 0; i < array.Length; i++)
                {
                    // Each value appears once in the array, so at most one match is found per
                    // character even though the loop does not break.
                    if (array[i] == Convert.ToInt32(c))
                    {
                        textreturn = textreturn + "(" + array[i] + ")";
                        converted = true;
                    }
                }
                if (!converted)
                    textreturn = textreturn + c;
            }
            return textreturn;
        }

        /// <summary>
        /// Takes a snapshot of the changes table, downloads members, adults, scouts, misc labels
        /// and advancement, remaps web record numbers in the snapshot, then reloads activities and
        /// advancement labels. The five helper downloads have no handlers of their own, so their
        /// network and parse exceptions end up in the catches here, which show an alert and return
        /// false.
        /// </summary>
        async Task<bool> DownloadData()
        {
            try
            {
                // The snapshot must be taken before DownloadAdvList, because
                // RemoveFromChangesTable, called from there, reads changeslist.
                changesdata = App.Database.GetChanges();
                changeslist = changesdata.ToList();

                await Downloadmembers();
                await DownloadadultList();
                await DownloadscoutList();
                await DownloadMiscLabels();
                await DownloadAdvList();


                var members = App.Database.GetMembers();
                var membersList = members.ToList();
                // For servers other than tmweb, changes are treated as using a web record number
                // when their TELDEVIARecno is 10000 or more. Such a value is swapped for the local
                // record number of the scout member whose WebRecno is equal to it. The change
                // happens only in the in-memory list and is not saved. A non-numeric TELDEVIARecno
                // makes Convert.ToInt32 throw, which ends in the catch below.
                if (Server.ToLower() != "tmweb")
                {
                    // The loop stops at the first qualifying change, so the member scan below runs
                    // at most once.
                    var RequireMemberIDLookup = false;
                    for (int i = 0; i < changeslist.Count; i++)
                    {
                        if (Convert.ToInt32(changeslist[i].TELDEVIARecno) >= 10000)
                        {
                            RequireMemberIDLookup = true;
                            break;
                        }
                    }
                    if (RequireMemberIDLookup)
                    {
                        for (var i = 0; i < membersList.Count; i++)
                        {
                            // Only scout members that have a WebRecno can supply a mapping.
                            if (membersList[i].Type == "scout" && !String.IsNullOrEmpty(membersList[i].WebRecno))
                            {
                                for (int j = 0; j < changeslist.Count; j++)
                                {
                                    // Example: a change with TELDEVIARecno "10234" and a scout
                                    // member with WebRecno "10234" and TELDEVIARecno "57" give the
                                    // change "57". Since 57 is below 10000, later members no
                                    // longer compare against that change.
                                    if (Convert.ToInt32(changeslist[j].TELDEVIARecno) >= 10000)//using webrecno
                                    {
                                        if (membersList[i].WebRecno == changeslist[j].TELDEVIARecno)
                                            changeslist[j].TELDEVIARecno = membersList[i].TELDEVIARecno;
                                    }

                                }
                            }
                        }
                    }
                }

                DateTime time = DateTime.Now;
                long ticks = time.Ticks;
                // Fetches all activity rows for these credentials in one request.
                webstring = webstringBase + "GetActivityData" + "/" + TELDEVIAFunctions.EncodeString(Server) + "/" + TELDEVIAFunctions.EncodeString(CustomerNumber) + "/" + TELDEVIAFunctions.EncodeString(UserID) + "/" + TELDEVIAFunctions.EncodeString(Password) + "?" + ticks.ToString();
                using (var textReader = new StreamReader(await webstring.GetStreamAsync(), true))
                {
                    var jsonstring = textReader.ReadToEnd();

                    Models.ActivityData activitydata = JsonConvert.DeserializeObject<Models.ActivityData>(jsonstring);
                    var db = DependencyService.Get<ISQLite>().GetConnection();
                    // Local activity rows are discarded here, so any activity edit must already
                    // have been sent by UploadActivities earlier in syncData.
                    db.DropTable<Models.Activity>();
                    db.CreateTable<Models.Activity>();
                    for (int i = 0; i < activitydata.Activity.Count; i++)
                    {
                        App.Database.SaveItem(activitydata.Activity[i]);
                    }
                }

                await DownloadAdvLabels();
                return true;
            }
            catch (FlurlHttpTimeoutException)
            {
                DisplayAlert("Download error", "Connection has timed out.", "OK");
                return false;
            }
            catch (FlurlHttpException exception)
            {
                string errorMessage = exception.Message.Replace(webstring, "PackMaster Web Service");
                DisplayAlert("Download error", errorMessage, "OK");
                return false;
            }
            catch (Exception exception)
            {
                string errorMessage = exception.Message.Replace(webstring, "PackMaster Web Service");
                DisplayAlert("Download error", errorMessage, "OK");
                return false;
            }
        }
        /// <summary>
        /// Decompresses gzip bytes and decodes the result as UTF-8 text. For the tmweb server the
        /// callers get a JSON string, turn it into bytes, and unzip those bytes into the JSON
        /// document they then deserialize.
        /// </summary>
        public static string Unzip(byte[] bytes)
        {
            using (var msi = new MemoryStream(bytes))
            {
                using (var mso = new MemoryStream())
                {
                    // Disposing the GZipStream before ToArray ends the decompression once CopyTo
                    // has read to the end of the input.
                    using (var gs = new GZipStream(msi, CompressionMode.Decompress))
                    {
                        gs.CopyTo(mso);
                    }
                    var val = mso.ToArray();
                    return Encoding.UTF8.GetString(val, 0, val.Length);
                }
            }
        }
        /// <summary>
        /// Downloads the member list and makes it the whole contents of the local Members table. It
        /// returns false with an alert on a server message. It has no exception handling, so
        /// request and parse failures go up to the caller.
        /// </summary>
        public async Task<bool> Downloadmembers()
        {
            DateTime time = DateTime.Now;
            long ticks = time.Ticks;
            webstring = webstringBase + "GetWebData/members" + "/" + TELDEVIAFunctions.EncodeString(Server) + "/" + TELDEVIAFunctions.EncodeString(CustomerNumber) + "/" + TELDEVIAFunctions.EncodeString(UserID) + "/" + TELDEVIAFunctions.EncodeString(Password) + "?" + ticks.ToString();
            using (var textReader = new StreamReader(await webstring.GetStreamAsync(), true))
            {
                string jsonstring;
                jsonstring = textReader.ReadToEnd();

                // For tmweb the body is a JSON string; Newtonsoft reads a JSON string into byte[]
                // as base64. Those bytes are then gunzipped to get the real WebData JSON.
                if (Server.ToLower() == "tmweb")
                {
                    var deserializeJson = JsonConvert.DeserializeObject<byte[]>(jsonstring);
                    jsonstring = Unzip(deserializeJson);

                }
                var db = DependencyService.Get<ISQLite>().GetConnection();
                Models.WebData d = JsonConvert.DeserializeObject<Models.WebData>(jsonstring);
                Models.AlertMessage message = TELDEVIAFunctions.CheckServerMessage(d.Message);
                // On a server message the existing Members table is kept, because the drop happens
                // only after this check.
                if (message.Title != "")
                {
                    DisplayAlert(message.Title, message.Text, message.Accept);
                    return false;
                }

                // The count is taken from the downloaded list, so an empty list leaves an empty
                // but recreated table.
                int membersCount = d.members.Count;
                db.DropTable<Models.Members>();
                db.CreateTable<Models.Members>();
                for (int i = 0; i < membersCount; i++)
                    App.Database.SaveItem(d.members[i]);
            }
            return true;
        }
        /// <summary>
        /// Same flow as Downloadmembers, using the adultList endpoint and the Adult table.
        /// </summary>
        public async Task<bool> DownloadadultList()
        {
            DateTime time = DateTime.Now;
            long ticks = time.Ticks;
            webstring = webstringBase + "GetWebData/adultList" + "/" + TELDEVIAFunctions.EncodeString(Server) + "/" + TELDEVIAFunctions.EncodeString(CustomerNumber) + "/" + TELDEVIAFunctions.EncodeString(UserID) + "/" + TELDEVIAFunctions.EncodeString(Password) + "?" + ticks.ToString();
            using (var textReader = new StreamReader(await webstring.GetStreamAsync(), true))
            {
                string jsonstring;
                jsonstring = textReader.ReadToEnd();

                if (Server.ToLower() == "tmweb")
                {
                    var deserializeJson = JsonConvert.DeserializeObject<byte[]>(jsonstring);
                    jsonstring = Unzip(deserializeJson);

                }
                var db = DependencyService.Get<ISQLite>().GetConnection();
                Models.WebData d = JsonConvert.DeserializeObject<Models.WebData>(jsonstring);
                Models.AlertMessage message = TELDEVIAFunctions.CheckServerMessage(d.Message);
                if (message.Title != "")
                {
                    DisplayAlert(message.Title, message.Text, message.Accept);
                    return false;
                }

                int memberCount = d.adultList.Count;
                db.DropTable<Models.Adult>();
                db.CreateTable<Models.Adult>();
                for (int i = 0; i < memberCount; i++)
                    App.Database.SaveItem(d.adultList[i]);
            }
            return true;
        }
        /// <summary>
        /// Same flow as Downloadmembers, using the scoutList endpoint and the Scout table.
        /// </summary>
        public async Task<bool> DownloadscoutList()
        {
            DateTime time = DateTime.Now;
            long ticks = time.Ticks;
            webstring = webstringBase + "GetWebData/scoutList" + "/" + TELDEVIAFunctions.EncodeString(Server) + "/" + TELDEVIAFunctions.EncodeString(CustomerNumber) + "/" + TELDEVIAFunctions.EncodeString(UserID) + "/" + TELDEVIAFunctions.EncodeString(Password) + "?" + ticks.ToString();
            using (var textReader = new StreamReader(await webstring.GetStreamAsync(), true))
            {
                string jsonstring;
                jsonstring = textReader.ReadToEnd();

                if (Server.ToLower() == "tmweb")
                {
                    var deserializeJson = JsonConvert.DeserializeObject<byte[]>(jsonstring);
                    jsonstring = Unzip(deserializeJson);

                }
                var db = DependencyService.Get<ISQLite>().GetConnection();
                Models.WebData d = JsonConvert.DeserializeObject<Models.WebData>(jsonstring);
                Models.AlertMessage message = TELDEVIAFunctions.CheckServerMessage(d.Message);
                if (message.Title != "")
                {
                    DisplayAlert(message.Title, message.Text, message.Accept);
                    return false;
                }
                int memberCount = d.scoutList.Count;
                db.DropTable<Models.Scout>();
                db.CreateTable<Models.Scout>();
                for (int i = 0; i < memberCount; i++)
                    App.Database.SaveItem(d.scoutList[i]);
            }
            return true;
        }


        /// <summary>
        /// Same flow as the other GetWebData downloads, except that MiscLabels is one object, so
        /// the table ends up with a single row.
        /// </summary>
        public async Task<bool> DownloadMiscLabels()
        {
            DateTime time = DateTime.Now;
            long ticks = time.Ticks;
            webstring = webstringBase + "GetWebData/MiscLabels" + "/" + TELDEVIAFunctions.EncodeString(Server) + "/" + TELDEVIAFunctions.EncodeString(CustomerNumber) + "/" + TELDEVIAFunctions.EncodeString(UserID) + "/" + TELDEVIAFunctions.EncodeString(Password) + "?" + ticks.ToString();
            using (var textReader = new StreamReader(await webstring.GetStreamAsync(), true))
            {
                string jsonstring;
                jsonstring = textReader.ReadToEnd();

                if (Server.ToLower() == "tmweb")
                {
                    var deserializeJson = JsonConvert.DeserializeObject<byte[]>(jsonstring);
                    jsonstring = Unzip(deserializeJson);

                }
                var db = DependencyService.Get<ISQLite>().GetConnection();
                Models.WebData d = JsonConvert.DeserializeObject<Models.WebData>(jsonstring);
                Models.AlertMessage message = TELDEVIAFunctions.CheckServerMessage(d.Message);
                if (message.Title != "")
                {
                    DisplayAlert(message.Title, message.Text, message.Accept);
                    return false;
                }

                db.DropTable<Models.MiscLabels>();
                db.CreateTable<Models.MiscLabels>();
                App.Database.SaveItem(d.MiscLabels);
            }
            return true;
        }

        /// <summary>
        /// Builds one Adv row per record by chaining eight area downloads in a fixed order, each
        /// call receiving the list the previous one returned. RankData comes first, so its rows
        /// seed the list and later areas only fill their own fields in. The table is then replaced
        /// and each row is checked against the changes snapshot.
        /// </summary>
        public async Task<bool> DownloadAdvList()
        {
            List<Models.Adv> AdvList = new List<Models.Adv>();
            // The first area is called with an empty list, which takes DownloadAdvArea's seeding
            // branch.
            AdvList = await DownloadAdvArea("RankData", AdvList);

            if (AdvList == null)
            {
                DisplayAlert("Error", "Could Not Download RankData Data", "OK");
            }
            AdvList = await DownloadAdvArea("LionAdventures", AdvList);
            if (AdvList == null)
            {
                DisplayAlert("Error", "Could Not Download LionAdventures Data", "OK");
            }
            AdvList = await DownloadAdvArea("TigerAdventures", AdvList);
            if (AdvList == null)
            {
                DisplayAlert("Error", "Could Not Download TigerAdventures Data", "OK");
            }
            AdvList = await DownloadAdvArea("WolfAdventures", AdvList);
            if (AdvList == null)
            {
                DisplayAlert("Error", "Could Not Download WolfAdventures Data", "OK");
            }
            AdvList = await DownloadAdvArea("BearAdventures", AdvList);
            if (AdvList == null)
            {
                DisplayAlert("Error", "Could Not Download BearAdventures Data", "OK");
            }
            AdvList = await DownloadAdvArea("WebelosAdventures", AdvList);
            if (AdvList == null)
            {
                DisplayAlert("Error", "Could Not Download WebelosAdventures Data", "OK");
            }
            AdvList = await DownloadAdvArea("ArrowAdventures", AdvList);
            if (AdvList == null)
            {
                DisplayAlert("Error", "Could Not Download ArrowAdventures Data", "OK");
            }

            AdvList = await DownloadAdvArea("Nova", AdvList);
            if (AdvList == null)
            {
                DisplayAlert("Error", "Could Not Download Nova Data", "OK");
            }

            // The table is dropped and rebuilt from the merged list, so it holds exactly the rows
            // built above.
            var db = DependencyService.Get<ISQLite>().GetConnection();
            int Advcount = AdvList.Count;
            db.DropTable<Models.Adv>();
            db.CreateTable<Models.Adv>();
            for (int i = 0; i < Advcount; i++)
            {
                App.Database.SaveItem(AdvList[i]);
                // After each row is saved, pending changes for that record that the downloaded
                // values already contain are deleted from the changes table.
                await RemoveFromChangesTable(AdvList[i]);
            }


            return true;
        }

        /// <summary>
        /// Downloads one advancement area and merges it into AdvList, which it changes in place and
        /// returns. When AdvList is empty every downloaded row is appended whole. Otherwise each
        /// downloaded row updates only this area's fields on the first existing row with the same
        /// TELDEVIARecno, and rows with no match are dropped. On a server message or any exception
        /// it shows an alert and returns null.
        /// </summary>
        public async Task<List<Models.Adv>> DownloadAdvArea(string Area, List<Models.Adv> AdvList)
        {
            try
            {
                DateTime time = DateTime.Now;
                long ticks = time.Ticks;
                webstring = webstringBase + "GetWebData/" + Area + "/" + TELDEVIAFunctions.EncodeString(Server) + "/" + TELDEVIAFunctions.EncodeString(CustomerNumber) + "/" + TELDEVIAFunctions.EncodeString(UserID) + "/" + TELDEVIAFunctions.EncodeString(Password) + "?" + ticks.ToString();
                using (var textReader = new StreamReader(await webstring.GetStreamAsync(), true))
                {
                    string jsonstring;
                    jsonstring = textReader.ReadToEnd();

                    if (Server.ToLower() == "tmweb")
                    {
                        var deserializeJson = JsonConvert.DeserializeObject<byte[]>(jsonstring);
                        jsonstring = Unzip(deserializeJson);
                    }
                    Models.WebData d = JsonConvert.DeserializeObject<Models.WebData>(jsonstring);
                    Models.AlertMessage message = TELDEVIAFunctions.CheckServerMessage(d.Message);
                    if (message.Title != "")
                    {
                        DisplayAlert(message.Title, message.Text, message.Accept);
                        return null;
                    }

                    int listCount = d.AdvList.Count;
                    // Example: RankData yields records 5 and 9. LionAdventures then yields 5, 9
                    // and 12. Records 5 and 9 get their Lion fields, record 12 is ignored, and the
                    // list still has two rows.
                    if (AdvList.Count() == 0)
                    {
                        foreach (Models.Adv adv in d.AdvList)
                        {
                            AdvList.Add(adv);
                        }
                    }
                    else
                    {
                        foreach (Models.Adv adv in d.AdvList)
                        {
                            // With duplicate record numbers in the list, FirstOrDefault updates
                            // only the first match.
                            Models.Adv seleAdv = AdvList.FirstOrDefault(a => a.TELDEVIARecno == adv.TELDEVIARecno);

                            if (seleAdv != null)
                            {
                                // Area names are matched exactly and case-sensitively, so a name
                                // that matches no branch merges nothing. The Lion branch copies
                                // ten core fields and thirty elective fields.
                                if (Area == "LionAdventures")
                                {
                                    seleAdv.LionCore0 = adv.LionCore0;
                                    seleAdv.LionCore1 = adv.LionCore1;
                                    seleAdv.LionCore2 = adv.LionCore2;
                                    seleAdv.LionCore3 = adv.LionCore3;
                                    seleAdv.LionCore4 = adv.LionCore4;
                                    seleAdv.LionCore5 = adv.LionCore5;
                                    seleAdv.LionCore6 = adv.LionCore6;
                                    seleAdv.LionCore7 = adv.LionCore7;
                                    seleAdv.LionCore8 = adv.LionCore8;
                                    seleAdv.LionCore9 = adv.LionCore9;

                                    seleAdv.LionElective0 = adv.LionElective0;
                                    seleAdv.LionElective1 = adv.LionElective1;
                                    seleAdv.LionElective2 = adv.LionElective2;
                                    seleAdv.LionElective3 = adv.LionElective3;
                                    seleAdv.LionElective4 = adv.LionElective4;
                                    seleAdv.LionElective5 = adv.LionElective5;
                                    seleAdv.LionElective6 = adv.LionElective6;
                                    seleAdv.LionElective7 = adv.LionElective7;
                                    seleAdv.LionElective8 = adv.LionElective8;
                                    seleAdv.LionElective9 = adv.LionElective9;
                                    seleAdv.LionElective10 = adv.LionElective10;
                                    seleAdv.LionElective11 = adv.LionElective11;
                                    seleAdv.LionElective12 = adv.LionElective12;
                                    seleAdv.LionElective13 = adv.LionElective13;
                                    seleAdv.LionElective14 = adv.LionElective14;
                                    seleAdv.LionElective15 = adv.LionElective15;
                                    seleAdv.LionElective16 = adv.LionElective16;
                                    seleAdv.LionElective17 = adv.LionElective17;
                                    seleAdv.LionElective18 = adv.LionElective18;
                                    seleAdv.LionElective19 = adv.LionElective19;
                                    seleAdv.LionElective20 = adv.LionElective20;
                                    seleAdv.LionElective21 = adv.LionElective21;
                                    seleAdv.LionElective22 = adv.LionElective22;
                                    seleAdv.LionElective23 = adv.LionElective23;
                                    seleAdv.LionElective24 = adv.LionElective24;
                                    seleAdv.LionElective25 = adv.LionElective25;
                                    seleAdv.LionElective26 = adv.LionElective26;
                                    seleAdv.LionElective27 = adv.LionElective27;
                                    seleAdv.LionElective28 = adv.LionElective28;
                                    seleAdv.LionElective29 = adv.LionElective29;
                                }
                                // Tiger copies the same ten core and thirty elective slots as
                                // Lion.
                                if (Area == "TigerAdventures")
                                {
                                    seleAdv.TigerCore0 = adv.TigerCore0;
                                    seleAdv.TigerCore1 = adv.TigerCore1;
                                    seleAdv.TigerCore2 = adv.TigerCore2;
                                    seleAdv.TigerCore3 = adv.TigerCore3;
                                    seleAdv.TigerCore4 = adv.TigerCore4;
                                    seleAdv.TigerCore5 = adv.TigerCore5;
                                    seleAdv.TigerCore6 = adv.TigerCore6;
                                    seleAdv.TigerCore7 = adv.TigerCore7;
                                    seleAdv.TigerCore8 = adv.TigerCore8;
                                    seleAdv.TigerCore9 = adv.TigerCore9;

                                    seleAdv.TigerElective0 = adv.TigerElective0;
                                    seleAdv.TigerElective1 = adv.TigerElective1;
                                    seleAdv.TigerElective2 = adv.TigerElective2;
                                    seleAdv.TigerElective3 = adv.TigerElective3;
                                    seleAdv.TigerElective4 = adv.TigerElective4;
                                    seleAdv.TigerElective5 = adv.TigerElective5;
                                    seleAdv.TigerElective6 = adv.TigerElective6;
                                    seleAdv.TigerElective7 = adv.TigerElective7;
                                    seleAdv.TigerElective8 = adv.TigerElective8;
                                    seleAdv.TigerElective9 = adv.TigerElective9;
                                    seleAdv.TigerElective10 = adv.TigerElective10;
                                    seleAdv.TigerElective11 = adv.TigerElective11;
                                    seleAdv.TigerElective12 = adv.TigerElective12;
                                    seleAdv.TigerElective13 = adv.TigerElective13;
                                    seleAdv.TigerElective14 = adv.TigerElective14;
                                    seleAdv.TigerElective15 = adv.TigerElective15;
                                    seleAdv.TigerElective16 = adv.TigerElective16;
                                    seleAdv.TigerElective17 = adv.TigerElective17;
                                    seleAdv.TigerElective18 = adv.TigerElective18;
                                    seleAdv.TigerElective19 = adv.TigerElective19;
                                    seleAdv.TigerElective20 = adv.TigerElective20;
                                    seleAdv.TigerElective21 = adv.TigerElective21;
                                    seleAdv.TigerElective22 = adv.TigerElective22;
                                    seleAdv.TigerElective23 = adv.TigerElective23;
                                    seleAdv.TigerElective24 = adv.TigerElective24;
                                    seleAdv.TigerElective25 = adv.TigerElective25;
                                    seleAdv.TigerElective26 = adv.TigerElective26;
                                    seleAdv.TigerElective27 = adv.TigerElective27;
                                    seleAdv.TigerElective28 = adv.TigerElective28;
                                    seleAdv.TigerElective29 = adv.TigerElective29;
                                }

                                // Wolf copies ten core and thirty elective slots.
                                if (Area == "WolfAdventures")
                                {
                                    seleAdv.WolfCore0 = adv.WolfCore0;
                                    seleAdv.WolfCore1 = adv.WolfCore1;
                                    seleAdv.WolfCore2 = adv.WolfCore2;
                                    seleAdv.WolfCore3 = adv.WolfCore3;
                                    seleAdv.WolfCore4 = adv.WolfCore4;
                                    seleAdv.WolfCore5 = adv.WolfCore5;
                                    seleAdv.WolfCore6 = adv.WolfCore6;
                                    seleAdv.WolfCore7 = adv.WolfCore7;
                                    seleAdv.WolfCore8 = adv.WolfCore8;
                                    seleAdv.WolfCore9 = adv.WolfCore9;

                                    seleAdv.WolfElective0 = adv.WolfElective0;
                                    seleAdv.WolfElective1 = adv.WolfElective1;
                                    seleAdv.WolfElective2 = adv.WolfElective2;
                                    seleAdv.WolfElective3 = adv.WolfElective3;
                                    seleAdv.WolfElective4 = adv.WolfElective4;
                                    seleAdv.WolfElective5 = adv.WolfElective5;
                                    seleAdv.WolfElective6 = adv.WolfElective6;
                                    seleAdv.WolfElective7 = adv.WolfElective7;
                                    seleAdv.WolfElective8 = adv.WolfElective8;
                                    seleAdv.WolfElective9 = adv.WolfElective9;
                                    seleAdv.WolfElective10 = adv.WolfElective10;
                                    seleAdv.WolfElective11 = adv.WolfElective11;
                                    seleAdv.WolfElective12 = adv.WolfElective12;
                                    seleAdv.WolfElective13 = adv.WolfElective13;
                                    seleAdv.WolfElective14 = adv.WolfElective14;
                                    seleAdv.WolfElective15 = adv.WolfElective15;
                                    seleAdv.WolfElective16 = adv.WolfElective16;
                                    seleAdv.WolfElective17 = adv.WolfElective17;
                                    seleAdv.WolfElective18 = adv.WolfElective18;
                                    seleAdv.WolfElective19 = adv.WolfElective19;
                                    seleAdv.WolfElective20 = adv.WolfElective20;
                                    seleAdv.WolfElective21 = adv.WolfElective21;
                                    seleAdv.WolfElective22 = adv.WolfElective22;
                                    seleAdv.WolfElective23 = adv.WolfElective23;
                                    seleAdv.WolfElective24 = adv.WolfElective24;
                                    seleAdv.WolfElective25 = adv.WolfElective25;
                                    seleAdv.WolfElective26 = adv.WolfElective26;
                                    seleAdv.WolfElective27 = adv.WolfElective27;
                                    seleAdv.WolfElective28 = adv.WolfElective28;
                                    seleAdv.WolfElective29 = adv.WolfElective29;
                                }
                                // Bear copies ten core and thirty elective slots.
                                if (Area == "BearAdventures")
                                {
                                    seleAdv.BearCore0 = adv.BearCore0;
                                    seleAdv.BearCore1 = adv.BearCore1;
                                    seleAdv.BearCore2 = adv.BearCore2;
                                    seleAdv.BearCore3 = adv.BearCore3;
                                    seleAdv.BearCore4 = adv.BearCore4;
                                    seleAdv.BearCore5 = adv.BearCore5;
                                    seleAdv.BearCore6 = adv.BearCore6;
                                    seleAdv.BearCore7 = adv.BearCore7;
                                    seleAdv.BearCore8 = adv.BearCore8;
                                    seleAdv.BearCore9 = adv.BearCore9;

                                    seleAdv.BearElective0 = adv.BearElective0;
                                    seleAdv.BearElective1 = adv.BearElective1;
                                    seleAdv.BearElective2 = adv.BearElective2;
                                    seleAdv.BearElective3 = adv.BearElective3;
                                    seleAdv.BearElective4 = adv.BearElective4;
                                    seleAdv.BearElective5 = adv.BearElective5;
                                    seleAdv.BearElective6 = adv.BearElective6;
                                    seleAdv.BearElective7 = adv.BearElective7;
                                    seleAdv.BearElective8 = adv.BearElective8;
                                    seleAdv.BearElective9 = adv.BearElective9;
                                    seleAdv.BearElective10 = adv.BearElective10;
                                    seleAdv.BearElective11 = adv.BearElective11;
                                    seleAdv.BearElective12 = adv.BearElective12;
                                    seleAdv.BearElective13 = adv.BearElective13;
                                    seleAdv.BearElective14 = adv.BearElective14;
                                    seleAdv.BearElective15 = adv.BearElective15;
                                    seleAdv.BearElective16 = adv.BearElective16;
                                    seleAdv.BearElective17 = adv.BearElective17;
                                    seleAdv.BearElective18 = adv.BearElective18;
                                    seleAdv.BearElective19 = adv.BearElective19;
                                    seleAdv.BearElective20 = adv.BearElective20;
                                    seleAdv.BearElective21 = adv.BearElective21;
                                    seleAdv.BearElective22 = adv.BearElective22;
                                    seleAdv.BearElective23 = adv.BearElective23;
                                    seleAdv.BearElective24 = adv.BearElective24;
                                    seleAdv.BearElective25 = adv.BearElective25;
                                    seleAdv.BearElective26 = adv.BearElective26;
                                    seleAdv.BearElective27 = adv.BearElective27;
                                    seleAdv.BearElective28 = adv.BearElective28;
                                    seleAdv.BearElective29 = adv.BearElective29;
                                }
                                // Webelos copies ten core and thirty elective slots.
                                if (Area == "WebelosAdventures")
                                {
                                    seleAdv.WebelosCore0 = adv.WebelosCore0;
                                    seleAdv.WebelosCore1 = adv.WebelosCore1;
                                    seleAdv.WebelosCore2 = adv.WebelosCore2;
                                    seleAdv.WebelosCore3 = adv.WebelosCore3;
                                    seleAdv.WebelosCore4 = adv.WebelosCore4;
                                    seleAdv.WebelosCore5 = adv.WebelosCore5;
                                    seleAdv.WebelosCore6 = adv.WebelosCore6;
                                    seleAdv.WebelosCore7 = adv.WebelosCore7;
                                    seleAdv.WebelosCore8 = adv.WebelosCore8;
                                    seleAdv.WebelosCore9 = adv.WebelosCore9;

                                    seleAdv.WebelosElective0 = adv.WebelosElective0;
                                    seleAdv.WebelosElective1 = adv.WebelosElective1;
                                    seleAdv.WebelosElective2 = adv.WebelosElective2;
                                    seleAdv.WebelosElective3 = adv.WebelosElective3;
                                    seleAdv.WebelosElective4 = adv.WebelosElective4;
                                    seleAdv.WebelosElective5 = adv.WebelosElective5;
                                    seleAdv.WebelosElective6 = adv.WebelosElective6;
                                    seleAdv.WebelosElective7 = adv.WebelosElective7;
                                    seleAdv.WebelosElective8 = adv.WebelosElective8;
                                    seleAdv.WebelosElective9 = adv.WebelosElective9;
                                    seleAdv.WebelosElective10 = adv.WebelosElective10;
                                    seleAdv.WebelosElective11 = adv.WebelosElective11;
                                    seleAdv.WebelosElective12 = adv.WebelosElective12;
                                    seleAdv.WebelosElective13 = adv.WebelosElective13;
                                    seleAdv.WebelosElective14 = adv.WebelosElective14;
                                    seleAdv.WebelosElective15 = adv.WebelosElective15;
                                    seleAdv.WebelosElective16 = adv.WebelosElective16;
                                    seleAdv.WebelosElective17 = adv.WebelosElective17;
                                    seleAdv.WebelosElective18 = adv.WebelosElective18;
                                    seleAdv.WebelosElective19 = adv.WebelosElective19;
                                    seleAdv.WebelosElective20 = adv.WebelosElective20;
                                    seleAdv.WebelosElective21 = adv.WebelosElective21;
                                    seleAdv.WebelosElective22 = adv.WebelosElective22;
                                    seleAdv.WebelosElective23 = adv.WebelosElective23;
                                    seleAdv.WebelosElective24 = adv.WebelosElective24;
                                    seleAdv.WebelosElective25 = adv.WebelosElective25;
                                    seleAdv.WebelosElective26 = adv.WebelosElective26;
                                    seleAdv.WebelosElective27 = adv.WebelosElective27;
                                    seleAdv.WebelosElective28 = adv.WebelosElective28;
                                    seleAdv.WebelosElective29 = adv.WebelosElective29;
                                }
                                // Arrow copies only its ten core fields; it has no elective
                                // branch.
                                if (Area == "ArrowAdventures")
                                {
                                    seleAdv.ArrowCore0 = adv.ArrowCore0;
                                    seleAdv.ArrowCore1 = adv.ArrowCore1;
                                    seleAdv.ArrowCore2 = adv.ArrowCore2;
                                    seleAdv.ArrowCore3 = adv.ArrowCore3;
                                    seleAdv.ArrowCore4 = adv.ArrowCore4;
                                    seleAdv.ArrowCore5 = adv.ArrowCore5;
                                    seleAdv.ArrowCore6 = adv.ArrowCore6;
                                    seleAdv.ArrowCore7 = adv.ArrowCore7;
                                    seleAdv.ArrowCore8 = adv.ArrowCore8;
                                    seleAdv.ArrowCore9 = adv.ArrowCore9;

                                }
                                // Nova copies thirteen fields, Nova0 through Nova12.
                                if (Area == "Nova")
                                {
                                    seleAdv.Nova0 = adv.Nova0;
                                    seleAdv.Nova1 = adv.Nova1;
                                    seleAdv.Nova2 = adv.Nova2;
                                    seleAdv.Nova3 = adv.Nova3;
                                    seleAdv.Nova4 = adv.Nova4;
                                    seleAdv.Nova5 = adv.Nova5;
                                    seleAdv.Nova6 = adv.Nova6;
                                    seleAdv.Nova7 = adv.Nova7;
                                    seleAdv.Nova8 = adv.Nova8;
                                    seleAdv.Nova9 = adv.Nova9;
                                    seleAdv.Nova10 = adv.Nova10;
                                    seleAdv.Nova11 = adv.Nova11;
                                    seleAdv.Nova12 = adv.Nova12;
                                }


                            }
                        }
                    }
                    // The same list object the caller passed in is returned, now holding the
                    // merged rows.
                    return AdvList;
                }
            }
            catch (FlurlHttpTimeoutException)
            {
                // Returning null instead of false tells the caller this area failed.
                DisplayAlert("Download error", "Connection has timed out.", "OK");
                return null;
            }
            catch (FlurlHttpException exception)
            {
                string errorMessage = exception.Message.Replace(webstring, "PackMaster Web Service");
                DisplayAlert("Download error", errorMessage, "OK");
                return null;
            }
            catch (Exception exception)
            {
                string errorMessage = exception.Message.Replace(webstring, "PackMaster Web Service");
                DisplayAlert("Download error", errorMessage, "OK");
                return null;
            }
        }

        /// <summary>
        /// Takes a new changes snapshot, which replaces the list DownloadData changed in memory,
        /// then downloads the advancement labels and stores them as the only row of the AdvLabels
        /// table. Unlike the GetWebData downloads it does not pass the result through
        /// CheckServerMessage. Failures show an alert and return false.
        /// </summary>
        private async Task<bool> DownloadAdvLabels()
        {
            try
            {
                changesdata = App.Database.GetChanges();
                changeslist = changesdata.ToList();

                DateTime time = DateTime.Now;
                long ticks = time.Ticks;
                webstring = webstringBase + "GetAdvLabels" + "/" + TELDEVIAFunctions.EncodeString(Server) + "/" + TELDEVIAFunctions.EncodeString(CustomerNumber) + "/" + TELDEVIAFunctions.EncodeString(UserID) + "/" + TELDEVIAFunctions.EncodeString(Password) + "?" + ticks.ToString();
                var db = DependencyService.Get<ISQLite>().GetConnection();
                using (var textReader = new StreamReader(await webstring.GetStreamAsync(), true))
                {
                    var jsonstring = textReader.ReadToEnd();

                    // Uses the same base64-then-gzip decoding as the GetWebData downloads when the
                    // server is tmweb.
                    if (Server.ToLower() == "tmweb")
                    {
                        var deserializeJson = JsonConvert.DeserializeObject<byte[]>(jsonstring);
                        jsonstring = Unzip(deserializeJson);
                    }
                    Models.AdvLabels advLabels = JsonConvert.DeserializeObject<Models.AdvLabels>(jsonstring);
                    db.DropTable<Models.AdvLabels>();
                    db.CreateTable<Models.AdvLabels>();
                    App.Database.SaveItem(advLabels);


                    return true;
                }
            }
            catch (FlurlHttpTimeoutException)
            {
                DisplayAlert("Download error", "Connection has timed out.", "OK");
                return false;
            }
            catch (FlurlHttpException exception)
            {
                string errorMessage = exception.Message.Replace(webstring, "PackMaster Web Service");
                DisplayAlert("Download error", errorMessage, "OK");
                return false;
            }
            catch (Exception exception)
            {
                string errorMessage = exception.Message.Replace(webstring, "PackMaster Web Service");
                DisplayAlert("Download error", errorMessage, "OK");
                return false;
            }
        }

        /// <summary>
        /// For one downloaded Adv row, deletes the pending changes that this row's current values
        /// now cover. It first scans the snapshot for changes with the same record number and
        /// groups them by kind. Then it walks the tab-separated slots of each affected field and
        /// asks CheckChanges for a matching change per non-empty slot, deleting any match by ID. It
        /// has no await, so it finishes synchronously.
        /// </summary>
        private async Task RemoveFromChangesTable(Models.Adv advancement)
        {
            var advlabeldata = App.Database.GetAdvLabels();

            bool lion, bobcat, tiger, wolf, bear, webelos, arrow;
            lion = bobcat = tiger = wolf = bear = webelos = arrow = false;
            bool specialawards = false;
            List<string> advlabelscore = new List<string>();
            List<string> advlabelnova = new List<string>();


            //need to check the changes table to see if there are any advancments that have been updated since the last sync.
            for (int i = 0; i < changeslist.Count; i++)
            {
                // Rank items are matched by exact name. Core, Elective and Nova items are matched
                // by substring, so an Item such as "WolfCore3" is collected for the reflective
                // pass below.
                if (changeslist[i].Item == "Lion" && changeslist[i].TELDEVIARecno == advancement.TELDEVIARecno)
                    lion = true;

                if (changeslist[i].Item == "Bobcat" && changeslist[i].TELDEVIARecno == advancement.TELDEVIARecno)
                    bobcat = true;

                if (changeslist[i].Item == "Tiger" && changeslist[i].TELDEVIARecno == advancement.TELDEVIARecno)
                    tiger = true;

                if (changeslist[i].Item == "Wolf" && changeslist[i].TELDEVIARecno == advancement.TELDEVIARecno)
                    wolf = true;

                if (changeslist[i].Item == "Bear" && changeslist[i].TELDEVIARecno == advancement.TELDEVIARecno)
                    bear = true;

                if (changeslist[i].Item == "Webelos" && changeslist[i].TELDEVIARecno == advancement.TELDEVIARecno)
                    webelos = true;

                if (changeslist[i].Item == "Arrow" && changeslist[i].TELDEVIARecno == advancement.TELDEVIARecno)
                    arrow = true;

                // Determine which core and electives were updated
                if (changeslist[i].Item.Contains("Core") && changeslist[i].TELDEVIARecno == advancement.TELDEVIARecno)
                    advlabelscore.Add(changeslist[i].Item);

                if (changeslist[i].Item.Contains("Elective") && changeslist[i].TELDEVIARecno == advancement.TELDEVIARecno)
                    advlabelscore.Add(changeslist[i].Item);

                //Check Nova
                if (changeslist[i].Item.Contains("Nova") && changeslist[i].TELDEVIARecno == advancement.TELDEVIARecno)
                    advlabelnova.Add(changeslist[i].Item);

                // Special awards are flagged separately because they are matched by description
                // and date, not by slot number.
                if (changeslist[i].Item == "SpecialAward" && changeslist[i].TELDEVIARecno == advancement.TELDEVIARecno)
                    specialawards = true;

            }

            if (lion == true)
            {
                // Slots are the tab-separated positions, and the slot index becomes ItemNumber.
                // For example, "A\t\tB" splits into "A", "" and "B". Slots 0 and 2 are checked and
                // slot 1 is skipped as empty. A null or empty field gives one empty slot and
                // checks nothing.
                string[] arrLion = (String.IsNullOrEmpty(advancement.Lion) ? "" : advancement.Lion).Split("\t".ToCharArray());
                for (int i = 0; i < arrLion.Length; i++)
                {
                    if (arrLion[i] != "")
                    {
                        // CheckChanges searches changeslist, the snapshot, for a change matching
                        // this record, item and slot. It returns null when there is none.
                        Models.Changes updatedAdv = TELDEVIAFunctions.CheckChanges(new Models.Changes()
                        {
                            TELDEVIARecno = advancement.TELDEVIARecno,
                            Item = "Lion",
                            ItemNumber = i.ToString(),
                        }, changeslist);
                        if (updatedAdv != null)
                            App.Database.DeleteChange(updatedAdv.ID);
                    }
                }
            }
            if (bobcat == true)
            {
                string[] arrBobcat = (String.IsNullOrEmpty(advancement.Bobcat) ? "" : advancement.Bobcat).Split("\t".ToCharArray());
                for (int i = 0; i < arrBobcat.Length; i++)
                {
                    if (arrBobcat[i] != "")
                    {
                        Models.Changes updatedAdv = TELDEVIAFunctions.CheckChanges(new Models.Changes()
                        {
                            TELDEVIARecno = advancement.TELDEVIARecno,
                            Item = "Bobcat",
                            ItemNumber = i.ToString(),
                        }, changeslist);
                        if (updatedAdv != null)
                            App.Database.DeleteChange(updatedAdv.ID);
                    }
                }
            }
            if (tiger == true)
            {
                string[] arrTiger = (String.IsNullOrEmpty(advancement.Tiger) ? "" : advancement.Tiger).Split("\t".ToCharArray());

                for (int i = 0; i < arrTiger.Length; i++)
                {
                    if (arrTiger[i] != "")
                    {
                        Models.Changes updatedAdv = TELDEVIAFunctions.CheckChanges(new Models.Changes()
                        {
                            TELDEVIARecno = advancement.TELDEVIARecno,
                            Item = "Tiger",
                            ItemNumber = i.ToString(),
                        }, changeslist);
                        if (updatedAdv != null)
                            App.Database.DeleteChange(updatedAdv.ID);
                    }
                }
            }
            if (wolf == true)
            {
                string[] arrWolf = (String.IsNullOrEmpty(advancement.Wolf) ? "" : advancement.Wolf).Split("\t".ToCharArray());

                for (int i = 0; i < arrWolf.Length; i++)
                {
                    if (arrWolf[i] != "")
                    {
                        Models.Changes updatedAdv = TELDEVIAFunctions.CheckChanges(new Models.Changes()
                        {
                            TELDEVIARecno = advancement.TELDEVIARecno,
                            Item = "Wolf",
                            ItemNumber = i.ToString(),
                        }, changeslist);
                        if (updatedAdv != null)
                            App.Database.DeleteChange(updatedAdv.ID);
                    }
                }
            }
            if (bear == true)
            {
                string[] arrBear = (String.IsNullOrEmpty(advancement.Bear) ? "" : advancement.Bear).Split("\t".ToCharArray());

                for (int i = 0; i < arrBear.Length; i++)
                {
                    if (arrBear[i] != "")
                    {
                        Models.Changes updatedAdv = TELDEVIAFunctions.CheckChanges(new Models.Changes()
                        {
                            TELDEVIARecno = advancement.TELDEVIARecno,
                            Item = "Bear",
                            ItemNumber = i.ToString(),
                        }, changeslist);
                        if (updatedAdv != null)
                            App.Database.DeleteChange(updatedAdv.ID);
                    }
                }
            }
            if (webelos == true)
            {
                string[] arrWebelos = (String.IsNullOrEmpty(advancement.Webelos) ? "" : advancement.Webelos).Split("\t".ToCharArray());

                for (int i = 0; i < arrWebelos.Length; i++)
                {
                    if (arrWebelos[i] != "")
                    {
                        Models.Changes updatedAdv = TELDEVIAFunctions.CheckChanges(new Models.Changes()
                        {
                            TELDEVIARecno = advancement.TELDEVIARecno,
                            Item = "Webelos",
                            ItemNumber = i.ToString(),
                        }, changeslist);
                        if (updatedAdv != null)
                            App.Database.DeleteChange(updatedAdv.ID);
                    }
                }
            }
            if (arrow == true)
            {
                string[] arrArrow = (String.IsNullOrEmpty(advancement.Arrow) ? "" : advancement.Arrow).Split("\t".ToCharArray());

                for (int i = 0; i < arrArrow.Length; i++)
                {
                    if (arrArrow[i] != "")
                    {
                        Models.Changes updatedAdv = TELDEVIAFunctions.CheckChanges(new Models.Changes()
                        {
                            TELDEVIARecno = advancement.TELDEVIARecno,
                            Item = "Arrow",
                            ItemNumber = i.ToString(),
                        }, changeslist);
                        if (updatedAdv != null)
                            App.Database.DeleteChange(updatedAdv.ID);
                    }
                }
            }
            if (advlabelscore.Count > 0)
            {
                // Distinct is needed because several changes to the same field each add its name.
                // Without it the same slots would be checked, and possibly deleted, once per
                // repeated name.
                List<string> dlabels = advlabelscore.Distinct().ToList();

                for (int i = 0; i < dlabels.Count; i++)
                {
                    // Each collected Item is used as a property name on Adv. It must name a
                    // property declared on Adv itself, or GetDeclaredProperty returns null and
                    // this call throws, which ends in DownloadData's handler.
                    object val = advancement.GetType().GetTypeInfo().GetDeclaredProperty(dlabels[i]).GetValue(advancement);
                    // A null property value has no slots to check.
                    if (val != null)
                    {
                        string[] arr = (String.IsNullOrEmpty(val.ToString()) ? "" : val.ToString()).Split("\t".ToCharArray());
                        for (int i2 = 0; i2 < arr.Length; i2++)
                        {
                            if (arr[i2] != "")
                            {
                                Models.Changes updatedAdv = TELDEVIAFunctions.CheckChanges(new Models.Changes()
                                {
                                    TELDEVIARecno = advancement.TELDEVIARecno,
                                    Item = dlabels[i],
                                    ItemNumber = i2.ToString(),
                                }, changeslist);
                                if (updatedAdv != null)
                                    App.Database.DeleteChange(updatedAdv.ID);
                            }

                        }
                    }

                }
            }


            //Nova
            if (advlabelnova.Count > 0)
            {
                // Same reflective slot walk as the core and elective pass, applied to the Nova
                // field names.
                List<string> dlabels = advlabelnova.Distinct().ToList();

                for (int i = 0; i < dlabels.Count; i++)
                {
                    object val = advancement.GetType().GetTypeInfo().GetDeclaredProperty(dlabels[i]).GetValue(advancement);
                    if (val != null)
                    {
                        string[] arr = (String.IsNullOrEmpty(val.ToString()) ? "" : val.ToString()).Split("\t".ToCharArray());
                        for (int i2 = 0; i2 < arr.Length; i2++)
                        {
                            if (arr[i2] != "")
                            {
                                Models.Changes updatedAdv = TELDEVIAFunctions.CheckChanges(new Models.Changes()
                                {
                                    TELDEVIARecno = advancement.TELDEVIARecno,
                                    Item = dlabels[i],
                                    ItemNumber = i2.ToString(),
                                }, changeslist);
                                if (updatedAdv != null)
                                    App.Database.DeleteChange(updatedAdv.ID);
                            }

                        }
                    }

                }
            }


            // Each non-empty special award entry is split into a description and an 8-character
            // date part. Both go to CheckChanges as Description and OldValue, so a change is
            // deleted only when its award text and date both match a downloaded entry.
            if (specialawards)
            {
                string[] arrAwards = (String.IsNullOrEmpty(advancement.SpecialAwards) ? "" : advancement.SpecialAwards).Split("\t".ToCharArray());
                var awardslist = new List<String>();
                var datelist = new List<String>();

                for (var i = 0; i < arrAwards.Length; i++)
                {
                    if (!String.IsNullOrEmpty(arrAwards[i]))
                    {
                        // The last nine characters are held back from the description; the first
                        // eight of them form the date part and the final one is dropped. For
                        // example, an entry of length 20 gives a description of characters 0 to 10
                        // and a date part of characters 11 to 18. A non-empty entry shorter than
                        // nine characters throws here.
                        awardslist.Add(arrAwards[i].Substring(0, arrAwards[i].Length - 9));
                        datelist.Add(arrAwards[i].Substring(arrAwards[i].Length - 9, 8));
                    }
                }

                for (int i = 0; i < awardslist.Count; i++)
                {
                    Models.Changes updatedAdv = TELDEVIAFunctions.CheckChanges(new Models.Changes()
                    {
                        TELDEVIARecno = advancement.TELDEVIARecno,
                        Item = "SpecialAward",
                        Description = awardslist[i],
                        OldValue = datelist[i]
                    }, changeslist);
                    if (updatedAdv != null)
                        App.Database.DeleteChange(updatedAdv.ID);
                }

            }

        }
    }
}
