// Stand-in for SQLite.Net-PCL: the async connection, handed on to sqlite-net-pcl's SQLiteAsyncConnection.
namespace SQLite.Net.Async
{
    public class SQLiteAsyncConnection : SQLite.SQLiteAsyncConnection
    {
        public SQLiteAsyncConnection(string databasePath) : base(databasePath)
        {
        }
    }
}
