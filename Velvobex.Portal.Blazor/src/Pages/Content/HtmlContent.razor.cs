/*
 * Renders the edit form for an HTML-type content item and saves it. The Item setter extracts the
 * typed HTML content. BuildRenderTree passes the field fragment to ContentForm.Render, together
 * with a callback that keeps the form's WebServiceValidator. The name, URL and HTML inputs write
 * straight into Item and TheContent on change. The save posts those values with the role widget's
 * selected role IDs and then raises OnSaved.
 */
using Velvobex.Portal.ServiceModel.Domain.Content.Commands;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using System.Linq;
using System.Threading.Tasks;
using HtmlContentType = Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes.HtmlContent;

namespace Velvobex.Portal.Blazor.Pages.Content
{
    public class HtmlContent : ComponentBase
    {
        #region Fields

        [Inject]
        JsonHttpClient Client { get; set; }

        ContentModel _item;

        /// <summary>
        /// Supplied through the ContentForm.Render callback. HandleSaveChanges depends on a render
        /// having set it.
        /// </summary>
        WebServiceValidator webServiceValidator;

        #endregion

        #region Private Properties

        /// <summary>
        /// Replaced on each Item assignment. Edits land here and the save reads them.
        /// </summary>
        HtmlContentType TheContent { get; set; }

        ContentRoleWidget RoleWidget { get; set; }

        #endregion

        #region Public Properties

        [Parameter]
        public EventCallback OnSaved { get; set; }

        [Parameter]
        public ContentModel Item
        { 
            get => _item;
            set
            {
                _item = value;
                // A null Item yields a null TheContent, which Fields never reads because it
                // returns early.
                TheContent = _item?.GetContent<HtmlContentType>();
            }
        }

        #endregion

        #region Rendering

        /// <summary>
        /// ContentForm.Render builds the outer form, Fields supplies the inner fields, and the
        /// lambda stores the validator the form hands back.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder) =>
            ContentForm.Render(builder, Item, validator => webServiceValidator = validator, Fields);

        private void Fields(RenderTreeBuilder builder)
        {
            // With no item the form body stays empty, and this guard keeps the reads below off a
            // null Item.
            if (Item == null)
                return;

            // Sequence numbers are constants tied to each call site so that Blazor's diff can
            // match frames across renders.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.AddMarkupContent(2, "<label>Name</label>\r\n        ");
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "text");
            builder.AddAttribute(5, "class", "form-control");
            builder.AddAttribute(6, "value", BindConverter.FormatValue(Item.Name));
            // CreateBinder passes the change event's text to the setter lambda.
            // SetUpdatesAttributeName ties the handler to the value attribute, so the diff treats
            // that attribute as kept in sync by the browser.
            builder.AddAttribute(7, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => Item.Name = value, Item.Name));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(8, "\r\n    ");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "form-group");
            builder.AddMarkupContent(11, "<label>URL</label>\r\n        ");
            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "type", "text");
            builder.AddAttribute(14, "class", "form-control");
            builder.AddAttribute(15, "value", BindConverter.FormatValue(TheContent.Url));
            builder.AddAttribute(16, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => TheContent.Url = value, TheContent.Url));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(17, "\r\n    ");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "form-group");
            builder.AddMarkupContent(20, "<label>HTML</label>\r\n        ");
            builder.OpenElement(21, "textarea");
            builder.AddAttribute(22, "class", "form-control");
            builder.AddAttribute(23, "style", "height:600px");
            builder.AddAttribute(24, "value", BindConverter.FormatValue(TheContent.Html));
            // The textarea binds the same way as the inputs: the change event's text replaces
            // TheContent.Html.
            builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => TheContent.Html = value, TheContent.Html));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(26, "\r\n    ");

            builder.OpenComponent<ContentRoleWidget>(27);
            builder.AddAttribute(28, "Content", Item);
            // Captures the rendered role widget so that its SelectedRoles can be read on save.
            builder.AddComponentReferenceCapture(29, reference => RoleWidget = (ContentRoleWidget)reference);
            builder.CloseComponent();
            builder.AddMarkupContent(30, "\r\n    ");

            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "class", "form-group");
            builder.OpenElement(33, "button");
            builder.AddAttribute(34, "type", "button");
            builder.AddAttribute(35, "class", "btn btn-primary");
            builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSaveChanges));
            builder.AddContent(37, "Save Changes");
            builder.CloseElement();
            builder.CloseElement();
        }

        #endregion

        #region Private Logic

        async Task HandleSaveChanges()
        {
            // Values are read at click time, so the command carries whatever the inputs last wrote
            // into Item and TheContent, plus the IDs of the selected roles.
            await webServiceValidator.ReportExceptionsAsync(async () =>
            {
                var command = new UpdateHtmlContentCommand
                {
                    Id = Item.Id,
                    Name = Item.Name,
                    Url = TheContent.Url,
                    Html = TheContent.Html,
                    SelectedRoleIds = RoleWidget.SelectedRoles.GetIds().ToList()
                };
                await Client.PostAsync(command);
                // Reached only when PostAsync completes without throwing.
                OnSaved.InvokeAsync();
            });
        }

        #endregion
    }
}
