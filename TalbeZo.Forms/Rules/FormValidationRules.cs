/*
 * These are the rules a form is checked against, matched to a form by FormName and to fields by
 * FieldName. Each field rule picks its validator through Type and holds optional checks, each with
 * its own message and severity. A check left null is skipped.
 */
using System.Collections.Generic;

namespace TalbeZo.Forms.Rules
{
    public class RuleInfo<T>
    {
        public string ErrorMessage { get; set; }
        public T Value { get; set; }
        public ValidationLevel Level { get; set; }
    }

    public class FormValidationRules
    {
        public string FormName { get; set; }
        public List<FormFieldRules> FieldRules { get; set; } = new List<FormFieldRules>();
        public List<ComplexRules> ComplexRules { get; set; } = new List<ComplexRules>();
    }

    public class FormFieldRules
    {
        public string FieldName { get; set; }
        public FormFieldType Type { get; set; }
        public RuleInfo<bool> Required { get; set; }
        public RuleInfo<int> Decimal { get; set; }
        public RuleInfo<string> Min { get; set; }
        public RuleInfo<string> Max { get; set; }
        /// <summary>
        /// For date fields, the entries here match only when written as MM/dd/yyyy.
        /// </summary>
        public RuleInfo<string[]> Unique { get; set; }
    }
}
