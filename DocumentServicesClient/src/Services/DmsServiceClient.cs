using System;
using System.Configuration;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DocumentServicesClient.Models;
using DocumentServicesClient.Utilities;
using Newtonsoft.Json;

namespace DocumentServicesClient.Services
{
    /// <summary>
    /// Request code shared by the service clients. Every request carries the id of the session
    /// instance handed in, read at the time of the request, so a refreshed session is used at once.
    /// </summary>
    public abstract class DmsServiceClient
    {
        public const string SessionHeader = "SessionId";

        /// <summary>
        /// The service's base address, from the appSettings value DocumentServicesBaseAddress.
        /// </summary>
        public static string BaseAddress { get; set; } = ConfigurationManager.AppSettings["DocumentServicesBaseAddress"];

        private static readonly HttpClient Http = new HttpClient();

        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Converters = new JsonConverter[] { new ItemJsonConvertor() }
        };

        protected readonly BlueMoonSessionModel Session;

        protected DmsServiceClient(BlueMoonSessionModel session)
        {
            Session = session;
        }

        protected Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, object body = null, CancellationToken cancellationToken = default)
        {
            var request = new HttpRequestMessage(method, new Uri(new Uri(BaseAddress), path));
            if (Session?.SessionId != null)
            {
                request.Headers.Add(SessionHeader, Session.SessionId);
            }
            if (body != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            return Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        }

        protected static async Task<T> ReadAsync<T>(HttpResponseMessage response)
        {
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync(), JsonSettings);
        }

        /// <summary>
        /// A refused or failed call gives a response whose Data is null.
        /// </summary>
        protected async Task<DmsResponse<T>> GetAsync<T>(string path)
        {
            try
            {
                using (var response = await SendAsync(HttpMethod.Get, path))
                {
                    return new DmsResponse<T> { Data = response.IsSuccessStatusCode ? await ReadAsync<T>(response) : default };
                }
            }
            catch (HttpRequestException)
            {
                return new DmsResponse<T>();
            }
        }

        protected static string ContainerPath(ContainerTypes containerType, string containerId)
        {
            return $"{containerType}/{Uri.EscapeDataString(containerId)}";
        }
    }
}
