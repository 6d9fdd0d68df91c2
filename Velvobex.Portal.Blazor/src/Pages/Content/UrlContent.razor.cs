/*
 * Edit form for a URL content item. Setting Item extracts its UrlContentModel into TheContent, and
 * ContentForm.Render draws the outer form, hands back the WebServiceValidator and calls Fields for
 * the inputs. Name edits go into Item, URL edits into TheContent, and roles come from the captured
 * ContentRoleWidget. HandleSaveChanges combines all three into an UpdateUrlContentCommand and
 * raises OnSaved once the post returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Objects;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Domain.Content.Commands;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes;
using Velvobex.Portal.ServiceModel.Domain.Content.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using UrlContentModel = Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes.UrlContent;

namespace Velvobex.Portal.Blazor.Pages.Content;

public class UrlContent : ComponentBase
{
    [Inject] IJSRuntime js { get; set; }
    [Parameter] public EventCallback OnSaved { get; set; }
    [Inject] private JsonHttpClient Client { get; set; }

    private UrlContentModel TheContent { get; set; }
    private IEnumerable<string> Names { get; set; }
    
    /// <summary>
    /// Assigned by the callback given to ContentForm.Render, and must be set before
    /// HandleSaveChanges runs.
    /// </summary>
    private WebServiceValidator webServiceValidator;
    /// <summary>
    /// Filled by the reference capture in Fields after the widget first renders, and null before
    /// then.
    /// </summary>
    private ContentRoleWidget RoleWidget { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) =>
        ContentForm.Render(__builder, Item, validator => webServiceValidator = validator, Fields);

    private void Fields(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // No fields are drawn until Item is set, because the URL input reads TheContent, which is
        // derived from Item.
        if (Item is null)
        {
            return;
        }

        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "form-group");
        __builder.AddMarkupContent(2, "<label>Name</label>\r\n        ");
        __builder.OpenElement(3, "input");
        __builder.AddAttribute(4, "type", "text");
        __builder.AddAttribute(5, "class", "form-control");
        // Manual two-way binding: the value is formatted for display, the change handler writes it
        // back, and SetUpdatesAttributeName marks value as updated by the browser. Writes happen
        // on change, not on every keystroke.
        __builder.AddAttribute(6, "value", BindConverter.FormatValue(Item.Name));
        __builder.AddAttribute(7, "onchange",
            EventCallback.Factory.CreateBinder(this, __value => Item.Name = __value, Item.Name));
        __builder.SetUpdatesAttributeName("value");
        __builder.CloseElement();
        __builder.CloseElement();

        __builder.AddMarkupContent(8, "\r\n    ");
        __builder.OpenElement(9, "div");
        __builder.AddAttribute(10, "class", "form-group");
        __builder.AddMarkupContent(11, "<label>URL</label>\r\n        ");
        __builder.OpenElement(12, "input");
        __builder.AddAttribute(13, "type", "text");
        __builder.AddAttribute(14, "class", "form-control");
        // Bound to TheContent rather than Item, so the URL reaches the server only through the
        // save command.
        __builder.AddAttribute(15, "value", BindConverter.FormatValue(TheContent.Url));
        __builder.AddAttribute(16, "onchange",
            EventCallback.Factory.CreateBinder(this, __value => TheContent.Url = __value, TheContent.Url));
        __builder.SetUpdatesAttributeName("value");
        __builder.CloseElement();
        __builder.CloseElement();

        __builder.AddMarkupContent(17, "\r\n    ");
        __builder.OpenComponent<ContentRoleWidget>(18);
        __builder.AddAttribute(19, "Content", Item);
        // Assigns the widget instance after render, which gives HandleSaveChanges access to
        // SelectedRoles.
        __builder.AddComponentReferenceCapture(20, __value => RoleWidget = (ContentRoleWidget)__value);
        __builder.CloseComponent();

        __builder.AddMarkupContent(21, "\r\n    ");
        __builder.OpenElement(22, "div");
        __builder.AddAttribute(23, "class", "form-group");
        __builder.OpenElement(24, "button");
        __builder.AddAttribute(25, "type", "button");
        __builder.AddAttribute(26, "class", "btn btn-primary");
        __builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSaveChanges));
        __builder.AddContent(28, "Save Changes");
        __builder.CloseElement();
        __builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        js.LogConsole(() => "Hello, world.");
        var types = new List<string>();
        // Walks the BaseType chain until it reaches null; for this class it yields the full names
        // of UrlContent, ComponentBase and Object.
        var type = GetType();
        while (type is not null)
        {
            types.Add(type.FullName);
            type = type.BaseType;
        }

        Names = types;
    }

    private ContentModel _item;
    [Parameter]
    public ContentModel Item
    {
        get => _item;
        // TheContent is rebuilt on every set, so unsaved URL edits are dropped when a new Item
        // arrives.
        set
        {
            _item = value;
            TheContent = _item.GetContent<UrlContentModel>();
        }
    }

    private async Task HandleSaveChanges()
    {
        // The post is wrapped in ReportExceptionsAsync, and an exception from it skips OnSaved.
        await webServiceValidator.ReportExceptionsAsync(async () =>
        {
            await Client.PostAsync(new UpdateUrlContentCommand
            {
                Id = Item.Id,
                Name = Item.Name,
                Url = TheContent.Url,
                SelectedRoleIds = RoleWidget.SelectedRoles.GetIds().ToList()
            });
            
            OnSaved.InvokeAsync();
        });
    }
}
