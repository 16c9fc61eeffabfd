/*
 * Exception whose message is kept in its own Message property rather than passed to the base
 * Exception.
 */
using System;

namespace Alnetor.Core.Services.OnBoarding.Users
{
    public class NoTrainersException : Exception
    {
        public string Message { get; private set; }
        public NoTrainersException(string message)
        {
            this.Message = message;
        }
    }
}
