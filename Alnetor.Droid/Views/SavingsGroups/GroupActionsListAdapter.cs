/*
 * Feeds a list of arbitrary objects to a ListView, showing each item's ToString in an
 * OptionListCell row. The field keeps the caller's list itself, so Count and the indexer reflect
 * any later changes made to it.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Alnetor.Droid.Views.SavingsGroups
{
    public class GroupActionsListAdapter : BaseAdapter<object>
    {
        private readonly List<Object> _items;
        private readonly Context _context;

        public GroupActionsListAdapter(List<Object> items, Context context)
        {
            _items = items;
            _context = context;
        }

        /// <summary>
        /// An item's id is simply its position.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// A fresh row is inflated on every call and convertView is not reused. The bottom border
        /// is hidden only on the last row; with four items, that is position 3.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = LayoutInflater.FromContext(_context).Inflate(Resource.Layout.OptionListCell, parent, false);
            TextView lblValue = view.FindViewById<TextView>(Resource.Id.lblValue);
            View borderBottomOptionList = view.FindViewById(Resource.Id.borderBottomOptionList);
            Object item = _items[position];
            lblValue.Text = item.ToString();

            if (position == _items.Count - 1)
                borderBottomOptionList.Visibility = ViewStates.Gone;

            return view;
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override object this[int position]
        {
            get { return _items[position]; }
        }
    }
}
