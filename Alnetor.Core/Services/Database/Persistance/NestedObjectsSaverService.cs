/*
 * Saves trees of database models that come from a server or are made locally, walking each item's
 * collection-valued properties and tying every child to its parent through ForeignKeyAttribute
 * declarations on the child type. Each item is saved only when InComingRecordIsNewer judges it
 * newer than the local row with the same IdOnServer, or when it belongs to the CycleGroupData
 * saved last. That CycleGroupData is held in holdCycleGroupData, state kept on the instance across
 * calls. Records marked with NewId are given negative ids. DeleteNested follows the same
 * foreign-key relations to delete children, found by query, before the model itself.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AutoMapper;
using Alnetor.Core.Database;
using Alnetor.Core.Database.Attributes.ForeignKeys;
using Alnetor.Core.Database.Models;
using Alnetor.Core.Database.Models.SavingsGroups;
using MvvmCross.Platform;
using MvvmCross.Binding.ExtensionMethods;
using RENNOTIA.Mobile.DatabaseLib.Enums;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using Alnetor.Core.Helpers;
using System.Runtime.CompilerServices;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using Alnetor.Core.Extensions;
using Alnetor.Core.Database.Models.ScreenDefinitions.PrivateNetworks;
using System.Diagnostics;
using Alnetor.Core.Database.Models.ScreenDefinitions.StandardScreen;
using System.Diagnostics.Contracts;
using Alnetor.Core.Enums;
using Alnetor.Core.Enums.Screens;

namespace Alnetor.Core.Services.Database.Persistance
{
    class NestedObjectsSaverService : ServicesBase, INestedObjectsSaverService
    {
        /// <summary>
        /// Marks a record with no server id yet; SaveInTransactionAsync replaces it with the next
        /// negative number the database service gives for the table's IdOnServer column.
        /// </summary>
        public const int NewId = -1;

        /// <summary>
        /// Starts a fresh result list that the recursive save fills in save order, each saved
        /// parent ahead of its saved children.
        /// </summary>
        public async Task<List<IDbModelsBase>> SaveAsync(IEnumerable list, DbModelsBase parent,
            bool dontUpdateModifiedDate, Guid syncId,
            Action<DbModelsBase> preSaveAction, bool isServerRecord = true, Alnetor.Core.Enums.Syncing.SyncTypes syncType = Alnetor.Core.Enums.Syncing.SyncTypes.Up)
        {
            return await SaveInTransactionAsync(list, parent, dontUpdateModifiedDate, preSaveAction, isServerRecord,
                new List<IDbModelsBase>(), syncId);
        }

                /// <summary>
        /// Deletes model and all its children.
        /// </summary>
        /// <param name="model">Model to delete.</param>
        public void DeleteNested(IDbModelsBase model)
        {
            // Child types come from every property that has a generic type argument, using its
            // first argument; for example a List<Member> property yields Member. A type counts as
            // a child only if it declares a ForeignKeyAttribute whose ParentTable is this model's
            // type.
            foreach (var childCollection in model.GetType()
                .GetProperties()
                .Where(prop => prop.PropertyType.GenericTypeArguments.Length > 0)
                .Select(a => a.PropertyType.GenericTypeArguments[0])
                .ToList())
            {
                var fk = GetForeignKeyField(childCollection, model.GetType());
                if (fk != null)
                {
                    // Children are matched by their foreign-key column against this model's
                    // IdOnServer, not its local Id. Both deleted and non-deleted rows are fetched,
                    // so children already flagged as deleted are removed as well.
                    var criteria = CriteriaBuilder.New()
                        .Add(fk.ForeignKeyField, model.IdOnServer);

                    var foundItems = DatabaseService.GetMany(childCollection, criteria, DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Deleted);
    
                    if (foundItems != null)
                    {
                        foreach (var item in foundItems)
                        {
                            var model1 = item as IDbModelsBase;
                            // Each child is deleted and then recursed into, so grandchildren are
                            // found through the child's IdOnServer. The model itself is deleted
                            // only after all its descendants.
                            DatabaseService.Delete(model1);
                            this.DeleteNested(model1);
                        }
                    }
                }
            }
            DatabaseService.Delete(model);
        }

                /// <summary>
                /// Same cascade as the one-argument overload, but only children whose SyncId is the
                /// current sync id or the empty Guid are removed. An empty currentSyncId returns at
                /// once and deletes nothing, not even the model.
                /// </summary>
                public void DeleteNested(IDbModelsBase model, Guid currentSyncId)
        {
            if (currentSyncId == Guid.Empty) return;
            foreach (var childCollection in model.GetType()
                .GetProperties()
                .Where(prop => prop.PropertyType.GenericTypeArguments.Length > 0)
                .Select(a => a.PropertyType.GenericTypeArguments[0])
                .ToList())
            {
                var fk = GetForeignKeyField(childCollection, model.GetType());
                if (fk != null)
                {
                    // The SyncId condition uses the In operator over two strings, so a child
                    // matches when its SyncId is the current sync or the empty Guid, and its
                    // foreign key equals the parent's IdOnServer.
                    var criteria = CriteriaBuilder.New()
                        .Add("SyncId",  new string[] { currentSyncId.ToString(), Guid.Empty.ToString() }, ConjunctionsEnum.And, Operators.In)
                        .Add(fk.ForeignKeyField, model.IdOnServer);

                    var foundItems = DatabaseService.GetMany(childCollection, criteria);
                    if (foundItems != null)
                    {
                        foreach (var item in foundItems)
                        {
                            var model1 = item as IDbModelsBase;
                            DatabaseService.Delete(model1);
                            DeleteNested(model1, currentSyncId);
                        }
                    }
                }
            }
            DatabaseService.Delete(model);
        }

        /// <summary>
        /// SingleOrDefault returns null when the type has no foreign key to parentTable and throws
        /// when it declares more than one, whereas PerformForeignKeyActions handles several.
        /// </summary>
        private ForeignKeyAttribute GetForeignKeyField(Type modelType, Type parentTable)
        {
            return modelType.GetCustomAttributes(typeof(ForeignKeyAttribute), true)
                .Select(a => a as ForeignKeyAttribute)
                .SingleOrDefault(a => a.ParentTable == parentTable);
        }
                /// <summary>
                /// Deletes the items of a flat list without recursing into children. It stops at
                /// the first item that is not an IDbModelsBase, leaving the later items in place.
                /// </summary>
                private void DeleteNested(IEnumerable list, Guid currentSyncId)
        {
            if (list.GetType().GenericTypeArguments.Length > 0)
            {
                Logger.Debug(list.GetType().GenericTypeArguments[0].Name);
            }
            for (int i = 0; i < list.Count(); i++)
            {
                Logger.Debug(string.Format("processing item {0}", i));
                var item = list.ElementAt(i);
                var model = item as IDbModelsBase;
                if (model == null) return;

                DatabaseService.Delete(model);
            }
        }

        /// <summary>
        /// Holds the last CycleGroupData that SaveInTransactionAsync saved and is cleared when a
        /// CycleGroupData is skipped as not newer. Because it lives on the service, it carries over
        /// from one SaveAsync call to the next.
        /// </summary>
        public DbModelsBase holdCycleGroupData { get; set; }

        /// <summary>
        /// Recursive worker. For each item in order it sets the sync flags, checks and assigns ids,
        /// copies foreign keys from the parent, decides whether to save, and then recurses into
        /// every collection property, even when the item itself was not saved.
        /// </summary>
        private async Task<List<IDbModelsBase>> SaveInTransactionAsync(IEnumerable list, DbModelsBase parent,
            bool dontUpdateModifiedDate, Action<DbModelsBase> preSaveAction = null, bool isServerRecord = true,
            List<IDbModelsBase> newVersions = null, Guid syncId = new Guid())
        {
            try
            {
                if (newVersions == null)
                {
                    newVersions = new List<IDbModelsBase>();
                }

                if (list.GetType().GenericTypeArguments.Length > 0)
                {
                    Logger.Debug(list.GetType().GenericTypeArguments[0].Name);
                }


                for (int i = 0; i < list.Count(); i++)
                {
                    Logger.Debug(string.Format("processing item {0}", i)); 
                    var item = list.ElementAt(i);
                    var model = item as DbModelsBase;
                    // An item that is not a DbModelsBase ends the whole loop, so the items after
                    // it are neither saved nor walked.
                    if (model == null) return newVersions;
                    

                    model.DontUpdateModifiedDate = dontUpdateModifiedDate;
                    model.IsSynced = isServerRecord;

                    // Zero means the id was never set and is refused; only NewId (-1) asks for a
                    // fresh negative id.
                    if (model.IdOnServer == default(int))
                    {
                        throw new Exception($"IdOnServer for {model.TableName} is not set.");
                    }

                    if (model.IdOnServer == NewId)
                    {
                        model.IdOnServer = await DatabaseService.GetNextNegativeNumber(model.TableName, "IdOnServer");

                        var definedField = model as StandardDefinedField;
                        // Sdf fields with no GroupDataDataFieldId above zero also get
                        // a negative id for that column, drawn from the same table.
                        if (definedField != null && definedField.ScreenType == (int)ScreenType.Sdf && definedField.GroupDataDataFieldId < 1)
                        {
                            definedField.GroupDataDataFieldId = await DatabaseService.GetNextNegativeNumber(model.TableName, "GroupDataDataFieldId");
                        }
                    }


                    if (parent != null)
                    {
                        // Runs before the newer check and the save, so the child's foreign key
                        // holds the parent's value, which may itself be a negative id assigned
                        // just above.
                        PerformForeignKeyActions(model, parent);
                    }

                    
                    var saveModel = false;
                    bool incomingIsNewer = false;

                    // Children of a CycleGroupData bypass the timestamp check: when the parent
                    // matches the last saved CycleGroupData they copy its Modified, SystemStatus
                    // and IsDeleted and are always saved; otherwise the usual timestamp check
                    // applies.
                    if(parent != null && parent.GetType() == typeof(CycleGroupData)
                        && holdCycleGroupData != null && parent.IdOnServer == holdCycleGroupData.IdOnServer)
                    {
                        incomingIsNewer = true;
                        model.Modified = holdCycleGroupData.Modified;
                        model.SystemStatus = holdCycleGroupData.SystemStatus;
                        model.IsDeleted = holdCycleGroupData.IsDeleted;
                    }
                    else
                    {
                        incomingIsNewer = InComingRecordIsNewer(model, isServerRecord);
                    }
                    
                    if (incomingIsNewer)
                    {
                        // Local records are saved as unsynced and keep whatever Id and SyncId they
                        // carry.
                        if (!isServerRecord)
                        {
                            model.IsSynced = false;
                        }
                        else
                        {
                            // For a server record, the local row with the same IdOnServer supplies
                            // Id and SyncId, so the save targets that row. When there is no such
                            // row, both are reset to the empty Guid.
                            var localRecords = getLocalRecordByServerId(model);
                            if (localRecords != null)
                            {
                                model.Id = localRecords.Id;
                                model.SyncId = localRecords.SyncId;
                            }
                            else
                            {
                                model.Id = default(Guid);
                                model.SyncId = default(Guid);
                            }
                        }

                        preSaveAction?.Invoke(model);

                        await DatabaseService.SaveAsync(model);

                        // Saving a CycleGroupData makes it the reference that its children,
                        // processed next in the recursion, compare against.
                        if (model.GetType() == typeof(CycleGroupData))
                        {
                            holdCycleGroupData = model;
                        }

                        newVersions.Add(model);
                    }
                    else if (model.GetType() == typeof(CycleGroupData))
                    {
                        holdCycleGroupData = null;
                    }
                    // call self for nested collections
                    var childCollections = item.GetType()
                        .GetProperties()
                        .Select(prop => prop.GetValue(item) as IEnumerable)
                        .Where(v => v != null && !(v is string))
                        .ToList();

                    foreach (var childCollection in childCollections)
                    {
                        await SaveInTransactionAsync(childCollection, model, dontUpdateModifiedDate, preSaveAction, isServerRecord,
                            newVersions);
                    }
                }

                return newVersions;
            }
            catch (Exception ex)
            {
                // Every recursion level catches, logs and rethrows, so a failure deep in the tree
                // is logged once per level it passes through.
                Logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// For each foreign key on the model that points at the parent's type, copies the parent's
        /// ParentField value into the model's ForeignKeyField. For example, a child with 0 and a
        /// parent with 12 gets 12 only when ObtainValueFromParent is set; otherwise the differing
        /// values throw. Equal values pass either way.
        /// </summary>
        private void PerformForeignKeyActions(DbModelsBase model, DbModelsBase parent)
        {
            var foreignKeys = model.GetType().GetCustomAttributes(typeof(ForeignKeyAttribute), true)
                .Where(a => a != null)
                .Select(a => a as ForeignKeyAttribute)
                .Where(b => b.ParentTable == parent.GetType())
                .ToList();

            // A child with no foreign key to its parent's type cannot be linked, so saving stops
            // here.
            if (foreignKeys.Count == 0)
            {
                throw new Exception("Foreign key for relating " + model.TableName + " to " + parent.TableName +
                                    " is not specified");
            }
            else
            {
                foreach (var fk in foreignKeys)
                {
                    var foreignField = model.GetType().GetRuntimeProperty(fk.ForeignKeyField);
                    if (foreignField == null)
                    {
                        throw new Exception("Cannot find foreign key property '" + fk.ForeignKeyField + " in model " +
                                            model.TableName);
                    }

                    var parentField = parent.GetType().GetRuntimeProperty(fk.ParentField);
                    if (parentField == null)
                    {
                        throw new Exception("Cannot find parent property '" + fk.ParentField +
                                            "' to be used in foreign key constraint in parent '" + parent.TableName +
                                            "'");
                    }

                    var fValue = foreignField.GetValue(model);
                    var pValue = parentField.GetValue(parent);

                    if (!Equals(fValue, pValue) && !fk.ObtainValueFromParent)
                    {
                        throw new Exception(
                            $"Foreign key value supplied by server for child property {model.TableName} '{fk.ForeignKeyField}' ({fValue}) differs from its specified parent's id {parent.TableName} ({pValue}) ");
                    }

                    foreignField.SetValue(model, pValue);
                }
            }
        }
        
        /// <summary>
        /// A deleted incoming record may always be saved, whatever its timestamp.
        /// </summary>
        private bool CanSaveToLocal(DbModelsBase serverRecord, bool isServerRecord)
        {
            return serverRecord.IsDeleted || InComingRecordIsNewer(serverRecord, isServerRecord);
        }

        /// <summary>
        /// Looks in the table of the record's runtime type for the row with the same IdOnServer,
        /// counting deleted rows too.
        /// </summary>
        public IDbModelsBase getLocalRecordByServerId(IDbModelsBase serverRecord)
        {
            var criteria = CriteriaBuilder.New()
                .Add("IdOnServer", serverRecord.IdOnServer);

            return DatabaseService.GetSingle(serverRecord.GetType(), criteria, DatabaseQueryFlags.NotDeleted | DatabaseQueryFlags.Deleted);
        }

        /// <summary>
        /// Local records always count as newer. A server record is newer when there is no local
        /// row, when the local Modified in UTC is earlier than ServerTimeStamp, when the server
        /// marks a SavingsGroup or CycleGroupData as Deleted but the local one is not, or when the
        /// local type is always replaced. Example: local Modified 10:00 UTC and server timestamp
        /// 10:05 gives true.
        /// </summary>
        public bool InComingRecordIsNewer(IDbModelsBase serverRecord, bool isServerRecord, [CallerLineNumber] int sourceLineNumber = 0, [CallerFilePath] string sourceFilePath = "")
        {
            try
            {
                if (!isServerRecord)
                {
                    return true;
                }
                var localRecords = getLocalRecordByServerId(serverRecord);
                bool setupStatus = false;
                if (localRecords != null)
                {
                    if (localRecords.GetType() == typeof(SavingsGroup))
                    {
                        if (serverRecord.SystemStatus == (int)SystemStatuses.Deleted)
                        {
                            if (localRecords.SystemStatus != (int)SystemStatuses.Deleted)
                            {
                                setupStatus = true;
                            }
                        }
                    }
                    else if (localRecords.GetType() == typeof(CycleGroupData))
                    {
                        if (serverRecord.SystemStatus == (int)SystemStatuses.Deleted)
                        {
                            if (localRecords.SystemStatus != (int)SystemStatuses.Deleted)
                            {
                                setupStatus = true;
                            }
                        }
                    }
                }
                // When localRecords is null the first operand is already true, so
                // AllwayRestetTypes is never called with null.
                return (localRecords == null || localRecords.Modified.ToUniversalTime() < serverRecord.ServerTimeStamp) || setupStatus || AllwayRestetTypes(localRecords);
            }
            catch(Exception ex)
            {
                Resolver.Resolve<Services.Logging.ILoggingService>().Error(ex);
                throw;
            }
            
        }

        /// <summary>
        /// Lists the four screen-definition types whose server copies always replace the local ones
        /// in InComingRecordIsNewer, whatever their timestamps.
        /// </summary>
        public bool AllwayRestetTypes(IDbModelsBase localRecords)
        {
            return ((localRecords.GetType() == typeof(StandardScreenCategory))
                ||
                (localRecords.GetType() == typeof(PrivateNetworkCategory))
                ||
                (localRecords.GetType() == typeof(StandardScreenDataField))
                ||
                (localRecords.GetType() == typeof(PrivateNetworkScreenField))
                );
        }
    }
}
