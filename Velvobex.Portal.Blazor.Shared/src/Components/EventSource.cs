/*
 * EventSource wraps a script-side event stream driven by the "VelvobexEventSource" functions.
 * Whenever a Url value really changes, OnParametersSetAsync releases the previous script instance
 * and creates a new one under a fresh Guid. It passes a .NET reference so the script can call the
 * JSInvokable methods. Those methods forward each callback to its matching EventCallback
 * parameter, wrapping the command and the JSON payload in a CommandEvent. The subscription methods
 * and Dispose target the current instance by id and do not await the script call.
 */
namespace Velvobex.Portal.Blazor.Shared.Components;

using System;
using Microsoft.JSInterop;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Components;

using ServiceStack;
using ServiceStack.Text;
using System.Threading.Tasks;

public class EventSource : ComponentBase, IDisposable
{
    [Inject] private IJSRuntime JsRuntime { get; set; }

    private string url;
    private string oldUrl;
    private Guid instanceId;
    private bool intitialized = false;

    [Parameter]
    public string Url
    {
        get { return url; }
        set
        {
            // Every assignment records the previous value and clears intitialized. Example:
            // setting "a" first (oldUrl null) leads to a create. Setting "a" again leaves url
            // equal to oldUrl, so nothing happens. Setting "b" disposes the "a" instance and
            // creates a new one.
            oldUrl = url;
            url = value;
            intitialized = false;
        }
    }

    [Parameter]
    public EventCallback<EventSource> Connected { get; set; }

    [Parameter]
    public EventCallback<string> ReConnected { get; set; }

    [Parameter]
    public EventCallback<CommandEvent> MessageEvent { get; set; }

    [Parameter]
    public EventCallback<CommandEvent> TriggerEvent { get; set; }

    [Parameter]
    public EventCallback<CommandEvent> CssEvent { get; set; }

    [JSInvokable("VelvobexEventSource.OnConnected")]
    public void OnConnected()
    {
        // The callback task is not awaited, so an exception thrown by a handler does not come back
        // through the script call.
        Connected.InvokeAsync(this);
    }

    [JSInvokable("VelvobexEventSource.OnMessage")]
    public void OnMessage(string cmd, string json)
    {
        MessageEvent.InvokeAsync(new CommandEvent { Command = cmd, Json = json });
    }

    [JSInvokable("VelvobexEventSource.OnTrigger")]
    public void OnTrigger(string cmd, string json)
    {
        TriggerEvent.InvokeAsync(new CommandEvent { Command = cmd, Json = json });
    }

    [JSInvokable("VelvobexEventSource.OnCss")]
    public void OnCss(string cmd, string json)
    {
        CssEvent.InvokeAsync(new CommandEvent { Command = cmd, Json = json });
    }

    [JSInvokable("VelvobexEventSource.OnReconnect")]
    public void OnReconnect(string error)
    {
        ReConnected.InvokeAsync(error);
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // This stops a second parameter pass from creating another instance while url and oldUrl
        // still differ from the last assignment.
        if (intitialized) return;
        // A Url that was never set leaves both values null, so no script instance is created.
        if (url == oldUrl) return;

        if (oldUrl != null)
        {
            // Dispose still uses the old instanceId here, which is why it runs before a new Guid
            // is assigned.
            this.Dispose();
        }

        intitialized = true;
        instanceId = Guid.NewGuid();

        await JsRuntime.InvokeVoidAsync("VelvobexEventSource.Create", DotNetObjectReference.Create(this), instanceId.ToString(), Url);
    }

    public void SubscribeToChannels(string[] channels)
    {
        // The channel names go to the script as one comma-joined string.
        JsRuntime.InvokeVoidAsync("VelvobexEventSource.SubscribeToChannels", instanceId.ToString(), string.Join(',', channels));
    }

    public void UnsubscribeFromChannels(string[] channels)
    {
        JsRuntime.InvokeVoidAsync("VelvobexEventSource.UnsubscribeFromChannels", instanceId.ToString(), string.Join(',', channels));
    }

    public void Dispose()
    {
        JsRuntime.InvokeVoidAsync("VelvobexEventSource.Dispose", instanceId.ToString());
    }
}

/// <summary>
/// CommandEvent carries one script callback's command name and its raw JSON text to the
/// EventCallback handlers.
/// </summary>
public class CommandEvent
{
    public string Command { get; set; }
    public string Json { get; set; }
}
