/*
 * Any PropertyType passed to ValidableProperty2 gives it two decimals.
 */
namespace Alnetor.Core.ViewModels.Validation.Validations
{
    public enum PropertyType
    {
        Decimal
    }
}
