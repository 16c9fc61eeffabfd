/*
 * Stores a trainer: name, job title, type, supervisor, project, active flag, deployment date as
 * text, and gender. The server's "id" maps to IdOnServer, and Extras is not stored with the row.
 * Several ITrainer members are implemented explicitly by forwarding to the base class.
 */
using System;
using Newtonsoft.Json;
using SQLite.Net.Attributes;

namespace Alnetor.Core.Database.Models.Trainers
{
    public class Trainer : DbModelsBase, ITrainer
    {
        private DateTime datetime;
        private DateTime _serverTimeStamp;

        public string Name { get; set; }
        [JsonProperty("id")]
        public override int IdOnServer { get; set; }
        public int JobTitleId { get; set; }
        
        public int TypeId { get; set; }
        public int SupervisorId { get; set; }
        /// <summary>
        /// Declared without override, so it hides the base ProjectId. Code typed as DbModelsBase
        /// reads the base value, not this one.
        /// </summary>
        public int ProjectId { get; set; }
        public bool Active { get; set; }
        public string DateDeployed { get; set; }
        public int Gender { get; set; }


        /// <summary>
        /// JsonIgnore. The getter returns the current UTC time on every read, whatever was passed
        /// to the setter.
        /// </summary>
        [JsonIgnore]

        public override DateTime ServerTimeStamp
        {
            get { return DateTime.UtcNow; }
            set { _serverTimeStamp = value; }
        }

        [Ignore]
        public TrainerExtras Extras { get; set; }

        string ITrainer.TableName
        {
            get
            {
                return base.TableName;
            }
        }
        /// <summary>
        /// Both DontUpdateModifiedDate and UtcConvertionsDone forward to the base, so the ITrainer
        /// view and the base class share one value.
        /// </summary>
        bool ITrainer.DontUpdateModifiedDate
        {
            get
            {
                return base.DontUpdateModifiedDate;
            }
            set { base.DontUpdateModifiedDate = value; }
        }

        bool ITrainer.UtcConvertionsDone
        {
            get
            {
                return base.UtcConvertionsDone;
            }
            set { base.UtcConvertionsDone = value; }
        }
    }
}
