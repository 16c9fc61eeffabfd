/*
 * Exception for a screen field whose validation level isn't handled. The constructor builds the
 * message once from the level, the field type enum and the field name.
 */
using System;
using Alnetor.Core.Database.Models.ScreenDefinitions;

namespace Alnetor.Core.Services.Validation.Exceptions
{
	public class UnsupportedValidationLevelException : Exception
	{
		public UnsupportedValidationLevelException (IScreenField field)
		{
			Field = field;
			Message = string.Format ("Unsupported validation level {0} level specified for {1} {2}", field.ValidationLevel,
				field.ScreenFieldTypeEnum, field.Name);
		}

		public IScreenField Field { get; set;}
		public override string Message { get; }
	}
}
