/*
 * Content whose validatable fields are set up by InitializeValidableFields.
 */
namespace Alnetor.Core.ViewModels.DatasetManipulation.Contents
{
    public interface IValidatableDatasetDataContent
    {
        void InitializeValidableFields();
    }
}
