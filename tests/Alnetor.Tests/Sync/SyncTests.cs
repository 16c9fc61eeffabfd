using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Database.Models.Trainers;
using Alnetor.Core.Database;
using Alnetor.Core.InversionOfControl;
using Alnetor.Core.Services.Database;
using Alnetor.Core.ViewModels.DatasetManipulation;
using Alnetor.Core.ViewModels.OnBoarding;
using Xunit;

namespace Alnetor.Tests.Sync
{
    public class SyncTests
    {
        [Fact]
        public async Task Wrong_password_shows_the_servers_message()
        {
            using var app = await AppHarness.StartAsync();
            var login = (LoginViewModel)app.Shown.Last();
            Assert.Null(await app.LoginAsync("ann", "wrong", 1));
            Assert.Equal("Invalid username, password or information system.", login.LoginError);
        }

        [Fact]
        public async Task After_an_online_login_the_user_logs_in_offline()
        {
            using var app = await AppHarness.StartAsync();
            Assert.NotNull(await app.LoginAsync("ann", "ann-pass", 1));
            await app.Server.StopAsync();
            app.Connected = false;
            app.StartApp(fresh: false);
            var dashboard = await app.LoginAsync("ann", "ann-pass", 1);
            Assert.NotNull(dashboard);
            Assert.Null(((LoginViewModel)app.Shown[0]).LoginError);
        }

        [Fact]
        public async Task Sync_uploads_new_records_and_a_fresh_device_downloads_them()
        {
            using var app = await AppHarness.StartAsync();
            var dashboard = await app.LoginAsync("ben", "ben-pass", 1, trainerId: 102);
            await app.SyncAsync(dashboard);
            app.AddGroup(dashboard, "Tumaini", 102);
            app.Alerts.Last().ButtonClickedCallback(1);
            await app.SaveDatasetAsync((DatasetViewModel)app.Shown.Last());
            await app.SyncAsync((DashboardViewModel)app.Shown.Last());

            var group = (await All<SavingsGroup>()).Single();
            var cycle = (await All<Cycle>()).Single();
            var data = (await All<CycleGroupData>()).Single();
            Assert.True(group.IdOnServer > 0 && group.GroupNo > 0 && group.IsSynced);
            Assert.True(cycle.IdOnServer > 0 && cycle.GroupId == group.IdOnServer && cycle.IsSynced);
            Assert.True(data.IdOnServer > 0 && data.CycleId == cycle.IdOnServer && data.IsSynced);

            app.StartApp(fresh: true);
            await app.SyncAsync(await app.LoginAsync("ben", "ben-pass", 1, trainerId: 102));
            Assert.Equal(new[] { (group.IdOnServer, group.GroupNo, "Tumaini") }, (await All<SavingsGroup>()).Select(g => (g.IdOnServer, g.GroupNo, g.GroupName)));
            Assert.Equal(new[] { cycle.IdOnServer }, (await All<Cycle>()).Select(c => c.IdOnServer));
            Assert.Equal(new[] { (data.IdOnServer, 18) }, (await All<CycleGroupData>()).Select(d => (d.IdOnServer, d.AttendingMembers)));
            Assert.Contains(await All<StandardDefinedField>(), f => f.Value == "Church hall" && f.GroupDataId == data.IdOnServer);
        }

        [Fact]
        public async Task A_rejected_group_is_listed_with_the_servers_message_and_the_download_is_skipped()
        {
            using var app = await AppHarness.StartAsync();
            var dashboard = await app.LoginAsync("ann", "ann-pass", 1);
            await app.SyncAsync(dashboard);
            for (var i = 0; i < 2; i++)
            {
                app.AddGroup((DashboardViewModel)app.Shown.Last(), "Umoja", 101);
                app.Alerts.Last().ButtonClickedCallback(0);
            }
            dashboard = (DashboardViewModel)app.Shown.Last();
            await app.SyncAsync(dashboard);

            var rejected = dashboard.SyncRecords.Single();
            Assert.Equal("A group named 'Umoja' already exists.", rejected.FailureMessages[0].Message);
            var groups = await All<SavingsGroup>();
            Assert.Equal(2, groups.Count);
            Assert.Contains(groups, g => g.Id == rejected.Record.Id && g.IdOnServer < 0 && !g.IsSynced);
        }

        [Fact]
        public async Task Version_flag_3_blocks_the_sync()
        {
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            seed["versioning"]["versions"]["2.0.0"] = new JsonObject { ["flag"] = 3, ["message"] = "Please update the app." };
            var seedPath = Path.GetTempFileName();
            File.WriteAllText(seedPath, seed.ToJsonString());
            using var app = await AppHarness.StartAsync(seedPath);
            File.Delete(seedPath);
            var dashboard = await app.LoginAsync("ann", "ann-pass", 1);
            dashboard.AppVersion = "2.0.0";
            await app.SyncAsync(dashboard);

            Assert.Equal("Please update the app.", app.Alerts.Last().AlertText);
            Assert.Empty(await All<Trainer>());
        }

        private static Task<List<T>> All<T>() where T : DbModelsBase, new() => Ioc.Resolve<IDatabaseService>().GetAllAsync<T>();
    }
}

