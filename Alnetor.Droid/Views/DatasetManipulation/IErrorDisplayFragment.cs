/*
 * Contract for fragments that show a list of validation errors and can clear them.
 */
using System.Collections.Generic;
using TalbeZo.Forms.Validation;

namespace Alnetor.Droid.Views.DatasetManipulation
{
	public interface IErrorDisplayFragment
	{
		void ShowErrors(List<Error> errors);
		void ClearAllErrors();
	}
}
