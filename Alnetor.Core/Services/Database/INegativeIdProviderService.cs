/*
 * Supplies the next negative number for a table and field, asynchronously.
 */
using System.Threading.Tasks;

namespace Alnetor.Core.Services.Database
{
    public interface INegativeIdProviderService
    {
        Task<int> GetNextNegativeNumber(string tableName, string field);

    }
}
