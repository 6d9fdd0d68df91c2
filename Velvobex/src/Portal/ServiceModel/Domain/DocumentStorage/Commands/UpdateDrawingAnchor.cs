/*
 * Request to update a drawing's anchor points, carried as a string, for a document given by id;
 * only signed-in users holding one of four roles may call it.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Commands
{
    public class UpdateDrawingAnchorValidator : AbstractValidator<UpdateDrawingAnchor>
    {
        public UpdateDrawingAnchorValidator()
        {
            // NotNull lets an empty string through, unlike NotEmpty on DocumentId.
            RuleFor(x => x.AnchorPoints).NotNull();
            RuleFor(x => x.DocumentId).NotEmpty();
        }
    }
    
    [Route("/DocumentStorage/UpdateDrawingAnchor", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Data Administrator")]
    public class UpdateDrawingAnchor : UserBoundPortalCommand
    {
        public string AnchorPoints { get; set; }
        public string DocumentId { get; set; }
        public bool UseCurrentDocument { get; set; }
    }
}
