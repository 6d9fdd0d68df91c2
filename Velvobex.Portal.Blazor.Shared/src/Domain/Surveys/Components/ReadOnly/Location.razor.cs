/*
 * Shows a location answer inside Label as latitude and longitude text, with a "Show On Map"
 * button. The stored value is parsed only once, in OnInitialized, into fields that rendering then
 * reads. As a result, a later change to the answer parameter is not re-parsed. The button is
 * enabled only when both coordinates parsed, and it opens LocateModal with them.
 */
using System;
using System.Globalization;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.AdditionalComponents;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.ReadOnly
{
	public class Location : VelvobexComponentBase
    {
        /// <summary>
        /// These stay null until a non-blank answer is parsed, and null drives both the disabled
        /// button and the "-" placeholders.
        /// </summary>
        private float? latitude, longitude;
        private string dateTime;

        [Parameter]
        public SurveyQuestionModel question { get; set; }
        [Parameter]
        public SurveyAnswerModel answer { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Label>(0);
            builder.AddAttribute(1, "answer", answer);
            builder.AddAttribute(2, "question", question);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)((RenderTreeBuilder childBuilder) =>
            {
                childBuilder.OpenElement(4, "span");
                childBuilder.AddAttribute(5, "class", "d-flex justify-content-end");
                // The disabled button is static markup with no handler, so clicking it cannot
                // reach OpenLocation with null coordinates.
                if (!latitude.HasValue || !longitude.HasValue)
                {
                    childBuilder.AddMarkupContent(6, "<button type=\"button\" class=\"btn btn-light mr-1 mb-2\" disabled=\"true\">Show On Map</button>");
                }
                else
                {
                    childBuilder.OpenElement(7, "button");
                    childBuilder.AddAttribute(8, "type", "button");
                    childBuilder.AddAttribute(9, "class", "btn btn-primary mr-1 mb-2");
                    childBuilder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLocation()));
                    childBuilder.AddContent(11, "Show On Map");
                    childBuilder.CloseElement();
                }
                childBuilder.OpenElement(12, "p");
                childBuilder.AddAttribute(13, "class", "d-inline-block mt-2");
                childBuilder.AddContent(14, "Lat: ");
                // The object cast gives both ternary branches a common type.
                childBuilder.AddContent(15, !latitude.HasValue ? "-" : (object)latitude);
                childBuilder.CloseElement();
                childBuilder.AddMarkupContent(16, "\r\n        ");
                childBuilder.OpenElement(17, "p");
                childBuilder.AddAttribute(18, "class", "d-inline-block ml-1 mt-2");
                childBuilder.AddContent(19, "Lon: ");
                childBuilder.AddContent(20, !longitude.HasValue ? "-" : (object)longitude);
                childBuilder.CloseElement();
                childBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            // The value is pipe-separated latitude, longitude and time. For example,
            // "51.5|-0.12|t" gives 51.5f and -0.12f, and InvariantCulture keeps "." as the decimal
            // point under any UI culture.
            if (answer != null && !string.IsNullOrWhiteSpace(answer.Value))
            {
                var splits = answer.Value.Split('|');
                latitude = (float)Convert.ToDouble(splits[0], CultureInfo.InvariantCulture);
                longitude = (float)Convert.ToDouble(splits[1], CultureInfo.InvariantCulture);
                dateTime = splits[2];
            }
            base.OnInitialized();
        }

        /// <summary>
        /// Only the two coordinates are sent to the modal; the stored time text is not.
        /// </summary>
        private async void OpenLocation()
        {
            await ShowModal<LocateModal>(new
            {
                Latitude = latitude,
                Longitude = longitude
            });
        }
    }
}
