/*
 * Exception for a field whose range value has a type that range checks can't handle. The message
 * names that type, the field's type enum and its name.
 */
using System;
using Alnetor.Core.Database.Models.ScreenDefinitions;

namespace Alnetor.Core.Services.Validation.Exceptions
{
	public class UnsupportedRangeTypeException : Exception
	{
		public IScreenField Field { get; set;}
		public override string Message { get; }
		public UnsupportedRangeTypeException (IScreenField field, Type type)
		{
			this.Field = field;
			this.Message = string.Format("Attempted to validate an unsupported range '{0}' for field {1} {2}", type.FullName,
				field.ScreenFieldTypeEnum, field.Name);
		}
	}
}
