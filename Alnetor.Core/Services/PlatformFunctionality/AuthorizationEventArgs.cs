/*
 * Event argument that carries whether authorization succeeded; the value is set once, through the
 * constructor.
 */
using System; 

namespace Alnetor.Core.Services.PlatformFunctionality
{
    public class AuthorizationEventArgs : EventArgs
    {
        public bool Authorized { get; private set; }
        public AuthorizationEventArgs(bool authorized)
        {
            Authorized = authorized;
        }
    }
}
