/*
 * Field-less command needing authentication and either listed role; it declares no route.
 */
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Commands;

[Authenticate, RequiresAnyRole("Asset Inspector", "GodMode")]
public class AssignAssetsCommand {
}
