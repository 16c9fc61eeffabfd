/*
 * Base class for records stored locally and synced with the server, adding to ModelBase a server
 * id, status number, deletion flag, timestamps and a sync flag. The local key Id is a Guid kept
 * out of JSON, while the server id travels as "id". The sync flag can only become true once a
 * server id exists, except for StandardDefinedField records.
 */
using System;
using Alnetor.Core.Database.Attributes;
using Newtonsoft.Json;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Services.Json;

namespace Alnetor.Core.Database
{
    public abstract class DbModelsBase : RENNOTIA.Mobile.DatabaseLib.Models.ModelBase, IDbModelsBase
    {
        private DateTime _serverTimeStamp;
        private DateTime _dateDeleted;

        bool _isSynced;
        /// <summary>
        /// Set once in the constructor to whether this instance is a StandardDefinedField, which
        /// exempts it from the server id check in IsSynced.
        /// </summary>
        bool usdf;

        public DbModelsBase()
        {
            usdf = this is StandardDefinedField;
        }

        [JsonProperty("id")]
        public virtual int IdOnServer { get; set; }

        [JsonConverter(typeof(NullToZeroConverter))]
        public int SystemStatus { get; set; }

        public virtual bool IsDeleted { get; set; }

        [JsonIgnore]
        public virtual DateTime ServerTimeStamp
        {
            get
            {
                return _serverTimeStamp;
            }
            set
            {
                _serverTimeStamp = value;
            }
        }

        public override DateTime Modified { get; set; }

        public bool IsSynced
        {
            get
            {
                return _isSynced;
            }
            set
            {
                // Other records keep true only when IdOnServer is at least 1: with IdOnServer 0,
                // setting true stores false. The check runs only at set time, so IdOnServer must
                // be assigned before IsSynced, and a later id does not turn the flag on.
                if(usdf) 
                {
                    this._isSynced = value;
                }
                else 
                {
                    //Checks if on saving the isSynced is true and the IdOnServer 
                    //has been assigned.
                    this._isSynced = this.IdOnServer >= 1 & value;
                }
            }
        }

        /// <summary>
        /// Chooses the completed or pending resource text from IsSynced.
        /// </summary>
        [JsonIgnore]
        public string SyncStateText
        {
            get
            {
                return (this.IsSynced
                    ? AppResources.SyncStatusCompleted
                    : AppResources.SyncStatusPending);
            }
        }

        [JsonIgnore]
        public virtual DateTime ServerCreatedDate { get; set; }

        [JsonIgnore]
        public virtual Guid LocalUserId { get; set; }

        [UploadIgnore]
        public virtual int ProjectId { get; set; }

        [JsonIgnore]
        public Guid SyncId { get; set; }

        [JsonIgnore]
        public override Guid Id { get; set; }

        /// <summary>
        /// Explicit interface member that forwards to the inherited TableName.
        /// </summary>
        string IDbModelsBase.TableName => TableName;
    }
}
