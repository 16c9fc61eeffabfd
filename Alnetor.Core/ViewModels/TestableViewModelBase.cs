/*
 * Empty abstract MvvmCross view model base that adds no members.
 */
using MvvmCross.Core.ViewModels;

namespace Alnetor.Core.ViewModels
{
    public abstract class TestableViewModelBase : MvxViewModel
    {
    }
}
