/*
 * Marker attribute with no data, applied here to ProjectId in DbModelsBase.
 */
using System;

namespace Alnetor.Core.Database.Attributes
{
    public class UploadIgnore : Attribute
    {
        public UploadIgnore()
        {

        }
    }
}
