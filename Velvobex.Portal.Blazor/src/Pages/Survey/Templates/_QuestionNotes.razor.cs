/*
 * Code-behind for a question-notes component that receives the current question and designer as
 * cascading values and exposes that question's configuration.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Pages.Survey.Templates;

public partial class QuestionNotes : VelvobexComponentBase
{
	[Inject] protected IStringLocalizer<QuestionBehaviour> T { get; set; }
	[CascadingParameter] public SurveyQuestionModel Question { get; set; }
	[CascadingParameter] public SurveyDesigner Designer { get; set; }
	
	/// <summary>
	/// Static, so one collapsed flag is shared by every instance of this component and starts
	/// collapsed.
	/// </summary>
	private static bool _collapsed = true;
	/// <summary>
	/// Reads through the cascaded Question, so it throws if Question is not set.
	/// </summary>
	public SurveyQuestionConfiguration Configuration => Question.Configuration;
}
