/*
 * Dialog fragment that shows messages passed in its arguments and picks its layout from how many
 * there are. OnCreate reads the title, the message array and the check-mark flag from the
 * arguments and removes the title bar; OnCreateView uses a two-message layout with the title when
 * more than one message is given, and otherwise a single-message layout with an optional
 * check-mark image. OnResume sizes the window to full width and a fixed height from a dimension
 * resource.
 */
using System;
using System.Linq;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V4.App;

namespace Alnetor.Droid.Views.UiComponents
{
    /// <summary>
    /// Alnetor implementation of AutoDismissing Alert Dialog.
    /// </summary>
    public class AutoDismissingAlertDialog : DialogFragment
    {
        #region Fields
        public static string Tag = "AutoDismissingAlertDialogTag";

        public const string TitleKey = "Title";
        public const string Messageskey = "MessagesKey";
        public const string  ShowCheckMarkTag = "ShowCheckMarkTag";
            
        public bool ShowCheckMark { get; set; }
        public string Title { get; private set; }
        public string[] Messages { get; private set; }

        TextView _tvTitle;
        TextView _tvMessage;
        TextView _tvKey1Value;
        TextView _tvKey2Value;
        ImageView _imageView;
        #endregion

        #region Designer code logic

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // OnCreateView indexes Messages, so the arguments must supply a non-null array with at
            // least one element.
            if (Arguments != null)
            {
                Title = Arguments.GetString(TitleKey); 
                Messages = Arguments.GetStringArray(Messageskey);
                // GetBoolean returns false when the key is absent, so the check mark is hidden
                // unless it is asked for.
                ShowCheckMark = Arguments.GetBoolean(ShowCheckMarkTag);
            }
            SetStyle(DialogFragment.StyleNoTitle, 0);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = null;
            // With more than one message, only the first two are shown: three messages put the
            // first two in the two value fields and leave out the third.
            if (Messages.Count() > 1)
            {
                view = inflater.Inflate(Resource.Layout.fragment_two_message_dialog, container, false);
                _tvTitle = view.FindViewById<TextView>(Resource.Id.tv_title);
                _tvKey1Value = view.FindViewById<TextView>(Resource.Id.tvKey1Value);
                _tvKey2Value = view.FindViewById<TextView>(Resource.Id.tvKey2Value);

                _tvTitle.Text = Title;
                _tvKey1Value.Text = Messages[0];
                _tvKey2Value.Text = Messages[1];
            }
            else
            {
                // The single-message layout does not show Title.
                view = inflater.Inflate(Resource.Layout.fragment_single_message_dialog, container, false);
                _tvMessage = view.FindViewById<TextView>(Resource.Id.tv_message);
                _imageView = view.FindViewById<ImageView>(Resource.Id.image_view);

                _tvMessage.Text = Messages[0];
                if(!ShowCheckMark)
                    _imageView.Visibility = ViewStates.Gone;
            }

            return view;
        }


        public override void OnResume()
        {
			// Sets the window size before base.OnResume: full width and a fixed pixel height.
			int height = Resources.GetDimensionPixelSize(Resource.Dimension.fragment_alert_dialog_height);
            int width = ViewGroup.LayoutParams.MatchParent;
            Dialog.Window.SetLayout(width, height);
            base.OnResume();
        }

        #endregion 
    }
}
