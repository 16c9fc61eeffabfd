/*
 * Declares RecordIsNewer, which takes a server record, a local record and an isServerRecord flag.
 */
using Alnetor.Core.Database;
using RENNOTIA.Mobile.DatabaseLib;

namespace Alnetor.Core
{
    internal interface ISyncRulesService
    {
        bool RecordIsNewer(IDbModelsBase serverRecord, IDbModelsBase localRecord, bool isServerRecord);
    }
}
