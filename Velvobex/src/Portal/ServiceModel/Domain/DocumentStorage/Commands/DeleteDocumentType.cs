/*
 * Describes a POST request to delete one document type by its id, allowed only for signed-in
 * callers holding one of four listed roles.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Commands
{
    [Route("/DocumentStorage/DeleteDocumentType", "POST")]
    [Authenticate]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Data Administrator")]	
    public class DeleteDocumentType : UserBoundPortalCommand
    {
        public string DocumentTypeId { get; set; }
    }
}
