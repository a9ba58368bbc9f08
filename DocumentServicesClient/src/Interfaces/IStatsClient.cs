/*
 * Declares one asynchronous call returning UsageStats inside a DmsResponse.
 */
using System.Threading.Tasks;
using DocumentServicesClient.Models;

namespace DocumentServicesClient.Interfaces
{
    public interface IStatsClient
    {
        Task<DmsResponse<UsageStats>> GetStats();
    }
}
