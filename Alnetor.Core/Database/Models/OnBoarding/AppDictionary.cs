/*
 * Stores one dictionary entry as a type name plus its serialized value, and is marked
 * AppWideRecord.
 */
using Alnetor.Core.Database.Attributes;
using SQLite.Net.Attributes;
using System;

namespace Alnetor.Core.Database.Models.OnBoarding
{
    [AppWideRecord]
    public class AppDictionary : DbModelsBase
    {
        public string DictionaryType { get; set; }
        public string SerializedValue { get; set; }

        /// <summary>
        /// ProjectId and LocalUserId are overridden only to add SQLite Ignore, so neither gets a
        /// column. The values still pass through to the base properties.
        /// </summary>
        [Ignore]
        public override int ProjectId
        {
            get { return base.ProjectId; }
            set { base.ProjectId = value; }
        }

        [Ignore]
        public override Guid LocalUserId
        {
            get { return base.LocalUserId; }
            set { base.LocalUserId = value; }
        }
    }
}
