/*
 * Asynchronous contract for ServiceStack AutoQuery metadata, from the whole response down to one
 * operation looked up by its name string, plus data and a URL for that operation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal.Services
{
	public interface IQueryDataService
	{
		public Task<AutoQueryMetadataResponse> GetQueryMetaData();
		public Task<List<AutoQueryOperation>> GetQueryOperations();
		public Task<AutoQueryOperation> GetQueryOperation(string operation);
		public Task<Dictionary<string, object>> GetQueryData(string operation);
		public Task<string> GetQueryUrl(string operation);
	}
}
