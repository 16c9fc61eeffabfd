/*
 * Marker attribute, usable on classes only, that carries no data.
 */
using System;

namespace Alnetor.Core.Database.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AppWideRecordAttribute : Attribute
    {
        public AppWideRecordAttribute()
        {

        }
    }
}
