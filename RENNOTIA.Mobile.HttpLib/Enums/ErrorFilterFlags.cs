/*
 * Bit flags that combine: 3 sets both disable options, and 0 sets neither.
 */
using System;

namespace RENNOTIA.Mobile.HttpLib.Enums
{
    [Flags]
    public enum ErrorFilterFlags
    {
        EnableErrorHandling = 0,
        DisableStatusCodeErrorHandling = 1,
        DisableEmptyDataErrorHandling = 2
    }
}
