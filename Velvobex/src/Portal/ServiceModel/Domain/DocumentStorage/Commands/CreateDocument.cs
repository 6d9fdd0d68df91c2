using Velvobex.Portal.ServiceModel.Types;
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Commands;
using ServiceStack;
using ServiceStack.Velvobex;
using System;
using System.ComponentModel.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Commands
{
    /// <summary>
    /// Creates a document versions
    /// </summary>
    [Route("/DocumentStorage/CreateDocument", "POST")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Data Administrator")]
    [Authenticate]
    public class CreateDocument : UserBoundPortalCommand
    {
        /// <summary>
        /// Tipo di documento.
        /// </summary>
        public DocumentType DocumentType { get; set; }

        public string NameField { get; set; }
        public string IsDrawingField { get; set; }

        /// <summary>
        /// Nome del documento da creare.
        /// </summary>
        [ValidateNotEmpty]
        [ValidateMaximumLength(126)]
        public string Name { get; set; }

        /// <summary>
        /// Nome del file fisico.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Identificatore univoco del documento.
        /// </summary>
        public string DocumentId { get; set; }

        /// <summary>
        /// File del documento.
        /// </summary>
        [ValidateNotEmpty]
        public byte[] Document { get; set; }

        /// <summary>
        /// Indica se il file è un disegno.
        /// </summary>
        public bool IsDrawing { get; set; }

        public string DocumentTypeModelField { get; set; }

        /// <summary>
        /// Identificatore univoco del tipo documento.
        /// </summary>
        public string DocumentTypeModelId { get; set; }

        /// <summary>
        /// Metadati del disegno.
        /// </summary>
        public string DrawingMetadata { get; set; }

        public string DocumentChecksum { get; set; }

        public string LevelId { get; set; }

        public string BuildingId { get; set; }

        /// <summary>
        /// This validator does not check Pinning against the document type's PinningSupported.
        /// </summary>
        public bool Pinning { get; set; }

        public bool NewDocument { get; set; }

        public DateTimeOffset? Created { get; set; }
    }

    /// <summary>
    /// The rules below apply only when IsDrawing is true; for other documents, Level, Building and
    /// Document Type may be empty. Name (at most 126 characters) and Document are enforced by the
    /// attributes on those properties.
    /// </summary>
    public class CreateDocumentValidator : AbstractValidator<CreateDocument>
    {
        public CreateDocumentValidator()
        {
            // WithName sets the label used in error messages, for example "Level" instead of
            // "LevelId".
            RuleFor(x => x.LevelId).NotEmpty().WithName("Level").When(x => x.IsDrawing);
            RuleFor(x => x.BuildingId).NotEmpty().WithName("Building").When(x => x.IsDrawing);
            RuleFor(x => x.DocumentTypeModelId).NotEmpty().WithName("Document Type").When(x => x.IsDrawing);
        }
    }
}
