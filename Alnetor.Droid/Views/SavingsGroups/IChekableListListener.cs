/*
 * Callback contract that receives the checked or unchecked state from a checkable list.
 */
namespace Alnetor.Droid.Views.SavingsGroups
{
	public interface IChekableListListener
	{
		void Checked(bool isChecked);
	}
}
