// Stand-in for SQLite.Net-PCL: its exception type, a kind of sqlite-net-pcl's SQLiteException.
namespace SQLite.Net
{
    public class SQLiteException : SQLite.SQLiteException
    {
        protected SQLiteException(SQLite3.Result r, string message) : base(r, message)
        {
        }
    }
}
