/*
 * GodMode-only GET for one import configuration, taking ImportConfigId from the route path. The
 * request type itself derives from QuerySingleton of ImportConfigModel and also names that type as
 * its IQuery result.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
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
    [Route("/DataImport/GetImportConfigById/{ImportConfigId}", "GET")]
    public class GetImportConfigById : QuerySingleton<ImportConfigModel>, IQuery<QuerySingleton<ImportConfigModel>>
    {
        public string ImportConfigId { get; set; }
    }
}
