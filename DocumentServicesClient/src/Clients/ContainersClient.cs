/*
 * Reads the list of clients and, for one container given by type and id, a page of its children or
 * its permissions. Each is a GET through DmsServiceClient, which leaves Data null when the service
 * refuses the call or the request throws HttpRequestException.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DocumentServicesClient.Interfaces;
using DocumentServicesClient.Models;
using DocumentServicesClient.Services;

namespace DocumentServicesClient
{
    public class ContainersClient : DmsServiceClient, IContainersClient
    {
        public ContainersClient(BlueMoonSessionModel session) : base(session)
        {
        }

        public Task<DmsResponse<IEnumerable<Client>>> GetClients()
        {
            return GetAsync<IEnumerable<Client>>("clients");
        }

        public Task<DmsResponse<PaginatedResult<Item>>> GetContainerChildren(ContainerTypes containerType,
            string containerId, int from = 1, int pageSize = 10)
        {
            // The from argument is sent as the page number: Folders, id "a b" and from 2 give
            // Folders/a%20b/children?page=2&pageSize=10.
            return GetAsync<PaginatedResult<Item>>($"{ContainerPath(containerType, containerId)}/children?page={from}&pageSize={pageSize}");
        }

        public Task<DmsResponse<ContainerPermissionsResponse>> GetContainerPermissions(ContainerTypes containerType,
            string containerId)
        {
            return GetAsync<ContainerPermissionsResponse>($"{ContainerPath(containerType, containerId)}/permissions");
        }
    }
}
