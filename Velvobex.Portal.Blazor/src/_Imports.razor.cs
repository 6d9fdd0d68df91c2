using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor;
using Velvobex.Portal.Blazor.Infrastructure;
using Velvobex.Portal.Blazor.Shared;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Notification;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Services;
using Velvobex.Portal.Blazor.Shared.Components.RootComponent;
using Velvobex.Portal.Blazor.Shared.Components.TourGuide;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;

namespace Velvobex.Portal.Blazor;

/// <summary>
/// Holds no members and renders nothing. The using directives that the Razor files in this
/// namespace share are in _Imports.razor, which makes the other half of this class.
/// </summary>
public partial class _Imports
{
}
