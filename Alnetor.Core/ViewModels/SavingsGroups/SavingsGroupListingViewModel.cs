/*
 * Drives a screen that lists savings groups. Start loads every project group into SavingsGroups,
 * and typed text filters them against a kept unfiltered copy. A selected row plus a context-menu
 * choice becomes navigation, a delete prompt or a dataset load. The row arrives as
 * SelectedGroupListItem: element 0 is parsed as the group number and element 1 is the group name.
 * Sync progress arrives through SyncStateInformation, which drives the header and the progress
 * dialog. A successful sync or group deletion reloads the list through RefreshGroupsAsync. Viewing
 * datasets fills Cycles and Datasets through GetDatasets, and LoadSelectedDataset and
 * DeleteDataset read that state later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Alnetor.Core.Database;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Core.Enums.Syncing;
using Alnetor.Core.Extensions;
using Alnetor.Core.Services;
using Alnetor.Core.Services.Analytics;
using Alnetor.Core.Services.Database.Persistance;
using Alnetor.Core.Enums;
using Alnetor.Core.Enums.SavingsGroups;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Logging;
using Alnetor.Core.Services.SavingsGroups;
using Alnetor.Core.Services.SavingsGroups.DatasetManipulation.Cycles;
using Alnetor.Core.Services.SavingsGroups.DatasetManipulation.CycleGroupData;
using Alnetor.Core.Services.Reports;
using Alnetor.Core.Services.Syncing;
using Alnetor.Core.UiTemplates;
using Alnetor.Core.ViewModels.DatasetManipulation;
using CoreResources = Alnetor.Core.AppResources;
using Resources = Alnetor.Core.AppResources;

namespace Alnetor.Core.ViewModels.SavingsGroups
{
    /// <summary>
    /// Passed as itself to DownloadDataAsync when a download is requested. All dialogs go through
    /// the lazily built CoreDialogs bound to this instance.
    /// </summary>
    public class SavingsGroupListingViewModel : MvxViewModel, IViewModelsWithDialogs, IEditLauncherViewModel, ISyncStateListener
    {
        #region fields

        /// <summary>
        /// Both services are resolved when the view model is constructed, so the Ioc container must
        /// already hold their registrations by then.
        /// </summary>
        private readonly ISavingsGroupService savingsGroupService = Ioc.Resolve<ISavingsGroupService>();
        private readonly ILoggingService logger = Ioc.Resolve<ILoggingService>();

        private GroupListingHeaderType _headerType;
        private List<SavingsGroup> _savingsGroups;
        /// <summary>
        /// The full list that filtering always starts from, so both narrowing and widening the text
        /// work. For example, typing "ab" and then deleting back to "a" filters this same copy
        /// again rather than the shorter "ab" result.
        /// </summary>
        private List<SavingsGroup> _unfilteredResults;
        private string _filterText;
        private string _noGroupsMessage;
        private List<object> _selectedGroupListItem;
        private MenuItem _selectedMenuItem;

        private bool _startViewDatasetNavigation;
        private bool _hasNoDataset;
        private DatabaseOperationStatus _databaseOperationStatus;
        private bool _showDeletGroupToastNow;
        private SavingsGroup _savingsGroup;

        private ICoreDialogs _coreDialogs;
        private SyncStateInformation _syncStateInformation;
        private MvxCommand _saveCommand;
        private SynchronizationStates _syncState;

        private bool _showViewDatasetPopover;
        private string _viewTitle;
        private bool _showDeleteDatasetPrompt;

        public AnalyticsService AnalyticsService { get; private set; }

        #endregion

        #region properties

        public string FilterText
        {
            get { return _filterText; }
            set
            {
                #region backuping up unfiltered results

                // A fresh copy is taken only on the change from empty to non-empty text. While
                // text stays non-empty, the SavingsGroups setter also leaves the copy alone, so it
                // keeps holding the full list.
                if (String.IsNullOrEmpty(_filterText) && !String.IsNullOrEmpty(value))
                {
                    _unfilteredResults = this.SavingsGroups.GetCopy();
                }

                #endregion

                // Assigning the text before SavingsGroups is set below matters: the SavingsGroups
                // setter sees non-empty text and does not overwrite the unfiltered copy with the
                // filtered list.
                _filterText = value;

                // Clearing the text restores the full list, and the SavingsGroups setter then
                // copies it again because the filter is now empty.
                if (string.IsNullOrEmpty(value))
                {
                    this.SavingsGroups = _unfilteredResults;
                    return;
                }

                // Matching ignores case and checks either the number formatted by ToMisNumber or
                // the name. For example, "Ab" matches the name "Kabale" because both sides are
                // lowered.
                this.SavingsGroups = _unfilteredResults
                    .Where(g => g.GroupNo.ToMisNumber().ToLower().Contains(FilterText.ToLower()) ||
                                g.GroupName.ToLower().Contains(FilterText.ToLower()))
                    .ToList();

                RaisePropertyChanged(() => FilterText);
            }
        }

        public string NoGroupsMessage
        {
            get { return _noGroupsMessage; }
            set
            {
                _noGroupsMessage = value;

                RaisePropertyChanged(() => NoGroupsMessage);
            }
        }

        /// <summary>
        /// ExecuteMenu and DeleteGroupCallback parse element 0 with int.Parse as the group number,
        /// and ShowDeletePrompt casts element 1 to string as the group name.
        /// </summary>
        public List<object> SelectedGroupListItem
        {
            get { return _selectedGroupListItem; }
            set
            {
                _selectedGroupListItem = value;
                RaisePropertyChanged(() => SelectedGroupListItem);
            }
        }

        /// <summary>
        /// Every assignment runs ExecuteMenu, including the resets to None that the menu handlers
        /// make. Those resets reach ExecuteMenu again, which still parses the group number but
        /// matches no case.
        /// </summary>
        public MenuItem SelectedMenuItem
        {
            get { return _selectedMenuItem; }
            set
            {
                _selectedMenuItem = value;

                ExecuteMenu(value);

                RaisePropertyChanged(() => SelectedMenuItem);
            }
        }

        /// <summary>
        /// When true, a finished ViewDataset load only raises StartViewDatasetNavigation, instead
        /// of navigating or opening the popover.
        /// </summary>
        public bool SuppressViewDatasetNavigation { get; set; }

        public bool StartViewDatasetNavigation
        {
            get { return _startViewDatasetNavigation; }
            set
            {
                _startViewDatasetNavigation = value;
                RaisePropertyChanged(() => StartViewDatasetNavigation);
            }
        }

        private void ExecuteMenu(MenuItem selectedMenuItem)
        {
            // Parsed before the switch for every menu value, so int.Parse throws if element 0's
            // text is not an integer, even for None.
            var grpNo = int.Parse(SelectedGroupListItem[0].ToString());

            switch (selectedMenuItem)
            {
                case MenuItem.DeleteGroup:
                    ShowDeletePrompt(SelectedGroupListItem);
                    break;
                case MenuItem.EditStaticData:

                    // The group lookup and navigation run on a thread-pool task. The menu is reset
                    // to None once navigation has been requested.
                    Task.Run(async () =>
                    {
                        var group = await savingsGroupService.GetGroupByGroupNumber(grpNo);

                        Edit(group.IdOnServer);
                        SelectedMenuItem = MenuItem.None;
                    });

                    break;
                case MenuItem.ViewDataset:

                    // The list is emptied and the empty state is shown before the background load
                    // starts. GetDatasets then sets HasNoDataset from the real count once a group
                    // is found.
                    Datasets = new ObservableCollection<CycleGroupData>();
                    HasNoDataset = true;

                    Task.Run(async () =>
                    {
                        await GetDatasets(grpNo);

                        // There are three outcomes: the suppress flag signals the view, exactly
                        // one dataset opens it directly, and zero or several datasets open the
                        // popover. For example, a group with no datasets shows the popover with
                        // HasNoDataset true.
                        if (SuppressViewDatasetNavigation)
                        {
                            StartViewDatasetNavigation = true;
                        }
                        else if (Datasets.Count == 1)
                        {
                            // With one dataset, it is paired with the cycle that owns it.
                            GoToDatasetScreen(ViewModelNavType.Edit, SavingsGroup.IdOnServer, Datasets?[0].CycleId ?? 0, Datasets?[0].IdOnServer ?? 0, NavFromModel.GroupList);
                        }
                        else
                        {
                            // The popover lets the user choose; the choice comes back through
                            // LoadSelectedDataset.
                            ShowViewDatasetPopover = true;
                        }

                        SelectedMenuItem = MenuItem.None;
                    });

                    break;
                case MenuItem.AddDataset:

                    Task.Run(async () =>
                    {
                        var group = await savingsGroupService.GetGroupByGroupNumber(grpNo);

                        GoToDatasetScreen(ViewModelNavType.New, group.IdOnServer, 0, 0, NavFromModel.GroupList);
                        SelectedMenuItem = MenuItem.None;
                    });

                    break;
                case MenuItem.ViewPerformanceRport:

                    Task.Run(async () =>
                    {
                        var group = await savingsGroupService.GetGroupByGroupNumber(grpNo);

                        GoToGprReportScreen(group);
                        SelectedMenuItem = MenuItem.None;
                    });

                    break;
            }
        }

        #region datasets medthods and properties

        /// <summary>
        /// Loads the group into SavingsGroup, then its cycles into Cycles, then each cycle's group
        /// data. Each cycle's datasets are appended newest collection date first, and cycles keep
        /// their service order. For example, cycle A with March and January datasets followed by
        /// cycle B with February yields March, January, February. If no group is found, Datasets
        /// stays empty and Cycles and HasNoDataset keep their earlier values.
        /// </summary>
        private async Task<ObservableCollection<CycleGroupData>> GetDatasets(int grpNo)
        {
            // get cycles and datasets
            Datasets = new ObservableCollection<CycleGroupData>();
            SavingsGroup = await savingsGroupService.GetGroupByGroupNumber(grpNo);

            // assign cycle and groupData to it
            if (SavingsGroup != null)
            {
                Cycles = await Mvx.Resolve<ICyclesService>().GetGroupCyclesAsync(SavingsGroup.IdOnServer);

                if (Cycles?.Count > 0)
                {
                    foreach (var cycle in Cycles)
                    {
                        // The group data is stored on each cycle because LoadSelectedDataset and
                        // DeleteDataset later walk cycle.GroupData to find a dataset's owner.
                        cycle.GroupData = await Mvx.Resolve<ICycleGroupDataService>().GetCycleGroupDatas(cycle.IdOnServer);
                        if (cycle.GroupData?.Count > 0)
                        {
                            foreach (var dataset in cycle.GroupData.OrderByDescending(g => g.CollectionDate))
                            {
                                Datasets.Add(dataset);
                            }
                        }
                    }
                }

                HasNoDataset = Datasets.Count == 0;
            }

            return Datasets;
        }

        /// <summary>
        /// Searches the cycles loaded by GetDatasets for the one holding the dataset with this id,
        /// then opens that dataset for editing under the current SavingsGroup. Nothing happens if
        /// no cycle holds it.
        /// </summary>
        public void LoadSelectedDataset(int idOnServer)
        {
            Cycle cy = null;
            foreach (var cycle in Cycles)
            {
                foreach (var gd in cycle.GroupData)
                {
                    if (gd.IdOnServer == idOnServer)
                    {
                        cy = cycle;
                        break;
                    }
                }
            }

            if (cy != null)
            {
                GoToDatasetScreen(ViewModelNavType.Edit, this.SavingsGroup.IdOnServer, cy.IdOnServer, idOnServer, NavFromModel.GroupList);
            }
        }

        List<Cycle> Cycles { get; set; }

        public bool HasNoDataset
        {
            get { return _hasNoDataset; }
            set
            {
                _hasNoDataset = value;
                RaisePropertyChanged(() => HasNoDataset);
            }
        }

        public ObservableCollection<CycleGroupData> Datasets { get; set; }

        public CycleGroupData SelectedDataset { get; set; }

        #endregion

        /// <summary>
        /// The menu is reset before the alert appears. Button index 0 is Delete and index 1 is
        /// DoNotDelete, and the index is what DeleteGroupCallback receives.
        /// </summary>
        private void ShowDeletePrompt(List<object> selectedGroupListItem)
        {
            SelectedMenuItem = MenuItem.None;

            ShowAlert(string.Empty,
                String.Format(Resources.ActionDeleteGroupWarning, (string)selectedGroupListItem[1]),
                new[] { Resources.Delete, Resources.DoNotDelete },
                DeleteGroupCallback);
        }

        /// <summary>
        /// Only index 0, the Delete button, proceeds. The group number is read again from the
        /// still-selected row.
        /// </summary>
        private void DeleteGroupCallback(int button)
        {
            if (button != 0)
            {
                return;
            }

            var grpNo = int.Parse(SelectedGroupListItem[0].ToString());
            try
            {
                // RunSync blocks until the delete finishes, so the status set afterwards reflects
                // it. Success is set whenever DeleteAsync returns without throwing, whatever bool
                // it returns. The current visible list is handed to the service along with the
                // number.
                AsyncHelper.RunSync(async () =>
                {
                    bool result = await savingsGroupService.DeleteAsync(grpNo, SavingsGroups.Cast<ISavingsGroup>().ToList());

                    return result;
                });

                DatabaseOperationStatus = DatabaseOperationStatus.Success;
            }
            catch (Exception ex)
            {
                logger.Exception(ex);
                DatabaseOperationStatus = DatabaseOperationStatus.Failed;
            }
        }

        public DatabaseOperationStatus DatabaseOperationStatus
        {
            get { return _databaseOperationStatus; }
            set
            {
                _databaseOperationStatus = value;

                // Success reloads the list through a command whose async body is not awaited here,
                // so the toast flag can be raised before the reload ends. Failed only raises the
                // change.
                if (value == DatabaseOperationStatus.Success)
                {
                    new MvxCommand(async () =>
                    {
                        await RefreshGroupsAsync();
                    }
                        ).Execute(null);

                    ShowDeletGroupToastNow = true;
                }

                RaisePropertyChanged(() => DatabaseOperationStatus);
            }
        }

        public bool ShowDeletGroupToastNow
        {
            get { return _showDeletGroupToastNow; }
            set
            {
                _showDeletGroupToastNow = value;

                RaisePropertyChanged(() => ShowDeletGroupToastNow);
            }
        }

        /// <summary>
        /// Does nothing unless CoreDialogs is the concrete CoreDialogs type.
        /// </summary>
        private void ShowAlert(string title, string text, string[] buttons, Action<int> buttonClickedCallback)
        {
            (CoreDialogs as CoreDialogs)?.Alert(title, text, buttons, buttonClickedCallback, 5000);
        }

        /// <summary>
        /// The unfiltered copy is refreshed only while no filter text is set. A reload during
        /// filtering therefore replaces the visible list but leaves the copy untouched.
        /// </summary>
        public List<SavingsGroup> SavingsGroups
        {
            get { return _savingsGroups; }
            set
            {
                _savingsGroups = value;

                if (String.IsNullOrEmpty(FilterText))
                {
                    _unfilteredResults = this.SavingsGroups.GetCopy();
                }

                RaisePropertyChanged(() => SavingsGroups);
            }
        }

        public SavingsGroup SavingsGroup
        {
            get { return _savingsGroup; }
            set
            {
                _savingsGroup = value;
                RaisePropertyChanged(() => SavingsGroup);
            }
        }

        public GroupListingHeaderType HeaderType
        {
            get { return _headerType; }
            set
            {
                _headerType = value;
                RaisePropertyChanged(() => HeaderType);
            }
        }

        #endregion

        #region method overrides

        /// <summary>
        /// Creates the analytics service and resolves the sync service so it exists before the
        /// group load. It then loads the groups synchronously. Any exception is logged and
        /// rethrown, so a failed load fails Start itself.
        /// </summary>
        public override void Start()
        {
            try
            {
                base.Start();

                // initialise services
                AnalyticsService = new AnalyticsService();

                Mvx.Resolve<ISyncService>(); // make sure it is constructed before the view models

                AsyncHelper.RunSync(async () =>
                {
                    await RefreshGroupsAsync();
                });
            }
            catch (Exception e)
            {
                Mvx.Resolve<ILoggingService>().Error(e);
                throw;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Cast throws InvalidCastException if the service returns any item that is not a
        /// SavingsGroup. Assigning the list goes through the SavingsGroups setter and its copy
        /// rule.
        /// </summary>
        public async Task RefreshGroupsAsync()
        {
            // get groups

            var groups = await savingsGroupService.GetAllProjectGroupsAsync();

            // Map to SQLIte derived groups
            SavingsGroups = groups.Cast<SavingsGroup>().ToList();
        }

        #region Syncing

        /// <summary>
        /// Created on first read and bound to this view model. Setting null, as
        /// DeleteDatasetCallBack does, makes the next read build a new instance.
        /// </summary>
        public ICoreDialogs CoreDialogs
        {
            get
            {
                _coreDialogs = _coreDialogs ?? new CoreDialogs(this);
                return _coreDialogs;
            }
            set
            {
                _coreDialogs = value;
                RaisePropertyChanged(() => CoreDialogs);
            }
        }

        private void ShowProgressDialog(string text)
        {
            (CoreDialogs as CoreDialogs)?.ShowProgress(text, null);
        }

        private void HideProgressDialog(Action action)
        {
            (CoreDialogs as CoreDialogs)?.HideProgress(action);
        }

        /// <summary>
        /// Forwards the contained state to SyncState, which updates the header and the progress
        /// dialog; a null value throws on that access.
        /// </summary>
        public SyncStateInformation SyncStateInformation
        {
            get { return _syncStateInformation; }
            set
            {
                _syncStateInformation = value;
                SyncState = value.SyncState;
            }
        }

        public MvxCommand SaveCommand
        {
            get { return _saveCommand; }
            set
            {
                _saveCommand = value;
                RaisePropertyChanged(() => SaveCommand);
            }
        }

        public SynchronizationStates SyncState
        {
            get { return _syncState; }
            set
            {
                _syncState = value;

                // In-progress shows the downloading header and a progress dialog. Failure and
                // success hide the progress first and apply their header change in the callback
                // that HideProgress receives. Success also reloads the groups synchronously inside
                // that callback, so the list then holds the downloaded groups.
                switch (value)
                {
                    case SynchronizationStates.NotSyncing:
                        {
                            HeaderType = GroupListingHeaderType.None;
                            break;
                        }
                    case SynchronizationStates.SyncingFailed:
                        {
                            HideProgressDialog(() => HeaderType = GroupListingHeaderType.OfferDownloadResumption);
                            break;
                        }

                    case SynchronizationStates.SyncingInProgress:
                        {
                            HeaderType = GroupListingHeaderType.DownloadingGroups;
                            ShowProgressDialog(CoreResources.DownloadingGroups);
                            break;
                        }

                    case SynchronizationStates.SyncingSucceeded:
                        {
                            // The list then shows the downloaded groups.
                            HideProgressDialog(() =>
                            {
                                HeaderType = GroupListingHeaderType.None;
                                AsyncHelper.RunSync(RefreshGroupsAsync);
                            });
                            break;
                        }

                }
            }
        }

        /// <summary>
        /// set to true to download new groups from the server
        /// </summary>
        public bool TryDownloadNow
        {
            // Write-only trigger: false is ignored, and true starts the download on a thread-pool
            // task without waiting for it.
            set
            {
                if (!value)
                    return;

                Task.Run(async () =>
                {
                    // download new and renewed groups from the server
                    await savingsGroupService.DownloadDataAsync(this);
                });
            }
        }

        #endregion

        public bool ShowViewDatasetPopover
        {
            get
            {
                return _showViewDatasetPopover;
            }
            set
            {
                _showViewDatasetPopover = value;
                RaisePropertyChanged(() => ShowViewDatasetPopover);
            }
        }

        /// <summary>
        /// Opens AddGroupViewModel in edit mode for the given server id. The bundle entry asks for
        /// it to be shown as an overlay on top of this view.
        /// </summary>
        public void Edit(int idOnServer)
        {
            ShowViewModel<AddGroupViewModel>(
                new { navmode = ViewModelNavType.Edit, idOnServer },
                new MvxBundle(new Dictionary<string, string>()
                {
                        {
                            "NavigationMode",
                            NavigationMode.OverlayTopView.ToString()
                        }
                }));
        }

        /// <summary>
        /// Ids travel as named properties of an anonymous object. AddDataset passes 0 for both the
        /// cycle and dataset ids when creating a new dataset.
        /// </summary>
        public void GoToDatasetScreen(ViewModelNavType navmode, int groupIdOnServer, int cycleIdOnServer, int datasetIdOnServer, NavFromModel navFrom)
        {

            ShowViewModel<DatasetViewModel>(new
            {
                navmode = navmode,
                groupIdOnServer = groupIdOnServer,
                cycleIdOnServer = cycleIdOnServer,
                datasetIdOnServer = datasetIdOnServer,
                navFrom = navFrom
            }, new MvxBundle(new Dictionary<string, string>()
            {
                {
                    "NavigationMode",
                    NavigationMode.OverlayTopView.ToString()
                }
            }));
        }

        /// <summary>
        /// Stored upper-cased; a null value stays null because of the null-conditional call.
        /// </summary>
        public string ViewTitle
        {
            get
            {
                return _viewTitle;
            }
            set
            {
                _viewTitle = value?.ToUpper();
                RaisePropertyChanged(() => ViewTitle);
            }
        }

        /// <summary>
        /// The title is set to the Back text before leaving. Unlike the overlays used by Edit and
        /// GoToDatasetScreen, this report replaces the top view.
        /// </summary>
        public void GoToGprReportScreen(SavingsGroup group)
        {
            ViewTitle = CoreResources.Back;

            ShowViewModel<GprReportViewModel>(
                new { IdOnServer = group.IdOnServer, GroupNo = group.GroupNo },
                new MvxBundle(new Dictionary<string, string>()
                {
                        {
                            "NavigationMode",
                            NavigationMode.ReplaceTopView.ToString()
                        }
                }));
        }

        /// <summary>
        /// Setting true shows an alert naming the dataset by its short-date collection date, so
        /// SelectedDataset must already be set. Index 0 is DeleteDataset and index 1 is
        /// KeepDataset. This setter raises no change notification.
        /// </summary>
        public bool ShowDeleteDatasetPrompt
        {
            get
            {
                return _showDeleteDatasetPrompt;
            }
            set
            {
                _showDeleteDatasetPrompt = value;
                if (ShowDeleteDatasetPrompt)
                {
                    ShowAlert(string.Empty,
                    string.Format(Resources.DeleteDatasetWarning, SelectedDataset.CollectionDate.ToString("d")),
                    new[] { Resources.DeleteDataset, Resources.KeepDataset },
                    DeleteDatasetCallBack);
                }
            }
        }

        /// <summary>
        /// Any button other than index 0 clears the prompt flag through its field and drops
        /// CoreDialogs so the next use builds a fresh one. Index 0 runs the deletion.
        /// </summary>
        public async void DeleteDatasetCallBack(int button)
        {
            if (button != 0)
            {
                _showDeleteDatasetPrompt = false;
                CoreDialogs = null;
                return;
            }

            await DeleteDataset();
        }

        /// <summary>
        /// Deletion is a soft delete. The dataset, and its owning cycle when it holds no other
        /// dataset, are flagged with SystemStatus 1 and IsDeleted, then the cycle is saved together
        /// with the group through the nested saver as a local change, so the next sync uploads it.
        /// This requires SelectedDataset, Cycles and SavingsGroup from an earlier GetDatasets.
        /// </summary>
        public async Task DeleteDataset()
        {
            var infoMessage = string.Empty;
            try
            {
                var service = Mvx.Resolve<INestedObjectsSaverService>();

                // The owning cycle is found by matching SelectedDataset.CycleId to a cycle's
                // IdOnServer among the cycles loaded by GetDatasets.
                var cycle = Cycles.Find(x => x.IdOnServer == SelectedDataset.CycleId);

                // The owning cycle is also flagged as deleted when no other dataset of it is left.
                if (cycle.GroupData.All(dataset => dataset == SelectedDataset || dataset.IsDeleted))
                {
                    // Example: if the cycle holds the selected dataset and one already flagged as
                    // deleted, All is true and the cycle is flagged too. If any other dataset is
                    // still live, the cycle is left as is.
                    cycle.SystemStatus = (int)SystemStatuses.Deleted;
                    cycle.IsDeleted = true;
                }

                // Only this one cycle is saved, together with the group. The dataset flags set
                // below are made before the save call.
                var cycles = new List<Cycle>() { cycle };

                var gd = SelectedDataset;
                gd.SystemStatus = (int)SystemStatuses.Deleted;
                gd.IsDeleted = true;

                await service.SaveAsync(cycles, SavingsGroup, isServerRecord: false);

                // Reached only after SaveAsync completes. The shown list then drops the dataset
                // and the empty state is recomputed from the remaining count.
                infoMessage = string.Format(Resources.DeleteDataseSuccess, SelectedDataset.CollectionDate.ToString("d"));

                Datasets.Remove(SelectedDataset);

                HasNoDataset = Datasets.Count == 0;
            }
            catch (Exception ex)
            {
                // The failure text carries both the dataset date and the exception message.
                infoMessage = string.Format(Resources.DeleteDataseFail, SelectedDataset.CollectionDate.ToString("d"), ex.Message);
            }
            finally
            {
                // Both the success and failure paths fill infoMessage, so either way an alert
                // appears. It has no buttons and no callback.
                if (!String.IsNullOrEmpty(infoMessage))
                {
                    ShowAlert(string.Empty,
                    infoMessage, null, null);
                }
            }
        }

        #endregion
    }
}
