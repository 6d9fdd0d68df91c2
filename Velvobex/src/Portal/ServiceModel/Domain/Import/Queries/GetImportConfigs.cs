/*
 * GodMode-only AutoQuery Data listing of import configurations, returning ImportConfigsModel rows
 * with the data group name flattened in. Filters combine with And by default, and ImportConfigId
 * can narrow the list. CustomerId is marked with ServiceStack's Ignore attribute.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Domain.Import.Models;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Import.Queries
{
    [Authenticate]
    [RequiresAnyRole("GodMode")]
    [QueryData(DefaultTerm = QueryTerm.And)]
    [Route("/DataImport/GetImportConfigs", "GET")]
    public class GetImportConfigs : QueryData<ImportConfigsModel>, IQuery<QueryList<ImportConfigsModel>>
    {
        public string ImportConfigId { get; set; }

        [Ignore]
        public string CustomerId { get; set; } 
    }
}
