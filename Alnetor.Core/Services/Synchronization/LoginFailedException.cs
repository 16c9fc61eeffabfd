/*
 * Exception type that carries no message or extra data.
 */
using System;

namespace Alnetor.Core.Services.Synchronization
{
    public class LoginFailedException : Exception
    {
        public LoginFailedException() : base() { }
    }
}
