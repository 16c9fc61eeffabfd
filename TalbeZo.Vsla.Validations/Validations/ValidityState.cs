/*
 * Result of a validation: a validity flag plus the collected errors.
 */
using System.Collections.ObjectModel;

namespace TalbeZo.Vsla.Validations.Validations
{
    public class ValidityState
    {
        public ValidityState()
        {
        }
        public bool Isvalid { get; set; }
        public ObservableCollection<Error> Errors { get; set; }
    }
}
