// Stand-in for MvvmCross 5: binding contexts (DataContext, held bindings), the fluent binding set
// (CreateBindingSet / Bind / For / To / WithConversion / CommandParameter / Apply) and the parser
// of the layouts' "MvxBind" text ("Text Username; Click Login, CommandParameter=true; ...").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using MvvmCross.Platform.Converters;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; }
    }

    public interface IMvxBindingContext
    {
        /// <summary>Setting it rebinds every binding of the context to the new object.</summary>
        object DataContext { get; set; }
        void AddBinding(MvxFullBinding binding);
        /// <summary>Adds the bindings of an "MvxBind" text on the target.</summary>
        void AddBindings(object target, string bindingText);
        void ClearAllBindings();
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<MvxFullBinding> _bindings = new List<MvxFullBinding>();
        private object _dataContext;

        public MvxBindingContext(object dataContext = null)
        {
            _dataContext = dataContext;
        }

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                foreach (var binding in _bindings.ToList())
                    binding.DataContext = value;
            }
        }

        public void AddBinding(MvxFullBinding binding)
        {
            if (binding == null)
                return;
            _bindings.Add(binding);
            if (_dataContext != null)
                binding.DataContext = _dataContext;
        }

        public void AddBindings(object target, string bindingText)
        {
            foreach (var description in MvxBindingParser.Parse(bindingText))
                AddBinding(MvxFullBinding.TryCreate(target, description));
        }

        public void ClearAllBindings()
        {
            foreach (var binding in _bindings)
                binding.Dispose();
            _bindings.Clear();
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget self)
            where TTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TTarget, TSource>(self);
    }

    public class MvxFluentBindingDescriptionSet<TOwner, TSource> where TOwner : class, IMvxBindingContextOwner
    {
        private readonly TOwner _owner;
        private readonly List<Func<MvxFullBinding>> _pending = new List<Func<MvxFullBinding>>();

        public MvxFluentBindingDescriptionSet(TOwner owner)
        {
            _owner = owner;
        }

        public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget>(TTarget target) where TTarget : class
        {
            var description = new MvxFluentBindingDescription<TTarget, TSource>();
            _pending.Add(() => MvxFullBinding.TryCreate(target, description.Description));
            return description;
        }

        /// <summary>Adds the bindings described since the last Apply to the owner's binding context.</summary>
        public void Apply()
        {
            var pending = _pending.ToList();
            _pending.Clear();
            foreach (var create in pending)
                _owner.BindingContext.AddBinding(create());
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> where TTarget : class
    {
        internal MvxBindingDescription Description { get; } = new MvxBindingDescription();

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            Description.TargetName = targetPropertyName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
            => For(MvxPropertyPath.FromExpression(targetPropertyPath).ToString());

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourcePropertyPath)
        {
            Description.SourcePath = MvxPropertyPath.Parse(sourcePropertyPath);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
        {
            Description.SourcePath = MvxPropertyPath.FromExpression(sourceProperty);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            Description.Converter = converter;
            Description.ConverterParameter = converterParameter;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
            => WithConversion(MvxValueConverterRegistry.Find(converterName), converterParameter);

        public MvxFluentBindingDescription<TTarget, TSource> CommandParameter(object parameter)
        {
            Description.HasCommandParameter = true;
            Description.CommandParameter = parameter;
            return this;
        }
    }

    public static class MvxBindingParser
    {
        /// <summary>
        /// "Target SourcePath, Key=Value, ..." clauses split by ';'. Keys: Converter (a registered
        /// converter's name), ConverterParameter, CommandParameter. Values may be quoted.
        /// </summary>
        public static List<MvxBindingDescription> Parse(string text)
        {
            var result = new List<MvxBindingDescription>();
            foreach (var clause in Split(text ?? "", ';').Where(c => c.Trim().Length > 0))
            {
                var parts = Split(clause, ',');
                var head = parts[0].Trim();
                var space = head.IndexOfAny(new[] { ' ', '\t' });
                var description = new MvxBindingDescription
                {
                    TargetName = space < 0 ? head : head.Substring(0, space),
                    SourcePath = MvxPropertyPath.Parse(space < 0 ? "" : head.Substring(space + 1))
                };
                foreach (var option in parts.Skip(1))
                {
                    var equals = option.IndexOf('=');
                    var key = equals < 0 ? option.Trim() : option.Substring(0, equals).Trim();
                    var value = equals < 0 ? null : Value(option.Substring(equals + 1).Trim());
                    switch (key)
                    {
                        case "Converter":
                            description.Converter = MvxValueConverterRegistry.Find((string)value);
                            break;
                        case "ConverterParameter":
                            description.ConverterParameter = value;
                            break;
                        case "CommandParameter":
                            description.HasCommandParameter = true;
                            description.CommandParameter = value;
                            break;
                        // Any other option, such as Mode or FallbackValue, throws here, whereas
                        // the MvvmCross binding syntax accepts both.
                        default:
                            throw new FormatException("Unknown binding option '" + key + "' in: " + clause);
                    }
                }
                result.Add(description);
            }
            return result;
        }

        private static object Value(string text)
        {
            if (text.Length >= 2 && (text[0] == '\'' || text[0] == '"') && text[text.Length - 1] == text[0])
                return text.Substring(1, text.Length - 2);
            if (text == "null")
                return null;
            if (bool.TryParse(text, out var flag))
                return flag;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
                return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var real))
                return real;
            return text;
        }

        /// <summary>Splits at the separator outside quotes.</summary>
        private static List<string> Split(string text, char separator)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            char quote = '\0';
            foreach (var c in text)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"')
                    quote = c;
                else if (c == separator)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                    continue;
                }
                current.Append(c);
            }
            parts.Add(current.ToString());
            return parts;
        }
    }
}
