/*
 * Fetches the service's usage stats with a GET of stats; a refused request or an
 * HttpRequestException leaves Data null.
 */
using System.Threading.Tasks;
using DocumentServicesClient.Interfaces;
using DocumentServicesClient.Models;
using DocumentServicesClient.Services;

namespace DocumentServicesClient
{
    public class StatsClient : DmsServiceClient, IStatsClient
    {
        public StatsClient(BlueMoonSessionModel session) : base(session)
        {
        }

        public Task<DmsResponse<UsageStats>> GetStats()
        {
            return GetAsync<UsageStats>("stats");
        }
    }
}
