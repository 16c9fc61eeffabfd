/*
 * Contract for handling upward navigation, where Up returns a boolean result to its caller.
 */
namespace Alnetor.Droid.Views.SavingsGroups
{
	public interface IUpNavigator
	{
		bool Up();
	}
}
