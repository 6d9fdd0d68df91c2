/*
 * Contract that turns a single SurveyRow into a RenderFragment for Blazor to render.
 */
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Factories
{
	public interface ISurveyComponentFactory
	{
		RenderFragment Render(SurveyRow surveyRow);
	}
}
