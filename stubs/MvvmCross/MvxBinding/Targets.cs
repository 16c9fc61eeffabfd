// Stand-in for MvvmCross 5: the target side of bindings. The platform registers target bindings by
// (target type, member name) and default member names by target type; without a registration a
// property is set by reflection (two-way when the target has a "<Member>Changed" event) and an
// event runs the bound command.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Input;
using MvvmCross.Platform;

namespace MvvmCross.Binding
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public abstract class MvxTargetBinding : IDisposable
    {
        protected MvxTargetBinding(object target)
        {
            Target = target;
        }

        public object Target { get; }

        /// <summary>The type values are converted to before SetValue.</summary>
        public virtual Type TargetType => typeof(object);

        public abstract void SetValue(object value);

        /// <summary>Raised when the target's value changes on the target side (typing, checking).</summary>
        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        protected void FireValueChanged(object value) => ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(value));

        public virtual void Dispose()
        {
        }
    }

    public static class MvxTargetBindingRegistry
    {
        private static readonly Dictionary<(Type, string), Func<object, MvxTargetBinding>> Factories = new Dictionary<(Type, string), Func<object, MvxTargetBinding>>();
        private static readonly Dictionary<Type, string> DefaultNames = new Dictionary<Type, string>();

        public static void Register<TTarget>(string member, Func<TTarget, MvxTargetBinding> factory)
        {
            lock (Factories) Factories[(typeof(TTarget), member)] = target => factory((TTarget)target);
        }

        /// <summary>The member bound when a binding names none (Bind(view).To(..), "MvxBind" without a target).</summary>
        public static void RegisterDefaultName<TTarget>(string member)
        {
            lock (Factories) DefaultNames[typeof(TTarget)] = member;
        }

        public static string DefaultName(object target)
        {
            lock (Factories)
                for (var type = target.GetType(); type != null; type = type.BaseType)
                    if (DefaultNames.TryGetValue(type, out var name))
                        return name;
            throw new InvalidOperationException("No default binding member for " + target.GetType().Name);
        }

        /// <summary>
        /// The binding of the last member of a path ("ParentActivity.ShowProgress") on the object
        /// the rest of the path leads to.
        /// </summary>
        public static MvxTargetBinding Create(object target, string path)
        {
            var steps = MvxPropertyPath.Parse(path ?? DefaultName(target));
            if (!steps.TryGetValue(target, out var owner, steps.Steps.Count - 1) || owner == null)
                throw new InvalidOperationException("Binding target " + path + " not reachable on " + target.GetType().Name);
            var member = steps.Steps[steps.Steps.Count - 1].Member;
            lock (Factories)
                for (var type = owner.GetType(); type != null; type = type.BaseType)
                    if (Factories.TryGetValue((type, member), out var factory))
                        return factory(owner);
            var targetEvent = owner.GetType().GetEvent(member);
            if (targetEvent != null)
                return new MvxEventTargetBinding(owner, targetEvent);
            return new MvxPropertyTargetBinding(owner, MvxPropertyPath.FindProperty(owner.GetType(), member)
                ?? throw new MissingMemberException(owner.GetType().Name, member));
        }

        /// <summary>Calls back whenever the event fires (any EventHandler-shaped event).</summary>
        public static IDisposable Subscribe(object target, EventInfo targetEvent, Action callback)
        {
            var hook = new EventHook(callback);
            var handler = Delegate.CreateDelegate(targetEvent.EventHandlerType, hook, typeof(EventHook).GetMethod(nameof(EventHook.Handle)));
            targetEvent.AddEventHandler(target, handler);
            return new Unsubscriber(() => targetEvent.RemoveEventHandler(target, handler));
        }

        public class EventHook
        {
            private readonly Action _callback;

            public EventHook(Action callback)
            {
                _callback = callback;
            }

            public void Handle(object sender, EventArgs args) => _callback();
        }

        internal class Unsubscriber : IDisposable
        {
            private Action _dispose;

            public Unsubscriber(Action dispose)
            {
                _dispose = dispose;
            }

            public void Dispose()
            {
                _dispose?.Invoke();
                _dispose = null;
            }
        }
    }

    /// <summary>A property set by reflection, reported back through its "&lt;Name&gt;Changed" event if there is one.</summary>
    public class MvxPropertyTargetBinding : MvxTargetBinding
    {
        private readonly PropertyInfo _property;
        private readonly IDisposable _subscription;

        public MvxPropertyTargetBinding(object target, PropertyInfo property) : base(target)
        {
            _property = property;
            var changed = target.GetType().GetEvent(property.Name + "Changed");
            if (changed != null && property.CanRead)
                _subscription = MvxTargetBindingRegistry.Subscribe(target, changed, () => FireValueChanged(_property.GetValue(Target)));
        }

        public override Type TargetType => _property.PropertyType;

        public override void SetValue(object value) => _property.SetValue(Target, value);

        public override void Dispose() => _subscription?.Dispose();
    }

    /// <summary>An event that executes the bound command when it fires, if the command can execute.</summary>
    public class MvxEventTargetBinding : MvxTargetBinding
    {
        private readonly IDisposable _subscription;
        private ICommand _command;

        public MvxEventTargetBinding(object target, EventInfo targetEvent) : base(target)
        {
            _subscription = MvxTargetBindingRegistry.Subscribe(target, targetEvent, () =>
            {
                if (_command != null && _command.CanExecute(null))
                    _command.Execute(null);
            });
        }

        public override void SetValue(object value) => _command = value as ICommand;

        public override void Dispose() => _subscription.Dispose();
    }
}
