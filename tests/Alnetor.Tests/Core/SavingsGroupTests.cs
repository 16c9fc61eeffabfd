using System;
using System.Linq;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Services.SavingsGroups;
using Alnetor.Core.ViewModels.SavingsGroups;
using MvvmCross.Platform;
using Xunit;

namespace Alnetor.Tests.Core
{
    public class SavingsGroupTests : CoreAppTestBase
    {
        ISavingsGroupService Groups => Mvx.Resolve<ISavingsGroupService>();

        [Fact]
        public async Task A_new_group_gets_the_next_negative_number_and_is_unsynced()
        {
            await Groups.SaveAsync(new SavingsGroup { GroupName = "Tumaini", IdOnServer = -1 });
            await Groups.SaveAsync(new SavingsGroup { GroupName = "Upendo", IdOnServer = -1 });

            var groups = await Groups.GetAllProjectGroupsAsync();
            Assert.Equal(new[] { -3, -2 }, groups.Select(g => g.GroupNo));
            Assert.All(groups, g => Assert.False(g.IsSynced));
        }

        [Fact]
        public async Task A_synced_group_cannot_be_deleted()
        {
            await Groups.SaveAsync(new SavingsGroup { GroupName = "Synced", GroupNo = 12, IdOnServer = 12 }, true);
            await Groups.SaveAsync(new SavingsGroup { GroupName = "Local", IdOnServer = -1 });
            var groups = await Groups.GetAllProjectGroupsAsync();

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

            list.FilterText = "UPE";
            Assert.Equal(new[] { "Upendo" }, list.SavingsGroups.Select(g => g.GroupName));
            list.FilterText = "0012";
            Assert.Equal(new[] { "Tumaini" }, list.SavingsGroups.Select(g => g.GroupName));
            list.FilterText = "";
            Assert.Equal(2, list.SavingsGroups.Count);
        }
    }
}
