/*
 * Shows an AutoDismissingAlertDialog built from a title, messages and a check-mark flag, passed in
 * a Bundle under "Title", "MessagesKey" and "ShowCheckMarkTag". Five seconds later it dismisses
 * that dialog and runs the optional callback. The dialog is not cancelable, so the timer is what
 * closes it.
 */
using System;
using Android.OS;
using Android.Support.V4.App;

namespace Alnetor.Droid.Views.UiComponents
{
    // Message will be displayed for 5 seconds
    public class DismissableAlert
    {
        String _title;
        String[] _messages;
        FragmentActivity _context;
        AutoDismissingAlertDialog frag;
        Action _action;
        private bool _showCheckMark;

        public DismissableAlert(FragmentActivity context, String title, String[] messages, bool showCheckMark, Action action = null)
        {
            _context = context;
            _action = action;
            _title = title;
            _messages = messages;
            _showCheckMark = showCheckMark;
        }

        public void Show()
        {
            // A dialog already registered under the shared tag is removed and replaced by one
            // with the new arguments instead of adding a second one.
            var existingFragment = _context.SupportFragmentManager.FindFragmentByTag(AutoDismissingAlertDialog.Tag);
            FragmentTransaction transaction = _context.SupportFragmentManager.BeginTransaction();

            if (existingFragment != null)
                transaction.Remove(existingFragment);
            frag = new AutoDismissingAlertDialog();

            var bundle = new Bundle();
            bundle.PutString("Title", _title);
            bundle.PutStringArray("MessagesKey", _messages);
            bundle.PutBoolean("ShowCheckMarkTag", _showCheckMark);

            frag.Arguments = bundle;
            frag.Cancelable = false;
            frag.Show(transaction, AutoDismissingAlertDialog.Tag);

            //Dismiss after a delay
            Handler handler = new Handler();
            Java.Lang.Runnable runnable = new Java.Lang.Runnable(OnTimedEvent);
            handler.PostDelayed(runnable, 5000);
        }

        void OnTimedEvent()
        {
            if(frag != null)
            {
                // The dialog is dismissed only if it is still added, and DismissAllowingStateLoss
                // lets that happen even after the activity has saved its state. The callback runs
                // either way.
                if (frag.IsAdded)
                    frag.DismissAllowingStateLoss();

                if (_action != null)
                    _action();
            }
        }
    }
}
