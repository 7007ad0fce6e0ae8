// Stand-in for PackMaster Web, the server PM Mobile syncs with (it can't be had here): the account look-up,
// sign-in by customer number, user ID and password, the unit's data and the uploads, all from the JSON data file
// beside it (pmweb.json), held in memory while it runs. It listens on 127.0.0.1:55376 unless --urls says otherwise;
// the app reaches it through the proxy setting, so it answers by the path whatever host the app names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace PackMasterWeb
{
    public class Server
    {
        static readonly string[] Methods = { "GetStates", "GetUnits", "GetCities", "GetPermissionData", "GetWebData", "GetActivityData", "GetAdvLabels", "UploadFile", "UploadActivities" };
        static readonly string[] AccountKeys = { "State", "UnitNumber", "City" };

        public Server(string dataFile)
        {
            Data = JsonNode.Parse(File.ReadAllText(dataFile)).AsObject();
            foreach (var customer in Data["customers"].AsObject()) DateActivities(customer.Value["activities"].AsArray());
        }

        public JsonObject Data { get; }

        public static void Main(string[] args) => Build(args, new Server(Path.Combine(AppContext.BaseDirectory, "pmweb.json"))).Run();

        public static WebApplication Build(string[] args, Server server)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://127.0.0.1:55376");
            var app = builder.Build();
            app.Run(server.Answer);
            return app;
        }

        // The sample pack's activities are kept as days from today, so that they stay within the app's last six months.
        static void DateActivities(JsonArray activities)
        {
            foreach (var activity in activities.Where(a => a["Days"] != null).Select(a => a.AsObject()))
            {
                var date = DateTime.Today.AddDays((int)activity["Days"]);
                var start = DateTime.Parse(date.ToString("MM/dd/yyyy") + " " + activity["StartTime"], CultureInfo.InvariantCulture);
                activity["StartDate"] = date.ToString("MM/dd/yy", CultureInfo.InvariantCulture);
                activity["SortString"] = start.ToString("s");
                activity["Name"] = date.ToString("ddd, MMM d", CultureInfo.InvariantCulture) + "   (" + activity["StartTime"] + ")";
                activity.Remove("Days");
            }
        }

        async Task Answer(HttpContext context)
        {
            var path = context.Request.Path.Value.Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
            int at = path.FindIndex(Methods.Contains);
            if (at < 0)
            {
                context.Response.StatusCode = 404;
                return;
            }
            var body = HttpMethods.IsPost(context.Request.Method) ? (await JsonNode.ParseAsync(context.Request.Body)).AsArray() : null;
            JsonNode reply;
            lock (Data) reply = Reply(path[at], path.Skip(at + 1).ToList(), body);
            if (body != null && reply != null)
            {
                context.Response.StatusCode = 403;
                await context.Response.WriteAsync((string)reply["Message"]);
                return;
            }
            var json = reply?.ToJsonString() ?? "";
            if ((path[at] == "GetWebData" || path[at] == "GetAdvLabels") && !path.Contains("NorvoVikScout.svc"))
            {
                json = JsonSerializer.Serialize(Zip(json));
            }
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(json);
        }

        static byte[] Zip(string json)
        {
            var zipped = new MemoryStream();
            using (var gzip = new GZipStream(zipped, CompressionMode.Compress)) gzip.Write(Encoding.UTF8.GetBytes(json));
            return zipped.ToArray();
        }

        JsonNode Reply(string method, List<string> args, JsonArray body)
        {
            if (method == "GetStates" || method == "GetUnits" || method == "GetCities")
            {
                return LookUp(args.Skip(1).ToList());
            }
            string area = method == "GetWebData" ? args[0] : null;
            args = args.Skip(area == null ? 0 : 1).ToList();
            var customer = Data["customers"][args[1]];
            var user = customer?["users"].AsArray().FirstOrDefault(u => (string)u["UserID"] == Decode(args[2]) && (string)u["Password"] == Decode(args[3]));
            if (user == null)
            {
                return new JsonObject { ["Message"] = customer == null ? "INVALIDCUSTOMER" : "INVALIDLOGIN" };
            }
            switch (method)
            {
                case "GetPermissionData":
                    return user["Permissions"];
                case "GetAdvLabels":
                    return customer["AdvLabels"];
                case "GetActivityData":
                    return new JsonObject { ["Message"] = "", ["Activity"] = customer["activities"].DeepClone() };
                case "GetWebData":
                    return WebData(customer, area);
                case "UploadFile":
                    foreach (var change in body)
                    {
                        if ((bool)user["Permissions"]["AutoProcess"]) Apply(customer, change);
                        else (customer["pending"] ??= new JsonArray()).AsArray().Add(change.DeepClone());
                    }
                    return null;
                default:
                    StoreActivities(customer["activities"].AsArray(), body);
                    return null;
            }
        }

        // Lists of {Text, Value}: states, then units, then cities; where one account is left, that account.
        JsonNode LookUp(List<string> filters)
        {
            var matches = Data["accounts"].AsArray().Where(a => filters.Select((filter, i) => (string)a[AccountKeys[i]] == filter).All(match => match)).ToList();
            var values = filters.Count == 3 || (filters.Count > 0 && matches.Count == 1)
                ? matches.Select(a => new JsonObject { ["Text"] = (string)a["FriendlyName"], ["Value"] = (string)a["CustomerNumber"] })
                : matches.Select(a => (string)a[AccountKeys[filters.Count]]).Distinct().Select(v => new JsonObject { ["Text"] = v, ["Value"] = v });
            return new JsonArray(values.ToArray<JsonNode>());
        }

        // The app sends each special character of a user ID or password as "(code)".
        static string Decode(string text) => Regex.Replace(text, @"\((\d+)\)", m => ((char)int.Parse(m.Groups[1].Value)).ToString());

        static JsonNode WebData(JsonNode customer, string area)
        {
            var reply = new JsonObject { ["Message"] = "" };
            if (area == "members" || area == "adultList" || area == "scoutList" || area == "MiscLabels")
            {
                reply[area] = customer[area].DeepClone();
                return reply;
            }
            // Advancement comes by area: the rank fields, a rank's adventure fields (LionCore0...), or the Nova fields.
            string rank = area.Replace("Adventures", "");
            var rows = customer["AdvList"].AsArray().Select(adv => new JsonObject(adv.AsObject()
                .Where(field => field.Key == "TELDEVIARecno" || (area == "RankData" ? !char.IsDigit(field.Key[^1]) : char.IsDigit(field.Key[^1]) &&
                    (field.Key.StartsWith(rank + "Core") || field.Key.StartsWith(rank + "Elective") || area == "Nova" && field.Key.StartsWith("Nova"))))
                .Select(field => KeyValuePair.Create(field.Key, field.Value?.DeepClone()))));
            reply["AdvList"] = new JsonArray(rows.ToArray<JsonNode>());
            return reply;
        }

        // A change sets tab field ItemNumber of the field named by Item; a special award replaces that award's entry.
        static void Apply(JsonNode customer, JsonNode change)
        {
            var adv = customer["AdvList"].AsArray().FirstOrDefault(a => (string)a["TELDEVIARecno"] == (string)change["TELDEVIARecno"]);
            if (adv == null) return;
            string item = (string)change["Item"], value = (string)change["Value"];
            if (item == "SpecialAward")
            {
                var name = (string)change["Description"];
                var awards = ((string)adv["SpecialAwards"] ?? "").Split('\t').Where(a => a.Length > 9 && a[..^9] != name);
                adv["SpecialAwards"] = string.Join("\t", awards.Append(name + value + " "));
                return;
            }
            var fields = ((string)adv[item] ?? "").Split('\t').ToList();
            int number = int.Parse((string)change["ItemNumber"]);
            while (fields.Count <= number) fields.Add("");
            fields[number] = value;
            adv[item] = string.Join("\t", fields);
        }

        static void StoreActivities(JsonArray activities, JsonArray uploaded)
        {
            foreach (var activity in uploaded.Select(a => a.DeepClone().AsObject()))
            {
                activity.Remove("ID");
                foreach (var key in new[] { "Updated", "AdultUpdated", "ScoutUpdated" }) activity[key] = "";
                if ((string)activity["TSIRecno"] == "-1")
                {
                    activity["TSIRecno"] = (activities.Select(a => int.Parse((string)a["TSIRecno"])).DefaultIfEmpty(0).Max() + 1).ToString();
                }
                var stored = activities.FirstOrDefault(a => (string)a["TSIRecno"] == (string)activity["TSIRecno"]);
                if (stored != null) activities.Remove(stored);
                activities.Add(activity);
            }
        }
    }
}
