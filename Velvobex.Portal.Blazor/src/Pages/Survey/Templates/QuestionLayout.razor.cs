/*
 * Code-behind for a question layout component that takes its question from a cascading parameter
 * and holds collapse flags and alignment option labels.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Pages.Survey.Templates;

public partial class QuestionLayout : VelvobexComponentBase
{
    [Inject]
    protected IStringLocalizer<QuestionLayout> T { get; set; }
    [CascadingParameter]
    public SurveyQuestionModel Question { get; set; }
    /// <summary>
    /// Gives null when no question has cascaded in.
    /// </summary>
    public SurveyQuestionConfiguration Configuration => Question?.Configuration;
    /// <summary>
    /// Both collapse flags are static, so every instance of this component shares them.
    /// </summary>
    static bool _collapsed = true;
    static bool _collapsed2 = true;
    string[] _horizontalAlignmentOptions = {
        "Auto", 
        "Stretch", 
        "Left", 
        "Right", 
        "Center" 
    };
}
