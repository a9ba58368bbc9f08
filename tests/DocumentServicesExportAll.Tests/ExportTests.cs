/*
 * Runs the export service's StartProcess end to end against a StandInService with a fixed tree of
 * clients, projects and root folders, writing into a fresh temporary folder for each test. The
 * Export helper signs in, records the count passed to the second callback and the entries passed
 * to the completion callback, and returns the container so a test can read what the run left
 * behind. Tests then check the folder tree under the single Export Run- folder, the entries
 * reported as not exported, and the data file saved from the gather.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using DocumentServiceStandIn;
using DocumentServicesClient.Models;
using DocumentServicesExportAll.Services;
using Unity;
using Xunit;
using static DocumentServicesExportAll.Tests.StandIn;

namespace DocumentServicesExportAll.Tests
{
    /// <summary>
    /// StartProcess as the main form calls it, on the service's stand-in, into a temporary folder.
    /// </summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// 300 characters, too long to create as a folder, which sends the deep document into
        /// PathToLong.
        /// </summary>
        private static readonly string LongName = new string('x', 300);
        private readonly string _basePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// The data covers the naming cases: the |firmdocuments| root exported as Firm Documents,
        /// the |mydocuments| root left out, A/B holding two documents both named memo.txt, empty
        /// folders, a client with a code and one without, and one project with a year and a period.
        /// </summary>
        private readonly StandInService _standIn = Start(new StandInData
        {
            Clients = { new Client { Id = "cl1", Name = "Acme", Code = "AC" }, new Client { Id = "cl2", Name = "Brown" } },
            Projects =
            {
                new StandInProject
                {
                    Id = "p1", Name = "Tax", PrimaryAssociationId = "cl1", ProcessingYear = 2023,
                    ProcessingPeriod = new DateTime(2023, 12, 31), CreatedBy = new User { UserGuid = "u1" },
                    Documents = { Document("d4", "return.txt", "tax") }
                }
            },
            RootFolders =
            {
                Folder("bare", "Bare"),
                Folder("mine", "|mydocuments|", Document("d0", "private.txt", "private")),
                Folder("firm", "|firmdocuments|",
                    Folder("letters", "A/B", Document("d1", "memo.txt", "one"), Document("d2", "memo.txt", "two")),
                    Folder("none", "Nothing")),
                Folder("deep", "Deep", Folder("long", LongName, Document("d3", "deep.txt", "deep"))),
                Folder("tree", "Tree", Folder("empty", "Empty"))
            }
        });
        private readonly List<KeyValuePair<PersistedDataObject, int>> _notExported = new List<KeyValuePair<PersistedDataObject, int>>();
        private int _exportMaximum;

        public void Dispose()
        {
            _standIn.Dispose();
            Directory.Delete(_basePath, true);
        }

        private async Task<IUnityContainer> Export(bool foldersWithDocumentsOnly, Func<PersistedData, List<PersistedDataObject>> select = null,
            CancellationToken cancellationToken = default)
        {
            Directory.CreateDirectory(_basePath);
            var container = await SignIn();
            // By default every root folder is offered, followed by every client; the progress
            // callback and the last callback are ignored.
            await container.Resolve<IExportAllService>().StartProcess(p => { }, (count, size) => _exportMaximum = count,
                select ?? (data => data.RootFolders.Cast<PersistedDataObject>().Concat(data.Clients).ToList()),
                (notExported, logPath) => _notExported.AddRange(notExported), _basePath, cancellationToken, foldersWithDocumentsOnly, max => { });
            return container;
        }

        private string RunPath(params string[] path)
        {
            // Single fails unless the run made exactly one Export Run- folder under the base path.
            return Path.Combine(new[] { Directory.GetDirectories(_basePath, "Export Run-*").Single() }.Concat(path).ToArray());
        }

        [Fact]
        public async Task ExportsEveryEntryIntoAFolderTree()
        {
            await Export(false);

            // The project folder is the name, then the year in brackets, then the period as a
            // short date in the current culture with slashes turned into dashes; a culture that
            // writes 12/31/2023 gives 12-31-2023.
            var project = $"Tax (2023)({new DateTime(2023, 12, 31).ToString("d").Replace('/', '-')})";
            Assert.Equal("tax", File.ReadAllText(RunPath("Client Documents", "Acme (AC)", project, "return.txt")));
            Assert.True(Directory.Exists(RunPath("Client Documents", "Brown")));
            // The two memo.txt documents become memo.txt and memo (1).txt; the contents are sorted
            // because which one gets the suffix is not checked.
            Assert.Equal(new[] { "one", "two" }, new[] { "memo.txt", "memo (1).txt" }
                .Select(f => File.ReadAllText(RunPath("Firm Documents", "A_B", f))).OrderBy(c => c));
            Assert.True(Directory.Exists(RunPath("Firm Documents", "Nothing")));
            Assert.True(Directory.Exists(RunPath("Bare")));
            Assert.False(Directory.Exists(RunPath("|mydocuments|")));
            // Four documents: two in A/B, one under Deep and the project's return.txt; the one in
            // |mydocuments| is not counted.
            Assert.Equal(4, _exportMaximum);
            Assert.Empty(_notExported);
        }

        [Fact]
        public async Task LeavesOutFoldersWithoutDocumentsWhenAsked()
        {
            await Export(true);

            Assert.True(File.Exists(RunPath("Firm Documents", "A_B", "memo.txt")));
            Assert.False(Directory.Exists(RunPath("Firm Documents", "Nothing")));
            Assert.False(Directory.Exists(RunPath("Bare")));
            // The second client has no projects and so no documents, so its folder is dropped like
            // the empty root folders.
            Assert.False(Directory.Exists(RunPath("Client Documents", "Brown")));
            Assert.Empty(_notExported);
        }

        [Fact]
        public async Task PutsDocumentsOfAFolderThatCannotBeCreatedIntoPathToLong()
        {
            await Export(false);

            // A/B was written as A_B, but the 300-character folder cannot be created, so its
            // document lands in PathToLong under Deep.
            Assert.Equal("deep", File.ReadAllText(RunPath("Deep", "PathToLong", "deep.txt")));
            Assert.Empty(_notExported);
        }

        [Fact]
        public async Task ReportsTheDocumentsNotExportedWhenCancelled()
        {
            var cancellation = new CancellationTokenSource();
            cancellation.Cancel();

            await Export(false, null, cancellation.Token);

            // Cancelled before the run starts, so only entries with documents are reported, each
            // with its count, in the order offered: root folders, then clients. Bare, Tree and the
            // client without projects are absent.
            Assert.Equal(new[] { "Firm Documents:2", "Deep:1", "Acme:1" }, _notExported.Select(e => $"{e.Key.Name}:{e.Value}"));
            Assert.False(File.Exists(RunPath("Firm Documents", "A_B", "memo.txt")));
        }

        [Fact]
        public async Task SavesTheGatherForTheResumePath()
        {
            // Selecting nothing exports nothing but still leaves the gathered data in the
            // previousRun file.
            var container = await Export(false, gathered => new List<PersistedDataObject>());

            // The file name carries the session's company id c1 and contact id k1.
            var file = new PersistedDataFile(Path.Combine(_basePath, "previousRun.c1.k1.dat"));
            // The long at offset 0 is the offset of the PersistedData record; each root entry
            // carries its own Offset to its item tree.
            var data = await file.Read<PersistedData>(await file.ReadLong(0));
            var firm = data.RootFolders.Single(r => r.Id == "firm");
            var folder = container.Resolve<IMapper>().Map<Folder>(firm);
            var tree = await file.Read<List<Item>>(firm.Offset);

            // Four roots: |mydocuments| is not gathered, and |firmdocuments| is stored under its
            // shown name.
            Assert.Equal(new[] { "Bare", "Firm Documents", "Deep", "Tree" }, data.RootFolders.Select(r => r.Name));
            Assert.Equal(new[] { "AC", null }, data.Clients.Select(c => c.Code));
            // 2 is the two memos in A/B; the folder Nothing adds none.
            Assert.Equal(2, firm.DocumentCount);
            Assert.True(folder.HasChildren);
            Assert.False(container.Resolve<IMapper>().Map<Folder>(data.RootFolders.Single(r => r.Id == "bare")).HasChildren);
            var letters = Assert.IsType<Folder>(tree.Single(i => i.Id == "letters"));
            // ParentPath lists the ids from the root down, each followed by a comma.
            Assert.All(letters.Children, d => Assert.Equal("firm,letters,", Assert.IsType<Document>(d).ParentPath));
        }
    }
}
