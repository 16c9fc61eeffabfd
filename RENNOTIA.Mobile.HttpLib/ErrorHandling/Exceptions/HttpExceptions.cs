/*
 * Empty marker exceptions; ExceptionsHelper throws the 400 and 500 types by status range.
 */
using System;

namespace RENNOTIA.Mobile.HttpLib.ErrorHandling.Exceptions
{
    public class NotConnectedToInternetException : Exception
    {
    }

    public class HttpResponse400Exception : Exception
    {
    }

    public class HttpResponse500Exception : Exception
    {
    }
}
