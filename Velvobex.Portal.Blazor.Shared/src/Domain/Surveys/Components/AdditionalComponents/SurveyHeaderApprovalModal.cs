/*
 * Renders a modal dialog in which a user approves or rejects a survey and may enter a comment. The
 * markup is built by hand in BuildRenderTree, with header, body and footer fragments passed to
 * ModalComponent. IsApproval picks the action label and button colour once, in
 * OnParametersSetAsync. The comment text is bound two-way to a text area. Saving closes the
 * cascaded modal instance with an Ok result that carries that comment, while Cancel defers to the
 * instance's own cancel.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using System.Threading.Tasks;

using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components;
using BlockComponent = Velvobex.Portal.Blazor.Shared.Components.Block;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.AdditionalComponents;

[Authorize]
[Modal("SurveyHeaderApproval", ModalSize.Default, RequireAuthentication = true)]
public class SurveyHeaderApprovalModal : VelvobexComponentBase
{
    /// <summary>
    /// Bound two-way to the text area and returned as the Ok payload; it stays null if the user
    /// never types.
    /// </summary>
    private string _comment;
    /// <summary>
    /// Set in OnParametersSetAsync and shown in the header title and on the submit button.
    /// </summary>
    private string _actionName;
    private string _actionColour;

    /// <summary>
    /// Supplied by the hosting modal; the footer dereferences it while rendering, so the component
    /// assumes it is present.
    /// </summary>
    [CascadingParameter] private ModalInstance ModalInstance { get; set; }
    [Parameter] public bool IsApproval { get; set; }
    [Parameter] public string SurveyNumber { get; set; }

    /// <summary>
    /// The sequence numbers are fixed literals so the renderer can diff frames between renders;
    /// they must stay unique and in order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ModalComponent>(0);
        builder.AddAttribute(1, "Header", (RenderFragment)(header =>
        {
            header.OpenElement(2, "h5");
            header.AddAttribute(3, "class", "modal-title");
            header.AddContent(4, _actionName + " " + SurveyNumber);
            header.CloseElement();
        }));
        builder.AddAttribute(5, "Body", (RenderFragment)(body =>
        {
            body.OpenComponent<BlockComponent>(6);
            body.AddAttribute(7, "ShowOnLoad", false);
            // Stores the rendered block in the inherited Block property so other code can reach it
            // after render.
            body.AddComponentReferenceCapture(8, reference => Block = (BlockComponent)reference);
            body.CloseComponent();
            body.AddMarkupContent(9, "\r\n        ");
            body.OpenComponent<EditForm>(10);
            // EditForm needs a Model or an EditContext, so the component itself serves as the
            // model.
            body.AddAttribute(11, "Model", (object)this);
            body.AddAttribute(12, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenElement(13, "div");
                form.AddAttribute(14, "class", "row");
                form.OpenElement(15, "div");
                form.AddAttribute(16, "class", "col-md-12");
                form.OpenElement(17, "div");
                form.AddAttribute(18, "class", "form-group");
                form.OpenElement(19, "label");
                form.AddContent(20, (string)T["CommentLabel|Comment"]);
                form.AddContent(21, ":");
                form.CloseElement();
                form.AddMarkupContent(22, "\r\n                        ");
                form.OpenComponent<InputTextArea>(23);
                form.AddAttribute(24, "rows", "5");
                form.AddAttribute(25, "cols", "5");
                form.AddAttribute(26, "class", "form-control");
                form.AddAttribute(27, "Value", _comment);
                // Writes typed text back to _comment; the text area reads its value from there on
                // the next render.
                form.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _comment = value; }));
                // InputTextArea requires ValueExpression to identify the bound field and fails
                // without it.
                form.AddAttribute(29, "ValueExpression", (Expression<Func<string>>)(() => _comment));
                form.CloseComponent();
                form.CloseElement();
                form.CloseElement();
                form.CloseElement();
            }));
            body.CloseComponent();
        }));
        builder.AddAttribute(30, "Footer", (RenderFragment)(footer =>
        {
            footer.OpenElement(31, "button");
            footer.AddAttribute(32, "type", "submit");
            footer.AddAttribute(33, "class", "btn btn-" + _actionColour);
            // Saving runs through this click handler, which calls OnSave to close the modal with
            // the comment.
            footer.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSave));
            footer.AddContent(35, _actionName);
            footer.CloseElement();
            footer.AddMarkupContent(36, "\r\n        ");
            footer.OpenElement(37, "button");
            footer.AddAttribute(38, "type", "button");
            footer.AddAttribute(39, "class", "btn btn-link");
            footer.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ModalInstance.CancelAsync));
            footer.AddContent(41, (string)T["Cancel|Cancel"]);
            footer.CloseElement();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // Only the first parameter set computes the label and colour, so they stay fixed after the
        // modal opens.
        if (!isFirstRender)
        {
            return;
        }

        // With IsApproval true, the approve key is looked up and the colour becomes "success",
        // giving the class "btn btn-success". With IsApproval false, the reject key is looked up
        // and the class becomes "btn btn-warning".
        var actionNameResourceKey = IsApproval ? "Survey_ApproveActionName|Approve" : "Survey_RejectActionName|Reject";
        _actionName = T[actionNameResourceKey];
        _actionColour = IsApproval ? "success" : "warning";
    }

    protected Task OnSave()
    {
        // The comment is passed as it stands, without checks, so the caller may receive null or
        // empty text.
        return ModalInstance.CloseAsync(ModalResult.Ok(_comment));
    }
}
