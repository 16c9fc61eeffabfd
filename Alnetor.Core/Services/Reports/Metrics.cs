/*
 * Public class whose only member is an empty parameterless constructor.
 */
namespace Alnetor.Core.Services.Reports
{
    public class Metrics
    {
        public Metrics()
        {

        }
    }
}
