/*
 * Parses an answer's stored value into a latitude and longitude, and shows them inside a Label
 * component next to a "Show On Map" button. OnInitialized fills the nullable fields from
 * answer.Value. BuildRenderTree reads those fields on every render, and OpenLocation reads them
 * again when the button is clicked.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.AdditionalComponents;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.Editor;

/// <summary>
/// Read-only display of a recorded position; it has no save path.
/// </summary>
public class Location : VelvobexComponentBase
{
    [Parameter] public SurveyQuestionModel question { get; set; }
    [Parameter] public SurveyAnswerModel answer { get; set; }

    /// <summary>
    /// Null means nothing was parsed. The coordinate then shows as "-" and the button stays
    /// disabled.
    /// </summary>
    private float? latitude = null;
    private float? longitude = null;
    private string dateTime;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Label>(0);
        builder.AddAttribute(1, "answer", answer);
        builder.AddAttribute(2, "question", question);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(4, "span");
            content.AddAttribute(5, "class", "d-flex justify-content-end");
            // The map button stays disabled unless both coordinates were parsed.
            if (!latitude.HasValue || !longitude.HasValue)
            {
                // The disabled button is static markup with no handler. It uses sequence 6, apart
                // from the 7–11 range of the enabled button, so Blazor diffs the two branches as
                // separate frames.
                content.AddMarkupContent(6, "<button type=\"button\" class=\"btn btn-light mr-1 mb-2\" disabled=\"true\">Show On Map</button>");
            }
            else
            {
                content.OpenElement(7, "button");
                content.AddAttribute(8, "type", "button");
                content.AddAttribute(9, "class", "btn btn-primary mr-1 mb-2");
                content.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLocation()));
                content.AddContent(11, "Show On Map");
                content.CloseElement();
            }
            content.OpenElement(12, "p");
            content.AddAttribute(13, "class", "d-inline-block mt-2");
            content.AddContent(14, "Lat: ");
            // The cast to object lets the float and the "-" string share one conditional
            // expression.
            content.AddContent(15, latitude.HasValue ? (object)latitude : "-");
            content.CloseElement();
            // This whitespace keeps a gap between the two inline-block paragraphs.
            content.AddMarkupContent(16, "\r\n        ");
            content.OpenElement(17, "p");
            content.AddAttribute(18, "class", "d-inline-block ml-1 mt-2");
            content.AddContent(19, "Lon: ");
            content.AddContent(20, longitude.HasValue ? (object)longitude : "-");
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Parsing runs once at initialization, so a later change to the answer parameter does not
    /// refresh the shown coordinates.
    /// </summary>
    protected override void OnInitialized()
    {
        if (answer != null && !string.IsNullOrWhiteSpace(answer.Value))
        {
            // Expects "lat|lon|…", for example "51.5|-0.12|x", which gives latitude 51.5 and
            // longitude -0.12. Fewer than three parts throws IndexOutOfRangeException, and a
            // non-numeric part throws FormatException.
            var arr = answer.Value.Split('|');
            // The invariant culture reads "." as the decimal point in any user locale. Narrowing
            // the double to float keeps about seven significant digits.
            latitude = (float)Convert.ToDouble(arr[0], CultureInfo.InvariantCulture);
            longitude = (float)Convert.ToDouble(arr[1], CultureInfo.InvariantCulture);
            dateTime = arr[2];
        }
        base.OnInitialized();
    }

    /// <summary>
    /// async void means the caller never observes an exception from the modal.
    /// </summary>
    private async void OpenLocation()
    {
        // The modal receives the coordinates as an anonymous object of parameters; its result is
        // not used.
        var resultModal = await this.ShowModal<LocateModal>(new { Latitude = this.latitude, Longitude = this.longitude });
    }
}
