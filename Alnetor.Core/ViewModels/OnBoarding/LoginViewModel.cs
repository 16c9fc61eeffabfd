using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using RENNOTIA.Mobile.HttpLib.ErrorHandling.Exceptions;
using Alnetor.Core.Database.Models.OnBoarding;
using Alnetor.Core.Database.Models.Trainers;
using Alnetor.Core.Helpers;
using Alnetor.Core.DataTransferObjects.Onboarding.Login;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services;
using Alnetor.Core.Services.Json;
using Alnetor.Core.Services.OnBoarding;
using Alnetor.Core.Services.OnBoarding.Users;
using Alnetor.Core.UiTemplates;

namespace Alnetor.Core.ViewModels.OnBoarding
{
    /// <summary>
    /// The first screen. The user picks the information system (MIS) and logs in through
    /// IUserService.TrainerLoginAsync, online or offline against an earlier login. When the server
    /// lists the user's trainers, one is picked (TrainerId) and the login runs again as that trainer;
    /// once the session has a trainer the dashboard is shown.
    /// </summary>
    public class LoginViewModel : DialogsViewModelBase
    {
        private readonly IMisService _misService = Ioc.Resolve<IMisService>();
        private readonly IUserService _userService = Ioc.Resolve<IUserService>();
        private readonly ListFilterHelper<Trainer> _trainerFilter = new ListFilterHelper<Trainer>((filter, trainers) => trainers
            .Where(t => t.Name.ToLower().Contains(filter.ToLower())).ToList());
        private string _username;
        private string _password;
        private string _loginError;
        private string _serverMessage;
        private Mis _selectedMis;
        private List<Mis> _misList;
        private List<Trainer> _trainers;
        private List<Trainer> _allTrainers;
        private string _trainerFilterText;
        private bool _showMisSelectionUi;
        private bool _progressVisible;
        private bool _textChanged;
        private MvxCommand _refreshMisList;
        private MvxCommand<bool> _login;

        public override void Start()
        {
            base.Start();
            MisList = AsyncHelper.RunSync(() => _misService.GetAllAsync());
        }

        public string Username
        {
            get { return _username; }
            set { _username = value; RaisePropertyChanged(() => Username); RaisePropertyChanged(() => CanLogin); }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; RaisePropertyChanged(() => Password); RaisePropertyChanged(() => CanLogin); }
        }

        public Mis SelectedMis
        {
            get { return _selectedMis; }
            set { _selectedMis = value; RaisePropertyChanged(() => SelectedMis); RaisePropertyChanged(() => CanLogin); }
        }

        /// <summary>
        /// The information systems stored on the device, offered by the MIS selection popup.
        /// </summary>
        public List<Mis> MisList
        {
            get { return _misList; }
            set { _misList = value; RaisePropertyChanged(() => MisList); }
        }

        public bool ShowMisSelectionUi
        {
            get { return _showMisSelectionUi; }
            set { _showMisSelectionUi = value; RaisePropertyChanged(() => ShowMisSelectionUi); }
        }

        public bool ProgressVisible
        {
            get { return _progressVisible; }
            set { _progressVisible = value; RaisePropertyChanged(() => ProgressVisible); RaisePropertyChanged(() => CanLogin); }
        }

        public bool CanLogin => !ProgressVisible && SelectedMis != null
            && !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password);

        public string LoginError
        {
            get { return _loginError; }
            set { _loginError = value; RaisePropertyChanged(() => LoginError); }
        }

        /// <summary>
        /// The trainers the server offers this user; one of them is picked as TrainerId.
        /// </summary>
        public List<Trainer> Trainers
        {
            get { return _trainers; }
            set { _trainers = value; RaisePropertyChanged(() => Trainers); }
        }

        /// <summary>
        /// The search text of the trainer list: Trainers holds the offered trainers whose name holds
        /// it, filtered from the full list each time. TextChanged keeps the search field focused.
        /// </summary>
        public string TrainerFilterText
        {
            get { return _trainerFilterText; }
            set
            {
                _trainerFilterText = value;
                Trainers = _trainerFilter.GetFilteredList(_allTrainers, value);
                RaisePropertyChanged(() => TrainerFilterText);
                TextChanged = true;
            }
        }

        public int TrainerId { get; set; }

        public bool TextChanged
        {
            get { return _textChanged; }
            set { _textChanged = value; RaisePropertyChanged(() => TextChanged); }
        }

        /// <summary>
        /// True while the trainer confirmation is on screen: a login as the picked trainer only
        /// moves on to the dashboard if the user is still there.
        /// </summary>
        public bool ShouldNavigate { get; set; }

        /// <summary>
        /// The server's message when the user has no trainer to log in as.
        /// </summary>
        public string serverMessage
        {
            get { return _serverMessage; }
            set { _serverMessage = value; RaisePropertyChanged(() => serverMessage); }
        }

        public MvxCommand RefreshMisList => _refreshMisList = _refreshMisList ?? new MvxCommand(async () => await RunAsync(async () =>
        {
            var response = await _misService.DownloadListToLocalDbAsync();
            ShowError(response.RequestException);
            MisList = await _misService.GetAllAsync();
            ShowMisSelectionUi = true;
        }));

        /// <summary>
        /// The parameter is true for a login from the form, which lets the server list the user's
        /// trainers, and false for a login as the picked TrainerId.
        /// </summary>
        public MvxCommand<bool> Login => _login = _login ?? new MvxCommand<bool>(async fromForm => await RunAsync(() => LoginAsync(fromForm)));

        private async Task LoginAsync(bool fromForm)
        {
            if (fromForm)
            {
                TrainerId = 0;
            }
            var response = await _userService.TrainerLoginAsync(Username, Password, SelectedMis.IdOnServer, TrainerId);
            if (ShowError(response.RequestException))
            {
                return;
            }
            var dto = response.GetObject(Ioc.Resolve<ICoreJsonService>());
            if (dto.Trainers != null && dto.Trainers.Count > 0)
            {
                Trainers = _allTrainers = dto.Trainers;
            }
            else if (dto.User == null || dto.User.TrainerId <= 0)
            {
                serverMessage = dto.Message;
            }
            else if (fromForm || ShouldNavigate)
            {
                ShowViewModel<DashboardViewModel>();
            }
        }

        private bool ShowError(Exception exception)
        {
            if (exception != null)
            {
                LoginError = exception is NotConnectedToInternetException ? AppResources.GenericNoConnection : exception.Message;
                // the form only marks its fields; the message itself is shown as an alert
                (CoreDialogs as CoreDialogs)?.Alert(LoginError, new[] { AppResources.Ok }, null);
            }
            return exception != null;
        }

        private async Task RunAsync(Func<Task> action)
        {
            ProgressVisible = true;
            try
            {
                LoginError = null;
                await action();
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                LoginError = AppResources.GenericError;
            }
            finally
            {
                ProgressVisible = false;
            }
        }
    }
}
