namespace Alnetor.Core.ViewModels.Validation.Validations
{
    public enum ValidationType
    {
        Default,
        /// <summary>
        /// Amount makes ValidableProperty2 use two decimals; Default uses none.
        /// </summary>
        Amount
    }
}
