/*
 * Exposes the version of the assembly that declares this class, split into its four parts, joined
 * as dotted text, and turned into a build timestamp.
 */
using System;
using System.Reflection;

namespace Alnetor.Core.Services.Device
{
    public abstract class Information
    {
        protected Information()
        {
            var assemblyName = new AssemblyName(typeof(Information).GetTypeInfo().Assembly.FullName);
            Major = assemblyName.Version.Major;
            Minor = assemblyName.Version.Minor;
            Build = assemblyName.Version.Build;
            Revision = assemblyName.Version.Revision;
        }

        public int Major { get; private set; }

        public int Minor { get; private set; }

        public int Build { get; private set; }

        public int Revision { get; private set; }

        public string CoreVersion => $"{Major}.{Minor}.{Build}.{Revision}";

        public string BuildTime
        {
            get
            {
                // Build counts days from the start of 2000 and Revision counts two-second steps,
                // so Build 100 with Revision 3600 is 100 days and two hours past that start.
                var result = new DateTime(2000, 1, 1, 0, 0, 0).AddDays(Build);
                result = result.AddSeconds(Revision * 2);
                return result.ToString("g");
            }
        }
    }
}
