using System;
using AutoMapper;
using DocumentServicesClient;
using DocumentServicesClient.Interfaces;
using DocumentServicesExportAll.Services;
using Unity;

namespace DocumentServicesExportAll.Unity
{
    public class UnityConfig
    {
        #region Unity Container
        /// <summary>
        /// The container is built and its types registered on the first call to
        /// GetConfiguredContainer.
        /// </summary>
        private static Lazy<IUnityContainer> container =
          new Lazy<IUnityContainer>(() =>
          {
              var container = new UnityContainer();
              RegisterTypes(container);
              return container;
          });

        /// <summary>
        /// Configured Unity Container.
        /// </summary>
        public static IUnityContainer GetConfiguredContainer()
        {
            return container.Value;
        }
        #endregion

        /// <summary>Registers the type mappings with the Unity container.</summary>
        /// <param name="container">The unity container to configure.</param>
        /// <remarks>
        /// There is no need to register concrete types such as controllers or
        /// API controllers (unless you want to change the defaults), as Unity
        /// allows resolving a concrete type even if it was not previously
        /// registered.
        /// </remarks>
        public static void RegisterTypes(IUnityContainer container)
        {
            container.RegisterType<IContainersClient, ContainersClient>();
            container.RegisterType<IFoldersClient, FoldersClient>();
            container.RegisterType<IProjectsClient, ProjectsClient>();
            container.RegisterType<IDocumentsClient, DocumentsClient>();
            container.RegisterType<IStatsClient, StatsClient>();
            container.RegisterType<ISessionClient, SessionClient>();
            container.RegisterType<IExportAllService, ExportAllService>();

            // Mapping rules come from a single profile.
            var config = new MapperConfiguration(cfg => {
                cfg.AddProfile(new AutoMapperProfile());
            });

            // This throws at registration if any mapping leaves a destination member unmapped, so
            // errors show up at startup instead of at first use.
            config.AssertConfigurationIsValid();

            var mapper = config.CreateMapper();

            // A single mapper instance is shared by everything that resolves the mapper type.
            container.RegisterInstance(mapper);
        }
    }
}
