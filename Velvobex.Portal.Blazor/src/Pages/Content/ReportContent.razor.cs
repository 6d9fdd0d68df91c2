/*
 * Edits a report content item in a Blazor form: name, URL, a report chosen from a list, and role
 * assignments, then posts an update command when the user saves. On initialization it loads the
 * report resources that fill the select. The Item parameter setter pulls out the report-specific
 * content, so fields bind either to the generic item or to that typed content. ContentForm.Render
 * draws the form around the Fields callback and passes in a validator, which is kept for the save
 * handler. Saving needs a rendered form, so that the validator and the role widget reference have
 * both been captured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Domain.Content.Commands;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes;
using Velvobex.Portal.ServiceModel.Domain.Resources.Models;
using Velvobex.Portal.ServiceModel.Domain.Resources.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using ReportContentType = Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes.ReportContent;

namespace Velvobex.Portal.Blazor.Pages.Content
{
    public class ReportContent : ComponentBase
    {
        [Inject] private JsonHttpClient Client { get; set; }
        /// <summary>
        /// Holds the URL and report ID being edited, and is replaced whenever Item is assigned.
        /// </summary>
        private ReportContentType TheContent { get; set; }
        private List<ResourceModel> Reports { get; set; }
        private ContentRoleWidget RoleWidget { get; set; }
        [Parameter] public EventCallback OnSaved { get; set; }
        private ContentModel _item;
        private WebServiceValidator webServiceValidator;
        [Parameter] public ContentModel Item
        {
            get => _item;
            set
            {
                // Each assignment re-reads the typed content from the new item, so TheContent
                // always belongs to the current Item.
                _item = value;
                TheContent = _item.GetContent<ReportContentType>();
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder) =>
            ContentForm.Render(builder, Item, validator => webServiceValidator = validator, Fields);

        private void Fields(RenderTreeBuilder builder)
        {
            // Without an item there is nothing to bind, so no fields are emitted.
            if (Item == null)
                return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.AddMarkupContent(2, "<label>Name</label>");
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "text");
            builder.AddAttribute(5, "class", "form-control");
            builder.AddAttribute(6, "value", BindConverter.FormatValue(Item.Name));
            // The binder writes the changed text straight into Item.Name, and
            // SetUpdatesAttributeName marks "value" as the attribute this binding keeps current,
            // as generated @bind code does.
            builder.AddAttribute(7, "onchange", EventCallback.Factory.CreateBinder(this, value => Item.Name = value, Item.Name));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "form-group");
            builder.AddMarkupContent(10, "<label>URL</label>");
            builder.OpenElement(11, "input");
            builder.AddAttribute(12, "type", "text");
            builder.AddAttribute(13, "class", "form-control");
            builder.AddAttribute(14, "value", BindConverter.FormatValue(TheContent.Url));
            // URL edits go into TheContent, not Item, and are only sent to the server on save.
            builder.AddAttribute(15, "onchange", EventCallback.Factory.CreateBinder(this, value => TheContent.Url = value, TheContent.Url));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "form-group");
            builder.AddMarkupContent(18, "<label>Report ID</label>");
            builder.OpenElement(19, "select");
            builder.AddAttribute(20, "class", "form-control");
            builder.AddAttribute(21, "value", BindConverter.FormatValue(TheContent.ReportId));
            builder.AddAttribute(22, "onchange", EventCallback.Factory.CreateBinder(this, value => TheContent.ReportId = value, TheContent.ReportId));
            builder.SetUpdatesAttributeName("value");
            // Reports stays null until OnInitializedAsync finishes, so the first render shows an
            // empty select and the options appear on the next render.
            if (Reports != null)
            {
                foreach (var report in Reports)
                {
                    // Every loop iteration reuses sequence numbers 23–25, because they mark a
                    // fixed position in the source and the diff matches elements by that position.
                    builder.OpenElement(23, "option");
                    builder.AddAttribute(24, "value", report.Id);
                    builder.AddContent(25, report.Name);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<ContentRoleWidget>(26);
            builder.AddAttribute(27, "Content", Item);
            // The captured widget is read by HandleSaveChanges to get the selected roles.
            builder.AddComponentReferenceCapture(28, widget => RoleWidget = (ContentRoleWidget)widget);
            builder.CloseComponent();

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "form-group");
            builder.OpenElement(31, "button");
            builder.AddAttribute(32, "type", "button");
            builder.AddAttribute(33, "class", "btn btn-primary");
            builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSaveChanges));
            builder.AddContent(35, "Save Changes");
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // The fetched reports are kept so the select can list them by Id and Name.
            var response = await Client.GetAsync<QueryList<ResourceModel>>(new GetReportResources());
            Reports = response.Results;
        }

        private async Task HandleSaveChanges()
        {
            // Errors thrown while saving go to the validator supplied by ContentForm rather than
            // escaping the click handler.
            await webServiceValidator.ReportExceptionsAsync(async () =>
            {
                // The command mixes fields from Item and TheContent, and the selected report ID is
                // sent as ResourceId.
                await Client.PostAsync(new UpdateReportContentCommand
                {
                    Id = Item.Id,
                    Name = Item.Name,
                    Url = TheContent.Url,
                    ResourceId = TheContent.ReportId,
                    SelectedRoleIds = RoleWidget.SelectedRoles.GetIds().ToList()
                });

                // Reached only when PostAsync did not throw, so the parent is notified only after
                // a successful update.
                OnSaved.InvokeAsync();
            });
        }
    }
}
