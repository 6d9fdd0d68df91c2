using Velvobex.Portal.ServiceModel.Types;
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Commands;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Commands
{
    /// <summary>
    /// Deletes a document
    /// </summary>
    [Route("/DocumentStorage/DeleteDocument", "POST")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Data Administrator")]
    [Authenticate]
    public class DeleteDocument : UserBoundPortalCommand
    {
        /// <summary>
        /// Identificativo univoco del documento da cancellare dal database.
        /// </summary>
        public string DocumentId { get; set; }
    }
}
