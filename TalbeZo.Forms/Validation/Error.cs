/*
 * One validation failure: a message, its severity, and the fields it concerns.
 */
using TalbeZo.Forms.Rules;
using System.Collections.Generic;

namespace TalbeZo.Forms.Validation
{
    public class Error
    {
        public string ErrorMessage { get; set; }
        public ValidationLevel Level { get; set; }
        public List<FormField> Fields { get; set; } = new List<FormField>();
    }
}
