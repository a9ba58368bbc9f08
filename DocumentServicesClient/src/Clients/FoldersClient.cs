/*
 * Fetches the root folders with a GET of rootfolders that carries the session id; a refused
 * request or an HttpRequestException leaves Data null.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DocumentServicesClient.Interfaces;
using DocumentServicesClient.Models;
using DocumentServicesClient.Services;

namespace DocumentServicesClient
{
    public class FoldersClient : DmsServiceClient, IFoldersClient
    {
        public FoldersClient(BlueMoonSessionModel session) : base(session)
        {
        }

        public Task<DmsResponse<IEnumerable<Folder>>> GetRootFolders()
        {
            return GetAsync<IEnumerable<Folder>>("rootfolders");
        }
    }
}
