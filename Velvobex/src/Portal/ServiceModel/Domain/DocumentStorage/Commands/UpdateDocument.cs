/*
 * Carries the upload or update of a stored document, posted to /DocumentStorage/UpdateDocument,
 * together with its validator. Attribute rules check Name and the file bytes on every request. The
 * validator class adds level and building checks that apply only to drawings. Callers must be
 * signed in with one of four roles.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Commands
{
    public class UpdateDocumentValidator : AbstractValidator<UpdateDocument>
    {
        public UpdateDocumentValidator()
        {
            // NotEmpty rejects null, empty and whitespace ids. When IsDrawing is false the rule is
            // skipped, so a plain document may omit LevelId. WithName sets the label shown in the
            // error message.
            RuleFor(x => x.LevelId).NotEmpty().When(x => x.IsDrawing).WithName("Level");
            RuleFor(x => x.BuildingId).NotEmpty().When(x => x.IsDrawing).WithName("Building");
        }
    }

    [Route("/DocumentStorage/UpdateDocument", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Data Administrator")]
    public class UpdateDocument : UserBoundPortalCommand
    {
        public DocumentType DocumentType { get; set; }

        public string NameField { get; set; }
        public string IsDrawingField { get; set; }
        
        /// <summary>
        /// A name of 127 characters fails, while one of 126 passes.
        /// </summary>
        [ValidateNotEmpty()]
        [ValidateMaximumLength(126)]
        public string Name { get; set; }
        
        public string FileName { get; set; }
        public string DocumentId { get; set; }

        /// <summary>
        /// Rejects a null or zero-length array, so every request must carry file content.
        /// </summary>
        [ValidateNotEmpty()]
        public byte[] Document { get; set; }
        public bool NewDocument { get; set; }
        public bool IsDrawing { get; set; }

        /// <summary>
        /// Document type name for upload
        /// </summary>
        public string DocumentTypeModelField { get; set; }

        /// <summary>
        /// Document type Id
        /// </summary>
        public string DocumentTypeModelId { get; set; }
        public string DrawingMetadata { get; set; }

        // Drawing metadata
        public string DocumentChecksum { get; set; }
        public string LevelId { get; set; }
        public string BuildingId { get; set; }
        
        /// <summary>
        /// Used to determine whether the current drawing is the base building or base level drawing.
        /// </summary>
        public string CurrentLevelBuildingId { get; set; }

        public bool Pinning { get; set; }
    }
}
