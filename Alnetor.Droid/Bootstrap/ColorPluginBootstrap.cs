/*
 * Makes sure the MvvmCross color plugin loads at startup, using only behavior inherited from the
 * base bootstrap action.
 */
using MvvmCross.Plugins.Color;
using MvvmCross.Platform.Plugins;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace Alnetor.Droid.Bootstrap
{
	public class ColorPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
	{
	}
}
