/*
 * HtmlValidationSummary lists the validation messages of the cascading EditContext and re-renders
 * whenever that context reports a change in validation state. OnParametersSet requires the context
 * and moves the change handler over when a different context instance arrives. Disposal detaches
 * the handler. With Model set, only messages attached to the model object itself are listed;
 * without it, every message is listed.
 */
namespace Velvobex.Portal.Blazor.Shared.Components;

using System;
using System.Collections.Generic;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

public class HtmlValidationSummary : ComponentBase, IDisposable
{
    private EditContext _previousEditContext;
    private readonly EventHandler<ValidationStateChangedEventArgs> _validationStateChangedHandler;

    [Parameter]
    public object Model { get; set; }

    [Parameter(CaptureUnmatchedValues = true)]
    public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }

    [CascadingParameter]
    private EditContext CurrentEditContext { get; set; }

    public HtmlValidationSummary()
    {
        // The delegate is built once so that the same instance can later be removed from the
        // event.
        _validationStateChangedHandler = (sender, eventArgs) => StateHasChanged();
    }

    [Parameter]
    public RenderFragment ChildContent { get; set; }

    protected override void OnParametersSet()
    {
        if (CurrentEditContext == null)
        {
            throw new InvalidOperationException(
                $"ValidationSummary requires a cascading " +
                $"parameter of type {nameof(EditContext)}. For example, you can use " +
                $"ValidationSummary inside an {nameof(EditForm)}.");
        }

        if (CurrentEditContext != _previousEditContext)
        {
            // The handler is detached from the old context first, so the old context no longer
            // triggers renders here.
            DetachValidationStateChangedListener();
            CurrentEditContext.OnValidationStateChanged += _validationStateChangedHandler;
            _previousEditContext = CurrentEditContext;
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // A FieldIdentifier with an empty field name selects only the messages attached to the
        // model as a whole, not those for its properties.
        var messages = Model == null ? CurrentEditContext.GetValidationMessages() 
            : CurrentEditContext.GetValidationMessages(new FieldIdentifier(Model, string.Empty));

        bool firstRun = true;

        foreach (var message in messages)
        {
            if (firstRun)
            {
                firstRun = false;
                builder.OpenElement(0, "ul");
                // AdditionalAttributes are added before the fixed class, so a class passed that
                // way is overridden by "validation-errors".
                builder.AddMultipleAttributes(1, AdditionalAttributes);
                builder.AddAttribute(2, "class", "validation-errors");
            }

            builder.OpenElement(3, "li");
            builder.AddAttribute(4, "class", "validation-message");
            // Wrapping the message in MarkupString makes any HTML inside it render as markup
            // instead of text.
            builder.AddContent(5, new MarkupString(message));
            builder.CloseElement();
        }

        // ChildContent is placed inside the ul when there are messages, and on its own when there
        // are none.
        builder.AddContent(6, ChildContent);

        if (!firstRun)
        {
            builder.CloseElement();

        }
    }

    /// <summary>
    /// This is an empty hook for subclasses. The explicit IDisposable.Dispose detaches the handler
    /// before calling it.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        
    }

    void IDisposable.Dispose()
    {
        DetachValidationStateChangedListener();
        Dispose(true);
    }

    private void DetachValidationStateChangedListener()
    {
        if (_previousEditContext != null)
        {
            _previousEditContext.OnValidationStateChanged -= _validationStateChangedHandler;
        }
    }
}
