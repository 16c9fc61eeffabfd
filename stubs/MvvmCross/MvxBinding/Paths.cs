// Stand-in for MvvmCross 5: property paths for bindings ("A.B[2].C" or p => p.A.B[i].C), read and
// written by reflection, plus the Count/ElementAt helpers on non-generic IEnumerable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using MvvmCross.Platform;

namespace MvvmCross.Binding
{
    /// <summary>One step of a path: a member name, or the arguments of an indexer.</summary>
    public class MvxPathStep
    {
        public MvxPathStep(string member, object[] index = null)
        {
            Member = member;
            Index = index;
        }

        public string Member { get; }
        public object[] Index { get; }
        public override string ToString() => Index == null ? Member : "[" + string.Join(",", Index) + "]";
    }

    public class MvxPropertyPath
    {
        public MvxPropertyPath(List<MvxPathStep> steps)
        {
            Steps = steps;
        }

        public List<MvxPathStep> Steps { get; }
        public override string ToString() => string.Join(".", Steps).Replace(".[", "[");

        /// <summary>"A.B[2].C"; "" or "." is the object itself.</summary>
        public static MvxPropertyPath Parse(string path)
        {
            var steps = new List<MvxPathStep>();
            foreach (var part in (path ?? "").Trim().Split('.').Where(p => p.Length > 0))
            {
                var bracket = part.IndexOf('[');
                if (bracket != 0)
                    steps.Add(new MvxPathStep((bracket < 0 ? part : part.Substring(0, bracket)).Trim()));
                for (var rest = bracket < 0 ? "" : part.Substring(bracket); rest.Length > 0;)
                {
                    var close = rest.IndexOf(']');
                    var key = rest.Substring(1, close - 1).Trim().Trim('\'', '"');
                    steps.Add(new MvxPathStep(null, new object[] { int.TryParse(key, out var n) ? n : (object)key }));
                    rest = rest.Substring(close + 1);
                }
            }
            return new MvxPropertyPath(steps);
        }

        /// <summary>The path of a lambda body; indexer arguments are evaluated now.</summary>
        public static MvxPropertyPath FromExpression(LambdaExpression lambda)
        {
            var steps = new List<MvxPathStep>();
            var expression = lambda.Body;
            while (!(expression is ParameterExpression))
            {
                if (expression is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked))
                    expression = unary.Operand;
                else if (expression is MemberExpression member)
                {
                    steps.Insert(0, new MvxPathStep(member.Member.Name));
                    expression = member.Expression;
                }
                else if (expression is MethodCallExpression call && call.Method.Name == "get_Item")
                {
                    steps.Insert(0, new MvxPathStep(null, call.Arguments.Select(Evaluate).ToArray()));
                    expression = call.Object;
                }
                else if (expression is BinaryExpression binary && binary.NodeType == ExpressionType.ArrayIndex)
                {
                    steps.Insert(0, new MvxPathStep(null, new[] { Evaluate(binary.Right) }));
                    expression = binary.Left;
                }
                else
                    throw new ArgumentException("Unsupported binding path: " + lambda);
            }
            return new MvxPropertyPath(steps);
        }

        private static object Evaluate(Expression expression)
        {
            if (expression is ConstantExpression constant)
                return constant.Value;
            if (expression is MemberExpression member)
            {
                var owner = member.Expression == null ? null : Evaluate(member.Expression);
                return member.Member is FieldInfo field ? field.GetValue(owner) : ((PropertyInfo)member.Member).GetValue(owner);
            }
            return Expression.Lambda(expression).Compile().DynamicInvoke();
        }

        /// <summary>Walks the path; false when an object on the way is null or a step cannot be read.</summary>
        public bool TryGetValue(object root, out object value, int stepCount = -1)
        {
            value = root;
            foreach (var step in Steps.Take(stepCount < 0 ? Steps.Count : stepCount))
            {
                if (value == null)
                    return false;
                try
                {
                    value = Get(value, step);
                }
                catch (Exception exception)
                {
                    Mvx.Trace("Binding path {0} not readable at {1}: {2}", this, step, exception.Message);
                    return false;
                }
            }
            return true;
        }

        private static object Get(object source, MvxPathStep step)
        {
            if (step.Index != null)
                return source is Array array
                    ? array.GetValue(step.Index.Select(Convert.ToInt32).ToArray())
                    : FindIndexer(source.GetType(), step.Index.Length).GetValue(source, step.Index);
            var property = FindProperty(source.GetType(), step.Member);
            if (property != null)
                return property.GetValue(source);
            return (FindField(source.GetType(), step.Member)
                    ?? throw new MissingMemberException(source.GetType().Name, step.Member)).GetValue(source);
        }

        /// <summary>Sets the last step of the path on the object the rest of the path leads to.</summary>
        public bool TrySetValue(object root, object value)
        {
            if (Steps.Count == 0 || !TryGetValue(root, out var owner, Steps.Count - 1) || owner == null)
                return false;
            var step = Steps[Steps.Count - 1];
            var type = MemberType(owner, step);
            value = MvxConvert.ChangeType(value, type);
            if (step.Index != null && owner is Array array)
                array.SetValue(value, step.Index.Select(Convert.ToInt32).ToArray());
            else if (step.Index != null)
                FindIndexer(owner.GetType(), step.Index.Length).SetValue(owner, value, step.Index);
            else if (FindProperty(owner.GetType(), step.Member) is PropertyInfo property)
                property.SetValue(owner, value);
            else
                FindField(owner.GetType(), step.Member).SetValue(owner, value);
            return true;
        }

        public Type MemberType(object owner, MvxPathStep step)
        {
            if (step.Index != null)
                return owner is Array array ? array.GetType().GetElementType() : FindIndexer(owner.GetType(), step.Index.Length).PropertyType;
            return FindProperty(owner.GetType(), step.Member)?.PropertyType ?? FindField(owner.GetType(), step.Member)?.FieldType;
        }

        /// <summary>The most derived public property of that name (a `new` property hides the base one).</summary>
        public static PropertyInfo FindProperty(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var property = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
                if (property != null)
                    return property;
            }
            return null;
        }

        private static FieldInfo FindField(Type type, string name) => type.GetField(name, BindingFlags.Public | BindingFlags.Instance);

        private static PropertyInfo FindIndexer(Type type, int arguments)
            => type.GetProperties(BindingFlags.Public | BindingFlags.Instance).First(p => p.GetIndexParameters().Length == arguments);
    }
}

namespace MvvmCross.Binding.ExtensionMethods
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable items)
        {
            if (items is ICollection collection)
                return collection.Count;
            var count = 0;
            foreach (var item in items)
                count++;
            return count;
        }

        public static object ElementAt(this IEnumerable items, int position)
        {
            if (items is IList list)
                return list[position];
            foreach (var item in items)
                if (position-- == 0)
                    return item;
            throw new ArgumentOutOfRangeException(nameof(position));
        }
    }
}
