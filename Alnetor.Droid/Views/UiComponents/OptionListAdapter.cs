/*
 * Feeds a list of KeyValue options to a ListView, showing each Value in an OptionListCell row and
 * hiding the bottom border on the last one.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Alnetor.Droid.Views.UiComponents
{
    public class OptionListAdapter : BaseAdapter<object>
    {
        private readonly List<KeyValue> _options;
        private readonly Context _context;

        public OptionListAdapter(List<KeyValue> options, Context context)
        {
            _options = options;
            _context = context;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// A new row is inflated on every call without reusing convertView; with three options,
        /// only position 2 loses its border.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = LayoutInflater.FromContext(_context).Inflate(Resource.Layout.OptionListCell, parent, false);
            TextView lblValue = view.FindViewById<TextView>(Resource.Id.lblValue);
            View borderBottomOptionList = view.FindViewById(Resource.Id.borderBottomOptionList);
            KeyValue option = _options[position];
            lblValue.Text = option.Value;

            if(position == _options.Count-1)
                borderBottomOptionList.Visibility = ViewStates.Gone;

            return view;
        }

        public override int Count
        {
            get { return _options.Count; }
        }

        /// <summary>
        /// Returns the KeyValue itself, typed as object.
        /// </summary>
        public override object this[int position]
        {
            get { return _options[position]; }
        }
    }
}
