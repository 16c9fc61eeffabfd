// Stand-in for MvvmCross.Droid 5 (MvvmCross.Droid.*, MvvmCross.Binding.Droid.*): the Android setup
// that runs the app's Setup, the presenter ShowViewModel and Close reach (a view model's view is the
// activity whose view model type it is), activities and fragments with their view model and binding
// context, BindingInflate (a layout's "MvxBind" attributes), list adapters with item templates, the
// bindable radio group, and the Android target bindings of the binding engine.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Droid.Platform
{
    public abstract class MvxAndroidSetup
    {
        protected MvxAndroidSetup(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        protected Context ApplicationContext { get; }

        protected abstract IMvxApplication CreateApp();

        /// <summary>
        /// Registers the platform (view model loader, presenter, Android target bindings), creates and
        /// initializes the app, then runs the app's bootstrap actions and registers its converters.
        /// </summary>
        public virtual void Initialize()
        {
            Android.App.Application.Context = Android.App.Application.Context ?? ApplicationContext;
            Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            Mvx.RegisterSingleton<IMvxViewDispatcher>(new MvxAndroidViewPresenter(GetType().Assembly));
            MvxAndroidTargetBindings.Register();
            var app = CreateApp();
            Mvx.RegisterSingleton(app);
            app.Initialize();
            MvxBootstrapRunner.Run(GetType().Assembly);
            foreach (var assembly in new[] { GetType().Assembly, app.GetType().Assembly }.Distinct())
                MvxValueConverterRegistry.Fill(assembly);
        }
    }

    /// <summary>Starts the activity of a request's view model; Close finishes the activity showing it.</summary>
    internal class MvxAndroidViewPresenter : IMvxViewDispatcher
    {
        private readonly Assembly _views;

        public MvxAndroidViewPresenter(Assembly views)
        {
            _views = views;
        }

        /// <summary>
        /// The view is the first concrete type in the setup's assembly whose activity base names
        /// the request's view model, and the request object itself goes into the intent; MvvmCross
        /// looks views up in its views container and serializes the request into an intent extra.
        /// </summary>
        public bool ShowViewModel(MvxViewModelRequest request)
        {
            var view = _views.GetTypes().FirstOrDefault(t => !t.IsAbstract && ViewModelTypeOf(t) == request.ViewModelType)
                       ?? throw new InvalidOperationException("No activity shows " + request.ViewModelType.Name);
            Activity.Launch(new Intent(Android.App.Application.Context, view) { Extra = request });
            return true;
        }

        public bool Close(IMvxViewModel viewModel)
        {
            Looper.MainLooper.Post(() => Activity.Activities
                .OfType<MvvmCross.Droid.Support.V7.AppCompat.MvxAppCompatActivity>().LastOrDefault(a => a.ViewModel == viewModel)?.Finish());
            return true;
        }

        internal static Type ViewModelTypeOf(Type view)
        {
            for (var type = view; type != null; type = type.BaseType)
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(MvvmCross.Droid.Support.V7.AppCompat.MvxAppCompatActivity<>))
                    return type.GetGenericArguments()[0];
            return null;
        }
    }

    /// <summary>The members bindings reach on Android views.</summary>
    internal static class MvxAndroidTargetBindings
    {
        public static void Register()
        {
            MvxTargetBindingRegistry.RegisterDefaultName<TextView>("Text");
            MvxTargetBindingRegistry.RegisterDefaultName<CompoundButton>("Checked");
            MvxTargetBindingRegistry.RegisterDefaultName<MvxListView>("ItemsSource");
            MvxTargetBindingRegistry.Register<TextView>("Text", v => new Target<string>(v, s => v.Text = s, () => v.Text, nameof(v.TextChanged)));
            MvxTargetBindingRegistry.Register<CompoundButton>("Checked", v => new Target<bool>(v, b => v.Checked = b, () => v.Checked, nameof(v.CheckedChange)));
            MvxTargetBindingRegistry.Register<View>("Visible", v => new Target<bool>(v, b => v.Visibility = b ? ViewStates.Visible : ViewStates.Gone));
            MvxTargetBindingRegistry.Register<View>("Hidden", v => new Target<bool>(v, b => v.Visibility = b ? ViewStates.Gone : ViewStates.Visible));
            MvxTargetBindingRegistry.Register<View>("Visibility", v => new Target<object>(v,
                o => v.Visibility = o is bool b ? (b ? ViewStates.Visible : ViewStates.Gone) : o is ViewStates s ? s : ViewStates.Visible));
            MvxTargetBindingRegistry.Register<View>("Click", v => new ClickTarget(v));
            MvxTargetBindingRegistry.Register<ListView>("ItemClick", v => new ItemClickTarget(v));
        }

        private class Target<T> : MvxTargetBinding
        {
            private readonly Action<T> _set;
            private readonly IDisposable _subscription;

            public Target(object view, Action<T> set, Func<T> get = null, string changedEvent = null) : base(view)
            {
                _set = set;
                if (changedEvent != null)
                    _subscription = MvxTargetBindingRegistry.Subscribe(view, view.GetType().GetEvent(changedEvent), () => FireValueChanged(get()));
            }

            public override Type TargetType => typeof(T);

            public override void SetValue(object value) => _set((T)value);

            public override void Dispose() => _subscription?.Dispose();
        }

        /// <summary>A tap runs the command; the view is enabled as far as the command can execute.</summary>
        private class ClickTarget : MvxTargetBinding
        {
            private readonly View _view;
            private ICommand _command;

            public ClickTarget(View view) : base(view)
            {
                _view = view;
                _view.Click += OnClick;
            }

            private void OnClick(object sender, EventArgs e)
            {
                if (_command != null && _command.CanExecute(null))
                    _command.Execute(null);
            }

            private void OnCanExecuteChanged(object sender, EventArgs e) => _view.Enabled = _command.CanExecute(null);

            public override void SetValue(object value)
            {
                if (_command != null)
                    _command.CanExecuteChanged -= OnCanExecuteChanged;
                _command = value as ICommand;
                if (_command == null)
                    return;
                _command.CanExecuteChanged += OnCanExecuteChanged;
                OnCanExecuteChanged(null, null);
            }

            public override void Dispose()
            {
                _view.Click -= OnClick;
                if (_command != null)
                    _command.CanExecuteChanged -= OnCanExecuteChanged;
            }
        }

        /// <summary>Tapping an item runs the command with that item.</summary>
        private class ItemClickTarget : MvxTargetBinding
        {
            private readonly ListView _list;
            private ICommand _command;

            public ItemClickTarget(ListView list) : base(list)
            {
                _list = list;
                _list.ItemClick += OnItemClick;
            }

            private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
            {
                var item = (_list.Adapter as MvxAdapter)?.GetRawItem(e.Position);
                if (_command != null && _command.CanExecute(item))
                    _command.Execute(item);
            }

            public override void SetValue(object value) => _command = value as ICommand;

            public override void Dispose() => _list.ItemClick -= OnItemClick;
        }
    }
}

