/*
 * Shared base for the per-type field validators: it keeps the field and its rule, and reads the
 * field's JSON-encoded value back into a typed value.
 */
using Newtonsoft.Json;
using TalbeZo.Forms.Rules;
using System;

namespace TalbeZo.Forms.TypeValidation
{
    public abstract class Basevalidator
    {
        protected FormField _field;
        protected FormFieldRules _rule;

        protected Basevalidator(FormField field, FormFieldRules rule)
        {
            _field = field;
            _rule = rule;
        }

        protected bool IsNull(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        protected T ConvertType<T>(object input)
        {
            return (T)Convert.ChangeType(input, typeof(T));
        }

        /// <summary>
        /// Any exception while deserializing, such as malformed JSON, yields default(T) instead of
        /// propagating.
        /// </summary>
        public T GetValue<T>(string value)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(value);

            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
