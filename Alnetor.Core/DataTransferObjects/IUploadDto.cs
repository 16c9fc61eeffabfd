namespace Alnetor.Core.DataTransferObjects
{
    /// <summary>
    /// Marks the models that are uploaded to the server.
    /// </summary>
    public interface IUploadDto
    {
    }
}
