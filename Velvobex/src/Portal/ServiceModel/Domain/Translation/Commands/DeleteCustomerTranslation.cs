/*
 * Declares a command for the KingMode, GodMode or Administrator roles that names one customer
 * translation by TranslationId.
 */
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Translation.Commands;

[Authenticate]
[RequiresAnyRole(
    nameof(PortalRole.KingMode),
    nameof(PortalRole.GodMode),
    nameof(PortalRole.Administrator))]
public class DeleteCustomerTranslation : UserBoundPortalCommand
{
    public string TranslationId { get; set; }
}
