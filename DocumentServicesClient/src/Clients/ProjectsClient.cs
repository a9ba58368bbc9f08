/*
 * Fetches the project list, or the projects of one client, through the shared GET helper. The
 * client id is escaped into the path, so an id such as a/b becomes clients/a%2Fb/projects and
 * stays one segment.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DocumentServicesClient.Interfaces;
using DocumentServicesClient.Models;
using DocumentServicesClient.Services;

namespace DocumentServicesClient
{
    public class ProjectsClient : DmsServiceClient, IProjectsClient
    {
        public ProjectsClient(BlueMoonSessionModel session) : base(session)
        {
        }

        public Task<DmsResponse<IEnumerable<Project>>> GetProjects()
        {
            return GetAsync<IEnumerable<Project>>("projects");
        }

        public Task<DmsResponse<IEnumerable<Project>>> GetClientProjects(string clientId)
        {
            return GetAsync<IEnumerable<Project>>($"clients/{Uri.EscapeDataString(clientId)}/projects");
        }
    }
}
