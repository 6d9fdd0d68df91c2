/*
 * POST at /Content/ByType/Document/{id} adding an int document id. The validator keeps the
 * inherited name and URL rules and requires the id to be above zero, so 0 or any negative fails as
 * "Document ID".
 */
using Velvobex.Portal.ServiceModel.Types;

using ServiceStack;
using FluentValidation;


namespace Velvobex.Portal.ServiceModel.Domain.Content.Commands
{
    [ServiceStack.Velvobex.RequiresAnyRole("GodMode", "KingMode", "Portal Designer")]
    [ServiceStack.Velvobex.Authenticate]
    [Route("/Content/ByType/Document/{id}", "POST")]
    public class UpdateDocumentContentCommand : UpdateContentCommand
    {
        public int DocumentId { get; set; }
    }

    public class UpdateDocumentContentCommandValidator : UpdateContentCommandValidator<UpdateDocumentContentCommand>
    {
        public UpdateDocumentContentCommandValidator()
        {
            RuleFor(v => v.DocumentId).GreaterThan(0).WithName("Document ID");
        }
    }
}
