/*
 * Signs a user in online or offline and keeps the local user record and the shared Session in step
 * with the outcome. Each public login entry point first replaces UserSession with a new Session
 * holding the entered credentials, because later helpers write project, user and trainer ids and
 * the token into it. Offline checks match a salted hash of the credentials against stored User
 * rows. Online checks post the credentials to the login endpoint and store the returned user. Both
 * paths end in ServerResponse objects whose RawResponse holds serialized JSON, so callers read
 * them the same way whichever path ran.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RENNOTIA.Mobile.DatabaseLib.Enums;
using RENNOTIA.Mobile.DatabaseLib.Services.Database.Querying;
using RENNOTIA.Mobile.HttpLib;
using RENNOTIA.Mobile.HttpLib.CallBuilders;
using RENNOTIA.Mobile.HttpLib.Enums;
using RENNOTIA.Mobile.HttpLib.Helpers;
using Alnetor.Core.Config;
using Alnetor.Core.DataTransferObjects.Onboarding.Login;
using Alnetor.Core.Database.Models.OnBoarding;
using Alnetor.Core.Services.Api;
using Alnetor.Core.Services.Json;
using Alnetor.Core.Services.PlatformFunctionality;
using Alnetor.Core.InversionOfControl;

namespace Alnetor.Core.Services.OnBoarding.Users
{
    internal class UserService : ServicesBase, IUserService, ISessionProvider
    {
        private readonly IPlatformFunctionalityService _platformService;
        private readonly IApiService _loginApiService;
        private readonly ICoreJsonService _coreJsonService;

        public Session UserSession { get; set; }

        /// <summary>
        /// Dependencies come from the static Ioc container, so it must have these services
        /// registered before a UserService is created.
        /// </summary>
        public UserService() : base()
        {
            _platformService = Ioc.Resolve<IPlatformFunctionalityService>();
            _loginApiService = Ioc.Resolve<IApiService>();
            _coreJsonService = Ioc.Resolve<ICoreJsonService>();
        }

        /// <summary>
        /// Builds the offline result first and then copies the user's ids into the session; with a
        /// null user it returns a failure carrying the offline-failed message and leaves the
        /// session unchanged.
        /// </summary>
        private ServerResponse<LoginDto> OfflineUserAuthentication(User user)
        {
            try
            {
                ServerResponse<LoginDto> serverResponse = CreateLoginDtoResponse(user, AppResources.LoginOfflineFailed);
                CreateUserSession(user);
                return serverResponse;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                throw;
            }
        }

        /// <summary>
        /// Offline sessions carry an empty token, since no server call produced one; UserSession
        /// must already be assigned or this throws.
        /// </summary>
        private void CreateUserSession(User user)
        {
            if (user != null)
            {
                UserSession.ProjectId = user.ProjectId;
                UserSession.LocalUserId = user.Id;
                UserSession.TrainerId = user.TrainerId;
                UserSession.Token = string.Empty;
            }
        }

        private ServerResponse<LoginDto> CreateLoginDtoResponse(User user, string message = "")
        {
            if (user == null)
            {
                return FailedLoginResponse(message);
            }
            return SuccessFulLoginResponse(user);
        }

        /// <summary>
        /// RawResponse is an empty JSON object, so callers that deserialize it get an empty
        /// LoginDto instead of a parse error.
        /// </summary>
        private ServerResponse<LoginDto> FailedLoginResponse(string message)
        {
            var serverResponse = new ServerResponse<LoginDto>
            {
                RequestException = new Exception(message),
                RawResponse = "{}",
                IsSuccessStatus = false
            };
            return serverResponse;
        }

        /// <summary>
        /// Builds a success response that looks like a server reply: Result is the lowest value in
        /// ApiService.SuccessStatusRange, and the LoginDto is serialized into RawResponse.
        /// </summary>
        private ServerResponse<LoginDto> SuccessFulLoginResponse(User user)
        {
            var dto = new LoginDto { Message = AppResources.Ok, User = user, Token = string.Empty, Result = ApiService.SuccessStatusRange.Min() };
            var serverResponse = new ServerResponse<LoginDto>
            {
                RequestException = null,
                RawResponse = Resolver.Resolve<IJsonConverter>().Serialize(dto),
                IsSuccessStatus = true
            };
            return serverResponse;
        }

        /// <summary>
        /// Chooses online or offline by the connection state when the call starts; in both branches
        /// HandleUserLoginAsync fills the session and saves any returned user.
        /// </summary>
        public async Task<ServerResponse<LoginDto>> LoginAsync(string username, string clearTextPassword, int misId)
        {
            try
            {
                UserSession = new Session
                {
                    Username = username,
                    ClearTextPassword = clearTextPassword,
                    MisId = misId
                };

                User user;
                ServerResponse<LoginDto> response;

                if (_platformService.ConnectionExists)
                {
                    var onlineLoginResponse = await LoginOnlineAsync(username, clearTextPassword, misId);
                    // GetObject parses the response body; the null-conditional accesses mean a
                    // missing body gives a null user and token rather than an exception.
                    var loginDto = onlineLoginResponse.GetObject(_coreJsonService);
                    response = await HandleUserLoginAsync(loginDto?.User, onlineLoginResponse, loginDto?.Token);
                }
                else
                {
                    user = await LoginOfflineAsync(username, clearTextPassword, misId);
                    response = await HandleUserLoginAsync(user, null, string.Empty);
                }

                return response;
            }
            catch (Exception e)
            {
                Logger.Error(e, true);
                throw;
            }
        }

        /// <summary>
        /// Online callers pass the server response, which is returned as is; offline callers pass
        /// null, and a replacement response is built here from the user. A non-null user updates
        /// the session ids and is saved locally; the token is always written, even when null.
        /// </summary>
        private async Task<ServerResponse<LoginDto>> HandleUserLoginAsync(User user, ServerResponse<LoginDto> response, string token)
        {
            try
            {
                // The connection is checked again here instead of trusting the caller, so a
                // response passed in while offline is overwritten.
                if (_platformService.ConnectionExists == false)
                {
                    if (user == null)
                    {
                        response = new ServerResponse<LoginDto>
                        {
                            RequestException = new Exception(AppResources.LoginOfflineFailed),
                            RawResponse = "{}",
                            IsSuccessStatus = false
                        };
                    }
                    else
                    {
                        var dto = new LoginDto { Message = AppResources.Ok, User = user, Token = string.Empty, Result = ApiService.SuccessStatusRange.Min() };
                        response = new ServerResponse<LoginDto>
                        {
                            RequestException = null,
                            RawResponse = Resolver.Resolve<IJsonConverter>().Serialize(dto),
                            IsSuccessStatus = true
                        };
                    }
                }

                if (user != null)
                {
                    UserSession.ProjectId = user.ProjectId;
                    UserSession.LocalUserId = user.Id;
                    UserSession.TrainerId = user.TrainerId;
                    await SaveUser(user);
                }

                UserSession.Token = token;
                return response;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                throw;
            }
        }

        /// <summary>
        /// The trainer login resolves a trainer id from the local database first and then lets
        /// TrainerLoginHelper do the remote work. The session and stored user are only updated when
        /// the reply names a valid user and no list of trainers to pick from.
        /// </summary>
        public async Task<ServerResponse<TrainerLoginDto>> TrainerLoginAsync(string username, string clearTextPassword, int misId, int trainerId)
        {
            try
            {
                UserSession = new Session
                {
                    Username = username,
                    ClearTextPassword = clearTextPassword,
                    MisId = misId
                };

                // The entered trainer id narrows the local lookup only when it is positive. If a
                // local user matches, its TrainerId replaces the entered one for everything that
                // follows.
                var localUser = await LoginOfflineAsync(username, clearTextPassword, misId, trainerId);
                if (localUser != null)
                {
                    trainerId = localUser.TrainerId;
                }

                // Trainer Process
                var trainerHelper = new TrainerLoginHelper();
                var response = await trainerHelper.LoginAsync(localUser, username, misId, clearTextPassword, trainerId);

                // Not successful
                if (response.RequestException != null)
                {
                    return response;
                }

                // RawResponse is deserialized as a TrainerLoginDto; when the helper reported no
                // RequestException, the body is assumed to parse to a non-null object.
                var trainerDto = Resolver.Resolve<ICoreJsonService>().Deserialize<TrainerLoginDto>(response.RawResponse);

                // Not successful
                if (trainerDto.User == null || trainerDto.User.TrainerId < 0)
                {
                    return response;
                }

                // A non-empty Trainers list skips the session and save steps, and the response
                // goes back with the list in it.
                if (trainerDto.Trainers == null || trainerDto.Trainers.Count == 0)
                {
                    AlignRemoteAndLocalUsers(localUser, trainerDto);

                    IsTrainerFromRemote(trainerId, trainerDto);

                    // Only the side effects matter here: the session update and the local save.
                    // The returned response is ignored, and the caller gets the re-serialized
                    // trainerDto instead.
                    await HandleUserLoginAsync(trainerDto.User, null, trainerDto.Token);
                }

                // Re-serializing sends the Id and IsTrainerFromRemote changes made above back to
                // the caller.
                response.RawResponse = Resolver.Resolve<ICoreJsonService>().Serialize(trainerDto);
                return response;
            }
            catch (Exception e)
            {
                Logger.Error(e, true);
                throw;
            }
        }

        /// <summary>
        /// Reusing the local Id lets SaveUser update the existing row, and the local
        /// IsTrainerFromRemote flag is kept over the server's.
        /// </summary>
        private void AlignRemoteAndLocalUsers(User localUser, TrainerLoginDto trainerDto)
        {
            if (localUser == null)
            {
                return;
            }

            trainerDto.User.Id = localUser.Id;
            trainerDto.User.IsTrainerFromRemote = localUser.IsTrainerFromRemote;
        }

        /// <summary>
        /// The flag is set only when the trainer id passed in is 0 and the server returned a
        /// positive TrainerId. For example, entered 0 and returned 12 sets it to true; entered 5
        /// returns at once. A local match has already replaced the entered id, so a matched user
        /// with trainer 0 still qualifies.
        /// </summary>
        private void IsTrainerFromRemote(int enteredTrainerId, TrainerLoginDto trainerDto)
        {
            if (enteredTrainerId != 0)
            {
                return;
            }

            if (trainerDto.User.TrainerId > 0)
            {
                trainerDto.User.IsTrainerFromRemote = true;
            }
        }

        /// <summary>
        /// Handles the logic for the new login process.
        /// Now handles both offline and online logins
        /// </summary>
        public async Task<ServerResponse<LoginDto>> Login(string username, string clearTextPassword, int misId)
        {
            // The declared serverResponse is never assigned; every branch returns directly.
            ServerResponse<LoginDto> serverResponse;
            try
            {
                UserSession = new Session
                {
                    Username = username,
                    ClearTextPassword = clearTextPassword,
                    MisId = misId
                };

                // The local lookup runs before the connection check, because the online decision
                // table below depends on whether these credentials already matched a stored user.
                var user = await LoginOfflineAsync(username, clearTextPassword, misId);
                var userExistedOffline = user != null;

                if (_platformService.ConnectionExists == false)
                {
                    return OfflineUserAuthentication(user);
                }

                var onlineLoginResponse = await LoginOnlineAsync(username, clearTextPassword, misId);

                // A transport or request failure is returned as is, before any of the four
                // local/online combinations are considered.
                if (onlineLoginResponse.RequestException != null)
                {
                    return onlineLoginResponse;
                }

                // Known locally and accepted online: the session is filled from the server's user
                // and token.
                if (userExistedOffline && onlineLoginResponse.IsSuccessStatus)
                {
                    var existingLoginDto = onlineLoginResponse.GetObject(_coreJsonService);
                    return await HandleUserLoginAsync(existingLoginDto?.User, onlineLoginResponse, existingLoginDto?.Token);
                }
                // Known locally but rejected online means the stored hash no longer matches the
                // server, so the login fails even though offline would have passed.
                if (userExistedOffline && !onlineLoginResponse.IsSuccessStatus)
                {
                    return CreateLoginDtoResponse(null, "You credentials have been changed recently.Please use the correct password");
                }
                // New locally and accepted online: the user is stored, and then
                // HandleUserLoginAsync stores it again while filling the session; SaveUser's
                // lookup keeps this to one row.
                if (!userExistedOffline && onlineLoginResponse.IsSuccessStatus)
                {
                    await StoreUserCredentialLocally(onlineLoginResponse);

                    var newLoginDto = onlineLoginResponse.GetObject(_coreJsonService);
                    return await HandleUserLoginAsync(newLoginDto?.User, onlineLoginResponse, newLoginDto?.Token);
                }
                if (!userExistedOffline && !onlineLoginResponse.IsSuccessStatus)
                {
                    return CreateLoginDtoResponse(null, AppResources.LoginFailed);
                }

                return onlineLoginResponse;
            }
            catch (Exception exception)
            {
                Logger.Debug(exception);
                throw;
            }
        }

        /// <summary>
        /// Posts the same login payload as LoginOnlineAsync but stores nothing and returns the raw
        /// API result.
        /// </summary>
        private async Task<ServerResponse<LoginDto>> UserLoginOnlineAsync(string username, string clearTextPassword, int misId)
        {
            try
            {
                return await _loginApiService.CallAsync<LoginDto>(new HttpCallArgsBuilder(BuildSpecificVars.Login, HttpCallType.Post).SetPayload(new { Username = username, Password = clearTextPassword, MisId = misId }));
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                throw;
            }
        }

        /// <summary>
        /// Persists the user in a successful login reply; a reply without a user is ignored.
        /// </summary>
        private async Task StoreUserCredentialLocally(ServerResponse<LoginDto> loginDto)
        {
            var loginResponse = loginDto.GetObject(_coreJsonService);
            if (loginResponse?.User != null)
            {
                await SaveUser(loginResponse.User);
            }
        }


        /// <summary>
        /// Any response without a RequestException is parsed, and a user inside it is saved, even
        /// if the status is unsuccessful. Request failures return before parsing.
        /// </summary>
        private async Task<ServerResponse<LoginDto>> LoginOnlineAsync(string username, string clearTextPassword, int misId)
        {
            try
            {
                var dto = await _loginApiService.CallAsync<LoginDto>(new HttpCallArgsBuilder(BuildSpecificVars.Login, HttpCallType.Post).SetPayload(new { Username = username, Password = clearTextPassword, MisId = misId }));
                if (dto.RequestException != null)
                {
                    return dto;
                }
                var loginResponse = dto.GetObject(_coreJsonService);
                if (loginResponse?.User != null)
                {
                    await SaveUser(loginResponse.User);
                }
                return dto;
            }
            catch (Exception e)
            {
                Logger.Debug(e);
                throw;
            }
        }

        /// <summary>
        /// Returns the stored user whose name, offline hash and MisId match, or null. Username and
        /// password are lower-cased only inside the hash input. For example, "Ann", 7 and "Pw" hash
        /// "ann#7pw", while the Username criterion still compares "Ann".
        /// </summary>
        private async Task<User> LoginOfflineAsync(string username, string clearTextPassword, int misId, int trainerId = 0)
        {
            var offlineHash = Ioc.Resolve<IPasswordHasher>()
                .GetOfflineHash($"{username.ToLower()}#{misId}{clearTextPassword.ToLower()}");

            var criteriaBuilder = CriteriaBuilder.New()
                .Add("Username", username, ConjunctionsEnum.And, Operators.Equals, false)
                .Add("OfflineHash", offlineHash, ConjunctionsEnum.And, Operators.Equals, true)
                .Add("MisId", misId, ConjunctionsEnum.And, Operators.Equals, true);

            // Zero is the default meaning no trainer filter; any positive id restricts the match
            // to that trainer.
            if (trainerId > 0)
            {
                criteriaBuilder =
                    criteriaBuilder.Add("TrainerId", trainerId,
                        ConjunctionsEnum.And, Operators.Equals, true);
            }
            // Deleted rows are excluded by the NotDeleted flag, so a soft-deleted user cannot sign
            // in offline.
            var users = await DatabaseService.GetManyAsync<User>(criteriaBuilder, DatabaseQueryFlags.NotDeleted);

            if (users == null || users.Count == 0)
            {
                return null;
            }

            if (users.Count == 1)
            {
                return users[0];
            }

            // In case there are more than one results, get the latest record. This can happen during the alignment of database
            return users.OrderByDescending(u => u.Modified).ToList()[0];
        }

        /// <summary>
        /// Matches an existing row on Username, MisId, ProjectId and TrainerId and copies its Id
        /// onto the incoming user, so the save updates that row instead of adding a second one.
        /// Afterwards the session from the container's ISessionProvider takes the saved Id and the
        /// trainer flag, so that session must already exist.
        /// </summary>
        private async Task SaveUser(User user)
        {
            // userId is a unique column set this just in case, ie when data comes from server
            var existingUser = await DatabaseService.GetSingleAsync<User>(CriteriaBuilder.New()
                .Add("Username", user.Username, ConjunctionsEnum.And, Operators.Equals, false)
                .Add("MisId", user.MisId, ConjunctionsEnum.And, Operators.Equals, true)
                .Add("ProjectId", user.ProjectId, ConjunctionsEnum.And, Operators.Equals, true)
                .Add("TrainerId", user.TrainerId, ConjunctionsEnum.And, Operators.Equals, true), DatabaseQueryFlags.NotDeleted);
            if (existingUser != null)
            {
                // An empty Guid on the stored row is not copied, so the incoming user's own Id is
                // kept.
                if (existingUser.Id != default(Guid))
                {
                    user.Id = existingUser.Id;
                }
            }

            var savedUser = await DatabaseService.SaveAsync(user);
            var session = Ioc.Resolve<ISessionProvider>().UserSession;
            session.LocalUserId = savedUser.Id;
            session.IsTrainerFromRemote = user.IsTrainerFromRemote;
        }

        /// <summary>
        /// Takes the credentials, MisId and TrainerId from an existing session; the overload it
        /// calls then replaces UserSession with a new Session.
        /// </summary>
        public async Task<ServerResponse<TrainerLoginDto>> TrainerLoginAsync(Session session)
        {
            return await TrainerLoginAsync(session.Username, session.ClearTextPassword, session.MisId, session.TrainerId);
        }
    }
}
