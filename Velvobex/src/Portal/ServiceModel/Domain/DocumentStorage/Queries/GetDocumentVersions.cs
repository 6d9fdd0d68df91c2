/*
 * Lists the versions of a document as DocumentVersionsModel rows, which add the document type's
 * name and pinning support to each version. Filters default to Or, but the Ensure fields still
 * always apply.
 */
using Velvobex.Portal.ServiceModel.Types;
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Queries;
using ServiceStack;
using ServiceStack.Velvobex;
using System.ComponentModel.DataAnnotations;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models;
using Velvobex.Portal.ServiceModel.Messages;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Queries
{
    /// <summary>
    /// Restituisce la lista delle versioni di un documento
    /// </summary>
    [Route("/DocumentStorage/GetDocumentVersions", "GET")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Data Administrator")]
    [Authenticate]
    [QueryData(DefaultTerm = ServiceStack.QueryTerm.Or)]
    public class GetDocumentVersions : QueryData<DocumentVersionsModel>, IQuery<QueryList<DocumentVersionsModel>>, IUserBoundMessage
    {
        /// <summary>
        /// Supplies the calling user's context, since the QueryData base does not provide one.
        /// </summary>
        public UserContext Context { get; set; }

        /// <summary>
        /// Identifies the document whose versions are listed.
        /// </summary>
        public string DocumentId { get; set; }
    }
}
