// Stand-in for Android: Android.Views. Views keep their state and children and raise their events
// when the device taps them (PerformClick); the layout inflater builds view trees from the app's
// layout XML files, stamping each view with its resource id.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Widget;

namespace Android.Views
{
    /// <summary>
    /// Imitates Android views. PerformClick raises the click handlers, and a single static field
    /// holds the focused view for all views. ViewGroup keeps its children and gives each one layout
    /// parameters of the group's kind. LayoutInflater loads a layout XML file and maps each element
    /// name to a view type. It applies a fixed set of attributes, builds the children recursively
    /// and passes every MvxBind text to the caller once the tree is complete.
    /// </summary>
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [Flags]
    public enum SoftInput
    {
        StateUnchanged = 1,
        StateHidden = 2
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        /// <summary>
        /// One focused view for the whole process, whereas on Android each window keeps its own
        /// focus.
        /// </summary>
        private static View _focused;
        private IOnClickListener _clickListener;

        public View()
        {
        }

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; internal set; }
        public int Id { get; set; } = NoId;
        public Java.Lang.Object Tag { get; set; }
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public string ContentDescription { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public ViewGroup Parent { get; internal set; }
        public int BackgroundResource { get; private set; }
        public bool HasFocus => _focused == this;

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public void SetOnClickListener(IOnClickListener listener) => _clickListener = listener;

        /// <summary>What a tap does: the click handlers run.</summary>
        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            _clickListener?.OnClick(this);
            return Click != null || _clickListener != null;
        }

        public View FindViewById(int id) => id == NoId ? null : Find(v => v.Id == id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View Find(Func<View, bool> match) => match(this) ? this : null;

        public void SetBackgroundResource(int resid) => BackgroundResource = resid;

        /// <summary>
        /// Padding is discarded here, while Android stores it and reports it through getPaddingLeft
        /// and the like.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public bool RequestFocus()
        {
            if (_focused != this)
            {
                _focused?.ClearFocus();
                _focused = this;
                FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            }
            return true;
        }

        public void ClearFocus()
        {
            if (_focused != this)
                return;
            _focused = null;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public int ChildCount => _children.Count;
        public IReadOnlyList<View> Children => _children;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public virtual void AddView(View child)
        {
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent.");
            child.Parent = this;
            child.LayoutParameters = child.LayoutParameters ?? GenerateLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            _children.Add(child);
        }

        public void RemoveView(View child)
        {
            if (_children.Remove(child))
                child.Parent = null;
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children)
                child.Parent = null;
            _children.Clear();
        }

        internal override View Find(Func<View, bool> match)
            => base.Find(match) ?? _children.Select(c => c.Find(match)).FirstOrDefault(v => v != null);

        /// <summary>The layout parameters a child of this kind of group gets.</summary>
        internal virtual LayoutParams GenerateLayoutParams(int width, int height) => new MarginLayoutParams(width, height);

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            /// <summary>
            /// Margins are discarded here. Android stores them in the leftMargin, topMargin and
            /// other margin fields.
            /// </summary>
            public void SetMargins(int left, int top, int right, int bottom)
            {
            }
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }
    }

    public class Window : Java.Lang.Object
    {
        public void SetLayout(int width, int height)
        {
        }

        /// <summary>
        /// Always true here. Android returns whether the feature is supported and throws once
        /// content has been added to the window.
        /// </summary>
        public bool RequestFeature(WindowFeatures featureId) => true;
    }

    /// <summary>A view an item template is given to by the layout ("MvxItemTemplate").</summary>
    internal interface ITemplatedView
    {
        int ItemTemplateId { get; set; }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly string[] Packages = { "Android.Widget.", "Android.Views.", "Android.Webkit.", "MvvmCross.Binding.Droid.Views." };
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();
        private readonly Context _context;

        private LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflate(resource, root, attachToRoot, null);

        /// <summary>
        /// With a root the new view gets the root's kind of layout parameters; attached, the root is
        /// returned. bind receives each view's "MvxBind" text once the whole tree is built.
        /// </summary>
        internal View Inflate(int resource, ViewGroup root, bool attachToRoot, Action<View, string> bind)
        {
            var bindings = new List<(View, string)>();
            var view = Build(XDocument.Load(Resources.LayoutFile(resource)).Root, root, bindings);
            foreach (var (target, text) in bindings)
                bind?.Invoke(target, text);
            if (root == null || !attachToRoot)
                return view;
            root.AddView(view);
            return root;
        }

        private View Build(XElement element, ViewGroup parent, List<(View, string)> bindings)
        {
            var view = (View)Activator.CreateInstance(ViewType(element.Name.LocalName));
            view.Context = _context;
            int width = ViewGroup.LayoutParams.WrapContent, height = ViewGroup.LayoutParams.WrapContent;
            foreach (var attribute in element.Attributes())
            {
                var value = attribute.Value;
                switch (attribute.Name.LocalName)
                {
                    case "id": view.Id = Resources.IdOf(value); break;
                    case "text" when view is TextView text: text.Text = Resources.Resolve(value); break;
                    case "hint" when view is TextView text: text.Hint = Resources.Resolve(value); break;
                    case "checked" when view is CompoundButton button: button.Checked = bool.Parse(value); break;
                    case "visibility": view.Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), value, true); break;
                    case "enabled": view.Enabled = bool.Parse(value); break;
                    case "clickable": view.Clickable = bool.Parse(value); break;
                    case "layout_width": width = Size(value); break;
                    case "layout_height": height = Size(value); break;
                    case "MvxItemTemplate" when view is ITemplatedView templated: templated.ItemTemplateId = Resources.IdOf(value); break;
                    case "MvxBind": bindings.Add((view, value)); break;
                }
            }
            if (parent != null)
                view.LayoutParameters = parent.GenerateLayoutParams(width, height);
            if (view is ViewGroup group)
                foreach (var child in element.Elements())
                    group.AddView(Build(child, group, bindings));
            return view;
        }

        private static int Size(string value)
        {
            switch (value)
            {
                case "match_parent":
                case "fill_parent": return ViewGroup.LayoutParams.MatchParent;
                case "wrap_content": return ViewGroup.LayoutParams.WrapContent;
                // Keeps only the leading digits and dots and never converts units, so "16dp" and
                // "16sp" both give 16, whereas Android scales dp and sp by the screen density.
                default: return (int)double.Parse(new string(value.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray()), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>"TextView" is looked for in the Android packages; a full name ("android.support.v7.widget.Toolbar") in any loaded assembly.</summary>
        private static Type ViewType(string name)
        {
            lock (Types)
            {
                if (Types.TryGetValue(name, out var type))
                    return type;
                type = name.Contains('.')
                    ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name, false, true)).FirstOrDefault(t => t != null)
                    : Packages.Select(p => typeof(View).Assembly.GetType(p + name)).FirstOrDefault(t => t != null);
                return Types[name] = type ?? throw new InvalidOperationException("Layout element <" + name + "> is not a known view");
            }
        }
    }
}
