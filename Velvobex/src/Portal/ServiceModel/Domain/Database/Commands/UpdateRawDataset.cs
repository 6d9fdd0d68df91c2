/*
 * Declares a POST request, limited to authenticated callers in the GodMode role, that carries one
 * dataset model to the server.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Domain.Database.Models;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Commands;

/// <summary>Saves the dataset Id with the values of RawDatasetModel.</summary>
[Authenticate]
[Route("/Database/UpdateRawDataset", "POST")]
[RequiresAnyRole("GodMode")]
public class UpdateRawDataset : UserBoundPortalCommand
{
    /// <summary>
    /// RawDatasetModel adds no members of its own, so the fields it carries all come from
    /// PortalModel.
    /// </summary>
    public RawDatasetModel RawDatasetModel { get; set; }
}
