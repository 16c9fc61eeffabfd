/*
 * Declares a trainer record with a local Guid Id and an integer IdOnServer, server-side
 * timestamps, and sync bookkeeping flags such as IsSynced, IsDeleted and SyncId. It does not
 * extend IDbModelsBase and declares its own Id, Created and TableName.
 */
using System;

namespace Alnetor.Core.Database.Models.Trainers
{
    public interface ITrainer
    {
        string Name { get; set; }
        int IdOnServer { get; set; }
        int JobTitleId { get; set; }
        int TypeId { get; set; }
        int SupervisorId { get; set; }
        int ProjectId { get; set; }
        bool Active { get; set; }
        string DateDeployed { get; set; }
        int Gender { get; set; }
        DateTime ServerTimeStamp { get; set; }
        int SystemStatus { get; set; }
        bool IsDeleted { get; set; }
        DateTime Modified { get; set; }
        bool IsSynced { get; set; }
        /// <summary>
        /// SyncStateText has only a getter, so code holding an ITrainer can read it but not set it.
        /// </summary>
        string SyncStateText { get; }
        DateTime ServerCreatedDate { get; set; }
        Guid LocalUserId { get; set; }

        Guid SyncId { get; set; }
        Guid Id { get; set; }
        DateTime Created { get; set; }
        string TableName { get; }
        bool DontUpdateModifiedDate { get; set; }
        bool UtcConvertionsDone { get; set; }

        [SQLite.Net.Attributes.Ignore]
        TrainerExtras Extras { get; set; }
    }
}
