// Stand-in for Android: the device. It does the host's part: registers the app's resources, starts
// the app's launcher activity ([Activity(MainLauncher = true)]) as Android would, prints the screen
// (the visible views of the top activity and the dialogs over it) and takes typed commands:
//   tap ID [N] | type ID TEXT | check ID | item ID N | back | leave | gps LAT LON | wait MS | network on|off | screen | quit
// ID is a view's id name (or its text, for views without one); N picks among views of that name. ID[N] does too.
// A text of several words is given whole: tap Not now.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Device
{
    public class Device
    {
        private readonly Assembly _app;
        private TextWriter _out;

        /// <summary>app: the app's assembly; by default the one beside the device that has a launcher activity.</summary>
        public Device(Assembly app = null)
        {
            Android.Net.ConnectivityManager.Instance.Connected = true;
            _app = app ?? Directory.GetFiles(AppContext.BaseDirectory, "*.dll").Select(TryLoad)
                .FirstOrDefault(a => a != null && Launcher(a) != null) ?? throw new InvalidOperationException("No app with a launcher activity");
        }

        public static void Main() => new Device().Run(Console.In, Console.Out);

        private static Assembly TryLoad(string path)
        {
            try { return Assembly.LoadFrom(path); }
            catch (BadImageFormatException) { return null; }
        }

        private static Type Launcher(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<ActivityAttribute>(false).Any(a => a.MainLauncher));
            }
            catch (ReflectionTypeLoadException)
            {
                return null;
            }
        }

        /// <summary>Starts the app and runs the commands read from input until "quit" or its end.</summary>
        public void Run(TextReader input, TextWriter output)
        {
            _out = output;
            // a start is a new process: nothing is left of a former run's container
            MvvmCross.Platform.Mvx.ClearAll();
            foreach (var activity in Activity.Activities)
                activity.Finish();
            foreach (var dialog in Dialog.Showing)
                dialog.Dismiss();
            // the app's own folder, which a device has from the start
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            Resources.Register(_app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null),
                Path.Combine(AppContext.BaseDirectory, "Resources"));
            Application.Context = new Application();
            Do(() => Application.Context.StartActivity(new Intent(Application.Context, Launcher(_app))));
            Print();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (words[0] == "quit")
                    return;
                Do(() => Execute(words));
                Print();
            }
        }

        /// <summary>Runs the work on the UI thread and waits until the app is idle; a crash is shown.</summary>
        private void Do(Action action)
        {
            Looper.MainLooper.Post(action);
            try
            {
                Looper.MainLooper.Pump();
            }
            catch (Exception e)
            {
                _out.WriteLine("! " + e);
                Do(() => { });
            }
        }

        private void Execute(string[] words)
        {
            string Arg(int i) => words.Length > i ? words[i] : throw new ArgumentException("usage: tap ID [N] | type ID TEXT | check ID | item ID N | back | gps LAT LON | wait MS | network on|off | screen | quit");
            switch (words[0])
            {
                case "tap":
                case "check":
                    // a text of several words (a dialog button) is taken whole
                    var n = 0;
                    var name = words.Length > 2 && !int.TryParse(words[2], out n) ? words[1] + " " + words[2] : Arg(1);
                    if (words[0] == "tap" && name == "home" && Find("home", 0) == null)
                        Activity.Top?.OnOptionsItemSelected(new HomeItem());
                    else if (Enabled(Find(name, n)) is View view)
                        view.PerformClick();
                    break;
                case "type":
                    var field = Enabled(Find(Arg(1), 0));
                    if (field is DatePicker picker)
                    {
                        var date = DateTime.Parse(Arg(2), System.Globalization.CultureInfo.InvariantCulture);
                        (picker.Year, picker.Month, picker.DayOfMonth) = (date.Year, date.Month - 1, date.Day);
                    }
                    else if (field != null)
                    {
                        field.RequestFocus();
                        ((TextView)field).Text = words.Length > 2 ? words[2] : "";
                    }
                    break;
                case "item":
                    var list = (ListView)Enabled(Find(Arg(1), 0));
                    if (list != null && int.Parse(Arg(2)) < list.ChildCount)
                        list.PerformItemClick(int.Parse(Arg(2)));
                    else
                        _out.WriteLine("(no item " + Arg(2) + ")");
                    break;
                case "back":
                    var top = Dialogs().LastOrDefault();
                    if (top == null)
                        Activity.Top?.OnBackPressed();
                    else if (top.Cancelable)
                        top.Dismiss();
                    break;
                case "leave":
                    Activity.LeaveAndReturn();
                    break;
                case "gps":
                    LocationManager.Instance.ReportFix(double.Parse(Arg(1), System.Globalization.CultureInfo.InvariantCulture),
                        double.Parse(Arg(2), System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "wait":
                    // time passes on the device (timed dialogs close, timers fire)
                    System.Threading.Thread.Sleep(int.Parse(Arg(1)));
                    break;
                case "network":
                    Android.Net.ConnectivityManager.Instance.Connected = Arg(1) == "on";
                    break;
                case "screen":
                    break;
                default:
                    _out.WriteLine("? " + words[0]);
                    break;
            }
        }

        private View Enabled(View view)
        {
            if (view != null && !view.Enabled)
                _out.WriteLine("(disabled)");
            return view?.Enabled == true ? view : null;
        }

        /// <summary>The N-th shown view with that id name (or text), dialogs first.</summary>
        private View Find(string name, int index)
        {
            // ID[N] picks the N-th too, where N can't follow (type ID[N] TEXT)
            var at = System.Text.RegularExpressions.Regex.Match(name, @"^(.+)\[(\d+)\]$");
            if (at.Success)
                (name, index) = (at.Groups[1].Value, int.Parse(at.Groups[2].Value));
            var found = Roots().SelectMany(r => Shown(r.Item2))
                .Where(v => IdName(v) == name || (v is TextView t && t.Text == name)).ElementAtOrDefault(index);
            if (found == null && name != "home")
                _out.WriteLine("(no view " + name + ")");
            return found;
        }

        private static System.Collections.Generic.IEnumerable<(string, View)> Roots()
        {
            foreach (var dialog in Dialogs().Reverse())
                yield return ("dialog " + dialog.Title, dialog.ContentView);
            var top = Activity.Top;
            if (top != null)
                yield return (top.GetType().Name + " " + top.Title, top.ContentView);
        }

        private static System.Collections.Generic.IEnumerable<View> Shown(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            if (view is ViewGroup group)
                foreach (var child in group.Children.ToList().SelectMany(Shown))
                    yield return child;
        }

        /// <summary>The dialogs over the top activity.</summary>
        private static System.Collections.Generic.IEnumerable<Dialog> Dialogs()
            => Dialog.Showing.Where(d => !(d.Context is Activity owner) || owner == Activity.Top);

        private static string IdName(View view) => Resources.NameOf(view.Id)?.Substring(3);

        private void Print()
        {
            foreach (var (title, root) in Roots().Reverse())
            {
                _out.WriteLine("== " + title);
                Print(root, 1);
            }
            lock (Toast.Shown)
            {
                foreach (var toast in Toast.Shown)
                    _out.WriteLine("toast: " + toast);
                Toast.Shown.Clear();
            }
            lock (Intent.Viewed)
            {
                foreach (var page in Intent.Viewed)
                    _out.WriteLine("view: " + page);
                Intent.Viewed.Clear();
            }
            _out.WriteLine(".");
            _out.Flush();
        }

        private void Print(View view, int depth)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                return;
            var text = view is TextView t ? t.Text : view is Android.Support.V7.Widget.Toolbar bar ? bar.Title
                : view is Android.Webkit.WebView web ? web.Data : null;
            if (IdName(view) != null || text != null || view is TextView)
            {
                var state = (view is CompoundButton c && c.Checked) || (view is CheckedTextView ct && ct.Checked) ? " [checked]" : "";
                state += view.Enabled ? "" : " [disabled]";
                state += view is TextView h && !string.IsNullOrEmpty(h.Hint) ? " hint=\"" + h.Hint + "\"" : "";
                _out.WriteLine(new string(' ', depth * 2) + (IdName(view) ?? "-") + " " + view.GetType().Name
                               + (text == null ? "" : " \"" + text.Replace("\n", "\\n") + "\"") + state);
                depth++;
            }
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                {
                    if (view is ListView list && list.IsItemChecked(i))
                        _out.WriteLine(new string(' ', depth * 2) + "(item " + i + " checked)");
                    Print(group.GetChildAt(i), depth);
                }
        }

        private class HomeItem : IMenuItem
        {
            public int ItemId => Android.Resource.Id.Home;
        }
    }
}
