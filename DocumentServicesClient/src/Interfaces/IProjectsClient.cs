/*
 * Declares calls that list projects, either all of them or only those under one client id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DocumentServicesClient.Models;

namespace DocumentServicesClient.Interfaces
{
    public interface IProjectsClient
    {
        Task<DmsResponse<IEnumerable<Project>>> GetProjects();

        Task<DmsResponse<IEnumerable<Project>>> GetClientProjects(string clientId);
    }
}
