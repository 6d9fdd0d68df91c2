/*
 * Wraps page content in nested cascading values so descendants can take the root component
 * service, the query data service and the modal service as cascading parameters. It also places
 * the shared RootComponent and Modal hosts into the tree. RootComponent sits inside only the
 * outermost cascade, as a sibling of the inner ones, so it receives IRootComponentService but not
 * the other two. Modal and ChildContent sit at the innermost level and receive all three.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Components.RootComponent.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;

namespace Velvobex.Portal.Blazor.Shared.Components.Modal
{
    public class CascadingServices : ComponentBase
    {
        [Parameter]
        public bool? DisableBackgroundCancel { get; set; }
        [Parameter]
        public RenderFragment? ChildContent { get; set; }
        /// <summary>
        /// Size, ContentScrollable and DisableBackgroundCancel are nullable and are handed to Modal
        /// as they are, so unset values reach Modal as null.
        /// </summary>
        [Parameter]
        public ModalSize? Size { get; set; } = null;
        [Parameter]
        public bool? ContentScrollable { get; set; }
        [Inject]
        IRootComponentService RootComponentService { get; set; }
        [Inject]
        IQueryDataService QueryDataService { get; set; }

        [Inject]
        IModalService ModalService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<IRootComponentService>>(0);
            builder.AddAttribute(1, "Value", this.RootComponentService);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(builder2 =>
            {
                builder2.OpenComponent<RootComponent.RootComponent>(3);
                builder2.CloseComponent();
                builder2.AddMarkupContent(4, "\r\n\r\n    ");
                builder2.OpenComponent<CascadingValue<IQueryDataService>>(5);
                builder2.AddAttribute(6, "Value", this.QueryDataService);
                builder2.AddAttribute(7, "ChildContent", (RenderFragment)(builder3 =>
                {
                    builder3.OpenComponent<CascadingValue<IModalService>>(8);
                    builder3.AddAttribute(9, "Value", this.ModalService);
                    builder3.AddAttribute(10, "ChildContent", (RenderFragment)(builder4 =>
                    {
                        // Modal is rendered before ChildContent in the same fragment, so it comes
                        // ahead of the page content in the markup.
                        builder4.OpenComponent<Modal>(11);
                        builder4.AddAttribute(12, "Size", this.Size);
                        builder4.AddAttribute(13, "ContentScrollable", this.ContentScrollable);
                        builder4.AddAttribute(14, "DisableBackgroundCancel", this.DisableBackgroundCancel);
                        builder4.CloseComponent();
                        builder4.AddMarkupContent(15, "\r\n                    ");
                        builder4.AddContent(16, this.ChildContent);
                    }));
                    builder3.CloseComponent();
                }));
                builder2.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
