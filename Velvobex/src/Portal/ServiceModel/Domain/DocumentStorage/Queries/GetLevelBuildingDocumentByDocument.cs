/*
 * Defines a GET request that returns a document's single level-building link, wrapped in a
 * QuerySingleton. Its role list is narrower than that of the other document requests because it
 * leaves out KingMode.
 */
using Velvobex.Portal.ServiceModel.Types;
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Queries;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models;
using Velvobex.Portal.ServiceModel.Messages;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Queries
{
    /// <summary>
    /// Searches for LevelBuildingDocument
    /// </summary>
    [Route("/DocumentStorage/GetLevelBuildingDocumentByDocument", "GET")]
    [RequiresAnyRole("GodMode", "Administrator", "Data Administrator")]
    [Authenticate]
    public class GetLevelBuildingDocumentByDocument : UserBoundPortalQuery<QuerySingleton<LevelBuildingDocumentModel>>, IQuery<QuerySingleton<LevelBuildingDocumentModel>>
    {
        /// <summary>
        /// Names the document whose level-building link is requested.
        /// </summary>
        public string DocumentId { get; set; }
    }
}
