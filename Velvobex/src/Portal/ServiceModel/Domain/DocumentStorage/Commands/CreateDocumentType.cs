using Velvobex.Portal.ServiceModel.Types;
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Commands;
using ServiceStack;
using ServiceStack.Velvobex;
using System.ComponentModel.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Commands
{
    /// <summary>
    /// Creates a document type
    /// </summary>
    [Route("/DocumentStorage/CreateDocumentType", "POST")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Data Administrator")]
    [Authenticate]
    public class CreateDocumentType : UserBoundPortalCommand
    {
        /// <summary>
        /// Codice del tipo documento.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Nome del documento.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Indica se il documento supporta pin.
        /// </summary>
        public bool PinningSupported { get; set; }
    }

    /// <summary>
    /// Code and Name must be non-empty and at most 256 characters. PinningSupported has no rule and
    /// is false when omitted.
    /// </summary>
    public class CreateDocumentTypeValidator : AbstractValidator<CreateDocumentType>
    {
        public CreateDocumentTypeValidator()
        {
            // The same 256-character limit applies to Code and Name; a 257-character value is
            // rejected.
            RuleFor(x => x.Code).NotEmpty().MaximumLength(256);
            RuleFor(x => x.Name).NotEmpty().MaximumLength(256);
        }
    }
}
