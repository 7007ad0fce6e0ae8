using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using NorvoVik.Models;
using PackMasterWeb;
using SQLite;
using Xunit;

namespace PMMobile.Tests
{
    // One test's phone: the device program, started from MainActivity with its own home folder (so its own database),
    // and its own PackMaster Web stand-in with its own data on a free loopback port, reached through the proxy setting.
    public sealed class Phone : IDisposable
    {
        readonly WebApplication web;

        public Phone()
        {
            Server = new Server(Path.Combine(AppContext.BaseDirectory, "pmweb.json"));
            // Port 0 lets the system pick a free port, so phones can run side by side.
            web = Server.Build(new[] { "--urls", "http://127.0.0.1:0" }, Server);
            web.StartAsync().Wait();
            // The bound address is known only after StartAsync.
            Proxy = web.Urls.First();
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
        }

        public Server Server { get; }
        /// <summary>
        /// Settable so a test can point the device at an address where nothing answers.
        /// </summary>
        public string Proxy { get; set; }
        public string Home { get; } = Directory.CreateTempSubdirectory("pm-mobile-").FullName;
        /// <summary>
        /// Opens a new connection on each read, so callers must dispose it.
        /// </summary>
        public SQLiteConnection Database => new SQLiteConnection(Path.Combine(Home, "Documents", "NorvoVik.db3"));

        // Starts the device, types the commands and returns all that it printed.
        public string Run(params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Device.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["HOME"] = Home;
            start.Environment["http_proxy"] = Proxy;
            using (var device = Process.Start(start))
            {
                // The trailing "quit" ends the device, so ReadToEnd below returns.
                device.StandardInput.Write(string.Join("\n", commands.Append("quit")) + "\n");
                // Reading before WaitForExit keeps the device from blocking on a full output pipe.
                var output = device.StandardOutput.ReadToEnd();
                device.WaitForExit();
                return output;
            }
        }

        // Chooses the Austin pack in the PackMaster Web 2.0 settings with this login, then syncs.
        public string SignIn(string user = "cubmaster", string password = "Akela!1") =>
            Run("tap Settings", "tap PackMaster Web 2.0 Settings", "tap Select Account", "pick 1 TX", "pick 2 101", "pick 3 Austin",
                "type 1 " + user, "type 2 " + password, "tap Save Changes", "answer Yes", "tap SyncBoard.png");

        // Settings saved as the settings page saves them, for tests of what comes after.
        public void Settings(string pin = "")
        {
            using (var db = Database)
            {
                db.CreateTable<Settings>();
                db.CreateTable<Changes>();
                db.Insert(new Settings { Server = "TMWeb", CustomerNumber = "001234", UserID = "cubmaster", Password = "Akela!1", Pin = pin, FriendlyName = "Pack 101" });
            }
        }

        // The screen printed after this command was typed (the first time, or the time given).
        public static string After(string output, string command, int time = 1)
        {
            var at = -1;
            // Finds the time-th "> command" line, each search starting past the last hit.
            for (int i = 0; i < time; i++) at = output.IndexOf("> " + command + "\n", at + 1);
            Assert.True(at >= 0, "not typed: " + command);
            var next = output.IndexOf("\n> ", at + 1);
            // The screen runs up to the next prompt; the last command takes the rest of the
            // output.
            return next < 0 ? output.Substring(at) : output.Substring(at, next + 1 - at);
        }

        public void Dispose()
        {
            // The server is stopped before its folder is deleted.
            web.StopAsync().Wait();
            Directory.Delete(Home, true);
        }
    }
}
