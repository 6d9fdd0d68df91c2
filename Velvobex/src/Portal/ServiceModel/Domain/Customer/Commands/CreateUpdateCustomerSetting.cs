/*
 * POST command that stores one customer setting as a key/value pair, restricted to Administrator,
 * GodMode or KingMode. Its validator uses NotEmpty on both Key and Value, which rejects null,
 * empty and whitespace-only strings.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;
using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Commands;

[Authenticate]
[Route("/Customer/CreateUpdateCustomerSetting", Verbs.POST)]
[RequiresAnyRole("Administrator", "GodMode", "KingMode")]
public class CreateUpdateCustomerSetting : UserBoundPortalCommand
{
	public string Key { get; set; }
	public string Value { get; set; }
}

public class CreateUpdateCustomerSettingValidator : AbstractValidator<CreateUpdateCustomerSetting>
{
	public CreateUpdateCustomerSettingValidator()
	{
		RuleFor(r => r.Key).NotEmpty();
		RuleFor(r => r.Value).NotEmpty();
	}
}
