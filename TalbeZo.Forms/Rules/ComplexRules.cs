/*
 * One cross-field rule: expression text, message, severity and the field group it marks.
 */
namespace TalbeZo.Forms.Rules
{
    public class ComplexRules
    {
        public string ErrorMessage { get; set; }
        public string Value { get; set; }
        public string GroupFieldName { get; set; }
        public ValidationLevel Level { get; set; }
    }
}
