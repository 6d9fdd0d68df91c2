/*
 * Renders a grid column whose header is a sortable, resizable th and whose cells show the content
 * the Custom delegate returns for each row. OnInitialized builds both render fragments and creates
 * the .NET object reference the resize script needs. A header click is forwarded to the
 * QueryGrid's HeaderContext entry for this property. Mousedown on the inner handle starts a
 * JavaScript resize, and the script reports the new width back through UpdateSize. UpdateSize
 * stores the width, notifies the grid and raises _resized, so the next header click is swallowed
 * instead of sorting.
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
    public class CustomColumn<TModel, TProperty> : CustomColumnType<TModel, TProperty>, IDisposable
    {
        /// <summary>
        /// Rendered as the th id so the resize script can locate this header; the value is fixed
        /// for the component's lifetime.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();
        /// <summary>
        /// Passed to script so it can call UpdateSize; it is null after Dispose.
        /// </summary>
        private DotNetObjectReference<CustomColumn<TModel, TProperty>> _instance;
        private bool _resized;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Must exist before the first render, because StartResize hands it to the script.
            this._instance = DotNetObjectReference.Create(this);
            this.GridHeader = __builder => { __builder.OpenElement(0, "th");
                __builder.AddAttribute(1, "id", _id);
                // Example: with Size 3, no override, Resizable and Sorting, this yields "cw-3
                // resizable " plus the header context's class; once OverrideSize is set, the cw
                // class is dropped and the style attribute sets the width instead.
                __builder.AddAttribute(2, "class", $"{(this.OverrideSize == null ? $"cw-{this.Size}" : "")} {(this.Resizable ? "resizable" : "")} {(this.Sorting ? this.QueryGrid.HeaderContext[this.GetPropertyName()].Class : "")}");
                // With OverrideSize 180 this gives "width:180px;max-width:180px;"; otherwise it is
                // empty.
                __builder.AddAttribute(3, "style", $"{(this.OverrideSize == null ? "" : $"width:{this.OverrideSize.Value}px;max-width:{this.OverrideSize.Value}px;")}");
                __builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnClick));
                // The localizer key joins the raw name and its humanized title-case form with a
                // bar.
                __builder.AddContent(5, T[$"{GetName()}|{GetName().Humanize().ToTitleCase()}"]);
                __builder.AddMarkupContent(6, "\r\n                ");
                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "resizable");
                __builder.AddAttribute(9, "onmousedown", EventCallback.Factory.Create<MouseEventArgs>(this, this.StartResize));
                __builder.CloseElement();
                __builder.CloseElement(); };
            // Cells repeat the header's width logic so every column stays aligned after a resize.
            this.GridRow = model => __builder => { __builder.OpenElement(10, "td");
                __builder.AddAttribute(11, "class", $"{(this.OverrideSize == null ? $"cw-{this.Size}" : "")} text-truncate");
                __builder.AddAttribute(12, "style", $"{(this.OverrideSize == null ? "" : $"width:{this.OverrideSize.Value}px;max-width:{this.OverrideSize.Value}px;")}");
                __builder.AddAttribute(13, "title", this.Title);
                __builder.AddContent(14, this.Custom(model));
                __builder.CloseElement(); };
        }

        public async Task OnClick()
        {
            // The _resized check comes after the Sorting guard, so on a non-sorting column the
            // flag stays set.
            if (!this.Sorting) return;
            if (this._resized)
            {
                this._resized = false;
                return;
            }

            await this.QueryGrid.HeaderContext[this.GetPropertyName()].OnClick();
        }
        
        private async Task StartResize(MouseEventArgs e)
        {
            // The pointer's ClientX is sent as the starting x position of the drag.
            await this.JSRuntime.InvokeVoidAsync("window.VelvobexComponent.QueryGridColumnResize", this._instance, this._id.ToString(), e.ClientX);
        }
        
        public void Dispose()
        {
            this._instance?.Dispose();
            this._instance = null;
        }
        
        [JSInvokable]
        public async void UpdateSize(int size)
        {
            // The width is stored before the grid is notified; the flag is set only after that
            // await completes.
            this.OverrideSize = size;
            await this.QueryGrid.OnSizeChanged(this, size);
            this._resized = true;
        }
    }
}
