/*
 * POST command that creates or updates a lookup entry, paired with a FluentValidation validator.
 * The validator checks lengths and decimal shape before the command is handled. Four roles may
 * send it, and it is user bound through its base command. The three Guid ids and the JSON text
 * carry no rules, so any value, including null, passes validation.
 */
using System;

using FluentValidation;
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.ServiceModel.Types;

namespace Velvobex.Portal.ServiceModel.Domain.LookUps.Commands;

[Route("/LookUp/CreateUpdateLookUp", "POST")]
[Authenticate]
[RequiresAnyRole(new string[] { "Administrator", "GodMode", "KingMode", "Data Administrator" })]
public class CreateUpdateLookUp : UserBoundPortalCommand
{
	// Required display text, at most 256 characters.
	public string Name { get; set; }

	public string Code { get; set; }

	public string PrimaryFilter { get; set; }

	public string SecondaryFilter { get; set; }

	// Non-nullable decimal, so it is 0 when omitted. That passes the whole-number rule below.
	public decimal CustomFlag { get; set; }

	public string ExternalReference { get; set; }

	public string Key { get; set; }

	// Optional ids. When null they stay unset, and the validator does not check them.
	public Guid? ProjectId { get; set; }

	public Guid? HierarchyId { get; set; }

	public Guid? DataGroupId { get; set; }

	// Optional numbers, limited to 18 digits with at most 2 decimals. Null passes.
	public decimal? NumericAttribute1 { get; set; }

	public decimal? NumericAttribute2 { get; set; }

	public decimal? NumericAttribute3 { get; set; }

	// Free-text slots, each capped at 256 characters. Null or empty values pass because no
	// NotEmpty rule applies to them.
	public string TextAttribute1 { get; set; }

	public string TextAttribute2 { get; set; }

	public string TextAttribute3 { get; set; }

	public string TextAttribute4 { get; set; }

	public string TextAttribute5 { get; set; }

	public string TextAttribute6 { get; set; }

	public string TextAttribute7 { get; set; }

	public string TextAttribute8 { get; set; }

	public string TextAttribute9 { get; set; }

	public string TextAttribute10 { get; set; }

	public string TextAttribute11 { get; set; }

	public string TextAttribute12 { get; set; }

	// Unvalidated payload with no length cap.
	public string JSON { get; set; }
}
/// <summary>
/// Validation rules for CreateUpdateLookUp, run against the request before it is handled. WithName
/// sets the label shown in each error message.
/// </summary>
public class CreateUpdateLookUpValidator : AbstractValidator<CreateUpdateLookUp>
{
	public CreateUpdateLookUpValidator()
	{
		// NotEmpty rejects null, "" and whitespace-only names. A 257-character name fails
		// MaximumLength.
		RuleFor(r => r.Name).NotEmpty().MaximumLength(256)
			.WithName("Name");
		RuleFor(r => r.Code).NotEmpty().MaximumLength(64)
			.WithName("Code");
		// Unlike SecondaryFilter, this field is required and must stay within 64 characters.
		RuleFor(r => r.PrimaryFilter).MaximumLength(64).NotEmpty()
			.WithName("Primary Filter");
		// Optional. MaximumLength lets null through, so only values longer than 64 characters
		// fail.
		RuleFor(r => r.SecondaryFilter).MaximumLength(64).WithName("Secondary Filter");
		// Scale 0 with precision 18 means a whole number of up to 18 digits. For example, 42
		// passes and 4.2 fails.
		RuleFor(r => r.CustomFlag).ScalePrecision(0, 18).WithName("Custom Flag");
		RuleFor(r => r.ExternalReference).MaximumLength(64).WithName("External Reference");
		// Required key of up to 128 characters.
		RuleFor(r => r.Key).MaximumLength(128).NotEmpty()
			.WithName("Key");
		// Scale 2 with precision 18 means 12.34 passes while 12.345 fails for having three
		// decimals. A null value is not checked.
		RuleFor(r => r.NumericAttribute1).ScalePrecision(2, 18).WithName("Numeric Attribute 1");
		RuleFor(r => r.NumericAttribute2).ScalePrecision(2, 18).WithName("Numeric Attribute 2");
		RuleFor(r => r.NumericAttribute3).ScalePrecision(2, 18).WithName("Numeric Attribute 3");
		// Each text slot is capped at 256 characters and may be omitted.
		RuleFor(r => r.TextAttribute1).MaximumLength(256).WithName("Text Attribute 1");
		RuleFor(r => r.TextAttribute2).MaximumLength(256).WithName("Text Attribute 2");
		RuleFor(r => r.TextAttribute3).MaximumLength(256).WithName("Text Attribute 3");
		RuleFor(r => r.TextAttribute4).MaximumLength(256).WithName("Text Attribute 4");
		RuleFor(r => r.TextAttribute5).MaximumLength(256).WithName("Text Attribute 5");
		RuleFor(r => r.TextAttribute6).MaximumLength(256).WithName("Text Attribute 6");
		RuleFor(r => r.TextAttribute7).MaximumLength(256).WithName("Text Attribute 7");
		RuleFor(r => r.TextAttribute8).MaximumLength(256).WithName("Text Attribute 8");
		RuleFor(r => r.TextAttribute9).MaximumLength(256).WithName("Text Attribute 9");
		RuleFor(r => r.TextAttribute10).MaximumLength(256).WithName("Text Attribute 10");
		RuleFor(r => r.TextAttribute11).MaximumLength(256).WithName("Text Attribute 11");
		RuleFor(r => r.TextAttribute12).MaximumLength(256).WithName("Text Attribute 12");
	}
}
