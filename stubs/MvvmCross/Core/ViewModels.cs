// Stand-in for MvvmCross 5: the application, app start and view model life cycle (Init by
// convention with navigation values matched by name, ReloadState, Start, SaveState), navigation
// requests handed to the platform's IMvxViewDispatcher, and bundles.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxApplication
    {
        void Initialize();
    }

    public class MvxApplication : IMvxApplication
    {
        public virtual void Initialize()
        {
        }

        protected IEnumerable<Type> CreatableTypes() => CreatableTypes(GetType().Assembly);

        /// <summary>The concrete classes of the assembly that have a public constructor.</summary>
        protected IEnumerable<Type> CreatableTypes(Assembly assembly)
            => assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Any());
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public void Start(object hint = null) => MvxViewModelRequest.Show(typeof(TViewModel), hint, null, null);
    }

    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle(IDictionary<string, string> data = null)
        {
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }
    }

    public enum MvxRequestedByType
    {
        Unknown,
        Bookmark,
        UserAction,
        Other
    }

    public class MvxRequestedBy
    {
        public MvxRequestedBy(MvxRequestedByType type = MvxRequestedByType.Unknown)
        {
            Type = type;
        }

        public MvxRequestedByType Type { get; }
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest(Type viewModelType, object parameterValuesObject = null,
            IMvxBundle presentationBundle = null, MvxRequestedBy requestedBy = null)
        {
            ViewModelType = viewModelType;
            ParameterValues = ToDictionary(parameterValuesObject);
            PresentationValues = presentationBundle?.Data ?? new Dictionary<string, string>();
            RequestedBy = requestedBy ?? new MvxRequestedBy();
        }

        public Type ViewModelType { get; set; }
        public IDictionary<string, string> ParameterValues { get; set; }
        public IDictionary<string, string> PresentationValues { get; set; }
        public MvxRequestedBy RequestedBy { get; set; }

        /// <summary>A dictionary or bundle as it is; any other object by its public properties.</summary>
        public static IDictionary<string, string> ToDictionary(object values)
        {
            if (values is IDictionary<string, string> dictionary)
                return new Dictionary<string, string>(dictionary);
            if (values is IMvxBundle bundle)
                return new Dictionary<string, string>(bundle.Data);
            var result = new Dictionary<string, string>();
            if (values != null)
                foreach (var property in values.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                             .Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
                    result[property.Name] = (string)MvxConvert.ChangeType(property.GetValue(values), typeof(string));
            return result;
        }

        internal static bool Show(Type viewModelType, object parameterValues, IMvxBundle presentationBundle, MvxRequestedBy requestedBy)
            => Mvx.Resolve<IMvxViewDispatcher>()
                .ShowViewModel(new MvxViewModelRequest(viewModelType, parameterValues, presentationBundle, requestedBy));
    }

    public interface IMvxViewModel
    {
        void Start();
        void ReloadState(IMvxBundle state);
        void SaveState(IMvxBundle state);
    }

    public abstract class MvxViewModel : IMvxViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void Start()
        {
        }

        /// <summary>Calls the view model's own ReloadState methods with the saved values, by name.</summary>
        public void ReloadState(IMvxBundle state)
        {
            if (state != null)
                MvxViewModelLoader.CallBundleMethods(this, "ReloadState", state.Data);
        }

        public void SaveState(IMvxBundle state) => SaveStateToBundle(state);

        protected virtual void SaveStateToBundle(IMvxBundle bundle)
        {
        }

        protected bool ShowViewModel<TViewModel>(object parameterValuesObject = null, IMvxBundle presentationBundle = null,
            MvxRequestedBy requestedBy = null) where TViewModel : IMvxViewModel
            => MvxViewModelRequest.Show(typeof(TViewModel), parameterValuesObject, presentationBundle, requestedBy);

        /// <summary>
        /// MvvmCross closes a view model by passing a close presentation hint to the dispatcher's
        /// ChangePresentation. This stub calls a Close member of its own dispatcher interface
        /// instead.
        /// </summary>
        protected bool Close(IMvxViewModel viewModel) => Mvx.Resolve<IMvxViewDispatcher>().Close(viewModel);

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            RaisePropertyChanged(((MemberExpression)body).Member.Name);
        }

        public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string whichProperty = "")
            => RaisePropertyChanged(new PropertyChangedEventArgs(whichProperty));

        /// <summary>
        /// The event is raised at once on the calling thread here. MvvmCross by default marshals
        /// PropertyChanged to the main (UI) thread before raising it.
        /// </summary>
        public virtual void RaisePropertyChanged(PropertyChangedEventArgs changedArgs) => PropertyChanged?.Invoke(this, changedArgs);
    }

    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
    }

    /// <summary>Builds the view model of a request: IoC construction, Init, ReloadState, Start.</summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
            CallBundleMethods(viewModel, "Init", request.ParameterValues ?? new Dictionary<string, string>());
            viewModel.ReloadState(savedState);
            viewModel.Start();
            return viewModel;
        }

        /// <summary>
        /// Calls each public method of that name, its parameters filled from the values of the same
        /// name (a missing value gives the parameter's default), or a single class parameter built
        /// from the values by its property names.
        /// </summary>
        public static void CallBundleMethods(object target, string methodName, IDictionary<string, string> data)
        {
            var methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == methodName && !m.GetParameters().Any(p => p.ParameterType == typeof(IMvxBundle)));
            foreach (var method in methods)
            {
                var parameters = method.GetParameters();
                object[] args;
                if (parameters.Length == 1 && parameters[0].ParameterType.IsClass && parameters[0].ParameterType != typeof(string))
                {
                    var arg = Activator.CreateInstance(parameters[0].ParameterType);
                    foreach (var property in arg.GetType().GetProperties().Where(p => p.CanWrite && data.ContainsKey(p.Name)))
                        property.SetValue(arg, Read(data[property.Name], property.PropertyType, property.Name));
                    args = new[] { arg };
                }
                else
                {
                    args = parameters.Select(p => data.TryGetValue(p.Name, out var text)
                        ? Read(text, p.ParameterType, p.Name)
                        : p.HasDefaultValue ? p.DefaultValue : MvxConvert.ChangeType(null, p.ParameterType)).ToArray();
                }
                method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, CultureInfo.InvariantCulture);
            }
        }

        private static object Read(string text, Type type, string name)
        {
            try
            {
                return MvxConvert.ChangeType(text, type);
            }
            catch (Exception exception) when (exception is FormatException || exception is ArgumentException || exception is OverflowException)
            {
                Mvx.Warning("Value '{0}' of {1} is not a {2}; the default is used", text, name, type.Name);
                return MvxConvert.ChangeType(null, type);
            }
        }
    }
}

namespace MvvmCross.Core.Views
{
    /// <summary>The platform's presenter: it shows the view of a request and closes a view model's view.</summary>
    public interface IMvxViewDispatcher
    {
        bool ShowViewModel(MvvmCross.Core.ViewModels.MvxViewModelRequest request);
        bool Close(MvvmCross.Core.ViewModels.IMvxViewModel viewModel);
    }
}

namespace MvvmCross
{
    internal static class MvxConvert
    {
        /// <summary>Converts as a binding or a navigation value needs: strings, enums, numbers, nullables.</summary>
        internal static object ChangeType(object value, Type type)
        {
            if (type == null || type == typeof(object) || type.IsInstanceOfType(value))
                return value;
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null || (underlying != null && value as string == ""))
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            type = underlying ?? type;
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type.IsEnum)
                return value is string text ? Enum.Parse(type, text) : Enum.ToObject(type, value);
            if (type == typeof(Guid))
                return Guid.Parse(value.ToString());
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