namespace MvvmCross.Binding.Droid.BindingContext
{
    public interface IMvxAndroidBindingContext : IMvxBindingContext
    {
    }

    public interface IMvxAndroidBindingContextOwner : IMvxBindingContextOwner
    {
    }

    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        public MvxAndroidBindingContext(object dataContext = null) : base(dataContext)
        {
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        /// <summary>Inflates the layout and binds the views' "MvxBind" attributes in the owner's binding context.</summary>
        public static View BindingInflate(this IMvxAndroidBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            var context = owner as Context ?? ((FragmentCore)owner).Host;
            return LayoutInflater.FromContext(context).Inflate(resourceId, viewGroup, attachToRoot, owner.BindingContext.AddBindings);
        }

        /// <summary>An item template's view, bound to the item.</summary>
        internal static View InflateItem(Context context, int templateId, object item, ViewGroup parent)
            => LayoutInflater.FromContext(context).Inflate(templateId, parent, false, new MvxAndroidBindingContext(item).AddBindings);
    }
}

namespace MvvmCross.Binding.Droid.Views
{
    public interface IMvxAdapter : IListAdapter
    {
        IEnumerable ItemsSource { get; set; }
        int ItemTemplateId { get; set; }
    }

    /// <summary>One row per item of ItemsSource, built from the item template and bound to the item.</summary>
    public class MvxAdapter : BaseAdapter, IMvxAdapter
    {
        private readonly Context _context;
        private IEnumerable _itemsSource;

        public MvxAdapter(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// The binding context argument is ignored, and each row gets a new context with its item
        /// as data context, whereas MvvmCross keeps the context given here for inflating rows.
        /// </summary>
        public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext) : this(context)
        {
        }

        protected MvxAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int ItemTemplateId { get; set; }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            // Each set resubscribes and refreshes, even for the same collection, while MvvmCross
            // skips setting the same source unless ReloadOnAllItemsSourceSets is on.
            set
            {
                if (_itemsSource is INotifyCollectionChanged old)
                    old.CollectionChanged -= OnCollectionChanged;
                _itemsSource = value;
                if (_itemsSource is INotifyCollectionChanged collection)
                    collection.CollectionChanged += OnCollectionChanged;
                NotifyDataSetChanged();
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Looper.MainLooper.IsCurrentThread)
                NotifyDataSetChanged();
            else
                Looper.MainLooper.Post(NotifyDataSetChanged);
        }

        public override int Count => _itemsSource?.Cast<object>().Count() ?? 0;

