using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Alnetor.Server;
using Microsoft.AspNetCore.Builder;

namespace Alnetor.Tests.Jobs
{
    /// <summary>
    /// A device with the app installed (HOME in a temp folder) and the replacement server on a free 127.0.0.1 port.
    /// Each Run starts the app from its launcher, as a user does, types the commands and returns what was printed.
    /// </summary>
    public sealed class DeviceSession : IDisposable
    {
        private readonly WebApplication _server;
        // one device for the session: what it keeps (files, network on or off) outlasts an app start
        private readonly Android.Device.Device _device = new Android.Device.Device(typeof(Alnetor.Droid.Setup).Assembly);
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture, _uiCulture = CultureInfo.CurrentUICulture;
        public string Home { get; private set; } = Path.Combine(Path.GetTempPath(), "alnetor-jobs-" + Guid.NewGuid().ToString("N"));

        /// <summary>The screens the last Run printed (each ends before its "." line).</summary>
        public List<string> Screens { get; private set; } = new List<string>();

        public string Last => Screens.LastOrDefault();

        public string AppFolder => Path.Combine(Home, "Documents");

        public string DbPath => Path.Combine(AppFolder, "alnetor1.db3");

        /// <summary>The first value the query reads from the app's database.</summary>
        public string Query(string sql)
        {
            using var connection = new SQLite.SQLiteConnection(DbPath);
            return connection.ExecuteScalar<string>(sql);
        }

        public DeviceSession(string seedPath = null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var args = new List<string> { "--urls", url };
            if (seedPath != null)
                args.AddRange(new[] { "--seed", seedPath });
            _server = BackendServer.Create(args.ToArray());
            _server.StartAsync().Wait();
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            Environment.SetEnvironmentVariable("ALNETOR_ROOT_URL", url);
            Environment.SetEnvironmentVariable("ALNETOR_VERSIONING_URL", url);
        }

        /// <summary>The app installed afresh (a new HOME), as on another device, against the same server.</summary>
        public void Reinstall()
        {
            Home = Path.Combine(Path.GetTempPath(), "alnetor-jobs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
        }

        /// <summary>Starts the app afresh, runs the commands and returns all it printed.</summary>
        public string Run(params string[] commands)
        {
            var output = new StringWriter();
            // the device makes the calling thread its UI thread; the test gets its own context back afterwards
            var context = SynchronizationContext.Current;
            try
            {
                _device.Run(new StringReader(string.Join("\n", commands) + "\nquit\n"), output);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
            var text = output.ToString();
            Screens = text.Split("\n.\n", StringSplitOptions.RemoveEmptyEntries).ToList();
            return text;
        }

        /// <summary>
        /// The commands from the app's start to the dashboard for a seed user (password "user-pass"): the language at first
        /// launch, the MIS list refreshed and its mis-th entry picked, and for a user with several profiles the trainer-th one
        /// (of those the search finds, if one is typed).
        /// </summary>
        public string[] Login(string user, int mis = 0, string password = null, int trainer = 0, string search = null)
        {
            var commands = new List<string>();
            if (!File.Exists(Path.Combine(AppFolder, "shared_prefs", "default_preferences.xml")))
                commands.Add("tap btnConfirm");
            commands.AddRange(new[] { "tap refreshMisButton", "item misListView " + mis, "type misLoginUsername " + user,
                "type misLoginPassword " + (password ?? user + "-pass"), "tap misBtnLogin" });
            if (search != null)
                commands.Add("type search_query_edit_text " + search);
            if (user == "ben")
                commands.AddRange(new[] { "item search_result_listview " + trainer, "tap btnConfirm" });
            return commands.ToArray();
        }

        public void Dispose()
        {
            // the app sets the thread cultures to the chosen language; the next test starts from the machine's
            CultureInfo.CurrentCulture = _culture;
            CultureInfo.CurrentUICulture = _uiCulture;
            CultureInfo.DefaultThreadCurrentCulture = null;
            CultureInfo.DefaultThreadCurrentUICulture = null;
            Task.Run(async () =>
            {
                await _server.StopAsync();
                await _server.DisposeAsync();
            }).Wait();
        }
    }
}
