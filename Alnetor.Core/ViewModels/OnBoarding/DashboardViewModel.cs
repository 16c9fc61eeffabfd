using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using Alnetor.Core.Database.Models.Trainers;
using Alnetor.Core.Helpers;
using Alnetor.Core.Enums;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services;
using Alnetor.Core.Services.OnBoarding.Users;
using Alnetor.Core.Services.Trainers;
using Alnetor.Core.UiTemplates;
using Alnetor.Core.ViewModels.DatasetManipulation;
using Alnetor.Core.ViewModels.SavingsGroups;
using Alnetor.Core.ViewModels.Syncing;

namespace Alnetor.Core.ViewModels.OnBoarding
{
    /// <summary>
    /// The home screen. It carries SyncViewModel's sync (version check, upload and download, and
    /// SyncRecords for the warnings and errors), lets the user switch to another field officer
    /// profile, and opens the group list, the new group and the add dataset screens.
    /// </summary>
    public class DashboardViewModel : SyncViewModel
    {
        private readonly ListFilterHelper<Trainer> _trainerFilter = new ListFilterHelper<Trainer>((filter, trainers) => trainers
            .Where(t => t.Name.ToLower().Contains(filter.ToLower())).ToList());
        private List<Trainer> _trainers;
        private List<Trainer> _allTrainers;
        private string _trainerFilterText;
        private bool _showTrainerList;
        private MvxAsyncCommand<int> _confirmProfileSwitchCommand;

        public override void Start()
        {
            base.Start();
            RefreshInfo();
        }

        /// <summary>
        /// The field officer profiles the user can switch to.
        /// </summary>
        public List<Trainer> Trainers
        {
            get { return _trainers; }
            set { _trainers = value; RaisePropertyChanged(() => Trainers); }
        }

        /// <summary>
        /// The search text of the profile list: Trainers holds the profiles whose name holds it,
        /// filtered from the full list each time.
        /// </summary>
        public string TrainerFilterText
        {
            get { return _trainerFilterText; }
            set
            {
                _trainerFilterText = value;
                Trainers = _trainerFilter.GetFilteredList(_allTrainers, value);
                RaisePropertyChanged(() => TrainerFilterText);
            }
        }

        public bool ShowTrainerList
        {
            get { return _showTrainerList; }
            set
            {
                // read when the list opens: the trainers come with a sync, which may have run since the start
                if (value)
                    Trainers = _allTrainers = AsyncHelper.RunSync(() => Ioc.Resolve<ITrainersService>().GetAllActiveFieldOfficers());
                _showTrainerList = value;
                RaisePropertyChanged(() => ShowTrainerList);
            }
        }

        /// <summary>
        /// Logs in again as the given trainer. If that fails the current session stays.
        /// </summary>
        public MvxAsyncCommand<int> ConfirmProfileSwitchCommand => _confirmProfileSwitchCommand = _confirmProfileSwitchCommand ?? new MvxAsyncCommand<int>(async trainerId =>
        {
            var userService = Ioc.Resolve<IUserService>();
            var session = userService.UserSession;
            string error = null;
            try
            {
                var response = await userService.TrainerLoginAsync(session.Username, session.ClearTextPassword, session.MisId, trainerId);
                error = response.RequestException?.Message;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                error = e.Message;
            }
            if (userService.UserSession.TrainerId != trainerId)
            {
                userService.UserSession = session;
                (CoreDialogs as CoreDialogs)?.Alert(error ?? AppResources.LoginFailed, new[] { AppResources.Ok }, null);
                return;
            }
            RefreshInfo();
        });

        public MvxCommand ShowGroupListCommand => new MvxCommand(() => ShowViewModel<SavingsGroupListingViewModel>());

        public MvxCommand AddGroupCommand => new MvxCommand(() => ShowViewModel<AddGroupViewModel>(new { navmode = ViewModelNavType.New, idOnServer = 0 }));

        public MvxCommand AddDatasetCommand => new MvxCommand(() => ShowViewModel<AddDatasetSelectGroupViewModel>());
    }
}
