// Stand-in for SQLite.Net-PCL: [Ignore] handed on to sqlite-net-pcl's own IgnoreAttribute, which it honours.
namespace SQLite.Net.Attributes
{
    public class IgnoreAttribute : SQLite.IgnoreAttribute
    {
    }
}
