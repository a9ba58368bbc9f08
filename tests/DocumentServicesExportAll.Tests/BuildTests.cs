/*
 * Checks three pieces of the export program without a server: the Unity registrations, an item
 * tree written to and read back from a PersistedDataFile, and the Run extension, which starts a
 * task for each item and reports each completion through a callback.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DocumentServicesClient.Models;
using DocumentServicesExportAll.Services;
using DocumentServicesExportAll.Unity;
using Unity;
using Xunit;

namespace DocumentServicesExportAll.Tests
{
    public class BuildTests
    {
        [Fact]
        public void UnityConfigResolvesTheExportServiceOnceASessionIsRegistered()
        {
            var container = new UnityContainer();
            UnityConfig.RegisterTypes(container);
            // The session instance is added after RegisterTypes and before the resolve, so the
            // resolve below only runs once a session is present.
            container.RegisterInstance(new BlueMoonSessionModel());

            Assert.IsType<ExportAllService>(container.Resolve<IExportAllService>());
        }

        [Fact]
        public async Task PersistedDataFileReadsATreeBackWithItsTypes()
        {
            var path = Path.GetTempFileName();
            var file = new PersistedDataFile(path);
            var parent = new Container { Id = "f2", ContainerType = ContainerTypes.Folders };
            var tree = new List<Item>
            {
                new Folder
                {
                    Id = "f2", Name = "Inner", HasChildren = true,
                    Children = new List<Item> { new Document { Id = "d1", Name = "a.txt", ParentPath = "f1,f2,", ParentId = "f2", ParentItem = parent } }
                }
            };

            // Write and Read use the same offset, 8, so the list is read from where it was
            // written; Folder and Document must come back as their own subclasses, with ParentPath
            // and ParentItem kept.
            var size = await file.Write(8, tree, true);
            var read = await file.Read<List<Item>>(8);

            Assert.True(size > 4);
            var folder = Assert.IsType<Folder>(Assert.Single(read));
            var document = Assert.IsType<Document>(Assert.Single(folder.Children));
            Assert.Equal("f1,f2,", document.ParentPath);
            Assert.Equal("f2", document.ParentItem.Id);
            File.Delete(path);
        }

        [Fact]
        public async Task TaskRunnerCompletesEachItemOnceWhenTasksAreShared()
        {
            var completed = new List<int>();

            // Every item returns the one shared Task.CompletedTask instance; the assertion still
            // demands that the callback sees each of the four items exactly once and in input
            // order.
            await new[] { 1, 2, 3, 4 }.Run(i => Task.CompletedTask, (i, task) => completed.Add(i), 3);

            Assert.Equal(new[] { 1, 2, 3, 4 }, completed);
        }
    }
}
