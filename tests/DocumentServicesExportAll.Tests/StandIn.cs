using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using DocumentServiceStandIn;
using DocumentServicesClient.Interfaces;
using DocumentServicesClient.Models;
using DocumentServicesClient.Services;
using DocumentServicesExportAll.Unity;
using Unity;
using Xunit;

// The clients' base address is one static setting, so tests that start a stand-in run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DocumentServicesExportAll.Tests
{
    /// <summary>
    /// Starts the service's stand-in on a free localhost port with data made in code, and signs in
    /// through the clients as UnityConfig registers them.
    /// </summary>
    static class StandIn
    {
        public static readonly StandInUser Ann = new StandInUser
        {
            UserName = "ann", Password = "secret", CompanyId = "c1", UserId = "u1", ContactId = "k1"
        };

        public static StandInService Start(StandInData data)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            data.Users.Add(Ann);
            var service = new StandInService(data, port);
            service.Start();
            DmsServiceClient.BaseAddress = $"http://localhost:{port}/";
            return service;
        }

        public static async Task<IUnityContainer> SignIn()
        {
            var container = new UnityContainer();
            UnityConfig.RegisterTypes(container);
            container.RegisterInstance(await container.Resolve<ISessionClient>().CreateSessionModel(Ann.UserName, Ann.Password));
            return container;
        }

        public static StandInFolder Folder(string id, string name, params object[] children)
        {
            return new StandInFolder
            {
                Id = id, Name = name, CreatedBy = new User { UserGuid = "u1" },
                Folders = children.OfType<StandInFolder>().ToList(),
                Documents = children.OfType<StandInDocument>().ToList()
            };
        }

        public static StandInDocument Document(string id, string name, string content)
        {
            return new StandInDocument { Id = id, Name = name, Content = content, CreatedBy = new User { UserGuid = "u1" } };
        }
    }
}
