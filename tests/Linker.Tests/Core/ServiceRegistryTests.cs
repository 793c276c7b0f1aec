/*
 * Checks that FindAll finds a registered service by an interface its implementation has, not only
 * by the type it was registered under.
 */
using System;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using Xunit;

namespace Linker.Tests.Core
{
    public class ServiceRegistryTests
    {
        public interface IPlain { }
        public interface IScoped { }
        public class Plain : IPlain { }
        public class Scoped : IScoped, IScopeApplication
        {
            public void InitialiseApplication() { }
            public void StartApplication() { }
            public void CloseApplication(Exception expError) { }
        }

        [Fact]
        public void ScopeServicesAreFoundByWhatTheirImplementationIs()
        {
            ServiceRegistry registry = new ServiceRegistry();
            registry.RegisterService<IPlain, Plain>(true);
            registry.RegisterService<IScoped, Scoped>(true);

            var scopes = registry.FindAll<IScopeApplication>();

            // Scoped was registered as IScoped yet is returned for IScopeApplication, as the same
            // instance Locate gives; Plain is not returned.
            Assert.Same(registry.Locate<IScoped>(), Assert.Single(scopes));
        }
    }
}