        public object GetRawItem(int position) => _itemsSource.Cast<object>().ElementAt(position);

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent, ItemTemplateId);

        /// <summary>Without a template the row is a text view showing the item.</summary>
        protected virtual View GetView(int position, View convertView, ViewGroup parent, int templateId)
        {
            var item = GetRawItem(position);
            return templateId == 0
                ? new TextView { Text = item?.ToString() }
                : MvvmCross.Binding.Droid.BindingContext.MvxBindingContextOwnerExtensions.InflateItem(_context ?? parent.Context, templateId, item, parent);
        }
    }

    public class MvxListView : ListView, ITemplatedView
    {
        /// <summary>
        /// The template id is not read from layout attributes here; MvvmCross's list view takes a
        /// context and attribute set and reads MvxItemTemplate from them.
        /// </summary>
        public MvxListView()
        {
            base.Adapter = new MvxAdapter(null);
        }

        /// <summary>A new adapter takes over the items and template of the one before.</summary>
        public new IMvxAdapter Adapter
        {
            get => base.Adapter as IMvxAdapter;
            set
            {
                var old = Adapter;
                if (old != null && value != null)
                {
                    value.ItemTemplateId = old.ItemTemplateId;
                    value.ItemsSource = old.ItemsSource;
                }
                base.Adapter = value;
            }
        }

        public IEnumerable ItemsSource
        {
            get => Adapter.ItemsSource;
            set => Adapter.ItemsSource = value;
        }

        public int ItemTemplateId
        {
            get => Adapter.ItemTemplateId;
            set => Adapter.ItemTemplateId = value;
        }
    }
}

namespace MvvmCross.Droid.Support.V4
{
    public class MvxFragment : Android.Support.V4.App.Fragment, IMvxAndroidBindingContextOwner
    {
        public View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
            => MvvmCross.Binding.Droid.BindingContext.MvxBindingContextOwnerExtensions.BindingInflate(this, resourceId, viewGroup, attachToRoot);

        public MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>() where TTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TTarget, TSource>((TTarget)(object)this);

        public IMvxBindingContext BindingContext { get; } = new MvxAndroidBindingContext();

        public IMvxViewModel ViewModel
        {
            get => BindingContext.DataContext as IMvxViewModel;
            set => BindingContext.DataContext = value;
        }

        public override void OnDestroyView() => BindingContext.ClearAllBindings();
    }

    public class MvxDialogFragment : Android.Support.V4.App.DialogFragment, IMvxAndroidBindingContextOwner
    {
        public View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
            => MvvmCross.Binding.Droid.BindingContext.MvxBindingContextOwnerExtensions.BindingInflate(this, resourceId, viewGroup, attachToRoot);

        public MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>() where TTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TTarget, TSource>((TTarget)(object)this);

        public IMvxBindingContext BindingContext { get; } = new MvxAndroidBindingContext();

        public IMvxViewModel ViewModel
        {
            get => BindingContext.DataContext as IMvxViewModel;
            set => BindingContext.DataContext = value;
        }

        public override void OnDestroyView() => BindingContext.ClearAllBindings();
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    public class MvxAppCompatActivity : Android.Support.V7.App.AppCompatActivity, IMvxAndroidBindingContextOwner
    {
        public View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
            => MvvmCross.Binding.Droid.BindingContext.MvxBindingContextOwnerExtensions.BindingInflate(this, resourceId, viewGroup, attachToRoot);

        public MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>() where TTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TTarget, TSource>((TTarget)(object)this);

        public IMvxBindingContext BindingContext { get; } = new MvxAndroidBindingContext();

        public IMvxViewModel ViewModel
        {
            get => BindingContext.DataContext as IMvxViewModel;
            set => BindingContext.DataContext = value;
        }

        public override void SetContentView(int layoutResId) => SetContentView(this.BindingInflate(layoutResId, null, false));

        /// <summary>
        /// Loads the view model of the request the presenter put in the intent, or of a plain
        /// request for this activity's view model type.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var type = MvvmCross.Droid.Platform.MvxAndroidViewPresenter.ViewModelTypeOf(GetType());
            if (ViewModel == null && type != null)
                ViewModel = Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(Intent?.Extra as MvxViewModelRequest ?? new MvxViewModelRequest(type), null);
        }
    }

    public class MvxAppCompatActivity<TViewModel> : MvxAppCompatActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat.Widget
{
    /// <summary>One radio button per item of ItemsSource, from the item template when there is one.</summary>
    public class MvxAppCompatRadioGroup : RadioGroup, ITemplatedView
    {
        private IEnumerable _itemsSource;

        public int ItemTemplateId { get; set; }

        /// <summary>
        /// Buttons are built only when ItemsSource is set, and later changes to the collection are
        /// not followed, unlike MvvmCross, whose group rebuilds on its adapter's change event.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                _itemsSource = value;
                RemoveAllViews();
                foreach (var item in value ?? new object[0])
                    AddView(ItemTemplateId == 0
                        ? new RadioButton { Text = item?.ToString(), Context = Context }
                        : MvvmCross.Binding.Droid.BindingContext.MvxBindingContextOwnerExtensions.InflateItem(Context, ItemTemplateId, item, this));
            }
        }
    }
}
