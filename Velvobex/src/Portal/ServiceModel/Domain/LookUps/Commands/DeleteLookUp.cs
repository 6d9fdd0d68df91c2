/*
 * POST command that deletes one lookup entry. Four roles may send it, and a validator requires the
 * id before the command runs.
 */
using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.LookUps.Commands;

[Authenticate]
[Route("/LookUp/DeleteLookUp", "POST")]
[RequiresAnyRole(new string[] { "Administrator", "Data Administrator", "GodMode", "KingMode" })]
public class DeleteLookUp : UserBoundPortalCommand
{
	// Id of the lookup entry to remove.
	public string LookUpId { get; set; }
}
/// <summary>
/// Ensures a lookup id is supplied.
/// </summary>
public class DeleteLookUpValidator : AbstractValidator<DeleteLookUp>
{
	public DeleteLookUpValidator()
	{
		// NotEmpty fails for null, "" or whitespace. The error message names the field "LookUpId".
		RuleFor(r => r.LookUpId).NotEmpty().WithName("LookUpId");
	}
}
