/*
 * Extends IDbModelsBase with user settings: name, offline hash, Mis id, language, map and
 * hover-text flags, level and a trainer flag.
 */
namespace Alnetor.Core.Database.Models.OnBoarding
{
    public interface IUser : IDbModelsBase
    {
        string Username { get; set; }
        string OfflineHash { get; set; }
        int MisId { get; set; }
        string Language { get; set; }
        bool ShowGoogleMap { get; set; }
        bool ShowHoverText { get; set; }
        int LevelId { get; set; }
        bool IsTrainerFromRemote { get; set; }
    }
}
