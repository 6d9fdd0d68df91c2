/*
 * Lists document types through AutoQuery Data over DocumentTypeModel. Because DefaultTerm is Or,
 * several field filters in one request return types that meet any one of them rather than all of
 * them.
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
    /// Restituisce la lista di tipi di documenti
    /// </summary>
    [Route("/DocumentStorage/GetDocumentTypes", "GET")]
    [RequiresAnyRole("GodMode", "Administrator", "KingMode", "Data Administrator")]
    [Authenticate]
    [QueryData(DefaultTerm = ServiceStack.QueryTerm.Or)]
    public class GetDocumentTypes : QueryData<DocumentTypeModel>, IQuery<QueryList<DocumentTypeModel>>, IUserBoundMessage
    {
        /// <summary>
        /// The user context is declared here because this class derives from QueryData rather than
        /// from UserBoundPortalQuery as the single-item requests do.
        /// </summary>
        public UserContext Context { get; set; }
    }
}
