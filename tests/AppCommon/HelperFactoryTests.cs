/*
 * Checks HelperFactory's two ways of obtaining a helper. Get caches one instance per interface,
 * while Create makes a new instance on every call. Both use the default implementation, FileHelper
 * for IFileHelper, until Register maps the interface to another class. An interface with no
 * implementation fails both calls. Register throws ArgumentException when a class is given in
 * place of the interface.
 */
using System;
using TorlaVex.AppCommon.Helpers;
using TorlaVex.AppCommon.Helpers.Impls;
using Xunit;

namespace GamesGraphicsMedia.Tests.AppCommon
{
    /// <summary>
    /// No class here implements this interface, so the factory has nothing to create for it.
    /// </summary>
    public interface IUnimplementedHelper : IHelper
    {
    }

    public class HelperFactoryTests
    {
        public class OtherFileHelper : FileHelper
        {
        }

        [Fact]
        public void GetKeepsOneInstancePerInterfaceUntilItIsRegisteredAgain()
        {
            var factory = new HelperFactory();

            var byDefault = factory.Get<IFileHelper>();
            Assert.IsType<FileHelper>(byDefault);
            Assert.Same(byDefault, factory.Get<IFileHelper>());
            // Create bypasses the cache, so two calls give two distinct instances.
            Assert.NotSame(factory.Create<IFileHelper>(), factory.Create<IFileHelper>());

            factory.Register<IFileHelper, OtherFileHelper>();
            Assert.IsType<OtherFileHelper>(factory.Create<IFileHelper>());
            // The instance cached before Register is no longer returned; Get now builds an
            // OtherFileHelper and caches that instead.
            var registered = factory.Get<IFileHelper>();
            Assert.IsType<OtherFileHelper>(registered);
            Assert.Same(registered, factory.Get<IFileHelper>());
        }

        [Fact]
        public void UnknownInterfaceOrAClassAsInterfaceThrows()
        {
            var factory = new HelperFactory();

            // Windows throws InstanceNotFoundException; Mono's System.Core lacks that type, so
            // making it fails there with a TypeLoadException that names it.
            var created = Assert.ThrowsAny<Exception>(() => factory.Create<IUnimplementedHelper>());
            Assert.Contains("InstanceNotFoundException", created.GetType().Name + created.Message);
            var got = Assert.ThrowsAny<Exception>(() => factory.Get<IUnimplementedHelper>());
            Assert.Contains("InstanceNotFoundException", got.GetType().Name + got.Message);

            // The first type argument must be an interface, so passing FileHelper throws
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => factory.Register<FileHelper, OtherFileHelper>());
        }
    }
}
