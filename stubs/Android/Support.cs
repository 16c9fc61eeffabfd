// Stand-in for Android: the support library (Android.Support.V4.App fragments, dialog fragments and
// their manager, V4.Content.ContextCompat, V7 AppCompatActivity, ActionBar and Toolbar).
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
    /// <summary>
    /// Imitates support-library fragments on top of FragmentCore and the Android.App fragment
    /// manager. A DialogFragment's Show adds it through a transaction and commits it, and when its
    /// dialog is dismissed, OnDismiss runs and the fragment is removed from the host's list.
    /// ActionBar reads and writes its Title through the Toolbar it wraps, and SetSupportActionBar
    /// creates that ActionBar.
    /// </summary>
    public class Fragment : FragmentCore
    {
        public FragmentActivity Activity => (FragmentActivity)Host;
        public FragmentManager FragmentManager => Host == null ? null : new FragmentManager(Host.Fragments);
        public Fragment TargetFragment { get; private set; }
        public int TargetRequestCode { get; private set; }

        public void SetTargetFragment(Fragment fragment, int requestCode)
        {
            TargetFragment = fragment;
            TargetRequestCode = requestCode;
        }
    }

    public class DialogFragment : Fragment
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;

        private bool _cancelable = true;

        public Android.App.Dialog Dialog => DialogCore;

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

        internal override Android.App.Dialog CreateDialog(Bundle savedInstanceState)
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

        /// <summary>
        /// Style and theme are ignored here. In the support library they shape the dialog that
        /// OnCreateDialog builds.
        /// </summary>
        public void SetStyle(int style, int theme)
        {
        }

        public virtual Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new Android.App.Dialog(Activity);

        public virtual void OnDismiss(IDialogInterface dialog)
        {
        }

        public int Show(FragmentTransaction transaction, string tag)
        {
            transaction.Add(this, 0, tag, false);
            return transaction.Commit();
        }

        public void Show(FragmentManager manager, string tag) => Show(manager.BeginTransaction(), tag);

        public void Dismiss() => DismissDialog();

        public void DismissAllowingStateLoss() => Dismiss();
    }

    public class FragmentActivity : Activity
    {
        public FragmentManager SupportFragmentManager => new FragmentManager(Fragments);
    }

    public class FragmentManager : Android.App.FragmentManager
    {
        internal FragmentManager(FragmentHost host) : base(host)
        {
        }

        public Fragment FindFragmentByTag(string tag) => Host.Find(tag) as Fragment;

        public new FragmentTransaction BeginTransaction() => new FragmentTransaction(Host);
    }

    public class FragmentTransaction : Android.App.FragmentTransaction
    {
        internal FragmentTransaction(FragmentHost host) : base(host)
        {
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            Add(fragment, containerViewId, tag, true);
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            Operations.Add(() => Host.Remove(fragment));
            return this;
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);

        /// <summary>
        /// Returns a new empty Drawable for any id, while the real ContextCompat loads the drawable
        /// resource.
        /// </summary>
        public static Android.Graphics.Drawables.Drawable GetDrawable(Context context, int id) => new Android.Graphics.Drawables.Drawable();

        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }
}

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        internal ActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            Toolbar = toolbar;
        }

        public Android.Support.V7.Widget.Toolbar Toolbar { get; }

        public string Title
        {
            get => Toolbar.Title;
            set => Toolbar.Title = value;
        }

        public bool DisplayHomeAsUp { get; private set; }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => DisplayHomeAsUp = showHomeAsUp;

        public void SetHomeAsUpIndicator(int resId)
        {
        }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) => SupportActionBar = toolbar == null ? null : new ActionBar(toolbar);
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public string Title { get; set; }
    }
}
