/*
 * Supplies one read-only Script string for the database services.
 */
namespace Alnetor.Core.Services.Database
{
    public interface IDatabaseScriptsProviderService
    {
        string Script { get; }
    }
}
