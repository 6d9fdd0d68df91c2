/*
 * A small modal that fills in an ICreateEvent request, with an event type picker over EventsList
 * and a notes textarea inside an EditForm. The EditForm's EditContext is built from Request on the
 * first parameter set and shared with the ModalInstance. Save clears server errors, then either
 * closes with the request itself when ReturnResult is set, or copies the chosen type's name into
 * the request, posts it through Client and closes with true. A WebServiceException instead shows
 * its errors in the form and leaves the modal open. The selected type is recomputed on each form
 * render, so Save uses whatever the last render picked.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel;
using Velvobex.Portal.ServiceModel.Objects;
using Microsoft.Extensions.Localization;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Shared.Components.Modals
{
    [Administration.Modal("Add Event", Components.Modal.ModalSize.Small)]
    public class AddEventModal : VelvobexComponentBase
    {
        /// <summary>
        /// Cascaded from the modal host. It receives the EditContext and is used for every close.
        /// </summary>
        [CascadingParameter] private ModalInstance ModalInstance { get; set; }
        [Parameter] public List<IPickListEvent> EventsList { get; set; }
        [Parameter] public ICreateEvent Request { get; set; }
        /// <summary>
        /// When true, nothing is posted and the caller gets Request back as the modal result.
        /// </summary>
        [Parameter] public bool ReturnResult { get; set; } = false;

        private EditContext editContext;
        /// <summary>
        /// Captured from the rendered WebServiceValidator, so it is set only once the form has
        /// rendered.
        /// </summary>
        private WebServiceValidator webServiceValidator;
        
        [Inject] private IStringLocalizer<AddEventModal> T { get; set; }
        /// <summary>
        /// Set while building the form and read on Save for the event name.
        /// </summary>
        private IPickListEvent selectedEventType;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ModalComponent>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header => { }));
            builder.AddAttribute(2, "Body", (RenderFragment)(body =>
            {
                body.OpenComponent<Block>(3);
                body.AddAttribute(4, "ShowOnLoad", false);
                body.AddComponentReferenceCapture(5, value => this.Block = (Block)value);
                body.CloseComponent();

                // Without a Request no form is rendered, so neither validator exists and no fields
                // are shown.
                if (Request != null)
                {
                    body.OpenComponent<EditForm>(6);
                    body.AddAttribute(7, "EditContext", editContext);
                    // The EditContext argument is ignored; BuildEventForm is used directly as the
                    // form's content through method-group conversion.
                    body.AddAttribute(8, "ChildContent", (RenderFragment<EditContext>)(context => BuildEventForm));
                    body.CloseComponent();
                }
            }));
            // Footer sequence numbers continue from 49, after the range used by the body and
            // BuildEventForm.
            builder.AddAttribute(49, "Footer", (RenderFragment)(footer =>
            {
                footer.OpenElement(50, "button");
                footer.AddAttribute(51, "type", "button");
                footer.AddAttribute(52, "class", "btn btn-success text-center");
                // This button is outside the EditForm and is not a submit button, so it calls
                // OnValidSubmit directly rather than through EditForm submission.
                footer.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnValidSubmit));
                footer.AddContent(54, T["SaveOption|Save"].Value);
                footer.CloseElement();
                footer.AddMarkupContent(55, "\r\n        ");
                footer.OpenElement(56, "button");
                footer.AddAttribute(57, "type", "button");
                footer.AddAttribute(58, "class", "btn btn-danger text-center");
                // Dismisses through CloseAsync, unlike Save, which uses ForceCloseAsync with a
                // result.
                footer.AddAttribute(59, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ModalInstance.CloseAsync()));
                footer.AddContent(60, T["CloseOption|Close"].Value);
                footer.CloseElement();
            }));
            builder.CloseComponent();
        }

        private void BuildEventForm(RenderTreeBuilder form)
        {
            form.OpenComponent<DataAnnotationsValidator>(9);
            form.CloseComponent();
            form.AddMarkupContent(10, "\r\n                ");
            form.OpenComponent<WebServiceValidator>(11);
            form.AddComponentReferenceCapture(12, value => webServiceValidator = (WebServiceValidator)value);
            form.CloseComponent();
            form.AddMarkupContent(13, "\r\n                ");
            form.OpenComponent<ValidationSummary>(14);
            form.CloseComponent();
            form.AddMarkupContent(15, "\r\n                ");

            form.OpenElement(16, "div");
            form.AddAttribute(17, "class", "row");
            form.OpenElement(18, "div");
            form.AddAttribute(19, "class", "col-md-12");
            if (EventsList != null)
            {
                // Picks the list entry whose Id matches Request.EventId. If none matches, a local
                // placeholder showing the localized "Select Event..." text is used instead, so the
                // picker always has a selected item.
                selectedEventType = EventsList.FirstOrDefault(c => c.Id == Request.EventId)
                    ?? new DefaultPickListEvent { Id = Guid.Empty.ToString(), Name = T["SelectType|Select Event..."].Value };

                form.OpenComponent<DynamicSelect<IPickListEvent>>(20);
                form.AddAttribute(21, "FieldName", "eventTypeId");
                form.AddAttribute(22, "SelectedItem", selectedEventType);
                form.AddAttribute(23, "Items", EventsList);
                // Selecting writes only the Id into Request. The matching name is copied into
                // Request.Event on Save, from selectedEventType.
                form.AddAttribute(24, "OnSelectedItemChanged", EventCallback.Factory.Create<IPickListEvent>(this, item => Request.EventId = item.Id));
                form.AddAttribute(25, "Item", (RenderFragment<IPickListEvent>)(item => itemBuilder => itemBuilder.AddContent(26, item.Name)));
                form.CloseComponent();
            }
            form.OpenComponent<ValidationMessage<string>>(27);
            // Ties the validation message to Request.EventId, so errors for that field appear
            // under the picker.
            form.AddAttribute(28, "For", (Expression<Func<string>>)(() => Request.EventId));
            form.CloseComponent();
            form.CloseElement();
            form.CloseElement();

            form.AddMarkupContent(29, "                                \r\n                <hr>\r\n                ");

            form.OpenElement(30, "div");
            form.AddAttribute(31, "class", "row");
            form.OpenElement(32, "div");
            form.AddAttribute(33, "class", "col-md-12");
            form.OpenElement(34, "label");
            form.AddAttribute(35, "for", "inputTextArea");
            form.AddContent(36, T["NotesLabel|Notes"].Value);
            form.AddContent(37, ":");
            form.CloseElement();
            form.AddMarkupContent(38, "\r\n                        ");
            form.OpenComponent<InputTextArea>(39);
            form.AddAttribute(40, "id", "inputTextArea");
            form.AddAttribute(41, "class", "form-control");
            form.AddAttribute(42, "style", "height:300px;");
            // Value, ValueChanged and ValueExpression together make a manual two-way binding.
            // InputBase needs ValueExpression to identify the field in the EditContext.
            form.AddAttribute(43, "Value", Request.Notes);
            form.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Request.Notes = value));
            form.AddAttribute(45, "ValueExpression", (Expression<Func<string>>)(() => Request.Notes));
            form.CloseComponent();
            form.AddMarkupContent(46, "\r\n                        ");
            form.OpenComponent<ValidationMessage<string>>(47);
            form.AddAttribute(48, "For", (Expression<Func<string>>)(() => Request.Notes));
            form.CloseComponent();
            form.CloseElement();
            form.CloseElement();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // The EditContext is created only while isFirstRender is set, so later parameter
            // updates keep the same context and its messages.
            if (isFirstRender)
            {
                editContext = new EditContext(Request);
                ModalInstance.SetEditContext(editContext);
            }
        }

        private async Task OnValidSubmit()
        {
            // Clear client and server errors
            webServiceValidator.ClearErrors();

            try
            {
                if (ReturnResult)
                {
                    // This path returns before Request.Event is set, so the caller gets the
                    // request with EventId but without the type name.
                    await ModalInstance.ForceCloseAsync(ModalResult.Ok(Request));
                    return;
                }
                
                // If the placeholder is still selected, this copies its prompt text as the event
                // name.
                Request.Event = selectedEventType.Name;
                await Client.PostAsync(Request);
                await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
            }
            catch (WebServiceException ex)
            {
                // Only WebServiceException is caught. Its errors go into the form and the modal
                // stays open; other exceptions propagate.
                webServiceValidator.DisplayErrors(ex);
            }
        }
        
        /// <summary>
        /// Used only as the placeholder pick when no list entry matches Request.EventId.
        /// </summary>
        class DefaultPickListEvent : IPickListEvent
        {
            public string Id { get; set; }
            public string Name { get; set; }
        }
    }
}
