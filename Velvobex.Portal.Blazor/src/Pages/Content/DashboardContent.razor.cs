/*
 * Blazor form component for editing a dashboard content item's name, URL, linked dashboard
 * resource and roles, then saving them with one update command. When the Item parameter is
 * assigned, its typed dashboard payload is pulled into TheContent, which the URL and dashboard
 * fields read and write directly. OnInitializedAsync loads the list of dashboard resources shown
 * as select options. Rendering goes through ContentForm.Render, which receives the Fields callback
 * and hands back the validator that the save handler uses. Saving depends on state captured during
 * rendering, namely the validator and the role widget reference, so it can only work after the
 * form has rendered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Humanizer;
using Velvobex.Portal.ServiceModel.Domain.Content.Commands;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes;
using Velvobex.Portal.ServiceModel.Domain.Content.Queries;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Domain.Resources.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.Blazor.Shared.Extensions;

namespace Velvobex.Portal.Blazor.Pages.Content
{
    public class DashboardContent : ComponentBase
    {
        [Inject]
        private JsonHttpClient Client { get; set; }

        ContentModel _item;

        WebServiceValidator webServiceValidator;

        [Parameter]
        public ContentModel Item
        {
            get => _item;
            // TheContent is re-derived on every assignment, so the fields below always edit the
            // payload of the Item currently passed in.
            set
            {
                _item = value;
                TheContent = _item.GetContent<Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes.DashboardContent>();
            }
        }

        Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes.DashboardContent TheContent { get; set; }
        [Parameter]
        public EventCallback OnSaved { get; set; }

        List<ResourceModel> Dashboards { get; set; }
        private ContentRoleWidget RoleWidget { get; set; }

        /// <summary>
        /// The lambda stores the validator supplied by ContentForm.Render, which HandleSaveChanges
        /// later uses to report errors.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder) =>
            ContentForm.Render(builder, Item, validator => webServiceValidator = validator, Fields);

        private void Fields(RenderTreeBuilder builder)
        {
            // TheContent is only set through the Item setter, so returning here also keeps the URL
            // and dashboard fields from reading it before it exists.
            if (Item == null)
                return;

            // Name
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.AddMarkupContent(2, "<label>Name</label>");
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "text");
            builder.AddAttribute(5, "class", "form-control");
            builder.AddAttribute(6, "value", BindConverter.FormatValue(Item.Name));
            builder.AddAttribute(7, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Item.Name = value, Item.Name));
            // Marks value as the attribute the onchange binder updates, so the renderer treats the
            // user's typed text as current when diffing.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            // URL
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "form-group");
            builder.AddMarkupContent(11, "<label>URL</label>");
            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "type", "text");
            builder.AddAttribute(14, "class", "form-control");
            builder.AddAttribute(15, "value", BindConverter.FormatValue(TheContent.Url));
            // Edits go into the typed payload object, not into Item, and reach the server only
            // through the command built in HandleSaveChanges.
            builder.AddAttribute(16, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => TheContent.Url = value, TheContent.Url));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            // Dashboard selection
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "form-group");
            builder.AddMarkupContent(20, "<label>Dashboard ID</label>");
            builder.OpenElement(21, "select");
            builder.AddAttribute(22, "class", "form-control");
            // The Guid binder formats ReportId as the selected value and parses the chosen option
            // back into a Guid on change.
            builder.AddAttribute(23, "value", BindConverter.FormatValue<Guid>(TheContent.ReportId));
            builder.AddAttribute(24, "onchange", EventCallback.Factory.CreateBinder<Guid>(this, value => TheContent.ReportId = value, TheContent.ReportId));
            builder.SetUpdatesAttributeName("value");
            // Dashboards stays null until OnInitializedAsync finishes, so the first render shows
            // an empty select.
            if (Dashboards != null)
            {
                foreach (var dashboard in Dashboards)
                {
                    builder.OpenElement(25, "option");
                    // Option values are the resource Ids, which the Guid binder parses when the
                    // user changes the selection.
                    builder.AddAttribute(26, "value", dashboard.Id);
                    builder.AddContent(27, dashboard.Name);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            // Roles
            builder.OpenComponent<ContentRoleWidget>(29);
            builder.AddAttribute(30, "Content", Item);
            // The captured widget is read at save time to collect the selected role Ids.
            builder.AddComponentReferenceCapture(31, widget => RoleWidget = (ContentRoleWidget)widget);
            builder.CloseComponent();

            // Save
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "form-group");
            builder.OpenElement(35, "button");
            builder.AddAttribute(36, "type", "button");
            builder.AddAttribute(37, "class", "btn btn-primary");
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSaveChanges));
            builder.AddContent(39, "Save Changes");
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // Only the Results list of the query response is kept as the dashboard options.
            Dashboards = (await Client.GetAsync<QueryList<ResourceModel>>(new GetDashboardResources(), null)).Results;
        }

        async Task HandleSaveChanges()
        {
            // Any exception thrown inside the delegate is passed to the validator for reporting,
            // so OnSaved is not reached when the post fails.
            await webServiceValidator.ReportExceptionsAsync(async () =>
            {
                // The chosen dashboard's Id, held in ReportId, is sent to the server as
                // ResourceId.
                await Client.PostAsync(new UpdateDashboardContentCommand()
                {
                    Id = Item.Id,
                    Name = Item.Name,
                    Url = TheContent.Url,
                    ResourceId = TheContent.ReportId,
                    SelectedRoleIds = RoleWidget.SelectedRoles.GetIds().ToList()
                });

                // Runs only after PostAsync completes, so the parent is notified only of saves
                // that went through.
                OnSaved.InvokeAsync();
            });

        }
    }
}
