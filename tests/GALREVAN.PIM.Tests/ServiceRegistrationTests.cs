/*
 * Builds the host, takes every registered service whose type is in a GALREVAN namespace, and
 * resolves each from a scope so scoped services resolve too.
 */
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace GALREVAN.PIM.Tests
{
    public class ServiceRegistrationTests
    {
        [Fact]
        public void EveryRegisteredServiceResolves()
        {
            using var host = new PimHost();
            using var scope = host.Provider.CreateScope();
            var registered = host.Services.Where(d => d.ServiceType.Namespace?.StartsWith("GALREVAN") == true).ToList();

            // The count floor keeps the test from passing with nothing checked if the namespace
            // filter matches no service.
            Assert.True(registered.Count > 20);
            foreach (var descriptor in registered)
                Assert.NotNull(scope.ServiceProvider.GetRequiredService(descriptor.ServiceType));
        }
    }
}
