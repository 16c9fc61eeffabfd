/*
 * An empty development-only helper that adds nothing to TestHelperBase.
 */
using Alnetor.Core.Services.TestHelpers;

namespace Alnetor.Core.Services.TestHelpers.SavingsGroups
{
    internal class SavingsGroupsTestHelper : TestHelperBase
    {
    }
}
