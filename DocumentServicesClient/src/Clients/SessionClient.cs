/*
 * Gets a session model in one of three ways (user name and password; company, user and contact
 * ids; or a long token) and refreshes one, all through SignIn. SignIn posts the credentials as
 * JSON under sessions and reads the answer as a BlueMoonSessionModel. The constructor's session
 * may be null for a first sign-in, since its id is then left out of the request; a refresh sends
 * no body, so that id header is all it sends to name the session.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using DocumentServicesClient.Interfaces;
using DocumentServicesClient.Models;
using DocumentServicesClient.Services;

namespace DocumentServicesClient
{
    public class SessionClient : DmsServiceClient, ISessionClient
    {
        public SessionClient(BlueMoonSessionModel session) : base(session)
        {
        }

        public Task<BlueMoonSessionModel> CreateSessionModel(string userName, string password)
        {
            // The anonymous object's member names become the JSON names, here userName and
            // password.
            return SignIn("sessions", new { userName, password });
        }

        public Task<BlueMoonSessionModel> CreateSessionModel(string companyId, string userId, string contactId)
        {
            return SignIn("sessions/ids", new { companyId, userId, contactId });
        }

        public Task<BlueMoonSessionModel> CreateSessionModelUsingToken(string companyId, string contactId, string udsLongToken)
        {
            return SignIn("sessions/token", new { companyId, contactId, udsLongToken });
        }

        /// <summary>
        /// Refreshes the session handed in; the answer holds its new values.
        /// </summary>
        public Task<BlueMoonSessionModel> RefreshSession()
        {
            return SignIn("sessions/refresh", null);
        }

        /// <summary>
        /// Throws UnauthorizedAccessException when the service refuses the credentials.
        /// </summary>
        private async Task<BlueMoonSessionModel> SignIn(string path, object credentials)
        {
            // Unlike GetAsync, this does not catch HttpRequestException, so a request that fails
            // outright reaches the caller as that exception rather than as
            // UnauthorizedAccessException.
            using (var response = await SendAsync(HttpMethod.Post, path, credentials))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new UnauthorizedAccessException($"Sign-in refused: {(int)response.StatusCode} {response.ReasonPhrase}");
                }
                return await ReadAsync<BlueMoonSessionModel>(response);
            }
        }
    }
}
