using AutoMapper;
using DocumentServicesClient;
using DocumentServicesClient.Interfaces;
using DocumentServicesClient.Models;
using log4net;
using log4net.Config;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

namespace DocumentServicesExportAll.Services
{
    /// <summary>
    /// Gathers root folders and clients into a tree through the service clients, stores each
    /// top-level subtree in a per-company data file, then rebuilds the chosen subtrees as disk
    /// folders while downloading their documents. A document that fails under its nested path is
    /// tried again in a PathToLong folder beneath its top-level container.
    /// </summary>
    public class ExportAllService : IExportAllService
    {
        private static readonly ILog _logger = LogManager.GetLogger("ExportAllService");
        private IContainersClient _containersClient;
        private IProjectsClient _projectsClient;
        private IFoldersClient _foldersClient;
        private IDocumentsClient _documentsClient;
        private ISessionClient _sessionClient;
        private IStatsClient _statsClient;
        private readonly IMapper _mapper;
        private BlueMoonSessionModel _sessionModel;

        /// <summary>
        /// Downloads finished across all containers in this run; raised with Interlocked because
        /// documents download concurrently, and passed to the progress callback.
        /// </summary>
        private int _processedDocumentsCount;
        /// <summary>
        /// Running total of OriginalItemSize over every document found during gathering. It is
        /// never reset, so the size of one root or client is the total after its walk minus the
        /// total before it.
        /// </summary>
        private long _calculatedDocumentSize;
        private int _calculatedClientCount;
        private int _calculatedProjectsCount;
        /// <summary>
        /// Progress already credited for finished roots and clients; it grows by CalculationStep
        /// for each one, and partial progress is added on top of it.
        /// </summary>
        private int _calculatedCount;

        /// <summary>
        /// Holds the gathered subtrees back to back after an 8-byte header offset; created anew in
        /// each StartProcess call.
        /// </summary>
        private PersistedDataFile _persistedDataFile;

        /// <summary>
        /// Documents of the container being gathered or exported. The bag is replaced for each
        /// root, client and exported object, so its count belongs to that object only.
        /// </summary>
        private ConcurrentBag<Document> _documentsToExport = new ConcurrentBag<Document>();
        /// <summary>
        /// Ids of documents downloaded for the current exported object; compared with
        /// _documentsToExport to find documents that were not written.
        /// </summary>
        private ConcurrentBag<string> _documentsExported = new ConcurrentBag<string>();
        /// <summary>
        /// Null unless only folders holding documents are exported; then it maps each container id
        /// to the number of documents found anywhere beneath it.
        /// </summary>
        private ConcurrentDictionary<string, int> _containersWithDocuments;
        /// <summary>
        /// Progress units given to each root or client. With 3 clients and 2 roots the calculation
        /// bar maximum is (3 + 2) * 50 = 250.
        /// </summary>
        private readonly int CalculationStep = 50;
        /// <summary>
        /// Characters that ToValidName turns into '_' in folder and file names.
        /// </summary>
        char[] InvalidFileNameChars = Path.GetInvalidFileNameChars();
        /// <summary>
        /// Name of the folder that receives a top-level container's documents that could not be
        /// written under their nested path.
        /// </summary>
        private readonly string PathToLongFolderName = "PathToLong";
        public ExportAllService(IContainersClient containersClient, IProjectsClient projectsClient,
            IFoldersClient foldersClient, IDocumentsClient documentsClient,
            ISessionClient sessionClient, IStatsClient statsClient, BlueMoonSessionModel sessionModel, IMapper mapper)
        {
            _containersClient = containersClient;
            _projectsClient = projectsClient;
            _foldersClient = foldersClient;
            _documentsClient = documentsClient;
            _sessionClient = sessionClient;
            _statsClient = statsClient;

            // Loads the log4net setup from the application configuration before any message is
            // logged.
            XmlConfigurator.Configure();
            _sessionModel = sessionModel;
            _mapper = mapper;
        }

