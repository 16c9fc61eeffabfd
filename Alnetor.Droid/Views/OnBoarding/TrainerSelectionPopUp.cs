/*
 * Shows a searchable list of the LoginViewModel's trainers as a fragment inside the login screen.
 * The view model's TextChanged value is bound onto this fragment, and every value it pushes puts
 * input focus back in the search box. Tapping a trainer stores that trainer's server id in the
 * view model's TrainerId. It then replaces the contents of main_content_frame with a
 * FragmentConfirmTrainer that shares the same view model.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platform;
using Alnetor.Core;
using Alnetor.Core.Services.OnBoarding;
using Alnetor.Core.Services.OnBoarding.Users;
using Alnetor.Core.ViewModels.OnBoarding;
using System;

namespace Alnetor.Droid.Views.OnBoarding
{


    public class TrainerSelectionPopUp : MvxFragment
    {
        private ListView _listView;
        private EditText _searchEditText;
        private TextView _titlebarTextView;
        private TextView _emptytTextView;
        private bool _textChanged;

        /// <summary>
        /// Each value pushed through the binding set below also calls RequestFocus on the search
        /// box, so the binding keeps focus in the search field.
        /// </summary>
        public bool TextChanged
        {
            get { return _textChanged; }
            set
            {
                _textChanged = value;
                _searchEditText.RequestFocus();
            }
        }
        private LoginViewModel LoginViewModel
        {
            get { return (LoginViewModel)ViewModel; }
        }
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.trainer_selection_pop_up, container, false);
            _listView = view.FindViewById<ListView>(Resource.Id.search_result_listview);
            _searchEditText = view.FindViewById<EditText>(Resource.Id.search_query_edit_text);
            _searchEditText.Hint = AppResources.Search;

            // This binding runs the TextChanged setter, so _searchEditText must already be
            // assigned before set.Apply.
            var set = this.CreateBindingSet<TrainerSelectionPopUp, LoginViewModel>();
            set.Bind(this).For(v => v.TextChanged).To(vm => vm.TextChanged);
            set.Apply();

            _titlebarTextView = view.FindViewById<TextView>(Resource.Id.title_bar_textview);
            _titlebarTextView.Text = AppResources.PleaseSelectFoProfile;

            _emptytTextView = view.FindViewById<TextView>(Resource.Id.empty_text_view);
            _emptytTextView.Text = AppResources.NoSearchResultsFound;
            // The list shows the "no results" text whenever its adapter has no items.
            _listView.EmptyView = _emptytTextView;
            _listView.ItemClick += ListViewOnItemClick;
            return view;
        }

        /// <summary>
        /// The caret is moved to the end, and then SetSelection(0) overrides that, so it finishes
        /// at the start. For example, with text "abc" the selection becomes 3..3, then 0.
        /// </summary>
        private void SearchEditTextOnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            int lenth = _searchEditText.Text.Length;
            _searchEditText.SetSelection(lenth, lenth);
            _searchEditText.RequestFocus();
            _searchEditText.SetSelection(0);
        }

        private void ListViewOnItemClick(object sender, AdapterView.ItemClickEventArgs itemClickEventArgs)
        {
            int position = itemClickEventArgs.Position;
            // The position indexes Trainers directly, which relies on the list showing trainers in
            // that collection's order.
            var trainer = LoginViewModel.Trainers[position];
            LoginViewModel.TrainerId = trainer.IdOnServer;
            // Replace removes the fragment currently in main_content_frame, including this one,
            // and tags the new fragment with LoginView.MainContentFragmentTag; Commit schedules
            // the change rather than running it at once.
            FragmentManager.BeginTransaction().Replace(Resource.Id.main_content_frame, new FragmentConfirmTrainer { ViewModel = ViewModel }, LoginView.MainContentFragmentTag).Commit();
        }
    }
}
