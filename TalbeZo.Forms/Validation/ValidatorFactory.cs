/*
 * Creates validators bound to a culture; the parameterless overload takes the thread's current
 * culture at the moment of the call.
 */
using System.Globalization;

namespace TalbeZo.Forms.Validation
{
    public class ValidatorFactory
    {
        public IValidator Create(CultureInfo cultureInfo)
        {
            return new Validator(cultureInfo);
        }

        public IValidator Create()
        {
            return new Validator(CultureInfo.CurrentCulture);
        }
    }
}
