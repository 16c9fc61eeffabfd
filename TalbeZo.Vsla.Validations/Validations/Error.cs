/*
 * Describes one validation failure with a code, severity, message, optional exception and an
 * accepted flag; both enums start numbering at 1, so a default zero matches no named member.
 */
using TalbeZo.Vsla.Validations.Validations.Enum;
using System;

namespace TalbeZo.Vsla.Validations.Validations
{
    public class Error
    {
        public ErrorCode ErrorCode { get; set; }
        public Seveirity Seveirity { get; set; }
        public string ErrorMessage { get; set; }
        public Exception Exception { get; set; }
        public bool Accepted { get; set; }
    }
}

namespace TalbeZo.Vsla.Validations.Validations.Enum
{
    public enum ErrorCode
    {
        Unknown = 1,
        NonExistingValidation = 2,
        Invalid = 3
    }
    public enum  Seveirity
    {
        Error = 1,
        Warning = 2
    }
}
