/*
 * Dialog fragment that shows a progress message with an optional action button. OnCreate reads the
 * message, the button text and the button-visibility flag from the arguments; OnCreateView
 * inflates the layout, fills it from those values and wires the button so that a click raises
 * ButtonEventHandler. UpdateMessage changes the text after the view exists. OnAttach takes the
 * target fragment as an ICustomProgressDialogListner.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using System;
using Android.Content;
using Android.Runtime;

namespace Alnetor.Droid.Views.UiComponents
{
    public class CustomProgressDialog : DialogFragment
    {
        #region Fields
		
        public const string Tag = "CustomProgressDialogTAG";
			

        public const string MessageKey = "MessageBundleKey";
        public const string ShowButtonKey = "ShowButtonKey";
        public const string ButtonTextkey = "ButtonTextkey";

        /// <summary>
        /// Set in OnAttach by casting TargetFragment; the cast yields null with no target and
        /// throws when the target does not implement the interface.
        /// </summary>
        private ICustomProgressDialogListner _customProgressDialogListner;
        private string _message;
        private string _buttonText;
        private bool _showButton;
        private TextView _messageView;
        #endregion

        #region Events

        public event EventHandler ButtonEventHandler;

        #endregion

        #region DesignerView

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (Arguments != null)
            {
                _message = Arguments.GetString(MessageKey);
                _buttonText = Arguments.GetString(ButtonTextkey);
                _showButton = Arguments.GetBoolean(ShowButtonKey);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // A window feature has to be requested before content is added, so this happens before
            // the view is inflated and returned.
            Dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            View view = inflater.Inflate(Resource.Layout.fragment_progress_dialog, container, false);
            _messageView = view.FindViewById<TextView>(Resource.Id.tv_message);
        
            var _tvAction = view.FindViewById<TextView>(Resource.Id.tv_action);

            _tvAction.Text = _buttonText;
            _tvAction.Click += TvActionOnClick;

            // The button is hidden unless the arguments set ShowButtonKey to true; a missing key
            // reads as false.
            if (!_showButton)
                _tvAction.Visibility = ViewStates.Gone;

            // An empty or whitespace-only message leaves the layout's own text in place.
            if (!string.IsNullOrWhiteSpace(_message))
            {
                _messageView.Text = _message;
            }

            return view;
        }

        void TvActionOnClick(object sender, EventArgs eventArgs)
        {
            // With no subscribers nothing is raised.
            ButtonEventHandler?.Invoke(this, new EventArgs());
        }

        #endregion
        #region Methods

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);
            _customProgressDialogListner = (ICustomProgressDialogListner)TargetFragment;
        }

        public void UpdateMessage(string newMessage)
        {         
            // Before OnCreateView has run there is no view, so the new message is dropped and not
            // kept for later.
            if (_messageView != null)
            {
                _messageView.Text = newMessage;
            }
        }



        public override void OnSaveInstanceState(Bundle outState)
        {    
            base.OnSaveInstanceState(outState);
        }


        public interface ICustomProgressDialogListner
        {
            void SkipLocation();
        }

        #endregion
    }
}
