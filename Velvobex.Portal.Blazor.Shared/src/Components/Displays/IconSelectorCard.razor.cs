/*
 * Renders one selectable card for an icon, and the icon's Source decides whether it shows a Font
 * Awesome glyph, an Icomoon glyph or a custom image. The parent passes in the icon to show and the
 * icon currently chosen. A click hands this card's icon back through OnIconSelected. The card is
 * highlighted when SelectedIcon has the same Id, so the parent shows a choice by passing it back
 * in. Each time parameters are set, a custom icon's picture is requested through Client into
 * customIcon, while the rendered image loads from a URL built from the same request.
 */
using System.Threading.Tasks;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Icon.Queries;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Velvobex.Portal.Blazor.Shared.Components.Displays
{
    public partial class IconSelectorCard : VelvobexComponentBase
    {

        /// <summary>
        /// Icon to show; when null the card still renders as an empty, clickable, highlightable
        /// box.
        /// </summary>
        [Parameter]
        public IconModel? Icon { get; set; }
        [Parameter]
        public IconModel? SelectedIcon { get; set; }
        [Parameter]
        public EventCallback<IconModel> OnIconSelected { get; set; }
        /// <summary>
        /// Result of GetCustomIcon, refreshed on every parameter set; it stays null for any icon
        /// that is not custom.
        /// </summary>
        string customIcon;

        /// <summary>
        /// Passes Icon to the parent's callback, null included.
        /// </summary>
        public void OnClick()
        {
            OnIconSelected.InvokeAsync(Icon);
        }

        /// <summary>
        /// Set by the card's mouse events; while true the card gets the same highlight as the
        /// selected icon.
        /// </summary>
        public bool Hovering { get; set; } = false;

        /// <summary>
        /// Runs on the first render and again whenever the parent supplies parameters, so a custom
        /// icon is requested again after each such change.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            customIcon = await GetCustomIcon();
            await base.OnParametersSetAsync();
        }

        async Task<string> GetCustomIcon()
        {
            // A null Icon or any non-custom source returns null without a request; the
            // null-conditional keeps a missing icon from throwing here.
            if (Icon?.Source != IconSource.Custom)
                return null;

            return await Client.GetAsync<string>(new GetCustomIconPicture { Id = Icon.Id });
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Example: SelectedIcon.Id "star" and Icon.Id "star" give bg-primary. With
            // SelectedIcon null, only hovering can highlight the card.
            var selected = Hovering || (SelectedIcon != null && SelectedIcon.Id == Icon?.Id);

            // Sequence numbers are tied to source positions, and each branch below keeps its own
            // range, so the renderer can match nodes between renders when the source changes.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", $"card card-body {(selected ? "bg-primary" : "")} p-2 mx-1");
            builder.AddAttribute(2, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => { Hovering = true; }));
            builder.AddAttribute(3, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, () => { Hovering = false; }));
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { OnClick(); }));
            builder.AddAttribute(5, "style", "cursor:pointer;");

            if (Icon != null)
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex align-items-center row");

                // Id doubles as the Font Awesome name: Id "user" yields class "far fa-user fa-2x
                // mr-2", and the same Id is shown as the label.
                if (Icon.Source == IconSource.FontAwesome)
                {
                    builder.OpenElement(8, "div");
                    builder.AddAttribute(9, "class", "col-3");
                    builder.OpenElement(10, "i");
                    builder.AddAttribute(11, "class", $"far fa-{Icon.Id} fa-2x mr-2");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(12, "\r\n                ");
                    builder.OpenElement(13, "div");
                    builder.AddAttribute(14, "class", "col-9 align-items-center");
                    builder.AddContent(15, Icon.Id);
                    builder.CloseElement();
                }
                else if (Icon.Source == IconSource.Icomoon)
                {
                    builder.OpenElement(16, "div");
                    builder.AddAttribute(17, "class", "col-3");
                    builder.OpenElement(18, "span");
                    builder.AddAttribute(19, "style", "line-height:32px; vertical-align: middle; margin-right: 10px;");
                    builder.AddAttribute(20, "class", "icomoon");
                    // The glyph is the Attributes.Unicode text shown under the icomoon class, so
                    // Attributes must be set for icons of this source or this line throws.
                    builder.AddContent(21, Icon.Attributes.Unicode);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(22, "\r\n                ");
                    builder.OpenElement(23, "div");
                    builder.AddAttribute(24, "class", "col-9");
                    builder.OpenElement(25, "span");
                    builder.AddContent(26, Icon.Id);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else if (Icon.Source == IconSource.Custom)
                {
                    builder.OpenElement(27, "div");
                    builder.AddAttribute(28, "class", "col-3");
                    builder.OpenElement(29, "div");
                    builder.AddAttribute(30, "style", "width:45px;height:45px;");
                    builder.OpenElement(31, "img");
                    // The browser fetches the picture from the URL of the same request
                    // GetCustomIcon sends; unlike the other branches, the label shows Name rather
                    // than Id.
                    builder.AddAttribute(32, "src", Client.GetUrl(new GetCustomIconPicture { Id = Icon.Id }));
                    builder.AddAttribute(33, "height", "45px");
                    builder.AddAttribute(34, "width", "45px");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.OpenElement(35, "div");
                    builder.AddAttribute(36, "class", "col-9 align-items-center");
                    builder.OpenElement(37, "span");
                    builder.AddContent(38, Icon.Name);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                // Closes the row; a source other than the three handled above leaves the row
                // empty.
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }
}
