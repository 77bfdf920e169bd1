using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace GamesGraphicsMedia.Tests
{
    internal static class TestHost
    {
        /// <summary>
        /// The parts append file names straight to AppDomain.BaseDirectory, which .NET Framework (and Mono's
        /// main domain) end with a separator; the AppDomain that xunit makes under Mono lacks it.
        /// </summary>
        [ModuleInitializer]
        internal static void EndBaseDirectoryWithSeparator()
        {
            var domain = AppDomain.CurrentDomain;
            if (domain.BaseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                return;
            var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(domain);
            setup.ApplicationBase = domain.BaseDirectory + Path.DirectorySeparatorChar;
        }
    }
}
