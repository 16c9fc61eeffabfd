/*
 * Makes sure the MvvmCross JSON plugin loads at startup, using only inherited bootstrap behavior.
 */
using MvvmCross.Plugins.Json;
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform;

namespace Alnetor.Droid.Bootstrap
{
	public class JsonPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
	{
	}
}
