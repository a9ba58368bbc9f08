/*
 * Declares ways to obtain a BlueMoonSessionModel: from a user name and password, from company,
 * user and contact ids, from a long token, or by refreshing the session.
 */
using System.Threading.Tasks;
using System.Net.Http.Headers;
using DocumentServicesClient.Models;

namespace DocumentServicesClient.Interfaces
{
    public interface ISessionClient
    {
        Task<BlueMoonSessionModel> CreateSessionModel(string userName, string password);

        Task<BlueMoonSessionModel> CreateSessionModel(string companyId, string userId, string contactId);

        Task<BlueMoonSessionModel> RefreshSession();

        Task<BlueMoonSessionModel> CreateSessionModelUsingToken(string companyId, string contactId, string udsLongToken);
    }
}
