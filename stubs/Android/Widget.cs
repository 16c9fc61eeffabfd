// Stand-in for Android: Android.Widget. Text views keep their text and raise TextChanged when it
// changes, compound buttons their checked state (a radio group keeps one of its buttons checked),
// lists build one row view per adapter item and raise ItemClick when the device taps an item.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Imitates Android widgets. TextView raises TextChanged only when the text really changes. A
    /// CompoundButton toggles on PerformClick, and once checked it tells a RadioGroup parent, which
    /// unchecks its other buttons and reports the checked id. ListView rebuilds one child per
    /// adapter item whenever the adapter or empty view is set or the adapter signals a data change.
    /// </summary>
    public class TextView : View
    {
        private string _text;

        public string Text
        {
            get => _text;
            set
            {
                if (_text == value)
                    return;
                _text = value;
                TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(value));
            }
        }

        public string Hint { get; set; }
        public Android.Graphics.Color TextColor { get; private set; }

        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;

        public void SetTextColor(Android.Graphics.Color color) => TextColor = color;

        /// <summary>
        /// The drawables are ignored here, whereas Android draws them beside the text.
        /// </summary>
        public void SetCompoundDrawablesWithIntrinsicBounds(Android.Graphics.Drawables.Drawable left, Android.Graphics.Drawables.Drawable top,
            Android.Graphics.Drawables.Drawable right, Android.Graphics.Drawables.Drawable bottom)
        {
        }
    }

    public class EditText : TextView
    {
        /// <summary>
        /// The cursor is not moved here. Android's EditText moves it and throws
        /// IndexOutOfBoundsException for an index beyond the text.
        /// </summary>
        public void SetSelection(int index)
        {
        }

        public void SetSelection(int start, int stop)
        {
        }
    }

    public class Button : TextView
    {
    }

    public class ImageView : View
    {
    }

    public class ImageButton : ImageView
    {
    }

    public class CompoundButton : Button
    {
        private bool _checked;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                if (value)
                    (Parent as RadioGroup)?.ChildChecked(this);
            }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>A tap toggles the button, then runs the click handlers.</summary>
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        protected virtual void Toggle() => Checked = !Checked;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
    }

    public class Switch : CompoundButton
    {
    }

    public class RadioButton : CompoundButton
    {
        /// <summary>A tapped radio button only checks itself.</summary>
        protected override void Toggle() => Checked = true;
    }

    /// <summary>Does not toggle itself when tapped; the app flips Checked.</summary>
    public class CheckedTextView : TextView
    {
        public bool Checked { get; set; }
    }

    public class LinearLayout : ViewGroup
    {
        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class RelativeLayout : ViewGroup
    {
        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class FrameLayout : ViewGroup
    {
    }

    public class TableLayout : LinearLayout
    {
        public new class LayoutParams : LinearLayout.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    public class RadioGroup : LinearLayout
    {
        private static int _nextId = 1;

        public int CheckedRadioButtonId { get; private set; } = NoId;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public override void AddView(View child)
        {
            base.AddView(child);
            if (child is RadioButton button)
            {
                if (button.Id == NoId)
                    button.Id = _nextId++;
                if (button.Checked)
                    ChildChecked(button);
            }
        }

        /// <summary>Unchecks the other buttons and reports the checked one's id.</summary>
        internal void ChildChecked(CompoundButton button)
        {
            CheckedRadioButtonId = button.Id;
            foreach (var other in Children.OfType<CompoundButton>().Where(b => b != button))
                other.Checked = false;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(button.Id));
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }
    }

    public class DatePicker : FrameLayout
    {
        public int Year { get; set; } = DateTime.Today.Year;

        /// <summary>0-based, as on Android.</summary>
        public int Month { get; set; } = DateTime.Today.Month - 1;

        public int DayOfMonth { get; set; } = DateTime.Today.Day;
    }

    public class ProgressBar : View
    {
        public virtual int Progress { get; set; }
    }

    public class SeekBar : ProgressBar
    {
        private int _progress;

        public override int Progress
        {
            get => _progress;
            set
            {
                _progress = value;
                // Raises ProgressChanged on every set, even for the same value, and never clamps.
                // Android keeps progress within 0 to max and notifies only on a change.
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(value));
            }
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(int progress)
            {
                Progress = progress;
            }

            public int Progress { get; }
        }
    }

    public interface IListAdapter
    {
        int Count { get; }
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        protected BaseAdapter()
        {
        }

        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        internal event EventHandler DataSetChanged;

        public void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class AdapterView : ViewGroup
    {
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(View view, int position)
            {
                View = view;
                Position = position;
                // The position serves as the id here, while Android passes the adapter's GetItemId
                // for that position.
                Id = position;
            }

            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public class AbsListView : AdapterView
    {
    }

    /// <summary>Its children are the row views of all the adapter's items, rebuilt when the data changes.</summary>
    public class ListView : AbsListView
    {
        private IListAdapter _adapter;
        private View _emptyView;
        private readonly HashSet<int> _checkedItems = new HashSet<int>();

        public IListAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter is BaseAdapter old)
                    old.DataSetChanged -= OnDataSetChanged;
                _adapter = value;
                if (_adapter is BaseAdapter adapter)
                    adapter.DataSetChanged += OnDataSetChanged;
                Refresh();
            }
        }

        /// <summary>Shown in the list's place while the adapter has no items.</summary>
        public View EmptyView
        {
            get => _emptyView;
            set
            {
                _emptyView = value;
                Refresh();
            }
        }

        public event EventHandler<ItemClickEventArgs> ItemClick;

        public bool IsItemChecked(int position) => _checkedItems.Contains(position);

        public void SetItemChecked(int position, bool value)
        {
            if (value) _checkedItems.Add(position);
            else _checkedItems.Remove(position);
        }

        /// <summary>What tapping the row of an item does.</summary>
        public bool PerformItemClick(int position)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(GetChildAt(position), position));
            return ItemClick != null;
        }

        private void OnDataSetChanged(object sender, EventArgs e) => Refresh();

        private void Refresh()
        {
            RemoveAllViews();
            var count = _adapter?.Count ?? 0;
            // Builds a row for every item and never passes a convertView. Android creates only the
            // visible rows and recycles them.
            for (var i = 0; i < count; i++)
                AddView(_adapter.GetView(i, null, this));
            if (_emptyView == null)
                return;
            _emptyView.Visibility = count == 0 ? ViewStates.Visible : ViewStates.Gone;
            Visibility = count == 0 ? ViewStates.Gone : ViewStates.Visible;
        }
    }

    public enum ToastLength
    {
        Short,
        Long
    }

    /// <summary>The device shows the toasts made since its last screen.</summary>
    public class Toast : Java.Lang.Object
    {
        public static List<string> Shown { get; } = new List<string>();
        private string _text;

        /// <summary>
        /// The duration is ignored, and Show only records the text in Shown instead of displaying
        /// it.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };

        public void Show()
        {
            lock (Shown) Shown.Add(_text);
        }
    }
}
