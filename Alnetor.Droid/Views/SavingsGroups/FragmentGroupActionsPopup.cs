/*
 * Shows a cancelable popup of actions for the savings group whose number is the first element of
 * the view model's SelectedGroupListItem, titled with that group's name and number. OnCreateView
 * builds the GroupAction list and hands it to GroupActionsListAdapter, and the click handler
 * indexes the same list by the tapped position. The chosen action is reported only by setting the
 * view model's SelectedMenuItem. On dismissal, the hosting activity or else the target fragment,
 * if either implements IChekableListListener, receives Checked(false).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V4;
using Alnetor.Core;
using Alnetor.Core.Enums;
using Alnetor.Core.ViewModels.SavingsGroups;

namespace Alnetor.Droid.Views.SavingsGroups
{
    public class FragmentGroupActionsPopup : MvxDialogFragment
    {
        List<Object> _items;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedState)
        {
            base.OnCreateView(inflater, container, savedState);

            var view = this.BindingInflate(Resource.Layout.OptionListDialogFragment, container, false);
            TextView lblTitle = view.FindViewById<TextView>(Resource.Id.lblTitle);
            var lvOptions = view.FindViewById<ListView>(Resource.Id.lvOptions);
            SavingsGroupListingViewModel vm = (SavingsGroupListingViewModel)ViewModel;

            Cancelable = true;

            // The first element is turned into text and parsed as an int, and First throws if no
            // group in SavingsGroups has that number; group "A" with number 7 gives the title "A -
            // 7".
            int grpNo = Int32.Parse(vm.SelectedGroupListItem[0].ToString());
            var grp = vm.SavingsGroups.First(a => a.GroupNo == grpNo);
            string title = string.Format("{0} - {1}", grp.GroupName, grp.GroupNo);
            lblTitle.Text = title;

            _items = new List<Object>
            {
                new GroupAction {Action = MenuItem.EditStaticData, ActionName = AppResources.ActionEditStaticData},
                new GroupAction {Action = MenuItem.StartSurvey, ActionName = AppResources.ActionAddDataset},
                new GroupAction {Action = MenuItem.ViewSavingsGroupDataset, ActionName = AppResources.ActionViewdataset},
                new GroupAction {Action = MenuItem.ViewPerformanceReport, ActionName = AppResources.ActionViewPaformaceReport}
            };

            // Only groups with a negative number get the delete action, appended as a fifth entry
            // after the four fixed ones.
            if (grp.GroupNo < 0)
            {
                _items.Add(new GroupAction { Action = MenuItem.DeleteGroup, ActionName = AppResources.ActionDeleteGroup });
            }

            GroupActionsListAdapter adapter = new GroupActionsListAdapter(_items, Activity);
            lvOptions.Adapter = adapter;

            lvOptions.ItemClick += GroupActionsListOnClick;

            return view;
        }

        /// <summary>
        /// The position maps straight into _items because the adapter shows that same list in the
        /// same order.
        /// </summary>
        private void GroupActionsListOnClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            Dismiss();
            var selected = (GroupAction)_items[e.Position];

            ((SavingsGroupListingViewModel)ViewModel).SelectedMenuItem = selected.Action;
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            Dialog dialog = base.OnCreateDialog(savedState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            return dialog;
        }

        public override void OnResume()
        {
            var displayHeight = Resources.GetDimensionPixelSize(Resource.Dimension.displayViewHeight);
            // The dialog width is set to match the parent and its height to wrap the list, and
            // this is reapplied on each resume.
            Dialog.Window.SetLayout(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            base.OnResume();
        } 

        public override void OnDismiss(IDialogInterface dialog)
        {
            base.OnDismiss(dialog);
            // The activity is checked first and the target fragment only as a fallback; if neither
            // implements the listener, nothing is notified.
            IChekableListListener l = Activity as IChekableListListener;

            if (l == null)
                l = TargetFragment as IChekableListListener;

            if (l == null)
                return;

            l.Checked(false);
        }

        /// <summary>
        /// Pairs a menu item with its label; ToString returns the label, which is the text the
        /// adapter puts in each row.
        /// </summary>
        public class GroupAction
        {
            public MenuItem Action { get; set; }
            public string ActionName { get; set; }

            public override string ToString()
            {
                return ActionName;
            }
        }
    }
}
