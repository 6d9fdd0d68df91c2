/*
 * A POST command that creates or updates a data group type, with validation supplied by a
 * FluentValidation validator rather than by attributes.
 */
using System;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Types;
using Velvobex.Portal.ServiceModel.Utility;
using ServiceStack;
using ServiceStack.Velvobex;
using FluentValidation;

namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Commands;

[Authenticate]
[Route("/DataGroup/CreateUpdateDataGroupType", "POST")]
[RequiresAnyRole("GodMode", "KingMode", "Data Group Manager", "Administrator")]
public class CreateUpdateDataGroupType : UserBoundPortalCommand
{
    public string? Name { get; set; }

    public string? Description { get; set; }
}

/// <summary>
/// Requires a non-empty Name of at most 256 characters that matches the shared alphanumeric
/// non-personal-name pattern. Description is optional, but if given it cannot exceed 256
/// characters.
/// </summary>
public class CreateUpdateDataGroupTypeValidator : AbstractValidator<CreateUpdateDataGroupType>
{
    /// <summary>
    /// Both limits are 256, the same as the attribute limits on CreateUpdateDataGroup.
    /// </summary>
    private const int maxDataGroupTypeNameLength = 256;
    private const int maxDataGroupTypeDescriptionLength = 256;
    
    public CreateUpdateDataGroupTypeValidator()
    {
        RuleFor(message => message.Name).NotEmpty().MaximumLength(maxDataGroupTypeNameLength).WithName("Name");
        RuleFor(message => message.Description).MaximumLength(maxDataGroupTypeDescriptionLength).WithName("Description");
        // This is a separate RuleFor chain from the one above, so a name can fail the pattern
        // check and the length or empty checks at the same time and report each failure. The
        // shared message is filled with the label "Data Group Type name".
        RuleFor(message => message.Name).Matches(VelvobexStringValidator.AlphanumericNonPersonalNameRegex).WithMessage(VelvobexStringValidator.Messages.OnlyAlphanumericCharsNonPersonalName.FormatWith("Data Group Type name"));
    }
}
