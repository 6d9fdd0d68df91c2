/*
 * ErrorSummary collects error messages under a field-name key and renders them all as one bulleted
 * list. The DisplayErrors overloads add messages and request a render. An IOException goes under a
 * shared placeholder key. A ServiceStack response status adds either one message per field error
 * or its overall message. Messages build up across calls until ClearErrors empties the store.
 * Rendering walks the keys in sorted order.
 */
namespace Velvobex.Portal.Blazor.Shared.Components;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using ServiceStack;
using ServiceStack.Model;

using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;

public class ErrorSummary : ComponentBase
{
    /// <summary>
    /// This key stands in for "no field", because ConcurrentDictionary does not accept a null key.
    /// </summary>
    private const string NullKey = "$$NULL$$";

    private ConcurrentDictionary<string, List<string>> messageStore = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The list element is opened lazily on the first key, so an empty store renders nothing at
        // all rather than an empty ul.
        bool firstRun = true;

        foreach (KeyValuePair<string, List<string>> fieldMessagesPair in messageStore.OrderBy(k => k.Key))
        {
            if (firstRun)
            {
                firstRun = false;
                builder.OpenElement(0, "ul");
                builder.AddAttribute(1, "class", "validation-errors");
            }

            foreach (var item in fieldMessagesPair.Value)
            {
                builder.OpenElement(3, "li");
                builder.AddAttribute(4, "class", "validation-message");
                builder.AddContent(5, item);
                builder.CloseElement();
            }
        }

        // The ul is closed only if a key was found and it was actually opened.
        if (!firstRun)
        {
            builder.CloseElement();
        }
    }

    public void DisplayErrors(System.IO.IOException exception)
    {
        var key = NullKey;
        var validationMessages = GetValidationMessagesForKey(key);

        // There is no check for duplicates, so showing the same exception twice lists its message
        // twice.
        validationMessages.Add(exception.Message);

        StateHasChanged();
    }

    public void DisplayErrors(IResponseStatusConvertible responseStatus)
    {
        var status = responseStatus.ToResponseStatus();
        if (status == null) return;

        const string nullKey = NullKey;
        // With no field errors, the status's overall message is stored under the placeholder key.
        if (status.Errors == null || !status.Errors.Any())
        {
            var validationMessages = GetValidationMessagesForKey(nullKey);

            validationMessages.Add(status.Message);
        }
        else
        {
            foreach (var error in status.Errors)
            {
                var key = error.FieldName ?? nullKey;
                var validationMessages = GetValidationMessagesForKey(key);

                // A field error without its own message falls back to the overall status message.
                validationMessages.Add(error.Message ?? status.Message);
            }
        }

        StateHasChanged();
    }

    /// <summary>
    /// No render is requested here, so the old list stays on screen until something else renders
    /// the component.
    /// </summary>
    public void ClearErrors()
    {
        messageStore.Clear();
    }

    private List<string> GetValidationMessagesForKey(string key)
    {
        // This returns the list already stored for the key, or stores and returns a new empty one.
        // The list itself is a plain List.
        return messageStore.GetOrAdd(key, _ => new List<string>());
    }
}