        /// <summary>
        /// Rebuilds the document bag from a tree already in memory, without calling the service. It
        /// recurses into folders and projects and hands each document, with its stored ParentPath,
        /// to AddDocumentAsync, so the filter counts are also rebuilt.
        /// </summary>
        private async Task CalculateDocumentsToExport(Container container)
        {
            try
            {
                // A container without children adds nothing, and Children is not read.
                if (!container.HasChildren)
                {
                    return;
                }

                await container.Children.Run(
                   c => 
                   {
                       if(c is Folder folder)
                           return CalculateDocumentsToExport(folder);
                       if(c is Project project)
                           return CalculateDocumentsToExport(project);
                       // Any child that is not a folder or a project is treated as a document.
                       var doc = (Document)c;
                       return AddDocumentAsync(doc, doc.ParentPath);
                   }, null,5);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so one failing subtree leaves the bag partly
                // filled and the walk of its siblings is not ended by an exception.
                _logger.Error($"error in calculateDocumentsToExport, containerType: {container.ContainerType} container: {container.Name} with id: {container.Id}", ex);
            }
        }
        /// <summary>
        /// Stores the children of one root or client at the given offset and returns the number of
        /// bytes written, which the caller adds to the offset to find the next free position.
        /// </summary>
        private async Task<long> SavePersistedDataObject(PersistedDataObject persistedDataObject, long offset, long documentSize)
        {
            persistedDataObject.Offset = offset;
            var size = await _persistedDataFile.Write(offset, persistedDataObject.Container.Children, false);
            // The bag was replaced just before this container was gathered, so its count is the
            // number of documents beneath this container alone.
            persistedDataObject.DocumentCount = _documentsToExport.Count;
            persistedDataObject.DocumentSize = documentSize;

            return size;
        }
        /// <summary>
        /// Frees the gathered subtree once it is on disk. A null Children with HasChildren still
        /// true is the signal the export loop uses to read the subtree back.
        /// </summary>
        private void UnloadPersistedData(PersistedDataObject persistedDataObject)
        {
            persistedDataObject.Container.Children = null;
            // Both bags are set to null, so a new bag has to be created before the next
            // AddDocumentAsync call; each loop in StartProcess does this.
            _documentsToExport = null;
            _documentsExported = null;
        }
        /// <summary>
        /// Refills the document bags from the reloaded tree, because the counts used after export
        /// compare these bags. The caller gives each entry new, empty bags first, so a container
        /// with DocumentCount 0 is checked against no documents.
        /// </summary>
        private async Task LoadPersistedDataObject(PersistedDataObject persistedDataObject)
        {
            var container = persistedDataObject.Container;
            // Reads the list at the offset that SavePersistedDataObject recorded for this object.
            container.Children = await _persistedDataFile.Read<List<Item>>(persistedDataObject.Offset);
            if (persistedDataObject.DocumentCount > 0)
            {
                await CalculateDocumentsToExport(persistedDataObject.Container);
            }
        }

