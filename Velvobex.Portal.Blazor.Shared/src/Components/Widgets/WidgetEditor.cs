/*
 * Generic editor component for a widget, shown inside a modal. At first initialization it wraps
 * the Widget parameter in an EditContext. Each time parameters are set while the modal is open, it
 * reloads the AutoQuery operation list from QueryDataService. Operation and title changes go to
 * the parent's callbacks first, and only after those complete are they written to the widget and
 * its WidgetInstance.
 */
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Interfaces;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Application;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using ServiceStack;
using ServiceStack.Velvobex;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.Widgets
{
    public partial class WidgetEditor<TWidget> : VelvobexComponentBase where TWidget : IWidget
    {
        [Inject]
        private JsonHttpClient Client { get; set; }
        [Inject]
        private IStringLocalizer<WidgetEditor<TWidget>> T { get; set; }
        
        [CascadingParameter]
        private ModalInstance ModalInstance { get; set; }

       

        [Parameter] public IWidget Widget { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public RenderFragment PreviewContent { get; set; }

        [Parameter]
        public WidgetInstance WidgetInstance { get; set; }
        [Parameter] public EventCallback<string> OnOperationChanged { get; set; }
        [Parameter] public EventCallback<string> OnTitleChanged { get; set; }

        /// <summary>
        /// Null until the first parameter set that happens while the modal is open.
        /// </summary>
        List<AutoQueryOperation> operations;
        private EditContext editContext;

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // Built once from the Widget present at initialization; later parameter sets do not
            // rebuild it.
            editContext = new EditContext(Widget!);
        }
        protected override async Task OnParametersSetAsync()
        {
            // A missing cascaded modal counts as closed through ?? true, so no operations are
            // fetched outside an open modal.
            if (ModalInstance?.IsClosed ?? true)
                return;

            await base.OnParametersSetAsync();
            operations = await QueryDataService.GetQueryOperations();
        }

        async Task SetOperation(string operation)
        {
            // The parent's handler is awaited before the widget changes, so it runs while the
            // widget still holds the old operation.
            await OnOperationChanged.InvokeAsync(operation);
            Widget.SetOperation(operation);
        }

        async Task SetTitle(string title)
        {
            // Same order as SetOperation: the parent is notified before WidgetInstance.Title is
            // updated.
            await OnTitleChanged.InvokeAsync(title);
            WidgetInstance.Title = title;
        }
    }
}
