using System.Reflection;
using Bunit;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using Velvobex.Portal.Blazor.Shared.Components.Draggable.Services;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Administration;

namespace Velvobex.Tests.App.AdminData;

/// <summary>Opens an admin entry as the hub does (an AdministrationModal hosting it), signed in as the administrator.</summary>
public abstract class AdminModalContext : AppContext
{
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

    protected IRenderedComponent<Modal> Host { get; private set; }

    protected async Task<IRenderedComponent<T>> Open<T>() where T : AdministrationComponent
    {
        await SignIn("admin@velvobex.test", "admin");
        Host = Render<Modal>();
        var attribute = typeof(T).GetCustomAttribute<AdministrationModalAttribute>();
        var parameters = new ModalParameters();
        parameters.Add(nameof(AdministrationModal.ComponentType), typeof(T));
        parameters.Add(nameof(AdministrationModal.HasSaveButton), attribute.HasSaveButton);
        parameters.Add(nameof(AdministrationModal.FormStyle), attribute.FormStyle);
        await Host.InvokeAsync(() => Services.GetRequiredService<IModalService>().Show<AdministrationModal>(attribute.Name, parameters, new ModalOptions { Size = attribute.Size }));
        Host.WaitForAssertion(() => Assert.NotEmpty(Host.FindComponents<T>()), Wait);
        return Host.FindComponent<T>();
    }

    /// <summary>Clicks the button (or dropdown item) whose text starts with the given words.</summary>
    protected void Click(string text) =>
        Host.WaitForAssertion(() => Host.FindAll("button, a, .dropdown-item").Last(b => b.TextContent.Trim().StartsWith(text)).Click(), Wait);

    /// <summary>The dialog of type T opened over the entry, once its form shows and its load has rendered.</summary>
    protected IRenderedComponent<T> Dialog<T>() where T : Microsoft.AspNetCore.Components.IComponent
    {
        Host.WaitForAssertion(() => Assert.NotEmpty(Host.FindComponent<T>().FindAll("input")), Wait);
        var dialog = Host.FindComponent<T>();
        for (var (renders, still) = (-1, 0); still < 4; Thread.Sleep(150))
            (renders, still) = renders == dialog.RenderCount ? (renders, still + 1) : (dialog.RenderCount, 0);
        return dialog;
    }

    /// <summary>
    /// Types the values into the matching inputs in order, each once the screen shows the one before;
    /// a value the dialog's own load overwrites is typed again, as a person would.
    /// </summary>
    protected void Fill(IRenderedComponent<Microsoft.AspNetCore.Components.IComponent> form, string selector, params string[] values)
    {
        form.WaitForAssertion(() =>
        {
            for (var at = 0; at < values.Length; at++)
            {
                if (values[at] == null || form.FindAll(selector)[at].GetAttribute("value") == values[at])
                    continue;
                var i = at;
                form.InvokeAsync(() => form.FindAll(selector)[i].Change(values[i])).GetAwaiter().GetResult();
            }
            for (var at = 0; at < values.Length; at++)
                if (values[at] != null)
                    Assert.Equal(values[at], form.FindAll(selector)[at].GetAttribute("value"));
        }, Wait);
    }

    protected void Closed<T>() where T : Microsoft.AspNetCore.Components.IComponent =>
        Host.WaitForAssertion(() => Assert.False(Host.FindComponents<T>().Any(),
            string.Join(" / ", Host.FindAll(".validation-message").Select(e => e.TextContent))), Wait);

    protected void See(string text) => Host.WaitForAssertion(() => Assert.Contains(text, Host.Markup), Wait);

    /// <summary>Types the text into the grid's search box, once it shows.</summary>
    protected void Search(string text) => Host.WaitForAssertion(() => Host.Find("input[placeholder='Type to filter...']").Input(text), Wait);
}
