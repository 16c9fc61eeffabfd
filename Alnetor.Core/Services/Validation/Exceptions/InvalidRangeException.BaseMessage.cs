using System;
using Alnetor.Core.Database.Models.ScreenDefinitions;

namespace Alnetor.Core.Services.Validation.Exceptions
{
    /// <summary>
    /// Exception thrown when the range does not represents a valid range
    /// </summary>
    public class InvalidRangeException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidRangeException"/>
        /// form a Screen Field and its min and max values
        /// </summary>
        /// <param name="screenField">An instance of <see cref="IScreenField"/> representing the failed range definition</param>
        /// <param name="minString">Minimun value that was set for the screen field</param>
        /// <param name="maxString">Maximun value that was set for the screen field</param>
        public InvalidRangeException(IScreenField screenField, string minString, string maxString)
            : base($"Incorrect definition of min and max range for screen field {screenField.Name} ({screenField.ScreenFieldTypeEnum}) as min ({minString}) is greater than max ({maxString}) in screen definition.")
        {
        }
    }
}
