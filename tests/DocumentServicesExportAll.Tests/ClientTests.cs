/*
 * Exercises the session, container, project, folder, document and stats clients resolved from the
 * Unity container after signing in, against a StandInService started with fixed data. xUnit
 * creates a new class instance for each test, so every test gets its own freshly started service,
 * and Dispose stops it. The tests cover the three ways of signing in, the timer-driven session
 * refresh, paged listing, document download, and the permission and usage reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DocumentServiceStandIn;
using DocumentServicesClient.Interfaces;
using DocumentServicesClient.Models;
using DocumentServicesExportAll.Services;
using Unity;
using Xunit;
using static DocumentServicesExportAll.Tests.StandIn;

namespace DocumentServicesExportAll.Tests
{
    /// <summary>
    /// The service clients as UnityConfig registers them, against the service's stand-in.
    /// </summary>
    public class ClientTests : IDisposable
    {
        /// <summary>
        /// The root folder with id big holds 25 documents of five characters each, which gives
        /// three pages of ten and 125 used storage. Only big has permissions, with a single owner.
        /// </summary>
        private readonly StandInService _standIn = Start(new StandInData
        {
            StorageLimit = 1000,
            Clients = { new Client { Id = "cl1", Name = "Acme", Code = "AC" }, new Client { Id = "cl2", Name = "Brown" } },
            Projects =
            {
                new StandInProject { Id = "p1", Name = "Tax", PrimaryAssociationId = "cl1" },
                new StandInProject { Id = "p2", Name = "Payroll", PrimaryAssociationId = "cl2" }
            },
            RootFolders =
            {
                Folder("big", "Big", Enumerable.Range(1, 25).Select(i => (object)Document($"d{i}", $"{i}.txt", "12345")).ToArray()),
                Folder("empty", "Empty")
            },
            Permissions =
            {
                new StandInPermissions
                {
                    ContainerType = ContainerTypes.Folders, ContainerId = "big",
                    Members = new List<ContainerMember> { new ContainerMember { Id = "u1", MemberType = MemberTypes.User, RoleType = RoleTypes.Owner } }
                }
            }
        });

        public void Dispose()
        {
            _standIn.Dispose();
        }

        /// <summary>
        /// Runs what is posted to it at once, and records what an async void method throws.
        /// </summary>
        private class RecordingContext : SynchronizationContext
        {
            /// <summary>
            /// An async void method hands its unhandled exception to the captured context's Post,
            /// so such exceptions are collected here instead of ending the process.
            /// </summary>
            public readonly List<Exception> Thrown = new List<Exception>();
            /// <summary>
            /// Set by OperationCompleted, which the async void machinery calls on the captured
            /// context when the method finishes, so awaiting it waits for the whole method however
            /// it ends.
            /// </summary>
            public readonly TaskCompletionSource<bool> Completed = new TaskCompletionSource<bool>();

            public override void Post(SendOrPostCallback callback, object state)
            {
                try
                {
                    // Runs inline on the posting thread instead of queueing, so continuations
                    // finish without a message loop.
                    callback(state);
                }
                catch (Exception ex)
                {
                    Thrown.Add(ex);
                }
            }

            public override void OperationCompleted()
            {
                Completed.TrySetResult(true);
            }
        }

        [Fact]
        public async Task SignsInEachWayAndRefusesAWrongPassword()
        {
            var sessionClient = (await SignIn()).Resolve<ISessionClient>();

            var session = await sessionClient.CreateSessionModel("ann", "secret");
            // Signs in by company, user and contact id; the token sign-in reuses the LongToken of
            // the password session.
            var byIds = await sessionClient.CreateSessionModel("c1", "u1", "k1");
            var byToken = await sessionClient.CreateSessionModelUsingToken("c1", "k1", session.LongToken);

            foreach (var signedIn in new[] { session, byIds, byToken })
            {
                Assert.Equal("c1", signedIn.SessionBindings.ApplicationConfiguration["CompanyId"]);
                Assert.Equal("k1", signedIn.SessionBindings.ApplicationConfiguration["ContactId"]);
            }
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => sessionClient.CreateSessionModel("ann", "wrong"));
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => sessionClient.CreateSessionModelUsingToken("c1", "k1", "made-up"));
        }

        [Fact]
        public async Task TimerEventRefreshesTheSessionThatTheNextRequestUses()
        {
            var container = await SignIn();
            var session = container.Resolve<BlueMoonSessionModel>();
            // Copies only the SessionId, because the refresh changes the registered session object
            // in place.
            var oldSession = new BlueMoonSessionModel { SessionId = session.SessionId };

            container.Resolve<IExportAllService>().TimerEvent(null, null);
            // The refresh is not awaited, so this polls every 50 ms, up to 100 times (five
            // seconds), until the id changes.
            for (var i = 0; i < 100 && session.SessionId == oldSession.SessionId; i++)
            {
                await Task.Delay(50);
            }

            Assert.NotEqual(oldSession.SessionId, session.SessionId);
            Assert.NotNull((await container.Resolve<IContainersClient>().GetClients()).Data);
            // A client built on the old id gets null Data, so the service no longer answers for
            // the old session.
            Assert.Null((await new DocumentServicesClient.ContainersClient(oldSession).GetClients()).Data);

            // A refresh that cannot reach the service keeps the session and throws nothing.
            var refreshed = session.SessionId;
            var context = new RecordingContext();
            // Stopping the service first leaves the second refresh unable to reach it.
            _standIn.Dispose();
            // The context must be current when TimerEvent starts so the method captures it; it is
            // cleared straight after so the test's own awaits do not resume through it.
            SynchronizationContext.SetSynchronizationContext(context);
            container.Resolve<IExportAllService>().TimerEvent(null, null);
            SynchronizationContext.SetSynchronizationContext(null);
            // Waits until the refresh has finished before checking that no exception reached Post.
            await context.Completed.Task;
            Assert.Empty(context.Thrown);
            Assert.Equal(refreshed, session.SessionId);
        }

        [Fact]
        public async Task ListsClientsRootFoldersProjectsAndChildrenPageByPage()
        {
            var container = await SignIn();
            var containers = container.Resolve<IContainersClient>();
            var projects = container.Resolve<IProjectsClient>();

            Assert.Equal(new[] { "Acme", "Brown" }, (await containers.GetClients()).Data.Select(c => c.Name));
            Assert.Equal(new[] { "Big", "Empty" }, (await container.Resolve<IFoldersClient>().GetRootFolders()).Data.Select(f => f.Name));
            Assert.Equal(new[] { "Tax", "Payroll" }, (await projects.GetProjects()).Data.Select(p => p.Name));
            Assert.Equal("Payroll", Assert.Single((await projects.GetClientProjects("cl2")).Data).Name);

            var pages = new List<PaginatedResult<Item>>();
            for (var page = 1; page <= 3; page++)
            {
                pages.Add((await containers.GetContainerChildren(ContainerTypes.Folders, "big", page, 10)).Data);
            }
            // 25 documents at ten per page give 10, 10 and 5, with TotalPages 3 on every page.
            Assert.Equal(new[] { 10, 10, 5 }, pages.Select(p => p.Items.Count()));
            Assert.All(pages, p => Assert.Equal(3, p.TotalPages));
            // 25 distinct ids across the pages mean no document repeats or goes missing between
            // pages.
            Assert.Equal(25, pages.SelectMany(p => p.Items).Select(i => i.Id).Distinct().Count());
            Assert.All(pages.SelectMany(p => p.Items), i => Assert.Equal("big", Assert.IsType<Document>(i).ParentItem.Id));
            // A page past the last gives null Data rather than an empty page.
            Assert.Null((await containers.GetContainerChildren(ContainerTypes.Folders, "big", 4, 10)).Data);
        }

        [Fact]
        public async Task DownloadsADocumentAsAStreamAndIntoANewFileOnly()
        {
            var documents = (await SignIn()).Resolve<IDocumentsClient>();
            // A fresh name that does not exist yet, since the file overload only writes a new
            // file.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");

            using (var reader = new StreamReader(await documents.GetDocument(ContainerTypes.Folders, "big", "d3")))
            {
                Assert.Equal("12345", reader.ReadToEnd());
            }
            (await documents.GetDocument(ContainerTypes.Folders, "big", "d4", path, CancellationToken.None)).Dispose();

            Assert.Equal("12345", File.ReadAllText(path));
            // A second download to the now existing path must fail with an IOException or a
            // subclass of it.
            await Assert.ThrowsAnyAsync<IOException>(() => documents.GetDocument(ContainerTypes.Folders, "big", "d5", path, CancellationToken.None));
            File.Delete(path);
        }

        [Fact]
        public async Task ReadsPermissionsAndUsageStats()
        {
            var container = await SignIn();

            var members = (await container.Resolve<IContainersClient>().GetContainerPermissions(ContainerTypes.Folders, "big")).Data.Members;
            var stats = (await container.Resolve<IStatsClient>().GetStats()).Data;

            Assert.Equal(RoleTypes.Owner, Assert.Single(members).RoleType);
            // 25 documents × 5 characters = 125, against the StorageLimit of 1000.
            Assert.Equal(125, stats.Used);
            Assert.Equal(1000, stats.MaxLimit);
        }
    }
}
