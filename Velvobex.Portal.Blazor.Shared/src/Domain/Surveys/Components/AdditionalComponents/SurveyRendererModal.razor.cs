/*
 * SurveyRendererModal is the code-behind for a large "View Survey" modal. It only declares its
 * inputs: the survey rows, question and answer to show, plus the cascading modal instance. It adds
 * no logic of its own.
 */
namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.AdditionalComponents;

using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;

[Modal("View Survey", ModalSize.Large, backdrop: true, keyboard: false)]
public partial class SurveyRendererModal : VelvobexComponentBase
{
    [CascadingParameter] ModalInstance ModalInstance { get; set; }

    /// <summary>
    /// These parameter names are lowercase, and callers must use them exactly as written.
    /// </summary>
    [Parameter] public List<SurveyRow> surveyRow { get; set; }
    [Parameter] public SurveyQuestionModel question { get; set; }
    [Parameter] public SurveyAnswerModel answer { get; set; }
}
