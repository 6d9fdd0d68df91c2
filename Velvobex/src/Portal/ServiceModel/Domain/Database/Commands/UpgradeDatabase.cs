/*
 * An unauthenticated POST command that carries GodPassword and UpgradeCode. It derives from
 * PortalCommand rather than the user-bound base. The validator below places a rule only on
 * UpgradeCode, which must be non-empty.
 */
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Types;
using FluentValidation;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Commands;

[Route("/Database/UpgradeDatabase", "POST")]
[NoAuthenticate]
public class UpgradeDatabase : PortalCommand
{
    public string GodPassword { get; set; }
    public string UpgradeCode { get; set; }
}

public class UpgradeDatabaseValidator : AbstractValidator<UpgradeDatabase>
{
    public UpgradeDatabaseValidator()
    {
        RuleFor(r => r.UpgradeCode).NotEmpty().WithName("Upgrade Code");
    }
}
