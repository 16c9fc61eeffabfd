/*
 * Saves a group, starts the app again on the same database file, and checks that the group is
 * still there and that SQLite's user_version reads 1.
 */
using System.Linq;
using System.Threading.Tasks;
using Alnetor.Core.Database.Models.SavingsGroups;
using Alnetor.Core.Services.SavingsGroups;
using MvvmCross.Platform;
using Xunit;

namespace Alnetor.Tests.Core
{
    public class AppDatabaseTests : CoreAppTestBase
    {
        [Fact]
        public async Task The_schema_is_created_once_and_the_app_reopens_on_it()
        {
            await Mvx.Resolve<ISavingsGroupService>().SaveAsync(new SavingsGroup { GroupName = "Tumaini", IdOnServer = -1 });

            // Configures the app a second time over the same DbPath, as a restart on a device
            // would.
            StartApp();

            using (var connection = new SQLite.SQLiteConnection(DbPath))
                Assert.Equal(1, connection.ExecuteScalar<int>("PRAGMA user_version"));
            var groups = await Mvx.Resolve<ISavingsGroupService>().GetAllProjectGroupsAsync();
            Assert.Equal(new[] { "Tumaini" }, groups.Select(g => g.GroupName));
        }
    }
}
