/*
 * Builds the same fragment as the editor factory, but looks up the component in the ReadOnly
 * namespace instead of Editor. Hidden rows and unknown templates still render nothing.
 */
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using ServiceStack;
using System;
using System.Collections.Generic;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Factories;

public class ReadOnlySurveyFactory : ISurveyComponentFactory
{
    public int SectionsOpen { get; set; }

    public RenderFragment? Render(SurveyRow surveyRow)
    {
        if (surveyRow.Answer.DependencyConditionMatch != null)
        {
            if (surveyRow.Answer.DependencyConditionMatch == false)
            {
                return null;
            }
        }

        string resource = "Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly." + surveyRow.Answer.QuestionTemplate;
        var myType = Type.GetType(resource);
        if (myType == null)
        {
            return null;
        }

        // The component receives the row's question and answer as parameters named question and
        // answer. Each ReadOnly template component needs parameters with those names to receive
        // them.
        RenderFragment renderFragment = builder =>
        {
            builder.OpenComponent(0, myType);
            builder.AddAttribute(1, "question", surveyRow.Question);
            builder.AddAttribute(2, "answer", surveyRow.Answer);
            builder.CloseComponent();
        };
        return renderFragment;
    }

    readonly List<string> _tabbedQuestions = new() { "Tabbed", "Repeat" };
}
