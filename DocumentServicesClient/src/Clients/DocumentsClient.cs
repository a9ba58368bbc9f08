using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DocumentServicesClient.Interfaces;
using DocumentServicesClient.Models;
using DocumentServicesClient.Services;

namespace DocumentServicesClient
{
    public class DocumentsClient : DmsServiceClient, IDocumentsClient
    {
        public DocumentsClient(BlueMoonSessionModel session) : base(session)
        {
        }

        public Task<Stream> GetDocument(ContainerTypes containerType, string containerId, string documentId)
        {
            return GetDocument(containerType, containerId, documentId, CancellationToken.None);
        }

        /// <summary>
        /// Throws HttpRequestException when the service refuses the download.
        /// </summary>
        public async Task<Stream> GetDocument(ContainerTypes containerType, string containerId, string documentId,
            CancellationToken cancellationToken)
        {
            var response = await SendAsync(HttpMethod.Get,
                $"{ContainerPath(containerType, containerId)}/documents/{Uri.EscapeDataString(documentId)}", null, cancellationToken);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync();
        }

        /// <summary>
        /// Writes the content to a new file at filePath and returns that file, positioned at its
        /// start. Throws IOException when a file is there already; a download that fails or is
        /// cancelled leaves no file behind.
        /// </summary>
        public async Task<Stream> GetDocument(ContainerTypes containerType, string containerId, string documentId,
            string filePath, CancellationToken cancellationToken)
        {
            using (var content = await GetDocument(containerType, containerId, documentId, cancellationToken))
            {
                var file = new FileStream(filePath, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None);
                try
                {
                    await content.CopyToAsync(file, 81920, cancellationToken);
                    file.Position = 0;
                    return file;
                }
                catch
                {
                    file.Dispose();
                    File.Delete(filePath);
                    throw;
                }
            }
        }
    }
}
