/*
 * Renders one work order as a clickable card by building the render tree by hand. The card has a
 * header with the number, status, priority and category badges and a settings dropdown, a body
 * with the description and optional details, a row with the logged date and asset, and a footer
 * with the humanized due date and contact email. Clicking the card opens the model modal for the
 * work order's Id. Each dropdown item builds a command holding that Id and opens a modal through
 * ShowModal; AddEvent first loads the event types from the server. The hovering field is set by
 * mouse events and read on each render to style the title.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Commands;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Humanizer;

namespace Velvobex.Portal.Blazor.Components.WorkOrder;

[Authorize]
public class WorkOrderCardComponent : VelvobexComponentBase
{
    [Inject] private IStringLocalizer<WorkOrderCardComponent> T { get; set; }
    [Inject] private JsonHttpClient Client { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }
    [Inject] private NavigationManager NavigationManager { get; set; }
    /// <summary>
    /// When this is null, BuildRenderTree returns before emitting anything, so the component
    /// renders as empty output.
    /// </summary>
    [Parameter] public WorkOrderModel model { get; set; }

    /// <summary>
    /// Set only by the card's mouseover and mouseout callbacks. Nothing else resets it, so it keeps
    /// its last value until the next mouse event.
    /// </summary>
    bool hovering;

    /// <summary>
    /// The sequence numbers are fixed literals that rise in source order, which the renderer's
    /// diffing relies on. A new element needs a number that is not already in use, rather than a
    /// reused one.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // With no model there is no Id or text to show, so no card markup is produced at all.
        if (model == null)
            return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card");
        // Both callbacks use this component as the receiver, so the event is handled here and the
        // next render can restyle the title from the new hovering value.
        builder.AddAttribute(2, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => { hovering = true; }));
        builder.AddAttribute(3, "onmouseout", EventCallback.Factory.Create<MouseEventArgs>(this, () => { hovering = false; }));
        builder.AddAttribute(4, "style", "cursor:pointer;height:320px;");
        // The handler captures the current model, so a click opens the modal for whatever work
        // order the card showed when it last rendered.
        builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnShowTask(model)));

        // Header
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "card-header bg-white header-elements-sm-inline d-flex justify-content-between align-items-center");
        builder.OpenElement(8, "h6");
        // Hovering gives a blue, underlined title; otherwise the title is secondary-coloured with
        // an empty text-decoration value.
        builder.AddAttribute(9, "class", "card-title " + (hovering ? "text-blue-400" : "text-secondary"));
        builder.AddAttribute(10, "style", "transition: 0.3s; text-decoration: " + (hovering ? "underline" : ""));
        builder.AddContent(11, model.WorkOrderNo ?? "");
        builder.CloseElement();
        builder.AddMarkupContent(12, "\n            ");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "header-elements d-flex align-items-center");

        builder.OpenComponent<StatusBadge>(15);
        builder.AddAttribute(16, "class", "ml-1");
        // The badge colour comes from GetHtmlColor for the status value. The badge text is
        // ServiceStack's ToDescription of the enum, which uses its description where one is
        // defined.
        builder.AddAttribute(17, "Colour", GetHtmlColor<WorkOrderStatus>(model.Status));
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
            content.AddContent(19, ServiceStack.EnumExtensions.ToDescription(model.Status))));
        builder.CloseComponent();
        builder.AddMarkupContent(20, "\n                ");

        builder.OpenComponent<StatusBadge>(21);
        builder.AddAttribute(22, "class", "ml-1");
        builder.AddAttribute(23, "Colour", model.PriorityColour);
        builder.AddAttribute(24, "ChildContent", (RenderFragment)(content =>
            content.AddContent(25, model.Priority)));
        builder.CloseComponent();
        builder.AddMarkupContent(26, "\n                ");

        builder.OpenComponent<StatusBadge>(27);
        builder.AddAttribute(28, "class", "ml-1");
        builder.AddAttribute(29, "Colour", "primary");
        builder.AddAttribute(30, "ChildContent", (RenderFragment)(content =>
            content.AddContent(31, model.Category)));
        builder.CloseComponent();
        builder.AddMarkupContent(32, "\n                ");

        builder.OpenComponent<DropdownMenu>(33);
        builder.AddAttribute(34, "Icon", "cog");
        builder.AddAttribute(35, "DropdownDirection", "left");
        builder.AddAttribute(36, "Colour", "secondary");
        builder.AddAttribute(37, "Class", "ml-2");
        // The menu content is a RenderFragment lambda. Each item's OnClick closes over the same
        // model, so all three actions target this card's work order.
        builder.AddAttribute(38, "ChildContent", (RenderFragment)(menu =>
        {
            menu.OpenComponent<DropdownItem>(39);
            menu.AddAttribute(40, "Icon", "image");
            menu.AddAttribute(41, "IconColour", "primary");
            menu.AddAttribute(42, "OnClick", EventCallback.Factory.Create(this, () => AddPhoto(model)));
            menu.AddAttribute(43, "ChildContent", (RenderFragment)(item =>
                item.AddContent(44, (string)T["AttachPhotoButton|Attach Photo"])));
            menu.CloseComponent();
            menu.AddMarkupContent(45, "\n                    ");

            menu.OpenComponent<DropdownItem>(46);
            menu.AddAttribute(47, "Icon", "sticky-note");
            menu.AddAttribute(48, "IconColour", "primary");
            menu.AddAttribute(49, "OnClick", EventCallback.Factory.Create(this, () => AddNote(model)));
            menu.AddAttribute(50, "ChildContent", (RenderFragment)(item =>
                item.AddContent(51, (string)T["AttachNoteButton|Attach Note"])));
            menu.CloseComponent();
            menu.AddMarkupContent(52, "\n                    ");

            menu.OpenComponent<DropdownItem>(53);
            menu.AddAttribute(54, "Icon", "bell-plus");
            menu.AddAttribute(55, "IconColour", "primary");
            menu.AddAttribute(56, "OnClick", EventCallback.Factory.Create(this, () => AddEvent(model)));
            menu.AddAttribute(57, "ChildContent", (RenderFragment)(item =>
                item.AddContent(58, (string)T["AddEventButton|Add Event"])));
            menu.CloseComponent();
        }));
        builder.CloseComponent();

        // These two closes end the header-elements container and then the card-header div, in the
        // reverse order they were opened.
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(59, "\n        ");

        // Body
        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "card-body");
        builder.OpenElement(62, "h6");
        builder.OpenElement(63, "span");
        builder.AddAttribute(64, "class", "text-secondary text-truncate");
        builder.AddAttribute(65, "title", model.Description ?? "");
        // The WebKit line clamp cuts the visible description to four lines; the title attribute
        // keeps the complete text available as a hover tooltip.
        builder.AddAttribute(66, "style", "display:-webkit-box;-webkit-line-clamp:4;-webkit-box-orient: vertical;overflow: hidden;");
        builder.AddContent(67, model.Description ?? "");
        builder.CloseElement();
        builder.CloseElement();
        // Details that are null, empty or whitespace-only produce no paragraph at all, rather than
        // an empty one.
        if (!string.IsNullOrWhiteSpace(model.FullDetails))
        {
            builder.OpenElement(68, "p");
            builder.AddAttribute(69, "class", "text-truncate text-wrap");
            builder.AddAttribute(70, "style", "display:-webkit-box;-webkit-line-clamp:4;-webkit-box-orient: vertical;overflow: hidden;");
            builder.AddContent(71, model.FullDetails);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(72, "\n        ");

        // Date logged and asset
        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "d-flex flex-wrap mb-2");
        builder.AddAttribute(75, "style", "padding-left:1.25rem;");
        builder.OpenElement(76, "span");
        builder.AddAttribute(77, "class", "text-muted text-truncate");
        builder.AddMarkupContent(78, "\n                Date Logged:\n");
        // DateLogged is a nullable DateTimeOffset. When it is missing, only the label is shown.
        // Otherwise its DateTime part is formatted as day/month/year with 24-hour time, without
        // converting the offset to local time.
        if (model.DateLogged.HasValue)
        {
            builder.OpenElement(79, "span");
            builder.AddAttribute(80, "title", model.DateLogged.Value.DateTime.ToString("dd/MM/yyyy HH:mm"));
            builder.AddMarkupContent(81, "<i class=\"far fa-calendar-day me-1\"></i> ");
            builder.AddContent(82, model.DateLogged.Value.DateTime.ToString("dd/MM/yyyy HH:mm"));
            builder.CloseElement();
        }
        builder.CloseElement();
        // The asset block, showing the asset's Code, is emitted only when an asset is attached.
        if (model.Asset != null)
        {
            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "ml-3");
            builder.OpenElement(85, "span");
            builder.AddAttribute(86, "class", "text-primary");
            builder.AddMarkupContent(87, "<i class=\"far fa-box-open me-1\"></i> ");
            builder.AddContent(88, model.Asset.Code);
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(89, "\n        ");

        // Footer
        builder.OpenElement(90, "div");
        builder.AddAttribute(91, "class", "card-footer d-flex justify-content-between");
        builder.OpenElement(92, "span");
        builder.AddMarkupContent(93, "<i class=\"far fa-bell-on me-1\"></i>\n                Due: ");
        builder.OpenElement(94, "span");
        builder.AddAttribute(95, "class", "fw-semibold");
        // Humanizer turns the due date into relative text, such as "in 3 days" or "2 hours ago",
        // measured against the current time when the card renders.
        builder.AddContent(96, model.DueDate.Humanize());
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(97, "\n            ");
        builder.OpenElement(98, "div");
        builder.OpenElement(99, "span");
        builder.AddAttribute(100, "class", "text-muted");
        builder.AddMarkupContent(101, "<i class=\"far fa-user me-1\"></i> ");
        builder.AddContent(102, model.ContactEmail);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Closes the outer card div opened at the top, so the whole card is one element carrying
        // the click and hover handlers.
        builder.CloseElement();
    }

    /// <summary>
    /// Contains no await, so it runs synchronously. It only passes the Id through ShowModelModal,
    /// with the model type as the type argument.
    /// </summary>
    async Task OnShowTask(WorkOrderModel model)
    {
        ShowModelModal<WorkOrderModel>(model.Id);
    }

    /// <summary>
    /// The command carries only the work order's Id. It reaches the notes modal through an
    /// anonymous object under the name Model.
    /// </summary>
    async Task AddNote(WorkOrderModel Model)
    {
        var addNoteToWorkOrder = new AddNoteToWorkOrder { Id = Model.Id };

        await ShowModal<AddNotesModal<AddNoteToWorkOrder>>(
            new { Model = addNoteToWorkOrder },
            false,
            options: null
        );
    }
    /// <summary>
    /// Unlike AddNote, the command is passed under the name Request, so the two modals receive
    /// their commands under different parameter names.
    /// </summary>
    async Task AddPhoto(WorkOrderModel Model)
    {
        var addPhotoToWorkOrder = new AddPhotoToWorkOrder { Id = Model.Id };

        await ShowModal<AddPhotoModal<AddPhotoToWorkOrder>>
            (
                new { Request = addPhotoToWorkOrder },
                false,
                options: null
            );
    }

    /// <summary>
    /// The event types are fetched before the modal opens, so the server round trip happens on
    /// every click. The command sets ObjectId instead of Id.
    /// </summary>
    async Task AddEvent(WorkOrderModel Model)
    {
        var workOrderEventTypes = await GetWorkOrderEventTypes();

        var addEventToWorkOrder = new AddEventToWorkOrder
        {
            ObjectId = Model.Id
        };

        // ToList materializes the lazy OfType sequence once, so the modal gets a fixed list
        // instead of re-filtering on each enumeration.
        await ShowModal<AddEventModal>(
            new { Request = addEventToWorkOrder, EventsList = workOrderEventTypes.ToList() },
            false,
            options: null
        );
    }

    /// <summary>
    /// Queries the server for every work order event type and keeps only the results that implement
    /// IPickListEvent. Results of any other type are dropped silently, so none are reported.
    /// </summary>
    async Task<IEnumerable<IPickListEvent>> GetWorkOrderEventTypes()
    {
        var response = await Client.GetAsync<QueryList<WorkOrderEventTypeModel>>(new GetWorkOrderEventTypes());
        var workOrderEventModels = response.Results;

        return workOrderEventModels.OfType<IPickListEvent>();
    }
}
