/*
 * Declares one asynchronous call that lists root folders inside a DmsResponse.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DocumentServicesClient.Models;

namespace DocumentServicesClient.Interfaces
{
    public interface IFoldersClient
    {
        Task<DmsResponse<IEnumerable<Folder>>> GetRootFolders();
    }
}
