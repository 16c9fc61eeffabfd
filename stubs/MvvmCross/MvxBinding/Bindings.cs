// Stand-in for MvvmCross 5: the binding engine. A binding moves a source path's value (relative to
// the binding context's DataContext) to a target member on apply and on every PropertyChanged along
// the path, and the target's own changes back to the source; converters work both ways; an ICommand
// bound to an event runs when it fires, with the binding's CommandParameter.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding
{
    public class MvxBindingDescription
    {
        /// <summary>Dotted target member path; null for the target type's default member.</summary>
        public string TargetName { get; set; }
        public MvxPropertyPath SourcePath { get; set; } = MvxPropertyPath.Parse("");
        public IMvxValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public bool HasCommandParameter { get; set; }
        public object CommandParameter { get; set; }
    }

    public class MvxFullBinding : IDisposable
    {
        private readonly MvxBindingDescription _description;
        private readonly MvxTargetBinding _target;
        private readonly List<IDisposable> _sourceSubscriptions = new List<IDisposable>();
        private object _dataContext;
        private bool _updatingTarget;

        public MvxFullBinding(object target, MvxBindingDescription description)
        {
            _description = description;
            _target = MvxTargetBindingRegistry.Create(target, description.TargetName);
            // The stub always listens to the target and writes its changes back, as a two-way
            // binding would. MvvmCross takes the binding mode from the description or from the
            // target's default, and it observes target changes only in the modes that need them.
            _target.ValueChanged += OnTargetValueChanged;
        }

        /// <summary>Null (with a warning) when the target member cannot be bound, as a layout binding may fail alone.</summary>
        public static MvxFullBinding TryCreate(object target, MvxBindingDescription description)
        {
            try
            {
                return new MvxFullBinding(target, description);
            }
            catch (Exception exception)
            {
                Mvx.Warning("Binding {0} on {1} failed: {2}", description.TargetName, target.GetType().Name, exception.Message);
                return null;
            }
        }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                Refresh();
            }
        }

        /// <summary>Listens again along the whole path and pushes the current value to the target.</summary>
        private void Refresh()
        {
            Unsubscribe();
            if (_dataContext == null)
                return;
            var path = _description.SourcePath;
            object current = _dataContext;
            for (var i = 0; i < path.Steps.Count && current != null; i++)
            {
                var step = path.Steps[i];
                if (current is INotifyPropertyChanged notifying)
                {
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == (step.Member ?? "Item[]"))
                            Refresh();
                    };
                    notifying.PropertyChanged += handler;
                    _sourceSubscriptions.Add(new MvxTargetBindingRegistry.Unsubscriber(() => notifying.PropertyChanged -= handler));
                }
                if (step.Index != null && current is INotifyCollectionChanged collection)
                {
                    NotifyCollectionChangedEventHandler handler = (s, e) => Refresh();
                    collection.CollectionChanged += handler;
                    _sourceSubscriptions.Add(new MvxTargetBindingRegistry.Unsubscriber(() => collection.CollectionChanged -= handler));
                }
                current = Step(current, step);
            }
            UpdateTarget();
        }

        private static object Step(object current, MvxPathStep step)
            => new MvxPropertyPath(new List<MvxPathStep> { step }).TryGetValue(current, out var next) ? next : null;

        private void UpdateTarget()
        {
            // a path broken by a null on the way gives the target its default, unconverted
            var resolved = _description.SourcePath.TryGetValue(_dataContext, out var value);
            try
            {
                if (!resolved)
                    value = null;
                else if (_description.Converter != null)
                    value = _description.Converter.Convert(value, _target.TargetType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
                if (_description.HasCommandParameter && value is ICommand command)
                    value = new MvxParameterCommand(command, _description.CommandParameter);
                value = MvxConvert.ChangeType(value, _target.TargetType);
            }
            catch (Exception exception)
            {
                Mvx.Warning("Binding {0} -> {1}: value not converted: {2}", _description.SourcePath, _description.TargetName, exception.Message);
                return;
            }
            _updatingTarget = true;
            try
            {
                _target.SetValue(value);
            }
            finally
            {
                _updatingTarget = false;
            }
        }

        private void OnTargetValueChanged(object sender, MvxTargetChangedEventArgs args)
        {
            var path = _description.SourcePath;
            if (_updatingTarget || _dataContext == null || path.Steps.Count == 0
                || !path.TryGetValue(_dataContext, out var owner, path.Steps.Count - 1) || owner == null)
                return;
            try
            {
                var value = args.Value;
                if (_description.Converter != null)
                    value = _description.Converter.ConvertBack(value, path.MemberType(owner, path.Steps[path.Steps.Count - 1]),
                        _description.ConverterParameter, CultureInfo.CurrentUICulture);
                path.TrySetValue(_dataContext, value);
            }
            catch (NotImplementedException)
            {
                // the converter has no way back
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException
                                               || exception is OverflowException || exception is ArgumentException)
            {
                Mvx.Warning("Binding {0} <- {1}: value not written back: {2}", path, _description.TargetName, exception.Message);
            }
        }

        private void Unsubscribe()
        {
            foreach (var subscription in _sourceSubscriptions)
                subscription.Dispose();
            _sourceSubscriptions.Clear();
        }

        public void Dispose()
        {
            Unsubscribe();
            _target.ValueChanged -= OnTargetValueChanged;
            _target.Dispose();
        }

        /// <summary>The bound command, run with the binding's CommandParameter.</summary>
        private class MvxParameterCommand : ICommand
        {
            private readonly ICommand _command;
            private readonly object _parameter;

            public MvxParameterCommand(ICommand command, object parameter)
            {
                _command = command;
                _parameter = parameter;
            }

            public event EventHandler CanExecuteChanged
            {
                add => _command.CanExecuteChanged += value;
                remove => _command.CanExecuteChanged -= value;
            }

            public bool CanExecute(object parameter) => _command.CanExecute(_parameter);

            public void Execute(object parameter) => _command.Execute(_parameter);
        }
    }
}
