/*
 * A data-free marker attribute that can only be placed on classes.
 */
using System;

namespace Alnetor.Core
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ShowUnsyncedDeletedAttribute : Attribute
    {
        public ShowUnsyncedDeletedAttribute()
        {
        }
    }
}
