/*
 * Moves server and FluentValidation errors into the validation messages of a Blazor EditForm. On
 * initialization the component takes the cascaded EditContext and creates a message store bound to
 * it. Callers add messages through DisplayErrors, AddErrorMessage or DisplayValidationResults. The
 * extender wraps service calls so that thrown response-status errors appear in the form instead of
 * propagating.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using ServiceStack;
using ServiceStack.Model;
using System.Linq.Expressions;

namespace Velvobex.Portal.Blazor.Shared.Extensions;

public class WebServiceValidator : ComponentBase
{
    [CascadingParameter] private EditContext CurrentEditContext { get; set; } = new EditContext(new object());

    private ValidationMessageStore messageStore;

    protected override void OnInitialized()
    {
        if (CurrentEditContext == null)
        {
            throw new InvalidOperationException($"{nameof(WebServiceValidator)} requires a cascading " +
                $"parameter of type {nameof(EditContext)}. For example, you can use {nameof(WebServiceValidator)} " +
                $"inside an {nameof(EditForm)}.");
        }

        messageStore = new(CurrentEditContext);

        // A validation request clears every stored message before the next check. A field change
        // clears only that field's messages, so errors on other fields stay in place.
        CurrentEditContext.OnValidationRequested += (s, e) => messageStore.Clear();
        CurrentEditContext.OnFieldChanged += (s, e) => messageStore.Clear(e.FieldIdentifier);
    }

    public void DisplayErrors(IResponseStatusConvertible responseStatus)
    {
        ResponseStatus? status = responseStatus.ToResponseStatus();

        if (status == null)
            return;

        // With no per-field errors, the top-level message is attached to the model itself rather
        // than to any single field.
        if (status.Errors == null || !status.Errors.Any())
        {
            messageStore.Add(() => CurrentEditContext.Model, status.Message);
        }
        else
        {
            foreach (ResponseError error in status.Errors)
            {
                messageStore.Add(CurrentEditContext.Field(error.FieldName), error.Message);
            }
        }

        CurrentEditContext.NotifyValidationStateChanged();
    }


    public void AddErrorMessage(string fieldName, string errorMessage)
    {
        messageStore.Add(CurrentEditContext.Field(fieldName), errorMessage);
        CurrentEditContext.NotifyValidationStateChanged();
    }

    public void DisplayValidationResults(FluentValidation.Results.ValidationResult result)
    {
        if (result.IsValid)
            return;

        // Each error's PropertyName becomes a field on the edit context's model. A valid result
        // adds nothing and leaves existing messages as they are.
        foreach (var error in result.Errors)
        {
            messageStore.Add(CurrentEditContext.Field(error.PropertyName), error.ErrorMessage);
        }
    }



    public void ClearErrors()
    {
        messageStore.Clear();
        CurrentEditContext.NotifyValidationStateChanged();
    }
}

public static class WebServiceValidatorExtender
{
    public static async Task ReportExceptionsAsync(this WebServiceValidator validator, Func<Task> callback)
    {
        try
        {
            await callback();
        }
        catch (Exception ex)
        {
            // Walks the inner-exception chain so that a service error wrapped in another exception
            // is still shown. The first convertible exception found is reported and the exception
            // is swallowed. If none is found, the exception is rethrown with its original stack.
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (e is IResponseStatusConvertible convertible)
                {
                    validator.DisplayErrors(convertible);
                    return;
                }
            }
            throw;
        }
    }
}
