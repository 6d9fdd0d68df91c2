/*
 * Renders one asset as a card: a header with an icon, the asset's description, a status badge and
 * a collapse button, and then an optional list of property rows. The list shows only the
 * properties named in ShowFields, in that order, and reads each one by reflection from the asset's
 * runtime type. The property's PropertyRenderAttribute picks how its value is drawn: plain text,
 * date and time, date, a base64 image, or a check or cross icon. OnInitialized must set the type
 * field before the first render. The collapse button reports a class string that is stored and
 * applied to the list on the next render.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Velvobex.Portal.Blazor.Shared.Components.Buttons;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Attributes;
using RenderType = Velvobex.Portal.ServiceModel.Attributes.RenderType;

namespace Velvobex.Portal.Blazor.Components.AssetScanner
{
    [Authorize]
    public class AssetDetailsComponent : VelvobexComponentBase
    {
        /// <summary>
        /// Must be non-null before initialization, because OnInitialized calls GetType on it and
        /// the header reads its Description and Status.
        /// </summary>
        [Parameter] public AssetModel Asset { get; set; }
        /// <summary>
        /// Names of properties to list, matched exactly against the runtime type; unmatched names
        /// are skipped, and a null or empty list renders the header alone.
        /// </summary>
        [Parameter] public List<string> ShowFields { get; set; }
        /// <summary>
        /// Suffix of the font icon class, so the default gives "far fa-info-square mr-2".
        /// </summary>
        [Parameter] public string Icon { get; set; } = "info-square";
        
        /// <summary>
        /// Set only in OnInitialized, so a later Asset of another derived type is still reflected
        /// through the first type.
        /// </summary>
        private Type type;
        /// <summary>
        /// Null until the first collapse callback; string concatenation then adds nothing to the
        /// list's class.
        /// </summary>
        private string collapseState;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card w-100");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-header d-flex justify-content-between");
            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "fw-semibold");
            builder.OpenElement(6, "i");
            builder.AddAttribute(7, "class", $"far fa-{Icon} mr-2");
            builder.CloseElement();
            // The cast makes Description resolve as declared on AssetModelLight.
            builder.AddContent(8, ((AssetModelLight) Asset).Description);
            builder.CloseElement();
            builder.AddMarkupContent(9, "\r\n\t\t");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "ms-auto");
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "text-primary fw-semibold");
            builder.OpenComponent<StatusBadge>(14);
            builder.AddAttribute(15, "ChildContent", (RenderFragment) (badge => badge.AddContent(16, Asset.Status)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(17, "\r\n\t\t\t");
            builder.OpenComponent<CollapseButton>(18);
            // Passing this as the receiver makes Blazor re-render the component after OnCollapse
            // runs, so the new collapseState reaches the list's class.
            builder.AddAttribute(19, "OnCollapse", EventCallback.Factory.Create<string>(this, OnCollapse));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            if (ShowFields != null && ShowFields.Any())
            {
                builder.OpenElement(20, "ul");
                builder.AddAttribute(21, "class", "list-group list-group-flush border-top " + collapseState);

                foreach (var field in ShowFields)
                {
                    // GetProperty matches a public property by its case-sensitive name, so
                    // "serialNumber" does not find SerialNumber.
                    var property = type.GetProperty(field);
                    if (property == null) continue;

                    // A property with no attribute falls through to plain ToString rendering
                    // below.
                    var renderAttribute = PropertyRenderAttribute.GetAttribute(property);
                    // A property marked Ignore is left out even when it is named in ShowFields.
                    if (renderAttribute != null && renderAttribute.RenderType == RenderType.Ignore) continue;

                    var value = property.GetValue(Asset);
                    // Humanize splits and title-cases the name, so "SerialNumber" becomes "Serial
                    // Number".
                    var label = property.Name.Humanize(LetterCasing.Title);

                    builder.OpenElement(22, "li");
                    builder.AddAttribute(23, "class", "list-group-item d-flex justify-content-between align-items-start");

                    // Image rows get no label, so the picture has the list item to itself.
                    if (renderAttribute == null || renderAttribute.RenderType != RenderType.Image)
                    {
                        builder.OpenElement(24, "span");
                        builder.AddAttribute(25, "class", "fw-semibold");
                        builder.AddContent(26, label);
                        builder.AddContent(27, ":");
                        builder.CloseElement();
                    }

                    // Checked before any cast below, so a null value never reaches the
                    // DateTimeOffset or bool casts; for SerialNumber this shows "No Serial Number
                    // found".
                    if (value == null)
                    {
                        builder.OpenElement(28, "div");
                        builder.AddAttribute(29, "class", "ms-auto text-danger");
                        builder.AddContent(30, $"No {label} found");
                        builder.CloseElement();
                    }
                    else if (renderAttribute == null)
                    {
                        // Unattributed values show their ToString text, repeated in the title
                        // attribute as a hover tooltip.
                        builder.OpenElement(31, "div");
                        builder.AddAttribute(32, "class", "ms-auto ml-4 text-right");
                        builder.AddAttribute(33, "title", value.ToString());
                        builder.AddContent(34, value.ToString());
                        builder.CloseElement();
                    }
                    else if (renderAttribute.RenderType == RenderType.DateTime)
                    {
                        builder.OpenElement(35, "div");
                        builder.AddAttribute(36, "class", "ms-auto");
                        // The property's value must be a DateTimeOffset, or the cast throws; "g"
                        // gives short date plus short time in the current culture.
                        builder.AddContent(37, ((DateTimeOffset) value).ToString("g"));
                        builder.CloseElement();
                    }
                    else if (renderAttribute.RenderType == RenderType.Date)
                    {
                        builder.OpenElement(38, "div");
                        builder.AddAttribute(39, "class", "ms-auto");
                        // Same cast as the DateTime case, but "d" keeps only the short date.
                        builder.AddContent(40, ((DateTimeOffset) value).ToString("d"));
                        builder.CloseElement();
                    }
                    else if (renderAttribute.RenderType == RenderType.Image)
                    {
                        builder.OpenElement(41, "img");
                        builder.AddAttribute(42, "class", "ms-auto card-img-top img-fluid");
                        // The value's ToString text goes into the data URI unchanged, so it must
                        // already be base64-encoded JPEG data.
                        builder.AddAttribute(43, "src", $"data:image/jpeg;base64,{value}");
                        builder.AddAttribute(44, "alt");
                        builder.CloseElement();
                    }
                    else if (renderAttribute.RenderType == RenderType.Bool)
                    {
                        builder.OpenElement(45, "div");
                        builder.AddAttribute(46, "class", "ms-auto");
                        builder.OpenElement(47, "i");
                        // A true value shows a green check, and false shows a red cross.
                        builder.AddAttribute(48, "class", "far fa-" + ((bool) value ? "check text-success" : "times text-danger"));
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    // A render type that matches none of the branches above leaves the item with
                    // its label only.
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            builder.CloseElement();
        }
        
        protected override void OnInitialized()
        {
            // Runs before the first BuildRenderTree, which needs type for the reflection lookups.
            type = Asset.GetType();
            
            base.OnInitialized(); 
        }
        
        private void OnCollapse(string collapseResponse) => collapseState = collapseResponse;
    }
}
