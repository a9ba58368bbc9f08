/*
 * Declares asynchronous calls that list clients, read one page of a container's children, and read
 * a container's member permissions, each result wrapped in a DmsResponse.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DocumentServicesClient.Models;

namespace DocumentServicesClient.Interfaces
{
    public interface IContainersClient
    {
        Task<DmsResponse<IEnumerable<Client>>> GetClients();

        Task<DmsResponse<PaginatedResult<Item>>> GetContainerChildren(ContainerTypes containerType,
            string containerId, int from = 1, int pageSize = 10);

        Task<DmsResponse<ContainerPermissionsResponse>> GetContainerPermissions(ContainerTypes containerType,
            string containerId);
    }
}
