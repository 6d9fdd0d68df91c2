/*
 * Request to update a document type's code, name and pinning flag, with a validator requiring Id,
 * Code and Name, and allowing at most 256 characters in each of the last two.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Commands
{
	public class UpdateDocumentTypeValidator : AbstractValidator<UpdateDocumentType>
	{
		public UpdateDocumentTypeValidator()
		{
			RuleFor(r => r.Id).NotNull().NotEmpty();
			// A null Code passes MaximumLength but fails NotEmpty, so both checks are needed.
			RuleFor(x => x.Code).NotEmpty().MaximumLength(256);
            RuleFor(x => x.Name).NotEmpty().MaximumLength(256);
		}
	}

    [Route("/DocumentStorage/UpdateDocumentType", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Data Administrator")]	
    public class UpdateDocumentType : UserBoundPortalCommand
	{
        public string Code { get; set; }
        public string Name { get; set; }
        public bool PinningSupported { get; set; }
	}
}
