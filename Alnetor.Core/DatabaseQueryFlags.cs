/*
 * Bit flags starting at 2: NotDeleted 2, Deleted 4 and Unsynced 8. They combine with |.
 */
using System;
using RENNOTIA.Mobile.DatabaseLib;

namespace Alnetor.Core
{
    [Flags]
    public enum DatabaseQueryFlags
    {
        NotDeleted = 1 << 1,
        Deleted = 1 << 2,
        Unsynced = 1 << 3
    }
}
