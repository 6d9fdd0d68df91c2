/*
 * Declares a command for the KingMode, GodMode or Administrator roles that carries a translation
 * id, key and value, plus an IsNew flag.
 */
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Translation.Commands;

[Authenticate]
[RequiresAnyRole(
    nameof(PortalRole.KingMode),
    nameof(PortalRole.GodMode),
    nameof(PortalRole.Administrator))]
public class CreateUpdateCustomerTranslationCommand : UserBoundPortalCommand
{
    public string TranslationId { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
    public bool IsNew { get; set; }
}
