/*
 * Declares three overloads that fetch a document's content as a Stream, addressed by container
 * type, container id and document id; the longer overloads add a CancellationToken, and the
 * longest also a file path.
 */
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DocumentServicesClient.Models;

namespace DocumentServicesClient.Interfaces
{
    public interface IDocumentsClient
    {
        Task<Stream> GetDocument(
            ContainerTypes containerType,
            string containerId,
            string documentId);

        Task<Stream> GetDocument(
            ContainerTypes containerType,
            string containerId,
            string documentId,
            CancellationToken cancellationToken);

        Task<Stream> GetDocument(
            ContainerTypes containerType,
            string containerId,
            string documentId,
            string filePath,
            CancellationToken cancellationToken);
    }
}
