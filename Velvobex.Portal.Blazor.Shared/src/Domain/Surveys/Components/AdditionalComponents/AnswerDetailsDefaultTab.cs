/*
 * Enum of five tab values; Picture is declared first, so it is the default value zero.
 */
namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.AdditionalComponents
{
	public enum AnswerDetailsDefaultTab
	{
		Picture,
		Audit,
		Notes,
		ApprovalNotes,
		Actions
	}
}
