/*
 * Keeps trainer records in the local database in step with the server and serves filtered trainer
 * lists from it. Assigning the SyncState property pushes a new SyncStateInformation, marked as
 * Download mode, to every registered listener. DownloadListToLocalDbAsync fetches the trainer list
 * DTO for the session's project and user, then saves the whole object graph inside one transaction
 * through the recursive SaveAsync. Read methods query Trainer rows and attach TrainerExtras. On
 * Android, GetAllTrainersByProjectAndUserId narrows the list to the session trainer's supervision
 * hierarchy. The IDownSyncProvider members describe the endpoint, DTO type and model type to a
 * generic download handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.IoC;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using RENNOTIA.Mobile.DatabaseLib.Enums;
using RENNOTIA.Mobile.DatabaseLib.Services.Database;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using RENNOTIA.Mobile.HttpLib;
using RENNOTIA.Mobile.HttpLib.CallBuilders;
using RENNOTIA.Mobile.HttpLib.Enums;
using RENNOTIA.Mobile.HttpLib.Helpers;
using Alnetor.Core.Config;
using Alnetor.Core.Database;
using Alnetor.Core.Database.Models.Trainers;
using Alnetor.Core.DataTransferObjects.Onboarding;
using Alnetor.Core.DataTransferObjects.Trainers;
using Alnetor.Core.Services.Api;
using Alnetor.Core.Services.Database.Persistance;
using Alnetor.Core.Services.Logging;
using Alnetor.Core.Services.OnBoarding.Users;
using Alnetor.Core.Services.PlatformFunctionality;
using Alnetor.Core.Services.Syncing;
using Alnetor.Core.Services.Syncing.DownSync;

namespace Alnetor.Core.Services.Trainers
{
	internal class TrainersService : ServicesBase, ITrainersService, IDownSyncProvider
	{
		/// <summary>
		/// Backing field only; write through SyncState so that listeners are notified.
		/// </summary>
		private Enums.Syncing.SynchronizationStates _syncState;
		private readonly List<ISyncStateListener> _downloadListeners = new List<ISyncStateListener>();

		public TrainersService()
		{
		}

		/// <summary>
		/// Each assignment, even of an unchanged value, gives every listener a fresh
		/// SyncStateInformation object instead of mutating a shared one.
		/// </summary>
		private Enums.Syncing.SynchronizationStates SyncState
		{
			get { return _syncState; }
			set
			{
				_syncState = value;

				foreach (var listener in this._downloadListeners)
				{
					listener.SyncStateInformation = new SyncStateInformation
					{
						SyncState = SyncState,
						SynchronizationMode = Enums.Syncing.SynchronizationMode.Download,
					};
				}
			}
		}

		/// <summary>
		/// The explicit interface member forwards to the public method, so both paths share one
		/// registry.
		/// </summary>
		ITrainersService ITrainersService.RegisterListener(ISyncStateListener listener)
		{
			return RegisterListener(listener);
		}

		public ITrainersService RegisterListener(ISyncStateListener listener)
		{
			// Listeners are keyed by the hash of their runtime type's full name, so two instances
			// of the same class count as one and a second instance is ignored.
			var listenerId = listener.GetType().FullName.GetHashCode();

			if (_downloadListeners.Any(l => l.GetType().FullName.GetHashCode() == listenerId))
			{
				//Already exists nothing to do here.
				return this;
			}

			// A new listener gets the current state at once, so it need not wait for the next
			// change.
			listener.SyncStateInformation = new SyncStateInformation
			{
				SyncState = SyncState,
				SynchronizationMode = Enums.Syncing.SynchronizationMode.Download,
			};

			this._downloadListeners.Add(listener);

			// Returns this so that calls can be chained.
			return this;
		}

		public ITrainersService UnRegisterListener(ISyncStateListener listener)
		{
			var listenerId = listener.GetType().FullName.GetHashCode();
			// Removes any stored listener of the same runtime type, not necessarily this exact
			// instance, and does nothing when none matches.
			_downloadListeners.RemoveAll(l => l.GetType().FullName.GetHashCode() == listenerId);
			return this;
		}

		/// <summary>
		/// Retrieves trainers for specific role by querying the server.
		/// </summary>
		/// <returns>A Task.</returns>
		[Obsolete("Should not use this method but should use the proper Download Handler!!!", error: false)]
		public async Task<ServerResponse<TrainerListDto>> DownloadListToLocalDbAsync()
		{
			try
			{
				// Listeners see the in-progress state before the network call starts.
				SyncState = Enums.Syncing.SynchronizationStates.SyncingInProgress;

				// The query string comes from the current session; for example, project 5 and
				// server user 12 give "?projectId=5&userId=12".
				var serverResponse = await Mvx.Resolve<IApiService>().CallAsync<TrainerListDto>(
					new HttpCallArgsBuilder(
						endpoint: BuildSpecificVars.FetchTrainers,
						callType: HttpCallType.Get
					).SetQueryParams($"?projectId={Mvx.Resolve<IUserService>().UserSession.ProjectId}&userId={Mvx.Resolve<IUserService>().UserSession.IdOnServer}"));

				// A request failure is logged and reported through the listeners, then the
				// response is returned instead of thrown, so callers must check RequestException.
				if (serverResponse.RequestException != null)
				{
					Mvx.Resolve<ILoggingService>().Error(serverResponse.RequestException);
					Mvx.Resolve<ILoggingService>().Debug("Error logged");
					SyncState = Enums.Syncing.SynchronizationStates.SyncingFailed;
					return serverResponse;
				}

				var listOfTrainers = serverResponse.GetObject(Mvx.Resolve<IJsonConverter>());

				// The entire graph is saved within a single transaction call instead of one per
				// record.
				await DataAccess.Instance.RunInTransactionAsync(async () => { await SaveAsync(listOfTrainers.TrainerList, Mvx.Resolve<ISyncService>()); });

				// Success is signalled only after the save has completed.
				SyncState = Enums.Syncing.SynchronizationStates.SyncingSucceeded;
				return serverResponse;
			}
			catch (Exception e)
			{
				Mvx.Resolve<ILoggingService>().Error(e);
				SyncState = Enums.Syncing.SynchronizationStates.SyncingFailed;

				// Deserialization or save errors mark the sync as failed and are rethrown to the
				// caller.
				throw;
			}
		}

		/// <summary>
		/// Resolved from the container on every access; nothing is cached.
		/// </summary>
		private INestedObjectsSaverService NestedObjectsSaver { get { return Mvx.Resolve<INestedObjectsSaverService>(); } }

		/// <summary>
		/// Recursively save an entire object graph.
		/// </summary>
		/// <param name="list">Item to be saved.</param>
		/// <param name="syncService">SycService instance.</param>
		/// <returns>Task</returns>
		private async Task SaveAsync(IEnumerable list, ISyncService syncService)
		{
			// A null collection ends this branch of the recursion.
			if (list == null) return;

			try
			{
				// Uses the input directly when it is already an IList<object>, otherwise
				// materializes it once so items can be read by index.
				var itemsList = list as IList<object> ?? list.Cast<object>().ToList();

				for (var idx = 0; idx < itemsList.Count(); idx++)
				{
					Mvx.Resolve<ILoggingService>().Debug($"processing item {idx}");
					var item = itemsList.ElementAt(idx);
					// Only DbModelsBase items are stored; other objects, such as the DTO wrapper,
					// only have their child collections walked.
					var dbModel = item as DbModelsBase;

					//Set logged in user id and projectId
					if (dbModel != null)
					{
						var session = Mvx.Resolve<IUserService>().UserSession;
						// Owner, project and Modified are stamped only when a session with a
						// non-empty LocalUserId exists; otherwise the values stay as received.
						if (session != null && session.LocalUserId != Guid.Empty)
						{
							dbModel.LocalUserId = session.LocalUserId;
							dbModel.ProjectId = session.ProjectId;
							dbModel.Modified = DateTime.UtcNow;
						}

						// A record without a server id aborts the whole save through the catch
						// block and rethrow.
						if (dbModel.IdOnServer == 0) throw new Exception($"IdOnServer for {dbModel.TableName} is not set.");

						// Records that are not newer are skipped, but their child collections are
						// still walked below.
						if (NestedObjectsSaver.InComingRecordIsNewer(dbModel))
						{
							var userId = Mvx.Resolve<IUserService>().UserSession.LocalUserId;
							var whereClause = CriteriaBuilder.New()
								.Add("IdOnServer", dbModel.IdOnServer, ConjunctionsEnum.AndOperator, Operators.Equals);
							// Looks up the non-deleted row of the same model type with the same
							// server id; an existing row is deleted and the incoming one saved in
							// its place.
							var exists = DatabaseService.GetSingle(dbModel.GetType(), whereClause, DatabaseQueryFlags.NotDeleted);

							if (exists != null)
							{
								this.DatabaseService.Delete(exists);
							}

							 await DataAccess.Instance.SaveAsync(dbModel);
						}
					}

					//OK--> After saving this object recursively go through its properties and save any child objects found.
					foreach (var v in (item.GetType().GetProperties()
					   .Select(prop => prop.GetValue(item) as IEnumerable)
					   .Where(v => v != null && !(v is string)))
					  .ToList())
					{
						// Every property whose value is a non-string IEnumerable is saved
						// recursively; strings are excluded because they enumerate as characters.
						// A TrainerListDto thus leads to its TrainerList, then to each trainer's
						// collections.
						await this.SaveAsync(v, syncService);
					}
				}
			}
			catch (Exception e)
			{
				// Each recursion level logs the error before rethrowing, so one failure can appear
				// several times in the log.
				Mvx.Resolve<ILoggingService>().Error(e);

				throw;
			}
		}



		/// <summary>
		/// Retrieves the trainer list from the local database.
		/// </summary>
		/// <returns>A Task.</returns>
		public async Task<List<Trainer>> GetAllActiveFieldOfficers()
		{
			//get all without the spontaneous entry
			CriteriaBuilder criteria = CriteriaBuilder.New()
			   .Add("Active", 1, ConjunctionsEnum.AndOperator, Operators.Equals)
			   .Add("JobTitleId", 2, ConjunctionsEnum.AndOperator, Operators.Equals);

			// Only active trainers with JobTitleId 2 are kept.
			var trainerList = await DatabaseService.GetManyAsync<Trainer>(criteria, DatabaseQueryFlags.NotDeleted);

			// The "spontaneous" entry is matched case-insensitively by name; removing a null match
			// changes nothing.
			var spontaneous = trainerList.FirstOrDefault(t => t.Name.ToLowerInvariant() == "spontaneous");
			trainerList.Remove(spontaneous);

			await BatchAddTrainerExtras(trainerList);

			return trainerList;
		}


		/// <summary>
		/// Retrieves the trainer list from the local database.
		/// </summary>
		/// <returns>A Task.</returns>
		public async Task<List<Trainer>> GetAllTrainersByProjectAndUserId(bool showOnlyActive)
		{
			List<Trainer> trainers;

			if (showOnlyActive)
			{
				CriteriaBuilder criteria = CriteriaBuilder.New()
					.Add("Active", 1, ConjunctionsEnum.AndOperator, Operators.Equals);

				trainers = await DatabaseService.GetManyAsync<Trainer>(criteria, DatabaseQueryFlags.NotDeleted);
			}
			else
			{
				// Without the active filter, GetAllAsync is called with no NotDeleted flag.
				trainers = await DatabaseService.GetAllAsync<Trainer>();
			}

			// On non-Android platforms the raw list is returned without extras and without
			// hierarchy narrowing.
			if (Mvx.Resolve<IPlatformFunctionalityService>().Platform != Enums.Platforms.Android)
			{
				return trainers;
			}

			await this.BatchAddTrainerExtras(trainers);

			var trainerList = this.GetFoFamily(trainers);

			// The spontaneous entry is appended after the hierarchy, so it stays available even if
			// it falls outside it.
			var spontaneous = trainers.FirstOrDefault(t => t.Name.ToLowerInvariant() == "spontaneous");

			if (spontaneous != null)
			{
				trainerList.Add(spontaneous);
			}

			return trainerList;
		}

		/// <summary>
		/// Gets a full supervision hierarchy given an individual trainer object.
		/// Example a given FO will contain at least 2 results:
		/// 1. The FO themselves
		/// 2. A supervisor
		/// 
		/// SO the result will be an IEnumerable of at least 2 trainers "Supervision Hierarchy"
		/// </summary>
		/// <param name="allTrainers">list of trainer to extract the supervison / subordinate list from.</param>
		/// <returns>IEnumerable of Trainers.</returns>
		private List<Trainer> GetFoFamily(List<Trainer> allTrainers)
		{
			var trainerList = new List<Trainer>();

			/*
			 * The data coming from the server is such that the session trainerID will not come as part of the main trainer list.
			 * The session trainerID will only appear in the supervisors collection.
			 * This will need sep handling below. 
			 */

			//Adding the FO himself.. he will not emerge as part of the subodinates collection
			var session = Mvx.Resolve<ISessionProvider>();

			// With no session there is no hierarchy root, so the list is empty.
			if (session.UserSession == null) return trainerList;
			var primaryTid = session.UserSession.TrainerId;

			// The session's TrainerId is matched against each trainer's server id.
			var thisFo = allTrainers.Where(t => t.IdOnServer == primaryTid).FirstOrDefault();

			if (thisFo != null)
			{
				trainerList.Add(thisFo);
			}
			else
			{
				// The missing root is logged and an empty list returned, so the caller ends up
				// with at most the spontaneous entry.
				Logger.Exception(new Exception(
						$"Warning: Session Trainer {primaryTid}, not found in current active trainer list, something is seriously wrong with the session."
				));
				return trainerList;
			}

			// add his subordinate
			var subordinateList = allTrainers.Where(t => t.SupervisorId == primaryTid).ToList();
			// Direct subordinates follow the session trainer.
			trainerList.AddRange(subordinateList);

			//now add the complete family 'Suoervision Hierarchy'
			var intemediateList = new List<Trainer>();
			// Only two levels below the root are collected; for example, root 10, trainer 20
			// supervised by 10 and trainer 30 supervised by 20 give [10, 20, 30], while trainers
			// under 30 are left out.
			foreach (var subo in subordinateList)
			{
				var subEmp = allTrainers.Where(t => t.SupervisorId == subo.IdOnServer).ToList();
				intemediateList.AddRange(subEmp);
			}
			trainerList.AddRange(intemediateList);

			return trainerList;
		}


		/// <summary>
		/// Retrieves the corresponding model from the local database.
		/// </summary>
		/// <param name="trainerId">Id of the trainer.</param>
		/// <returns>A Task.</returns>
		public async Task<Trainer> GetTrainerById(int trainerId)
		{
			// The first non-deleted match by server id is returned with its extras attached;
			// otherwise null.
			var trainerList = await DatabaseService.GetManyAsync<Trainer>(CriteriaBuilder.New().Add("IdOnServer", trainerId, ConjunctionsEnum.AndOperator, Operators.Equals), DatabaseQueryFlags.NotDeleted);
			if (trainerList != null && trainerList.Count > 0)
			{
				await this.AddTrainerExtras(trainerList[0]);
				return trainerList[0];
			}
			return null;
		}

		private async Task BatchAddTrainerExtras(List<Trainer> trainers)
		{
			// A null list makes the comparison false, so both null and empty lists are skipped.
			if (trainers?.Count >0)
			{
				foreach (var trainer in trainers)
				{
					await this.AddTrainerExtras(trainer);
				}
			}
		}

		private async Task AddTrainerExtras(Trainer trainer)
		{
			// Takes the first non-deleted TrainerExtras whose TrainerId equals the trainer's
			// server id; when none exists, Extras is left unchanged.
			var trainerExtrasList = await DatabaseService.GetManyAsync<TrainerExtras>(CriteriaBuilder.New().Add("TrainerId", trainer.IdOnServer, ConjunctionsEnum.AndOperator, Operators.Equals), DatabaseQueryFlags.NotDeleted);
			if (trainerExtrasList != null && trainerExtrasList.Count > 0)
			{
				trainer.Extras = trainerExtrasList[0];
			}
		}

		public bool NoTrainersExist => true;


		/// <summary>
		/// Zero offset and row count, and SavesSelf false, are the values this provider reports to
		/// the download handler.
		/// </summary>
		public string DownloadApiEndPoint => BuildSpecificVars.FetchTrainers;

		public int DownloadRecordsOffSet => 0;

		public int DownloadRowsCount => 0;

		public Type DtoType => typeof(TrainerListDto);

		public bool SavesSelf => false;

		public virtual async Task<bool> GetTrainersAvailabilityAsync()
		{
			// Any Trainer row counts, read through DataAccess with no deleted filter.
			return (await DataAccess.Instance.GetAllAsync<Trainer>()).Any();
		}

		public bool DownloadSucceeded(IDtoBase downloadResult)
		{
			// True only when the trainer list is non-null and has at least one entry; a null list
			// gives a null comparison, which is false.
			return (downloadResult as TrainerListDto).TrainerList?.Count > 0;
		}

		public async Task SaveDownloadedAsync(IDtoBase downloadResult)
		{

		}

		public List<int> GetReceivedIds(IDtoBase downloadResult)
		{
			var trainers = downloadResult as TrainerListDto;

			// Returns the server ids of the received trainers, or null for any other DTO type.
			return downloadResult is TrainerListDto
				? (trainers.TrainerList.Select(a => a.IdOnServer).ToList())
				: null;
		}

		public Type ModelType => typeof(Trainer);

		public List<IDbModelsBase> newVersions { get; set; }

		public void PreSaveCallback(object parent)
		{
		}

		public void PostSaveCallback(object dto)
		{
		}

		public async Task CommitDownLoadRecord(IDbModelsBase model)
		{
			// The generic model is cast to DbModelsBase before saving.
			await DatabaseService.SaveAsync(model as DbModelsBase);
		}

		/// <summary>
		/// Fetches trainers of a given trainer type from the system.
		/// </summary>
		/// <param name="typeId"></param>
		/// <returns></returns>
		public List<Trainer> GetTrainersByTrainerTypeId(int typeId, List<Trainer> trainers)
		{
			var result = new List<Trainer>();
			// A null input gives an empty list, not null.
			if (trainers == null) return result;
			
			// Matching trainers keep their input order.
			foreach (var trainer in trainers)
			{
				if (trainer.TypeId == typeId)
				{
					result.Add(trainer);
				}
			}
			return result;
		}

		public int GetSpontaneousTrainerId(List<Trainer> trainers)
		{
			// Matches on the role name held in Extras, case-sensitively, so every trainer in the
			// list needs its Extras loaded.
			var spontaneousTrainer = trainers.Where(trainer => trainer.Extras.TrainerRoleStaticName == "Spontaneous").FirstOrDefault();
			if (spontaneousTrainer == null) return -1; // -1 id for spontaneos not exists in the list
			return spontaneousTrainer.IdOnServer;
		}

		public Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries.TrainerType GetTrainerTypeIdByName(string trainerTypeName, List<Alnetor.Core.DataTransferObjects.Onboarding.AppDictionaries.TrainerType> trainerTypeList)
		{
			// Returns the first type whose name matches exactly and case-sensitively, or null when
			// none does.
			foreach (var trainerType in trainerTypeList)
			{
				if (trainerType.Name == trainerTypeName)
				{
					return trainerType;
				}
			}
			return null;
		}
	}
}
