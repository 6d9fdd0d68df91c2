/*
 * Defines a GET request that fetches one document type by its id. Only authenticated users in the
 * listed roles may call it. The answer is a single DocumentTypeModel wrapped in a QuerySingleton.
 */
using Velvobex.Portal.ServiceModel.Types;
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Queries;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Newtonsoft.Json.Linq;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Queries
{
    [Route("/DocumentStorage/GetDocumentTypeById", "GET")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Data Administrator")]
    [Authenticate]
    public class GetDocumentTypeById : UserBoundPortalQuery<QuerySingleton<DocumentTypeModel>>, IQuery<QuerySingleton<DocumentTypeModel>>
    {
        public string DocumentTypeId { get; set; }
    }

    public class GetDocumentTypeByIdValidator : AbstractValidator<GetDocumentTypeById>
    {
        public GetDocumentTypeByIdValidator()
        {
            // NotEmpty rejects a null, empty or whitespace id, so a request that doesn't name a
            // document type fails validation.
            RuleFor(x => x.DocumentTypeId).NotEmpty();
        }
    }
}
