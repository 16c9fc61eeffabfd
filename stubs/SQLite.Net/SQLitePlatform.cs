// Stand-in for SQLite.Net-PCL: the platform handle. sqlite-net-pcl loads the native sqlite (e_sqlite3) itself,
// so the platform only names where the app runs.
namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform
    {
    }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroidN : SQLite.Net.Interop.ISQLitePlatform
    {
    }
}
