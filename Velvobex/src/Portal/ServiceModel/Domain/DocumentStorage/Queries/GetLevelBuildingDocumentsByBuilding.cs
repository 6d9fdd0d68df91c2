/*
 * Lists level-building document links through AutoQuery Data. Access is limited to the Location
 * Editor and GodMode roles instead of the administrator roles used by the other document-storage
 * requests.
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
    [Route("/DocumentStorage/GetLevelBuildingDocumentsByBuilding", "GET")]
    [RequiresAnyRole("Location Editor", "GodMode")]
    [Authenticate]
    public class GetLevelBuildingDocumentsByBuilding : QueryData<LevelBuildingDocumentModel>, IQuery<QueryList<LevelBuildingDocumentModel>>, IUserBoundMessage
    {
        /// <summary>
        /// Names the building whose level-document links are listed.
        /// </summary>
        public string BuildingId { get; set; }

        /// <summary>
        /// Supplies the caller's context, because the QueryData base, unlike UserBoundPortalQuery,
        /// does not carry one.
        /// </summary>
        public UserContext Context { get; set; }
    }

}
