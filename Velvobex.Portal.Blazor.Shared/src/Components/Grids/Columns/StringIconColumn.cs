/*
 * Renders a resizable, sortable grid column whose cells show a Font Awesome regular icon chosen
 * per row. The icon name comes from GetIcon on Property, and DefaultIcon is used when that returns
 * null or empty. Unlike the other resizable columns, this one has no Sorting check: the header
 * always takes its class from the QueryGrid's HeaderContext, and every click that does not follow
 * a resize is passed on to sorting. Resizing uses the same script call and UpdateSize callback,
 * and _resized swallows the click that follows a resize. Dispose releases the reference.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ServiceStack;
using Humanizer;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids.Columns
{
    public class StringIconColumn<TModel> : StringIconColumnType<TModel>, IDisposable
    {
        /// <summary>
        /// Written as the th id; the resize script receives the same value as a string.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();
        private DotNetObjectReference<StringIconColumn<TModel>> _instance;
        private bool _resized;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Made before the fragments are assigned, so the handle's StartResize can pass it to
            // script.
            this._instance = DotNetObjectReference.Create(this);
            
            this.GridHeader = __builder =>
            {
                __builder.OpenElement(0, "th");
                __builder.AddAttribute(1, "id", _id);
                // The HeaderContext entry for the property name is read on every render, whatever
                // Sorting is set to.
                __builder.AddAttribute(2, "class", $"{(this.OverrideSize == null ? $"cw-{this.Size}" : "")} {(this.Resizable ? "resizable" : "")} {this.QueryGrid.HeaderContext[this.GetPropertyName()].Class}");
                __builder.AddAttribute(3, "style", $"{(this.OverrideSize == null ? "" : $"width:{this.OverrideSize.Value}px;max-width:{this.OverrideSize.Value}px;")}");
                __builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnClick));
                __builder.AddContent(5, T[$"{GetName()}|{GetName().Humanize().ToTitleCase()}"]);
                __builder.AddMarkupContent(6, "\r\n                ");
                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "resizable");
                __builder.AddAttribute(9, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, this.StartResize));
                __builder.CloseElement();
                __builder.CloseElement();
            };
            // Row cells always carry cw-{Size}, and an override only adds inline widths.
            this.GridRow = model => __builder =>
            {
                __builder.OpenElement(10, "td");
                __builder.AddAttribute(11, "class", "cw-" + this.Size.ToString());
                __builder.AddAttribute(12, "style", $"{(this.OverrideSize == null ? "" : $"width:{this.OverrideSize.Value}px; max-width:{this.OverrideSize.Value}px;")}");
                __builder.OpenElement(13, "i");
                // Example: GetIcon returns "user" with IconSize "fa-lg", giving "far fa-user
                // fa-lg"; an empty result falls back to DefaultIcon.
                __builder.AddAttribute(14, "class",
                    $"far fa-{(!this.GetIcon(this.Property, model).IsNullOrEmpty() ? this.GetIcon(this.Property, model) : DefaultIcon)} {IconSize}");
                __builder.CloseElement();
                __builder.CloseElement();
            };
        }

        public async Task OnClick()
        {
            // A flag raised by UpdateSize means this click ends a resize, so it is cleared and
            // nothing is sorted.
            if (this._resized)
            {
                this._resized = false;
                return;
            }

            // Keyed by GetPropertyName, matching the header class lookup.
            await this.QueryGrid.HeaderContext[this.GetPropertyName()].OnClick();
        }

        private async Task StartResize(MouseEventArgs e)
        {
            // Script arguments are the callback reference, the header id and the starting x
            // position.
            await this.JSRuntime.InvokeVoidAsync("window.VelvobexComponent.QueryGridColumnResize", this._instance, this._id.ToString(), e.ClientX);
        }

        public void Dispose()
        {
            // Clearing the field after disposing makes repeated calls harmless.
            this._instance?.Dispose();
            this._instance = null;
        }

        [JSInvokable]
        public async void UpdateSize(int size)
        {
            // The new width is applied before the grid is notified, and the click flag is set only
            // once that call finishes.
            this.OverrideSize = size;
            await this.QueryGrid.OnSizeChanged(this, size);
            this._resized = true;
        }

        /// <summary>
        /// Turns a nullable code unit into a one-character string: 65 gives "A", and null gives a
        /// string holding only the '\0' character.
        /// </summary>
        private static string IconToHtml(ushort? icon)
        {
            var text = '\0';
            if (icon != null)
                text = (char) icon;
            return text.ToString();
        }
    }
}
