/*
 * Required-value rule: Check ignores compareValue and passes for non-empty strings, non-null int?
 * values (zero included) and any other non-null value.
 */
using TalbeZo.Vsla.Validations.ValidableField;
using System;

namespace TalbeZo.Vsla.Validations.Validations
{
    public class ValidationRuleRequired<T> : ValidationRule<T>
    {
        public ValidationRuleRequired()
        {
        }
        public override bool Check(T value,object compareValue)
        {
            if (typeof(T) == typeof(string)) return !string.IsNullOrEmpty(value as string);
            if (typeof(T) == typeof(int?)) return value != null && !value.Equals(default(T));
            return value != null;

        }
        public override bool ValidationCompareMethod(float value, float compareValue)
        {
            // Because this throws, Execute on a single-field rule falls into its date fallback.
            throw new NotSupportedException();
        }
    }
}
