/*
 * Takes the static ServiceManager registry through one interface's lifecycle: empty after Clear,
 * registered, replaced by a second registration, removed, and registered with null. The registry
 * is static and shared, so the test clears it at both the start and the end.
 */
using TorlaVex.AccountPay;
using Xunit;

namespace GamesGraphicsMedia.Tests.AccountPay
{
    public class ServiceManagerTests
    {
        public interface IGreeter
        {
        }

        private class Greeter : IGreeter
        {
        }

        [Fact]
        public void ARegisteredServiceIsFoundUntilReplacedUnregisteredOrCleared()
        {
            ServiceManager.Clear();
            Assert.Null(ServiceManager.GetService<IGreeter>());
            Assert.False(ServiceManager.IsServiceRegistered<IGreeter>());

            var first = new Greeter();
            var second = new Greeter();
            ServiceManager.RegisterService<IGreeter>(first);
            Assert.Same(first, ServiceManager.GetService<IGreeter>());
            // A second registration replaces the first instead of failing.
            ServiceManager.RegisterService<IGreeter>(second);
            Assert.Same(second, ServiceManager.GetService<IGreeter>());

            ServiceManager.UnregisterService<IGreeter>();
            Assert.False(ServiceManager.IsServiceRegistered<IGreeter>());
            Assert.Null(ServiceManager.GetService<IGreeter>());

            // Registering null still counts as registered while GetService returns null. A null
            // result alone doesn't tell a missing service from a null one; IsServiceRegistered
            // does.
            ServiceManager.RegisterService<IGreeter>(null);
            Assert.True(ServiceManager.IsServiceRegistered<IGreeter>());
            Assert.Null(ServiceManager.GetService<IGreeter>());

            ServiceManager.Clear();
            Assert.False(ServiceManager.IsServiceRegistered<IGreeter>());
        }
    }
}
