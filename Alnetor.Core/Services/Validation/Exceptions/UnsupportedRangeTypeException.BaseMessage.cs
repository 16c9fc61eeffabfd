namespace Alnetor.Core.Services.Validation.Exceptions
{
    using System;
    using System.Linq;

    using Alnetor.Core.Database.Models.ScreenDefinitions;

    /// <summary>
    /// Exception thrown when the range is not of a supported type
    /// </summary>
    public class UnsupportedRangeTypeException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UnsupportedRangeTypeException"/>
        /// form a Screen Field and a range type
        /// </summary>
        /// <param name="screenField">An instance of <see cref="IScreenField"/> representing the failed range definition</param>
        /// <param name="rangeType">The range type that was expected</param>
        public UnsupportedRangeTypeException(IScreenField screenField, Type rangeType)
            : base(
                $"Expected a range of type {rangeType.GenericTypeArguments.First()}. Invalid range for screen field {screenField.Name} ({screenField.ScreenFieldTypeEnum}).")
        {
        }
    }
}
