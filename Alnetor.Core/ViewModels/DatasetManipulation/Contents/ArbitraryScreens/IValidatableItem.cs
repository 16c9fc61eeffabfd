/*
 * An item with an integer Id and a string value wrapped in ValidableProperty2.
 */
using Alnetor.Core.ViewModels.Validation.Validations;

namespace Alnetor.Core.ViewModels.DatasetManipulation.Contents.ArbitraryScreens
{
    public interface IValidatableItem
    {
        ValidableProperty2<string> Value { get; set; }
        int Id { get; set; }
    }
}
