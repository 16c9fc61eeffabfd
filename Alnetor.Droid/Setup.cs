/*
 * Sets up the Android side of an MvvmCross application and declares a class whose methods keep
 * widget and binding members alive for the linker. The constructor stores the application context
 * in a static property. CreateApp builds the core App, blocks until it has configured its SQLite
 * database in the Personal folder with the Android SQLite platform, and only then registers the
 * Android implementations of core service interfaces in the Mvx container. LinkerPleaseInclude's
 * methods read and write event, property and constructor members of Android views and binding
 * interfaces, so that those members are referenced from code.
 */
using System;
using Android.Content;
using MvvmCross.Droid.Platform;
using MvvmCross.Core.ViewModels;
using Alnetor.Droid.Services.Json;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Alnetor.Core.Services.OnBoarding;
using Alnetor.Core.Services.Json;
using Alnetor.Core.Services.PlatformFunctionality;
using Alnetor.Droid.Services.Connectivity;
using Alnetor.Core.Services.Location;
using Alnetor.Core.Services;
using Alnetor.Core.Services.SharedPrefs;
using Alnetor.Core;
using Alnetor.Droid.Services.SharedPrefs;
using Alnetor.Droid.Services.OnBoarding;
using Alnetor.Droid.Services;
using SQLite.Net.Platform.XamarinAndroid;
using System.IO;
using Alnetor.Core.Services.Device;

namespace Alnetor.Droid
{
    public class Setup : MvxAndroidSetup
    {
        /// <summary>
        /// Static and process-wide: it is null until a Setup has been constructed, and each new
        /// Setup replaces it.
        /// </summary>
        public static Context AppContext { get; private set; }
        public Setup(Context applicationContext)
          : base(applicationContext)
        {
            AppContext = applicationContext;
        }

        /// <summary>
        /// Called from CreateApp after Configure has finished. RegisterType makes the container
        /// build a new instance on each resolve, while RegisterSingleton hands out the one instance
        /// created here.
        /// </summary>
        void RegisterResolvables()
        {
            Mvx.RegisterType<IMvxJsonConverter, AndroidJsonConverter>();
            Mvx.RegisterType<IPasswordHasher, PasswordHasher>();
            // AndroidJsonConverter is registered under two interfaces as a type, so resolving
            // IMvxJsonConverter and IJsonExceptionEvaluator gives two separate instances.
            Mvx.RegisterType<IJsonExceptionEvaluator, AndroidJsonConverter>();
            // The instance is created eagerly, when the registrations run, and is shared by every
            // resolve.
            Mvx.RegisterSingleton<IPlatformFunctionalityService>(new PlatformFunctionalityService());

            Mvx.RegisterType<IGeoLocatorService, GeoLocatorService>();
            Mvx.RegisterType<ISharedPrefService, SharedPrefService>();
            Mvx.RegisterType<IInformation, AndroidInformation>();
        }

        /// <summary>
        /// The database lives in the Personal folder, for example "&lt;Personal&gt;/alnetor1.db3",
        /// and must be configured before the app object is returned.
        /// </summary>
        protected override IMvxApplication CreateApp()
        {
            var app = new Core.App();
            var databaseName = "alnetor1.db3";
            var personalFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var dbPath = System.IO.Path.Combine(personalFolder, databaseName);

            // RunSync blocks the setup thread until the asynchronous Configure completes, so the
            // returned App already has its database configured.
            AsyncHelper.RunSync(() => app.Configure(dbPath, new SQLitePlatformAndroidN()));
            // The platform services are registered only after the database configuration has
            // completed.
            RegisterResolvables();
            // Returns the App instance configured above.
            return app;
        }
    }


    /// <summary>
    /// Each method subscribes to an event or reads and writes a property so that the getter, the
    /// setter or the event accessor is referenced.
    /// </summary>
    public class LinkerPleaseInclude
    {
        public void Include(Android.Widget.Button button)
        {
            button.Click += (s, e) =>
            {
                // Appending an empty string references both the Text getter and the setter without
                // changing the value.
                button.Text = button.Text + "";
            };
        }

        public void Include(Android.Widget.CheckBox checkBox)
        {
            checkBox.CheckedChange += (object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs args) =>
            {
                // References both the getter and the setter of Checked inside the CheckedChange
                // handler.
                checkBox.Checked = !checkBox.Checked;
            };
        }

        public void Include(Android.Widget.Switch @switch)
        {
            @switch.CheckedChange += (object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs args) =>
            {
                @switch.Checked = !@switch.Checked;
            };
        }

        public void Include(Android.Views.View view)
        {
            view.Click += (sender, e) =>
            {
                view.ContentDescription = view.ContentDescription + "";
            };
        }

        public void Include(Android.Widget.TextView text)
        {
            text.TextChanged += (object sender, Android.Text.TextChangedEventArgs args) =>
            {
                text.Text = text.Text + "";
            };
            text.Hint = text.Hint + "";
        }
        public void Include(Android.Widget.CheckedTextView text)
        {
            text.TextChanged += (object sender, Android.Text.TextChangedEventArgs args) =>
            {
                text.Text = text.Text + "";
            };
            text.Hint = text.Hint + "";
        }

        public void Include(Android.Widget.CompoundButton cb)
        {
            cb.CheckedChange += (object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs args) =>
            {
                cb.Checked = !cb.Checked;
            };
        }
        public void Include(Android.Widget.SeekBar sb)
        {
            sb.ProgressChanged += (object sender, Android.Widget.SeekBar.ProgressChangedEventArgs args) =>
            {
                // References the Progress getter and setter from within the ProgressChanged
                // handler.
                sb.Progress = sb.Progress + 1;
            };
        }

        public void Include(Android.App.Activity act)
        {
            act.Title = act.Title + "";
        }

        public void Include(System.Collections.Specialized.INotifyCollectionChanged changed)
        {
            changed.CollectionChanged += (sender, args) =>
            {
                // Formats every property of the event arguments so that each one is referenced;
                // the resulting string is discarded.
                var s = string.Format("{0}{1}{2}{3}{4}", args.Action, args.NewItems, args.NewStartingIndex, args.OldItems, args.OldStartingIndex);
            };
        }

        public void Include(System.Windows.Input.ICommand command)
        {
            command.CanExecuteChanged += (s, e) =>
            {
                // References CanExecute and Execute, both called with a null parameter.
                if (command.CanExecute(null))
                    command.Execute(null);
            };
        }

        public void Include(MvvmCross.Platform.IoC.MvxPropertyInjector injector)
        {
            // References the parameterless MvxPropertyInjector constructor; the assignment changes
            // only the local parameter.
            injector = new MvvmCross.Platform.IoC.MvxPropertyInjector();
        }

        public void Include(System.ComponentModel.INotifyPropertyChanged changed)
        {
            changed.PropertyChanged += (sender, e) =>
            {
                var s = e.PropertyName;
            };
        }
    }
}
