/*
 * Defines a GET request, served at the GetLatestDrawingMetadata route, that returns a document's
 * drawing metadata as one string inside a ScalarResponse. Only authenticated users in the
 * administrator-style roles may call it.
 */
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using FluentValidation;
using System.ComponentModel.DataAnnotations;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Queries
{
    /// <summary>
    /// Recupera le informazioni relative all'ultima versione del documento
    /// </summary>
    [Route("/DocumentStorage/GetLatestDrawingMetadata", "GET")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Data Administrator")]
    [Authenticate]
    public class GetDrawingMetadata : UserBoundPortalQuery<ScalarResponse<string>>
    {
        public string DocumentId { get; set; }

        /// <summary>
        /// This flag is sent to the handler together with DocumentId, and the handler decides what
        /// it does.
        /// </summary>
        public bool UseCurrentDocument { get; set; }

    }

    public class GetDrawingMetadataValidator : AbstractValidator<GetDrawingMetadata>
    {
        public GetDrawingMetadataValidator()
        {
            // A null id fails NotNull, and an empty or whitespace id fails NotEmpty, so both count
            // as invalid requests.
            RuleFor(x => x.DocumentId).NotNull().NotEmpty();
        }
    }
}
