/*
 * Turns one survey row into a Blazor component whose type is chosen by the answer's question
 * template name, passing the row's question and answer to it. Nothing renders when the row is
 * hidden or no component type matches.
 */
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using System;
using System.Collections.Generic;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Factories;

public class EditorSurveyFactory : ISurveyComponentFactory
{
    public int SectionsOpen { get; set; }

    public RenderFragment? Render(SurveyRow surveyRow)
    {
        // Only an explicit false hides the row. A null match means no dependency applies, so the
        // row still renders.
        if (surveyRow.Answer.DependencyConditionMatch != null)
        {
            if (surveyRow.Answer.DependencyConditionMatch == false)
            {
                return null;
            }
        }

        string resource = "Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.Editor." + surveyRow.Answer.QuestionTemplate;

        Console.WriteLine(resource);
        // A name with no assembly part is looked up only in this assembly and the core library, so
        // a template with no matching Editor component returns null.
        var myType = Type.GetType(resource);
        if (myType == null)
        {
            return null;
        }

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
