// Stand-in for Android: Android.App. Activities live on one stack and go through their life cycle
// (create, resume, pause, save state, finish and back) as Android drives it; dialogs show and
// dismiss; fragments (platform and support) are attached, given their views in their containers
// or dialogs, resumed and paused with their activity, and found again by tag.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public Type ParentActivity { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; set; }
    }

    public class Activity : Context
    {
        private static readonly List<Activity> Stack = new List<Activity>();
        private FragmentHost _fragments;

        /// <summary>The activities not yet destroyed, bottom first.</summary>
        public static IReadOnlyList<Activity> Activities
        {
            get { lock (Stack) return Stack.ToList(); }
        }

        public static Activity Top => Activities.LastOrDefault(a => !a.IsFinishing);

        public Intent Intent { get; private set; }
        public string Title { get; set; }
        public View ContentView { get; private set; }
        public bool IsFinishing { get; private set; }
        public bool IsResumed { get; private set; }
        public Window Window { get; } = new Window();
        /// <summary>
        /// A new FragmentManager is made on each access, over the same FragmentHost, where Android
        /// returns one instance per activity.
        /// </summary>
        public FragmentManager FragmentManager => new FragmentManager(Fragments);
        internal FragmentHost Fragments => _fragments ?? (_fragments = new FragmentHost(this));

        /// <summary>
        /// Starts the activity an intent names, on the UI thread after the current work, as Android
        /// does: the current one pauses and saves its state, the new one is created and resumed.
        /// </summary>
        internal static void Launch(Intent intent)
        {
            // An intent without a component starts nothing in this stub: if it has data, its URI
            // is only recorded in Intent.Viewed. Android would resolve the intent and open a
            // matching activity, or throw ActivityNotFoundException.
            if (intent.Component == null)
            {
                // a system screen (settings) or a page to view: the device has none, and shows what it was asked to view
                if (intent.Data != null)
                    lock (Intent.Viewed) Intent.Viewed.Add(intent.Data.ToString());
                return;
            }
            Looper.MainLooper.Post(() =>
            {
                var current = Top;
                if (current?.IsResumed == true)
                    current.Pause();
                var activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                lock (Stack) Stack.Add(activity);
                activity.OnCreate(null);
                activity.Fragments.ExecutePending();
                if (!activity.IsFinishing)
                    activity.Resume();
                if (current == null || current.IsFinishing)
                    return;
                current.OnSaveInstanceState(new Bundle());
                if (current.GetType().GetCustomAttributes(typeof(ActivityAttribute), false).OfType<ActivityAttribute>().Any(a => a.NoHistory))
                    current.Finish();
            });
        }

        private void Resume()
        {
            IsResumed = true;
            OnResume();
            Fragments.Resume();
        }

        private void Pause()
        {
            IsResumed = false;
            OnPause();
            Fragments.Pause();
        }

        /// <summary>The user leaves the app and comes back to it: the top activity pauses, saves its state and resumes.</summary>
        public static void LeaveAndReturn()
        {
            var top = Top;
            if (top?.IsResumed != true)
                return;
            // Android also calls onStop and onStart around this; this stub has no such callbacks
            // and runs only pause, save state and resume.
            top.Pause();
            top.OnSaveInstanceState(new Bundle());
            top.Resume();
        }

        private static void ResumeTop()
        {
            var top = Top;
            if (top != null && !top.IsResumed)
                top.Resume();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        /// <summary>
        /// Each fragment gets its own new Bundle, which is then dropped, so nothing reaches
        /// outState; Android stores the fragments' state in it.
        /// </summary>
        protected virtual void OnSaveInstanceState(Bundle outState) => Fragments.SaveState(outState);

        /// <summary>
        /// Back always finishes here; Android's default first pops the fragment back stack when it
        /// has entries.
        /// </summary>
        public virtual void OnBackPressed() => Finish();

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        /// <summary>The device grants what is asked for.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
            => Looper.MainLooper.Post(() => OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray()));

        public override void StartActivity(Intent intent) => Launch(intent);

        /// <summary>Closes the activity after the current work; the one below resumes unless another starts.</summary>
        public void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            Looper.MainLooper.Post(() =>
            {
                if (IsResumed)
                    Pause();
                Fragments.DismissDialogs();
                // The activity leaves the stack with no destroy callback, where Android would call
                // onStop and onDestroy.
                lock (Stack) Stack.Remove(this);
                Looper.MainLooper.Post(ResumeTop);
            });
        }

        public virtual void SetContentView(int layoutResId) => SetContentView(LayoutInflater.FromContext(this).Inflate(layoutResId, null));

        public void SetContentView(View view) => ContentView = view;

        public View FindViewById(int id) => ContentView?.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                Looper.MainLooper.Post(action);
        }
    }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private static readonly List<Dialog> Shown = new List<Dialog>();
        private bool _open;

        public Dialog(Context context)
        {
            Context = context;
        }

        /// <summary>The dialogs on screen, oldest first.</summary>
        public static IReadOnlyList<Dialog> Showing
        {
            get { lock (Shown) return Shown.ToList(); }
        }

        public Context Context { get; }
        public Window Window { get; } = new Window();
        public string Title { get; private set; }
        public virtual View ContentView { get; private set; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; set; } = true;
        internal event EventHandler Dismissed;

        public void SetTitle(int titleId) => Title = Context.GetString(titleId);

        public void SetTitle(string title) => Title = title;

        public void SetContentView(View view) => ContentView = view;

        public void Show()
        {
            _open = IsShowing = true;
            lock (Shown)
                if (!Shown.Contains(this))
                    Shown.Add(this);
        }

        public void Hide()
        {
            IsShowing = false;
            lock (Shown) Shown.Remove(this);
        }

        public void Dismiss()
        {
            var open = _open;
            _open = false;
            Hide();
            if (open)
                Dismissed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class AlertDialog : Dialog
    {
        private readonly List<(int Which, string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();

        protected AlertDialog(Context context) : base(context)
        {
        }

        public string Message { get; private set; }

        public void SetMessage(string message) => Message = message;

        /// <summary>The positive button.</summary>
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(-1, text, handler);

        public void SetButton(int whichButton, string text, EventHandler<DialogClickEventArgs> handler)
        {
            _buttons.RemoveAll(b => b.Which == whichButton);
            _buttons.Add((whichButton, text, handler));
        }

        /// <summary>Title, message and buttons; a tapped button runs its handler and closes the dialog.</summary>
        public override View ContentView
        {
            get
            {
                var layout = new LinearLayout();
                layout.AddView(new TextView { Text = Message });
                foreach (var (which, text, handler) in _buttons)
                {
                    var button = new Button { Text = text };
                    button.Click += (s, e) =>
                    {
                        handler?.Invoke(this, new DialogClickEventArgs(which));
                        Dismiss();
                    };
                    layout.AddView(button);
                }
                return layout;
            }
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Context _context;

            public Builder(Context context)
            {
                _context = context;
            }

            /// <summary>
            /// Create gives an empty dialog, since this Builder has no setters; Android's Builder
            /// applies its title, message and buttons in Create.
            /// </summary>
            public AlertDialog Create() => new AlertDialog(_context);
        }
    }

    /// <summary>What platform and support fragments share: the life cycle their manager drives.</summary>
    public abstract class FragmentCore : Java.Lang.Object
    {
        internal Activity Host;
        internal int ContainerId;
        internal string TagName;
        internal bool Resumed;
        internal Dialog DialogCore;
        // the manager of the last transaction that added it, which may not have run yet
        internal FragmentHost Manager;

        public Bundle Arguments { get; set; }
        public View View { get; internal set; }
        public bool IsAdded => Host != null && Host.Fragments.Contains(this);
        public Android.Content.Res.Resources Resources => Host.Resources;
        internal virtual bool ShowsDialog => false;

        internal virtual Dialog CreateDialog(Bundle savedInstanceState) => null;

        internal virtual void DialogDismissed()
        {
        }

        /// <summary>A dialog fragment's dismiss, as Android does it: the dialog closes, and the fragment is removed after what
        /// its manager still has pending, so one dismissed before its show has run does not stay.</summary>
        internal void DismissDialog()
        {
            DialogCore?.Dismiss();
            var manager = Manager;
            manager?.Commit(new Action[] { () => manager.Remove(this) });
        }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }

        public virtual void OnActivityCreated(Bundle savedInstanceState)
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public void StartActivity(Intent intent) => Host.StartActivity(intent);
    }

    /// <summary>An activity's fragments: which are added, in which container, under which tag.</summary>
    internal class FragmentHost
    {
        private readonly Activity _activity;
        private readonly List<FragmentCore> _added = new List<FragmentCore>();
        private readonly List<Action> _pending = new List<Action>();

        public FragmentHost(Activity activity)
        {
            _activity = activity;
        }

        public FragmentCore Find(string tag) => tag == null ? null : _added.LastOrDefault(f => f.TagName == tag);

        public bool Contains(FragmentCore fragment) => _added.Contains(fragment);

        public void Commit(IEnumerable<Action> operations)
        {
            lock (_pending) _pending.AddRange(operations);
            Looper.MainLooper.Post(ExecutePending);
        }

        public void ExecutePending()
        {
            List<Action> operations;
            lock (_pending)
            {
                operations = _pending.ToList();
                _pending.Clear();
            }
            foreach (var operation in operations)
                operation();
        }

        /// <summary>Replace removes the fragments in the same container first.</summary>
        public void Add(FragmentCore fragment, int containerId, string tag, bool replace)
        {
            if (replace)
                foreach (var old in _added.Where(f => f.ContainerId == containerId && f != fragment).ToList())
                    Remove(old);
            fragment.TagName = tag;
            if (_added.Contains(fragment))
                return;
            fragment.Host = _activity;
            fragment.ContainerId = containerId;
            _added.Add(fragment);
            fragment.OnAttach(_activity);
            fragment.OnCreate(null);
            var inflater = LayoutInflater.FromContext(_activity);
            ViewGroup container = null;
            if (fragment.ShowsDialog)
                fragment.DialogCore = fragment.CreateDialog(null);
            else
                container = _activity.FindViewById(containerId) as ViewGroup
                            ?? throw new InvalidOperationException("No view found for id " + Android.Content.Res.Resources.NameOf(containerId));
            var view = fragment.View = fragment.OnCreateView(inflater, container, null);
            if (view != null)
            {
                if (container != null)
                    container.AddView(view);
                else
                    fragment.DialogCore.SetContentView(view);
                fragment.OnViewCreated(view, null);
            }
            fragment.OnActivityCreated(null);
            if (fragment.DialogCore != null)
            {
                fragment.DialogCore.Dismissed += (s, e) => fragment.DialogDismissed();
                fragment.DialogCore.Show();
            }
            if (_activity.IsResumed)
                Resume(fragment);
        }

        public void Remove(FragmentCore fragment)
        {
            if (!_added.Remove(fragment))
                return;
            if (fragment.Resumed)
            {
                fragment.Resumed = false;
                fragment.OnPause();
            }
            fragment.DialogCore?.Dismiss();
            if (fragment.View?.Parent != null && fragment.DialogCore == null)
                fragment.View.Parent.RemoveView(fragment.View);
            // Removal here runs only OnPause and OnDestroyView; Android also calls onStop,
            // onDestroy and onDetach.
            fragment.OnDestroyView();
        }

        private static void Resume(FragmentCore fragment)
        {
            fragment.Resumed = true;
            fragment.OnResume();
        }

        public void Resume()
        {
            foreach (var fragment in _added.Where(f => !f.Resumed).ToList())
                Resume(fragment);
        }

        public void Pause()
        {
            foreach (var fragment in _added.Where(f => f.Resumed).ToList())
            {
                fragment.Resumed = false;
                fragment.OnPause();
            }
        }

        public void SaveState(Bundle outState)
        {
            foreach (var fragment in _added.ToList())
                fragment.OnSaveInstanceState(new Bundle());
        }

        public void DismissDialogs()
        {
            foreach (var fragment in _added.Where(f => f.DialogCore != null).ToList())
                Remove(fragment);
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentHost Host;

        internal FragmentManager(FragmentHost host)
        {
            Host = host;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(Host);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal readonly FragmentHost Host;
        internal readonly List<Action> Operations = new List<Action>();

        internal FragmentTransaction(FragmentHost host)
        {
            Host = host;
        }

        internal void Add(FragmentCore fragment, int containerId, string tag, bool replace)
        {
            fragment.Manager = Host;
            Operations.Add(() => Host.Add(fragment, containerId, tag, replace));
        }

        public int Commit()
        {
            Host.Commit(Operations);
            // Android returns the back stack entry id, or a negative number when the transaction
            // was not added to the back stack; this stub always returns 0.
            return 0;
        }
    }

    public class Fragment : FragmentCore
    {
        public Activity Activity => Host;
    }

    public class DialogFragment : Fragment
    {
        private bool _cancelable = true;

        public Dialog Dialog => DialogCore;

        public bool Cancelable
        {
            get => _cancelable;
            set
            {
                _cancelable = value;
                if (DialogCore != null)
                    DialogCore.Cancelable = value;
            }
        }
        internal override bool ShowsDialog => true;

        internal override Dialog CreateDialog(Bundle savedInstanceState)
        {
            var dialog = OnCreateDialog(savedInstanceState);
            dialog.Cancelable = Cancelable;
            return dialog;
        }

        internal override void DialogDismissed()
        {
            OnDismiss(DialogCore);
            Host.Fragments.Remove(this);
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public virtual void OnDismiss(IDialogInterface dialog)
        {
        }

        public int Show(FragmentTransaction transaction, string tag)
        {
            transaction.Add(this, 0, tag, false);
            return transaction.Commit();
        }

        public void Dismiss() => DismissDialog();
    }
}
