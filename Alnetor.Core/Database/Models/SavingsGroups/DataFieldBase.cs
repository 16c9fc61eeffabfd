/*
 * Abstract base for field values attached to group data: a GroupDataId link, a FieldId read from
 * JSON "id", and a nullable string Value.
 */
using Newtonsoft.Json;
using Alnetor.Core.Database.Attributes;

namespace Alnetor.Core.Database.Models.SavingsGroups
{
    public abstract class DataFieldBase : DbModelsBase
    {
        private int _groupDataId;
        private int _idOnServer;

        public int GroupDataId
        {
            get { return _groupDataId; }
            set { _groupDataId = value; }
        }

        [JsonProperty("id")]
        public int FieldId { get; set; }

        [FieldNullable]
        public string Value { get; set; }

        /// <summary>
        /// JsonIgnore keeps the server's "id" out of IdOnServer so that it fills FieldId. It does
        /// not affect SQLite columns.
        /// </summary>
        [JsonIgnore]
        public override int IdOnServer
        {
            get { return _idOnServer; }
            set { _idOnServer = value; }
        }
    }
}
