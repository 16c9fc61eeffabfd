/*
 * Declares the members each stored record exposes. These are a local Guid Id and a server
 * IdOnServer, a SyncId, deletion and sync flags, local and server timestamps, a user and project
 * owner, and a system status. SyncStateText and TableName are read-only here.
 */
using System;
using Newtonsoft.Json;
using RENNOTIA.Mobile.DatabaseLib;
using Alnetor.Core.Database.Attributes;
using SQLite.Net.Attributes;
using Alnetor.Core.Database.Attributes.ForeignKeys;

namespace Alnetor.Core.Database
{
    public interface IDbModelsBase
    {
        int IdOnServer { get; set; }
        bool IsDeleted { get; set; }
        DateTime ServerTimeStamp { get; set; }
        DateTime Modified { get; set; }
        bool IsSynced { get; set; }
        string SyncStateText { get;}
        DateTime ServerCreatedDate { get; set; }
        Guid LocalUserId { get; set; }
        int ProjectId { get; set; }
        Guid Id { get; set; }
        DateTime Created { get; set; }
        string TableName { get; }
        int SystemStatus { get; set; }
        Guid SyncId { get; set; }
    }
}
