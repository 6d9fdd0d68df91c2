/*
 * Renders a sortable, resizable grid column whose cells show the value GetValue reads from
 * Property on each row. The header works like the other resizable columns: a click is forwarded to
 * the QueryGrid's HeaderContext entry for the property name, and mousedown on the handle calls the
 * resize script with a .NET object reference. The script calls back UpdateSize, which stores a
 * pixel width that replaces the cw-{Size} class in both header and cells. UpdateSize also sets
 * _resized so the next click is ignored rather than sorting. Dispose releases the reference.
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
    public class PropertyColumn<TModel, TProperty> : PropertyColumnType<TModel, TProperty>, IDisposable
    {
        /// <summary>
        /// Used as the th id so the resize script can find this header.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();
        private DotNetObjectReference<PropertyColumn<TModel, TProperty>> _instance;
        private bool _resized;

        protected override void OnInitialized()
        {
            // Created before rendering so StartResize always has a reference to hand to script.
            this._instance = DotNetObjectReference.Create(this);
            this.GridHeader = __builder => { __builder.OpenElement(0, "th");
                __builder.AddAttribute(1, "id", _id);
                // The header context class is only looked up when Sorting is on.
                __builder.AddAttribute(2, "class", $"{(this.OverrideSize == null ? $"cw-{this.Size}" : "")} {(this.Resizable ? "resizable" : "")} {(this.Sorting ? this.QueryGrid.HeaderContext[this.GetPropertyName()].Class : "")}");
                __builder.AddAttribute(3, "style", $"{(this.OverrideSize == null ? "" : $"width:{this.OverrideSize.Value}px;max-width:{this.OverrideSize.Value}px;")}");
                __builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnClick));
                // Unlike the other columns, both halves of the localizer key are the unmodified
                // name.
                __builder.AddContent(5, T[$"{GetName()}|{GetName()}"]);
                __builder.AddMarkupContent(6, "\r\n\r\n                ");
                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "resizable");
                __builder.AddAttribute(9, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, this.StartResize));
                __builder.CloseElement();
                __builder.CloseElement(); };
            // Cells copy the header's width rule; text-truncate keeps long values to one line.
            this.GridRow = model => __builder => { __builder.OpenElement(10, "td");
                __builder.AddAttribute(11, "class", $"{(this.OverrideSize == null ? $"cw-{this.Size}" : "")} text-truncate");
                __builder.AddAttribute(12, "style", $"{(this.OverrideSize == null ? "" : $"width:{this.OverrideSize.Value}px;max-width:{this.OverrideSize.Value}px;")}");
                // The full value also goes into title, so text hidden by truncation can still be
                // read.
                __builder.AddAttribute(13, "title", this.GetValue(this.Property, model));
                __builder.AddContent(14, this.GetValue(this.Property, model));
                __builder.CloseElement(); };
        }

        public async Task OnClick()
        {
            if (!this.Sorting) return;
            this.GetName().ToTitleCase();
            // A click that follows a resize only clears the flag.
            if (this._resized)
            {
                this._resized = false;
                return;
            }

            await this.QueryGrid.HeaderContext[this.GetPropertyName()].OnClick();
        }
        
        private async Task StartResize(MouseEventArgs e)
        {
            // ClientX tells the script where the drag began.
            await this.JSRuntime.InvokeVoidAsync("window.VelvobexComponent.QueryGridColumnResize", this._instance, this._id.ToString(), e.ClientX);
        }
        
        public void Dispose()
        {
            // Safe to call twice: the second call finds null.
            this._instance?.Dispose();
            this._instance = null;
        }
        
        [JSInvokable]
        public async void UpdateSize(int size)
        {
            // Setting OverrideSize switches both fragments from the size class to inline pixel
            // widths.
            this.OverrideSize = size;
            await this.QueryGrid.OnSizeChanged(this, size);
            this._resized = true;
        }
    }
}
