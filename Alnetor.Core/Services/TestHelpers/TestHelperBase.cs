using System;

namespace Alnetor.Core.Services.TestHelpers
{
    internal abstract class TestHelperBase : ServicesBase
    {
        protected TestHelperBase()
        {
#if !DEBUG
            throw new Exception("This functionality is only available during development");
#endif
        }
    }
}
