/*
 * MvvmCross list adapter that makes each trainer name clickable and reports the tapped name.
 * GetView lets the base class inflate and bind the row, then registers the adapter as the click
 * listener on the name TextView. OnClick raises SelectedTrainerName with that view's current text.
 */
using System;
using System.Collections.Generic;

using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;

namespace Alnetor.Droid.Views.SavingsGroups.AddGroup
{
    public class GroupTrainerAdapter : MvxAdapter, View.IOnClickListener
    {
        Dictionary<int, string> _trainers;

        public event EventHandler<SelectedTrainerNameEvent> SelectedTrainerName;

        public GroupTrainerAdapter(Android.Content.Context context)
            : base(context)
        {
        }

        public GroupTrainerAdapter(Android.Content.Context context, IMvxAndroidBindingContext bindingContext)
            : base(context, bindingContext)
        {
        }

        /// <summary>
        /// Constructor used by Xamarin.Android to create a managed wrapper around an existing Java
        /// object.
        /// </summary>
        public GroupTrainerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private Android.App.Activity parentActivity;

        protected override View GetView(int position, View convertView, ViewGroup parent, int templateId)
        {
            View view = base.GetView(position, convertView, parent, templateId);

            // If the base class produced no view, null is passed straight through.
            if (view == null)
                return null;


            var trainerNameView = view.FindViewById<TextView>(Resource.Id.tvtrainername);
            trainerNameView.Tag = trainerNameView.Text;

            // The single adapter instance listens to every row; OnClick tells the rows apart by
            // the view it receives.
            trainerNameView.SetOnClickListener(this);

            return view;
        }

        public void OnClick(View v)
        {
            var text = v as TextView;
            // When nobody subscribes, the null-conditional call makes the click a no-op.
            if (text != null)
                SelectedTrainerName?.Invoke(this, new SelectedTrainerNameEvent(text.Text));
        }
    }


    /// <summary>
    /// Carries the tapped trainer's name from GroupTrainerAdapter to its subscribers.
    /// </summary>
    public class SelectedTrainerNameEvent : EventArgs
    {
        public SelectedTrainerNameEvent(string trainerName)
        {
            TrainerName = trainerName;
        }



        public string TrainerName { get; private set; }
    }
}
