/*
 * Contract for views that load a numbered page and turn paging on or off.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Alnetor.Droid.Views.DatasetManipulation
{
	public interface IPageLoader
	{
		void LoadPage(int page);
		void EnablePaging(bool enable);
	}
}
