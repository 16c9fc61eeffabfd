/*
 * Marker attribute with no data; with no AttributeUsage it can go on any target.
 */
using System;

namespace Alnetor.Core.Database.Attributes
{
    public class FieldNullableAttribute : Attribute
    {
        public FieldNullableAttribute()
        {
        }
    }
}
