/*
 * FluentValidation rules and ServiceStack command DTOs for custom icons. The delete and update
 * commands use POST routes limited to the GodMode and Administrator roles.
 */
using FluentValidation;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Icon.Commands;

public class CreateIconValidator : AbstractValidator<CreateCustomIcon>
{
	public CreateIconValidator()
	{
		// Id must be non-blank, which rules out null, empty and whitespace-only values.
		RuleFor(r => r.Id).NotNull().NotEmpty();
		// Code and Name must be non-blank and at most 256 characters, so a 257-character Code
		// fails.
		RuleFor(r => r.Code).MaximumLength(256).NotEmpty();
		RuleFor(r => r.Name).MaximumLength(256).NotEmpty();
		// Picture only gets a presence check and has no length limit.
		RuleFor(r => r.Picture).NotEmpty();
	}
}

[ServiceStack.Velvobex.Authenticate]
[Route("/Icon/DeleteIcon", "POST")]
[ServiceStack.Velvobex.RequiresAnyRole(new string[]
{
	"GodMode",
	"Administrator"
})]
public class DeleteCustomIcon : UserBoundPortalCommand
{
	public string IconId
	{
		get;
		set;
	}
}

public class DeleteIconValidator : AbstractValidator<DeleteCustomIcon>
{
	public DeleteIconValidator()
	{
		// IconId must be supplied and non-blank before a delete is accepted.
		RuleFor(r => r.IconId).NotNull().NotEmpty();
	}
}

[ServiceStack.Velvobex.Authenticate]
[Route("/Icon/UpdateIcon", "POST")]
[ServiceStack.Velvobex.RequiresAnyRole(new string[]
{
	"GodMode",
	"Administrator"
})]
public class UpdateCustomIcon : UserBoundPortalCommand
{
	public string Name
	{
		get;
		set;
	}

	public string Code
	{
		get;
		set;
	}

	public string Picture
	{
		get;
		set;
	}

	public string Picture_Metadata
	{
		get;
		set;
	}
}
