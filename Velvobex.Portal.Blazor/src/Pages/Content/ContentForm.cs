using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Extensions;

namespace Velvobex.Portal.Blazor.Pages.Content;

/// <summary>
/// The form a content editor's fields sit in: an EditForm over the item with the WebServiceValidator
/// (handed to the editor, whose save reports to it) and the summary that shows its errors.
/// </summary>
internal static class ContentForm
{
    public static void Render(RenderTreeBuilder builder, object item, Action<WebServiceValidator> validator, RenderFragment fields)
    {
        if (item == null)
            return;

        builder.OpenComponent<EditForm>(0);
        builder.AddAttribute(1, "Model", item);
        builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(_ => form =>
        {
            form.OpenComponent<WebServiceValidator>(3);
            form.AddComponentReferenceCapture(4, value => validator((WebServiceValidator)value));
            form.CloseComponent();
            form.OpenComponent<ValidationSummary>(5);
            form.CloseComponent();
            form.AddContent(6, fields);
        }));
        builder.CloseComponent();
    }
}
