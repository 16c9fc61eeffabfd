/*
 * Shows a cancelable list of KeyValue options, with the title and a JSON-serialized option list
 * read from Arguments under TitleBundleKey and OptionsBundleKey. Tapping an option dismisses the
 * dialog and passes the chosen KeyValue to an IOptionSelected listener. The listener is the
 * attached context when that context implements the interface; otherwise it is the target
 * fragment, looked up at click time.
 */
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;
using Newtonsoft.Json;
using Android.Widget;
using Android.App;
using Android.Content;
using MvvmCross.Binding;

namespace Alnetor.Droid.Views.UiComponents
{
    public class OptionListDialogFragment : MvxDialogFragment
    {
        List<KeyValue> _options;
        private IOptionSelected _optionSelected;
        public const string TitleBundleKey = "TitleBundleKey";
        public const string OptionsBundleKey = "OptionsBundleKey";
        public const string FragmentTag = "OptionListDialogFragmentTag";

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,Bundle savedState)
        {
            base.OnCreateView(inflater, container, savedState);
           
            var view = this.BindingInflate(Resource.Layout.OptionListDialogFragment, container, false);
            TextView lblTitle = view.FindViewById<TextView>(Resource.Id.lblTitle);
            lblTitle.Text = Arguments.GetString(TitleBundleKey);

            var lvOptions = view.FindViewById<ListView>(Resource.Id.lvOptions);
            // The options string must be a JSON array of objects with Key and Value, such as
            // [{"Key":1,"Value":"Yes"}].
            _options = JsonConvert.DeserializeObject<List<KeyValue>>(Arguments.GetString(OptionsBundleKey));

            OptionListAdapter adapter = new OptionListAdapter(_options, Activity);
            lvOptions.Adapter = adapter;

            lvOptions.ItemClick += OptionsOnItemClick;

            Cancelable = true;

            return view;
        }

        private void OptionsOnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Dismiss();
            var selectedOption = _options[e.Position];

            // Either the host context or the target fragment has to implement IOptionSelected for
            // the selection to be delivered.
            if (_optionSelected == null)
                _optionSelected = (IOptionSelected) TargetFragment;

            _optionSelected.OptionSelected(selectedOption);
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            Dialog dialog = base.OnCreateDialog(savedState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
       
            return dialog;

        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            // When the context does not implement the interface, as yields null, leaving the
            // target-fragment fallback for the click handler.
            _optionSelected = context as IOptionSelected;
        }

        /// <summary>
        /// Callback that receives the KeyValue the user tapped.
        /// </summary>
        public interface IOptionSelected
        {
            void OptionSelected(KeyValue selectedOption);
        }
    }
}
