/*
 * Exception for a field whose minimum exceeds its maximum. It keeps the field and builds one
 * message naming both bounds and the field.
 */
using System;
using Alnetor.Core.Database.Models.ScreenDefinitions;

namespace Alnetor.Core.Services.Validation.Exceptions
{
	public class InvalidRangeException : Exception
	{
		public IScreenField Field { get; set;}
		public override string Message { get; }
		public InvalidRangeException (IScreenField field, string min, string max)
		{
			Field = field;
			Message = "Min value (" + min + ") for " + field.Name + " is greater than max value (" + max + ")";
		}
	}
}