        /// <summary>
        /// Runs the whole export: gather or reload the tree, let calculatingDone choose the
        /// objects, export each one into a new run folder, then report what was not exported. Every
        /// error is logged and not rethrown, so callers only learn of a failure through the log.
        /// </summary>
        public async Task StartProcess(Action<int> updateProgressBar, Action<int, long> updateProgressBarMaximumValue, Func<PersistedData, List<PersistedDataObject>> calculatingDone, Action<List<KeyValuePair<PersistedDataObject, int>>, string> processingDone, string basePath, CancellationToken cancellationToken, bool exportFoldersWithDocumentsOnly, Action<int> calculationProgressMaxValue)
        {
            try
            {
                // The dictionary exists only in filter mode; ExportFolderContents and
                // AddDocumentAsync check it for null to choose whether to filter.
                _containersWithDocuments = exportFoldersWithDocumentsOnly ? new ConcurrentDictionary<string, int>() : null;
                var logfileName = "ExportAll.log";
                // The log file is emptied at start so that the copy placed in the run folder holds
                // this run only; the relative name resolves against the current directory.
                if (File.Exists(logfileName))
                {
                    File.WriteAllText(logfileName, "");
                }
                var companyId = _sessionModel.SessionBindings.ApplicationConfiguration["CompanyId"];
                var contactId = _sessionModel.SessionBindings.ApplicationConfiguration["ContactId"];

                // One data file per company and contact pair, so a later run for the same pair can
                // resume from it.
                _persistedDataFile = new PersistedDataFile(Path.Combine(basePath, $"previousRun.{companyId}.{contactId}.dat"));

                PersistedData persistedData = null;

                // The prompt appears only when a data file exists; answering No gathers again and
                // overwrites the file.
                if (_persistedDataFile.Exists &&
                    DialogResult.Yes == MessageBox.Show("A previous gathering of documents has already been performed for this company, would you like to continue with that gather?", "", MessageBoxButtons.YesNo))
                {
                    // The first 8 bytes hold the offset of the PersistedData record, which is
                    // written after all subtrees.
                    var serializedDataOffset = await _persistedDataFile.ReadLong(0);
                    persistedData = await _persistedDataFile.Read<PersistedData>(serializedDataOffset);
                }

                // serialize discovered content
                if (persistedData == null)
                {
                    _logger.Info($"Gathering folders/documents metadata for ContactId: {contactId}, CompanyId: {companyId}...");

                    var clientsTask = _containersClient.GetClients();
                    var rootFoldersTask = _foldersClient.GetRootFolders();

                    await Task.WhenAll(
                        clientsTask,
                        rootFoldersTask
                        );


                    var clients = clientsTask.Result.Data.ToList();
                    // The root folder with this exact name is left out of the gather and the
                    // export.
                    var rootFolders = rootFoldersTask.Result.Data.Where(f => f.Name != "|mydocuments|").ToList();


                    persistedData = new PersistedData
                    {
                        Clients = _mapper.Map<List<PersistedClient>>(clients),
                        RootFolders = _mapper.Map<List<PersistedRoot>>(rootFolders)
                    };

                    // Offset 0 is reserved for the header offset, which is only known at the end;
                    // 0 is written there until then.
                    await _persistedDataFile.WriteLong(0, 0, true);
                    // Subtrees start right after the 8-byte header.
                    long persistedDataOffset = 8;

                    calculationProgressMaxValue((clients.Count + rootFolders.Count) * CalculationStep);

                    int calculatedRoot = 0;

                    // For each root: new bag, size baseline, fetch the tree from the service, save
                    // it, then free it from memory.
                    foreach (var persistedRoot in persistedData.RootFolders)
                    {
                        calculatedRoot = 0;
                        _documentsToExport = new ConcurrentBag<Document>();
                        // Baseline for this root's size; for example a total of 400 before and
                        // 1000 after gives this root a DocumentSize of 600.
                        var beginCalculatedDocumentSize = _calculatedDocumentSize;
                        await SetContainerTree(persistedRoot.Container,
                            "", updateProgressBar, calculatedRoot, 1);
                        
                        // With calculatedRoots 0 and totalRoots 1 this reports _calculatedCount +
                        // 50, marking the root done before the base advances by the same step.
                        SetCalculationProgress(updateProgressBar, 0, 1);
                        _calculatedCount += CalculationStep;

                        // Roots with no children are not written, keep their default Offset and
                        // are never read back, since only HasChildren containers are reloaded.
                        if (persistedRoot.Container.HasChildren)
                        {
                            persistedDataOffset += await SavePersistedDataObject(persistedRoot, persistedDataOffset, _calculatedDocumentSize - beginCalculatedDocumentSize);
                            UnloadPersistedData(persistedRoot);
                        }
                    }

                    foreach (var persistedClient in persistedData.Clients)
                    {
                        calculatedRoot = 0;
                        _documentsToExport = new ConcurrentBag<Document>();
                        var beginCalculatedDocumentSize = _calculatedDocumentSize;
                        
                        // A client's children are its projects, fetched in one call rather than
                        // through container paging.
                        var projects = (await _projectsClient.GetClientProjects(persistedClient.Id)).Data;

                        if (projects != null)
                        {
                            persistedClient.Container.Children = new List<Item>(projects);
                            persistedClient.Container.HasChildren = persistedClient.Container.Children.Count > 0;
                            // Each document path under a client starts with the client id, so in
                            // filter mode the client itself counts as holding documents.
                            var parentPath = persistedClient.Id + ",";
                            // totalRoots is the project count, and calculatedRoot is always 0
                            // here, so each project without a ParentId reports _calculatedCount +
                            // 50 / count; with 4 projects that is 12.5, which Convert.ToInt32
                            // rounds to 12.
                            await persistedClient.Container.Children
                                .Run(p => SetContainerTree((Container)p, parentPath, updateProgressBar, calculatedRoot, persistedClient.Container.Children.Count), null, 5);

                        }
                        SetCalculationProgress(updateProgressBar, 0, 1);
                        _calculatedCount += CalculationStep;

                        if (persistedClient.Container.HasChildren)
                        {
                            persistedDataOffset += await SavePersistedDataObject(persistedClient, persistedDataOffset,  _calculatedDocumentSize - beginCalculatedDocumentSize);
                            UnloadPersistedData(persistedClient);
                        }
                    }
                    // The header with all root and client entries goes after the last subtree, and
                    // only then is its offset written at position 0.
                    await _persistedDataFile.Write(persistedDataOffset, persistedData, false);
                    await _persistedDataFile.WriteLong(0, persistedDataOffset, false);
                }

                //// Get the user to filter the full set of root, client and client group folders to process and items to export
                var persistedDataObjects = calculatingDone(persistedData);

                _logger.Info($"Start creating folders and downloading documents....");

                var createdClientDocumentsContainer = false;
                var totalDocumentCount = 0;
                long totalDocumentSize = 0;
                
                // Counts and sizes stored at gather time set the download progress maximum, so
                // nothing has to be fetched again.
                persistedDataObjects.ForEach(p =>
                {
                    totalDocumentCount += p.DocumentCount;
                    totalDocumentSize += p.DocumentSize;
                });

                updateProgressBarMaximumValue(totalDocumentCount, totalDocumentSize);

                // Each run gets its own folder named by the local time with a 12-hour clock and
                // AM/PM, so earlier exports are not overwritten.
                var runDir = $"Export Run-{DateTime.Now:yyyy-MM-dd_hh-mm-ss-tt}";

                var runPath = Path.Combine(basePath, runDir);

                Directory.CreateDirectory(runPath);

                var containersWithDocumentsNotExported = new List<KeyValuePair<PersistedDataObject, int>>();
                string clientDocumentsFolderPath = null;

                foreach (var persistedDataObject in persistedDataObjects)
                {
                    var isPersistedClient = "PersistedClient" == persistedDataObject.ItemType;
                    // The shared "Client Documents" folder is created once, before the first
                    // client. Its container has no Id, so the filter lets it through and the
                    // PathToLong step skips it.
                    if (!createdClientDocumentsContainer & isPersistedClient)
                    {
                        //Create a folder of the same name as the company with a folder beneath it named "Client Documents"
                        //Move client metadata folders inside this folder as well as their parent folders
                        var clientDocumentsContainer = new Container { Name = "Client Documents" };
                        await ExportFolderContents(runPath, clientDocumentsContainer, updateProgressBar,
                            cancellationToken);
                        createdClientDocumentsContainer = true;

                        clientDocumentsFolderPath = Path.Combine(runPath, clientDocumentsContainer.Name);
                    }

                    // An entry without a Container is rebuilt by the mapper as a Client or a
                    // Folder according to its ItemType.
                    if (persistedDataObject.Container == null)
                    {
                        persistedDataObject.Container = isPersistedClient
                            ? (Container)_mapper.Map<Client>(persistedDataObject)
                            : _mapper.Map<Folder>(persistedDataObject);
                    }

                    _documentsToExport = new ConcurrentBag<Document>();
                    _documentsExported = new ConcurrentBag<string>();
                    // Subtrees unloaded after saving, or read from a previous run, are read back
                    // here; this also refills the document bag used below.
                    if (persistedDataObject.Container.HasChildren &&  persistedDataObject.Container.Children == null)
                    {
                        await LoadPersistedDataObject(persistedDataObject);
                    }

                    // Clients go under the Client Documents folder and roots directly under the
                    // run folder.
                    await ExportFolderContents(isPersistedClient ? clientDocumentsFolderPath : runPath, persistedDataObject.Container, updateProgressBar, cancellationToken);

                    // Counts differ when some documents were neither written at their own path nor
                    // in PathToLong; for example 10 found and 8 written gives an entry of 2 for
                    // this object.
                    if (_documentsToExport.Count != _documentsExported.Count)
                    {
                        var docsNotExported = _documentsToExport.Where(d => !_documentsExported.Any(ed => ed == d.Id)).ToList();
                        containersWithDocumentsNotExported.Add(new KeyValuePair<PersistedDataObject, int>(persistedDataObject, docsNotExported.Count()));
                    }
                }

                // The log file is copied as it stands now, so messages logged after this point are
                // not in the copy.
                if (File.Exists(logfileName))
                {
                   File.Copy(logfileName,Path.Combine(runPath, logfileName));
                }

                // The caller receives each object with missing documents and the path of the
                // copied log.
                processingDone(containersWithDocumentsNotExported, Path.Combine(runPath, logfileName));
                _logger.Info($"Processing done....");
            }
            catch (Exception ex)
            {
                _logger.Error($"error in export all process", ex);
            }
        }

