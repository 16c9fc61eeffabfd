/*
 * Checks the savings group service and the group list view model against the local database: how
 * new local groups are numbered, which groups may be deleted, how the list is filtered, and that a
 * refused download keeps local data. Services come from the MvvmCross container, and the last test
 * registers an API service whose reply carries a 401 result inside a successful response.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.OnBoarding;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Services.Database;
using Alnetor.Core.DataTransferObjects.Onboarding;
using Alnetor.Core.Services.Api;
using Alnetor.Core.Services.OnBoarding.Users;
using Alnetor.Core.Services.SavingsGroups;
using Alnetor.Core.Services.Synchronization.Download;
using Alnetor.Core.ViewModels.SavingsGroups;
using MvvmCross.Platform;
using RENNOTIA.Mobile.HttpLib;
using RENNOTIA.Mobile.HttpLib.CallBuilders;
using Xunit;

namespace Alnetor.Tests.Core
{
    public class SavingsGroupTests : CoreAppTestBase
    {
        ISavingsGroupService Groups => Mvx.Resolve<ISavingsGroupService>();

        [Fact]
        public async Task A_new_group_gets_the_next_negative_number_and_is_unsynced()
        {
            // An IdOnServer of -1 marks a group the server has not seen, and no GroupNo is given,
            // so the service has to assign one.
            await Groups.SaveAsync(new SavingsGroup { GroupName = "Tumaini", IdOnServer = -1 });
            await Groups.SaveAsync(new SavingsGroup { GroupName = "Upendo", IdOnServer = -1 });

            var groups = await Groups.GetAllProjectGroupsAsync();
            // The first saved group is expected to get -2 and the second -3, with the list coming
            // back as -3 then -2.
            Assert.Equal(new[] { -3, -2 }, groups.Select(g => g.GroupNo));
            Assert.All(groups, g => Assert.False(g.IsSynced));
        }

        [Fact]
        public async Task A_synced_group_cannot_be_deleted()
        {
            // This group has a positive GroupNo and IdOnServer and is saved with true as the
            // second argument; it is the one the delete below must refuse.
            await Groups.SaveAsync(new SavingsGroup { GroupName = "Synced", GroupNo = 12, IdOnServer = 12 }, true);
            await Groups.SaveAsync(new SavingsGroup { GroupName = "Local", IdOnServer = -1 });
            var groups = await Groups.GetAllProjectGroupsAsync();

            // DeleteAsync takes a group number and the list just read: the synced group 12 throws,
            // while the local group, numbered -2 as the first new one, returns true and leaves the
            // list.
            await Assert.ThrowsAsync<Exception>(() => Groups.DeleteAsync(12, groups));
            Assert.True(await Groups.DeleteAsync(-2, groups));
            Assert.Equal(new[] { "Synced" }, (await Groups.GetAllProjectGroupsAsync()).Select(g => g.GroupName));
        }

        [Fact]
        public async Task The_group_list_filters_by_name_or_number()
        {
            await Groups.SaveAsync(new SavingsGroup { GroupName = "Tumaini", GroupNo = 12, IdOnServer = 12 }, true);
            await Groups.SaveAsync(new SavingsGroup { GroupName = "Upendo", IdOnServer = -1 });
            var list = (SavingsGroupListingViewModel)Mvx.IocConstruct(typeof(SavingsGroupListingViewModel));
            list.Start();

            // Name matching ignores case, so "UPE" finds Upendo; "0012" matches group 12 by its
            // number, and an empty filter shows both groups again.
            list.FilterText = "UPE";
            Assert.Equal(new[] { "Upendo" }, list.SavingsGroups.Select(g => g.GroupName));
            list.FilterText = "0012";
            Assert.Equal(new[] { "Tumaini" }, list.SavingsGroups.Select(g => g.GroupName));
            list.FilterText = "";
            Assert.Equal(2, list.SavingsGroups.Count);
        }
    
        [Fact]
        public async Task A_download_the_server_refuses_keeps_the_local_groups_and_reference_lists()
        {
            // a signed-in user's groups and reference lists, which a download replaces
            Mvx.Resolve<ISessionProvider>().UserSession = new Session { LocalUserId = Guid.NewGuid(), ProjectId = 11 };
            await Groups.SaveAsync(new SavingsGroup { GroupName = "Upendo", IdOnServer = -1 });
            await Mvx.Resolve<IDatabaseService>().SaveAsync(new AppDictionary { DictionaryType = "Gender", SerializedValue = "[{\"Id\":1,\"Name\":\"Male\"}]" });
            Mvx.RegisterSingleton<IApiService>(new RefusingServer());

            // Each download must throw DownloadServiceException and leave what it would replace
            // untouched: the local group Upendo and the Gender dictionary.
            await Assert.ThrowsAsync<DownloadServiceException>(() => Mvx.Resolve<IDownloadService>().GroupsDownload());
            Assert.Equal(new[] { "Upendo" }, (await Groups.GetAllProjectGroupsAsync()).Select(g => g.GroupName));
            await Assert.ThrowsAsync<DownloadServiceException>(() => Mvx.Resolve<IDownloadService>().AppDictionariesDownload());
            Assert.Equal(new[] { "Gender" }, (await Mvx.Resolve<IDatabaseService>().GetAllAsync<AppDictionary>()).Select(d => d.DictionaryType));
        }

        /// <summary>The server's answer to a session it no longer knows.</summary>
        private class RefusingServer : IApiService
        {
            /// <summary>
            /// The HTTP status reports success, so the refusal shows only in the body's Result of
            /// 401 and its message.
            /// </summary>
            public Task<ServerResponse<T>> CallAsync<T>(HttpCallArgsBuilder argsBuilder) where T : class, IDtoBase, new() =>
                Task.FromResult(new ServerResponse<T> { IsSuccessStatus = true, RawResponse = "{\"Result\":401,\"Message\":\"Your session is not valid.\"}" });

            /// <summary>
            /// The root URL is ignored, so both overloads give the same refusal.
            /// </summary>
            public Task<ServerResponse<T>> CallAsync<T>(string rootUrl, HttpCallArgsBuilder argsBuilder) where T : class, IDtoBase, new() => CallAsync<T>(argsBuilder);
        }
    }
}
