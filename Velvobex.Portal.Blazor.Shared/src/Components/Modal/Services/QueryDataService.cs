/*
 * Fetches AutoQuery metadata through a JSON HTTP client and caches it, then uses it to find
 * operations by request name, build their route paths and fetch their data. Every lookup goes
 * through GetQueryMetaData, so the metadata request is sent only until the first non-null response
 * is stored.
 */
using System.Linq;
using ServiceStack.Velvobex;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvobex.Portal.ServiceModel.Infrastructure;
using System.Net.Http;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal.Services
{
    public class QueryDataService : IQueryDataService
    {
        private readonly JsonHttpClient client;
        AutoQueryMetadataResponse metaData = null;
        public QueryDataService(JsonHttpClient client)
        {
            this.client = client;
        }
        public async Task<AutoQueryMetadataResponse> GetQueryMetaData()
        {
            // A null response is not cached, so the request is sent again on the next call.
            if (this.metaData == null)
            {
                this.metaData = await client.GetAsync<AutoQueryMetadata, AutoQueryMetadataResponse>();
            }

            return this.metaData;
        }

        public async Task<AutoQueryOperation> GetQueryOperation(string operation)
        {
            if (string.IsNullOrWhiteSpace(operation))
                return null;

            var metadata = await GetQueryMetaData();
            // Matches the request name exactly and case-sensitively. An unknown name yields null.
            return metadata.Operations.FirstOrDefault(o => o.Request == operation);

        }

        /// <summary>
        /// Gets the data for a given operation.
        /// The operation corresponds to the AutoQuery request name.
        /// </summary>
        /// <param name="operation">The operation identifier for the request type.</param>
        /// <returns>An awaitable task that results in the data</returns>
        public async Task<Dictionary<string, object>> GetQueryData(string operation)
        {
            var metaData = await this.GetQueryMetaData();
            // GetQueryOperation calls GetQueryMetaData again, but the cached value is returned
            // without another request.
            var o = await GetQueryOperation(operation);

            if (metaData is null || o is null)
                return null;

            // Only the operation's first route is used.
            string path = o.Routes.FirstOrDefault().Path;

            // The base URL and path are joined as they are: "/api" and "/DataQuery/Users" give
            // "/api/DataQuery/Users", with no separator added or removed.
            string url = metaData.Config.ServiceBaseUrl + path;

            return await (Task<Dictionary<string, object>>)client.GetAsync(url);
        }

        public async Task<string> GetQueryUrl(string operation)
        {
            var metaData = await this.GetQueryMetaData();
            var o = await GetQueryOperation(operation);

            if (metaData is null || o is null)
                return null;

            return o.Routes.FirstOrDefault().Path;
        }

        public async Task<List<AutoQueryOperation>> GetQueryOperations()
        {
            var metaData = await GetQueryMetaData();

            if (metaData is null)
                return new List<AutoQueryOperation>();

            // Keeps operations that have at least one route path starting with "/DataQuery".
            // StartsWith(string) compares culture-sensitively and case-sensitively.
            return metaData.Operations.Where(o => o.Routes.Any(r => r.Path.StartsWith("/DataQuery"))).ToList();
        }
    }
}