        /// <summary>
        /// The container has no Id, so ExportFolderContents does not filter it, and
        /// GetAndSaveDocument takes the container type and id from each document's ParentItem.
        /// </summary>
        private Container CreatePathToLongContainer(IList<Document> documentsNotExportedForRoot)
        {
            var container = new Container();
            container.Name = PathToLongFolderName;
            container.Children = new List<Item>(documentsNotExportedForRoot);

            return container;
        }

        /// <summary>
        /// The refreshed values are copied onto the existing session object, so code holding the
        /// same instance sees the new token. A failed refresh is logged and keeps the old values.
        /// </summary>
        public async void TimerEvent(Object source, ElapsedEventArgs e)
        {
            try
            {
                // A failure here jumps to the catch before any field is copied, so the session is
                // never left half updated by a failed call.
                var extendedSession = await _sessionClient.RefreshSession();
                _sessionModel.ExpiresReason = extendedSession.ExpiresReason;
                _sessionModel.LongToken = extendedSession.LongToken;
                _sessionModel.OrphanExpiresDateTime = extendedSession.OrphanExpiresDateTime;
                _sessionModel.PrismGuid = extendedSession.PrismGuid;
                _sessionModel.ProductName = extendedSession.ProductName;
                _sessionModel.SeamlessAuthenticationToken = extendedSession.SeamlessAuthenticationToken;
                _sessionModel.SessionBindings = extendedSession.SessionBindings;
                _sessionModel.SessionExpiresDateTime = extendedSession.SessionExpiresDateTime;
                _sessionModel.SessionId = extendedSession.SessionId;
                _sessionModel.Site = extendedSession.Site;
                _sessionModel.Status = extendedSession.Status;
            }
            catch (Exception ex)
            {
                _logger.Error($"error in session refresh", ex);
            }
        }
        /// <summary>
        /// Creates the folder for one container, downloads its documents, then recurses into child
        /// containers in turn. For a top-level container it then retries missed documents in
        /// PathToLong.
        /// </summary>
        private async Task ExportFolderContents(string path, Container container, Action<int> updateProgressBar, CancellationToken cancellationToken)
        {
            string folderPath = null;
            try
            {
                // In filter mode a container whose Id never appeared in a document's ParentPath is
                // skipped with its whole subtree; containers without an Id always pass.
                if (_containersWithDocuments != null && !string.IsNullOrWhiteSpace(container.Id) && !_containersWithDocuments.ContainsKey(container.Id))
                {
                    return;
                }

                var name = container.Name;

                // Project folder names get the processing year when it is after 1900, then the
                // processing period in short date form with '/' turned into '-', with no space
                // before the second parenthesis.
                if (container is Project project)
                {
                    if (project.ProcessingYear > 1900)
                    {
                        name += $" ({project.ProcessingYear})";
                    }
                    if (project.ProcessingPeriod != null)
                    {
                        name += $"({project.ProcessingPeriod.Value.ToString("d").Replace('/', '-')})";
                    }

                    _logger.Info($"Exporting project: Id:{project.Id}, Name:{project.Name}, PrimaryAssocId:{project.PrimaryAssociationId}, PrimaryAssocName:{project.PrimaryAssociationName}, ProductType:{project.ProductType}, CreatedBy:{project.CreatedBy.UserGuid}");
                }
                else if (container is Client client)
                {
                    // A client named "Name" with code "X1" gets the folder "Name (X1)".
                    if (!string.IsNullOrWhiteSpace(client.Code))
                    {
                        name += $" ({client.Code})";
                    }

                    _logger.Info($"Exporting client: Id:{client.Id}, Name:{client.Name}, Code:{client.Code}");
                }
                else
                {
                    _logger.Info($"Exporting folder: Id:{container.Id}, Name:{container.Name}");
                }

                // Renames are logged so an output folder can be traced back to its container name.
                var folderName = ToValidName(name);

                if (folderName != name)
                {
                    _logger.Info($"Container: {name} was outputted to folder: {folderName}");
                }
                folderPath = Path.Combine(path, folderName);
                Win32IO.CreateDirectory(folderPath);
                // Documents are picked by ItemType, so the subtree read back from the file must
                // keep that value.
                var documents = container.Children?.Where(child => child.ItemType == "Document");

                if (documents != null)
                {
                    // Documents of this folder are downloaded before any child folder is entered.
                    await documents.Run(d => GetAndSaveDocument(container, d, folderPath, updateProgressBar, cancellationToken), null, 10);
                }

                var childFolders = container.Children?.Where(child => child.ItemType != "Document");
                if (childFolders != null)
                {
                    foreach (var item in childFolders)
                    {
                        // An item whose type is none of the three cases stays this blank
                        // Container.
                        var childFolder = new Container();
                        switch (item.ItemType)
                        {
                            case "Folder":
                                childFolder = (Folder)item;
                                break;
                            case "Project":
                                childFolder = (Project)item;
                                break;
                            case "Client":
                                childFolder = (Client)item;
                                break;
                        }
                        // Child containers are exported one after another, each under this
                        // folder's path.
                        await ExportFolderContents(folderPath, childFolder, updateProgressBar, cancellationToken);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and the method goes on, so the PathToLong step below still
                // runs if the folder was created before the failure.
                _logger.Error($"error in export folder content step, containerType: {container.ContainerType} containerId: {container.Id} {container.Id} name: {container.Name} path: {path}", ex);
            }
            //add documents that were not getter to PathToLong
            if (container.Id != null && container.ParentId == null && container.ItemType != "Project" && folderPath != null && Directory.Exists(folderPath))
            {
                // Documents collected for this object that have no id among the written ones.
                var documentsNotExportedForRoot = _documentsToExport.Where(d => !_documentsExported.Any(ed => ed == d.Id)).ToList();

                if (documentsNotExportedForRoot.Count == 0)
                {
                    return;
                }

                // The missed documents are written directly beneath the top-level folder instead
                // of under their nested folders.
                var pathToLongContainer = CreatePathToLongContainer(documentsNotExportedForRoot);
                await ExportFolderContents(folderPath, pathToLongContainer, updateProgressBar, cancellationToken);
            }
        }

        /// <summary>
        /// Each character found in InvalidFileNameChars becomes '_', so "a:b" gives "a_b"; other
        /// characters are kept, and the length does not change.
        /// </summary>
        private string ToValidName(string documentName)
        {
            var sb = new System.Text.StringBuilder();
            foreach (var ch in documentName)
            {
                sb.Append(InvalidFileNameChars.Any(c => c == ch) ? '_' : ch);
            }

            return sb.ToString();
        }

        private async Task GetAndSaveDocument(Container container, Item containerDocument, string folderPath, Action<int> updateProgressBar, CancellationToken cancellationToken)
        {
            // For a container without an Id, such as PathToLong, the document's ParentItem
            // supplies the container type and id the service needs.
            ContainerTypes containerType = string.IsNullOrWhiteSpace(container.Id) && containerDocument.ParentItem != null  ? containerDocument.ParentItem.ContainerType : container.ContainerType;
            string containerId = string.IsNullOrWhiteSpace(container.Id) && containerDocument.ParentItem != null  ? containerDocument.ParentItem.Id : container.Id;

            try
            {
                _logger.Info($"Exporting Document: Id:{containerDocument.Id}, Name:{containerDocument.Name}, ContainerId:{containerId},CreatedBy:{containerDocument.CreatedBy.UserGuid}");
                var validFileName = ToValidName(containerDocument.Name);
                var fileName = Path.Combine(folderPath, validFileName);
                if (validFileName != containerDocument.Name)
                {
                    _logger.Info($"Exporting Document: Id:{containerDocument.Id} Name:{containerDocument.Name} as {validFileName}");
                }

                // retry is set only after a name clash, so the loop repeats with a new name and
                // ends after one successful download or one rethrown error.
                var retry = false;
                // Kept to tell whether the document ended up under a numbered name.
                var startFileName = fileName;
                do
                {
                    retry = false;
                    try
                    {
                        //not entirely atomic because this code is not thread safe
                        using (await _documentsClient.GetDocument(containerType, containerId, containerDocument.Id, fileName, cancellationToken))
                        {
                            if(startFileName != fileName)
                            {
                                _logger.Info($"Exported Document: Id:{containerDocument.Id} Name:{containerDocument.Name} as {Path.GetFileName(fileName)}");
                            }
                            // The increment is atomic, but the value is read again afterwards, so
                            // concurrent downloads may report the same number twice.
                            Interlocked.Increment(ref _processedDocumentsCount);

                            updateProgressBar(_processedDocumentsCount);

                            // Only a download that completed without an exception records the id.
                            _documentsExported.Add(containerDocument.Id);
                        }
                    }
                    catch(IOException)
                    {
                        // An IOException with no file at that path is not a name clash and goes to
                        // the outer catch, where it is logged.
                        if (!File.Exists(fileName))
                        {
                            throw;
                        }

                        var dirPath = Path.GetDirectoryName(fileName);
                        var originalFileName = Path.GetFileNameWithoutExtension(fileName);
                        var fileExtension = Path.GetExtension(fileName);

                        // Tries "report (1).pdf", then "report (2).pdf", until a free name is
                        // found. The base name comes from the current fileName, so a second clash
                        // on "report (1).pdf" gives "report (1) (1).pdf".
                        var i = 1;
                        do
                        {
                            fileName = Path.Combine(dirPath,
                                $"{originalFileName} ({i++}){fileExtension}");
                        } while (File.Exists(fileName));

                        retry = true;
                    }



                } while (retry);

            }

            catch (Exception ex)
            {
                _logger.Error($"error in export get and save document step, containerType: {containerType.ToString()} container: {container.Name} with id: {containerId} document name: {containerDocument.Name}, document id: {containerDocument.Id} folderPath: {folderPath}", ex);
            }
        }
        /// <summary>
        /// Gives one more document to every container id in a comma-separated path; "c1,f1,f2,"
        /// adds 1 each to c1, f1 and f2, and the empty part after the last comma is dropped.
        /// </summary>
        private void AddContainersWithDocuments(string parentPath)
        {
            var containers = parentPath.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach(var containerId in containers)
            {
                // AddOrUpdate already stores the new count; the indexer writes the same value
                // again.
                _containersWithDocuments[containerId] = _containersWithDocuments.AddOrUpdate(containerId, 1, (k, v) => v + 1);
            }

        }
        /// <summary>
        /// Reports _calculatedCount plus the share of the current step. The parameter is a copy, so
        /// the increment only turns calculatedRoots into calculatedRoots + 1 for this call; a
        /// totalRoots of 0 makes the quotient infinite, and Convert.ToInt32 then throws
        /// OverflowException.
        /// </summary>
        private void SetCalculationProgress(Action<int> calculationProgress, int calculatedRoots, int totalRoots)
        {
            Interlocked.Increment(ref calculatedRoots);
            var newProgress = Convert.ToInt32(Convert.ToDouble(calculatedRoots) / Convert.ToDouble(totalRoots) * CalculationStep);
            calculationProgress(_calculatedCount + newProgress);
        }
        private void SetClientCalculationProgress(Action<int> calculationProgress)
        {
            Interlocked.Increment(ref _calculatedClientCount);
            calculationProgress(_calculatedClientCount);
        }

        private void SetCalculatedProjectsCount(int projects)
        {
            Interlocked.Add(ref _calculatedProjectsCount, projects);
        }

        /// <summary>
        /// Runs synchronously but returns a completed Task, so it fits the same delegate as the
        /// recursive tree calls.
        /// </summary>
        private Task AddDocumentAsync(Document d, string parentPath)
        {
            // The path is kept on the document so CalculateDocumentsToExport can rebuild the
            // filter counts after the tree is read back.
            d.ParentPath = parentPath;
            if (_containersWithDocuments != null)
            {
                AddContainersWithDocuments(parentPath);
            }

            _documentsToExport.Add(d);
            // Added atomically because documents from sibling subtrees arrive at the same time.
            Interlocked.Add(ref _calculatedDocumentSize, d.OriginalItemSize);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Fetches a container's children from the service page by page and recurses into folders.
        /// It records documents with the comma-separated ids of their ancestors, and reports
        /// progress for containers without a ParentId.
        /// </summary>
        private async Task SetContainerTree(Container container, string parentPath, Action<int> calculationProgress, int calculatedRoot, int totalRoots = 0)
        {
            try
            {
                if (!container.HasChildren)
                {
                    // A top-level container without children still counts as done for progress.
                    if (string.IsNullOrWhiteSpace(container.ParentId))
                    {
                        SetCalculationProgress(calculationProgress, calculatedRoot, totalRoots);
                    }
                    return;
                }


                // Pages hold 100 items; with 250 children TotalPages is 3, and pages 1, 2 and 3
                // are fetched.
                var pageNum = 1;
                var children = await _containersClient.GetContainerChildren(container.ContainerType, container.Id, pageNum, 100);

                // Children are replaced even when the call fails, so after an error the container
                // holds an empty list.
                container.Children = new List<Item>();
                if (children.Data != null && children.Data.CurrentItemCount > 0)
                {
                    container.Children.AddRange(children.Data.Items);
                    // Further pages are fetched only when the first page held items.
                    while (children.Data.TotalPages > pageNum)
                    {
                        pageNum++;
                        children = await _containersClient.GetContainerChildren(container.ContainerType, container.Id, pageNum, 100);
                        container.Children.AddRange(children.Data.Items);
                    }

                    //set children tree
                    parentPath = parentPath + container.Id + ',';
                    // Only items of type "Folder" are treated as containers; every other item is
                    // cast to Document.
                    await container.Children.Run(c =>
                    {
                        if (c.ItemType == "Folder")
                        {
                            // Subfolders pass 0 for calculatedRoot and leave totalRoots at its
                            // default of 0, so they report progress only if their ParentId is
                            // blank.
                            return SetContainerTree((Container)c, parentPath, calculationProgress, 0);
                        }
                        return AddDocumentAsync((Document)c, parentPath);
                    }, null, 5);

                }
                else if (children.Data == null)
                {
                    // A null result is logged without an exception, and the walk still reaches the
                    // progress report below.
                    _logger.Error($"error getting container children, containerType: {container.ContainerType.ToString()} container: {container.Name} with id: {container.Id}");
                }

                if (string.IsNullOrWhiteSpace(container.ParentId))
                {
                    SetCalculationProgress(calculationProgress, calculatedRoot, totalRoots);
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"error in set container tree step, containerType: {container.ContainerType.ToString()} container: {container.Name} with id: {container.Id}", ex);
            }
        }

    }
}
