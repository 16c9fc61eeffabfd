/*
 * Launches an edit of the item identified by idOnServer.
 */
namespace Alnetor.Core.ViewModels
{
    public interface IEditLauncherViewModel
    {
        void Edit(int idOnServer);
    }
}
