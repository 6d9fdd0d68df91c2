/*
 * Renders the edit form for a document-type content item and saves it. The Item setter pulls the
 * typed document content out of the content model. BuildRenderTree passes the field fragment to
 * ContentForm.Render, together with a callback that keeps the form's WebServiceValidator. Each
 * parameter set fetches the external document list, which fills a select bound to the same
 * DocumentId as the plain text box. On save, the current name, URL, document ID and the role
 * widget's selected role IDs are posted as an update command, and then OnSaved is raised.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.ServiceModel.Domain.Content.Commands;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes;
using Velvobex.Portal.ServiceModel.Domain.ExternalDocument.Models;
using Velvobex.Portal.ServiceModel.Domain.ExternalDocument.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Objects;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Extensions;
using DocumentContentType = Velvobex.Portal.ServiceModel.Domain.Content.Models.ContentTypes.DocumentContent;

namespace Velvobex.Portal.Blazor.Pages.Content
{
    public class DocumentContent : ComponentBase
    {
        #region Fields

        [Inject]
        JsonHttpClient Client { get; set; }

        ContentModel _item;
        /// <summary>
        /// Null until the first GetExternalDocuments reply arrives, and while it is null the
        /// document select is left out of the form.
        /// </summary>
        QueryList<ExternalDocumentModel> _theExternalDocuments;
        /// <summary>
        /// Set by the callback passed to ContentForm.Render and used by HandleSaveChanges to run
        /// the save, so a render must have supplied it before a save.
        /// </summary>
        WebServiceValidator webServiceValidator;

        #endregion

        #region Private Properties

        /// <summary>
        /// Typed view of Item's content, replaced whenever Item is assigned. The inputs edit it in
        /// place and the save reads it back.
        /// </summary>
        DocumentContentType TheContent { get; set; }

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
                // A null Item leaves TheContent null too, and Fields then returns before reading
                // it.
                TheContent = _item?.GetContent<DocumentContentType>();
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
            // match frames between renders.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.AddMarkupContent(2, "<label>Name</label>\r\n        ");
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "type", "text");
            builder.AddAttribute(5, "class", "form-control");
            builder.AddAttribute(6, "value", BindConverter.FormatValue(Item.Name));
            // CreateBinder turns the change event's text into the property value and calls the
            // setter. SetUpdatesAttributeName ties this handler to the value attribute.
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
            builder.AddMarkupContent(20, "<label>Document ID</label>\r\n        ");
            builder.OpenElement(21, "input");
            builder.AddAttribute(22, "type", "text");
            builder.AddAttribute(23, "class", "form-control");
            builder.AddAttribute(24, "value", BindConverter.FormatValue(TheContent.DocumentId));
            // The int binder converts the typed text to an integer before assigning DocumentId,
            // and the select below writes the same property.
            builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => TheContent.DocumentId = value, TheContent.DocumentId));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "form-group form-group-feedback form-group-feedback-left");
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "form-group form-group-feedback form-group-feedback-left");
            if (_theExternalDocuments != null)
            {
                builder.OpenComponent<InputSelect2<int>>(30);
                builder.AddAttribute(31, "class", "form-control");
                builder.AddAttribute(32, "Value", TheContent.DocumentId);
                builder.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => TheContent.DocumentId = value));
                // ValueExpression names DocumentId as the bound field, so validation messages can
                // be matched to it, as the ValidationMessage below does with the same expression.
                builder.AddAttribute(34, "ValueExpression", (Expression<Func<int>>)(() => TheContent.DocumentId));
                builder.AddAttribute(35, "ChildContent", (RenderFragment)(optionsBuilder =>
                {
                    // The first option has an empty value and acts as a prompt. Each document then
                    // adds an option whose value is its Id and whose text is its Title, so Id 7
                    // with Title Handbook shows Handbook and selects 7.
                    optionsBuilder.AddMarkupContent(35, "<option value>Choose the document.</option>");
                    foreach (var document in _theExternalDocuments.Results)
                    {
                        optionsBuilder.OpenElement(36, "option");
                        optionsBuilder.AddAttribute(37, "value", document.Id);
                        optionsBuilder.AddContent(38, document.Title);
                        optionsBuilder.CloseElement();
                    }
                }));
                builder.CloseComponent();
            }
            builder.AddMarkupContent(39, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"far fa-document\"></i></div>");
            builder.CloseElement();
            builder.AddMarkupContent(40, "\r\n        ");
            builder.OpenComponent<ValidationMessage<int>>(41);
            builder.AddAttribute(42, "For", (Expression<Func<int>>)(() => TheContent.DocumentId));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<ContentRoleWidget>(43);
            builder.AddAttribute(44, "Content", Item);
            // Keeps the rendered ContentRoleWidget instance so that HandleSaveChanges can read the
            // roles picked in it.
            builder.AddComponentReferenceCapture(45, reference => RoleWidget = (ContentRoleWidget)reference);
            builder.CloseComponent();
            builder.AddMarkupContent(46, "\r\n    ");

            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "form-group");
            builder.OpenElement(49, "button");
            builder.AddAttribute(50, "type", "button");
            builder.AddAttribute(51, "class", "btn btn-primary");
            builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleSaveChanges));
            builder.AddContent(53, "Save Changes");
            builder.CloseElement();
            builder.CloseElement();
        }

        #endregion

        #region Private Logic

        /// <summary>
        /// Runs on every parameter set, so each new Item starts a fresh fetch. The form renders
        /// again once the await completes.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            _theExternalDocuments = await Client.GetAsync<QueryList<ExternalDocumentModel>>(new GetExternalDocuments());
        }

        async Task HandleSaveChanges()
        {
            // Values are read at click time from Item, TheContent and RoleWidget, and the whole
            // save runs inside the validator's ReportExceptionsAsync.
            await webServiceValidator.ReportExceptionsAsync(async () =>
            {
                var command = new UpdateDocumentContentCommand
                {
                    Id = Item.Id,
                    Name = Item.Name,
                    Url = TheContent.Url,
                    DocumentId = TheContent.DocumentId,
                    SelectedRoleIds = RoleWidget.SelectedRoles.GetIds().ToList()
                };
                await Client.PostAsync(command);
                // Reached only after PostAsync returns. If the post throws, OnSaved is not raised.
                OnSaved.InvokeAsync();
            });
        }

        #endregion
    }
}
