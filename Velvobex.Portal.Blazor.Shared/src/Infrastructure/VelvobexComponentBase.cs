using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ServiceStack;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Infrastructure;

namespace Velvobex.Portal.Blazor.Shared.Infrastructure
{
    /// <summary>
    /// Base of the portal's components: the API client, the localizer, the modal service and the
    /// signed-in user, with helpers to open modals, show the spinner while work runs and check
    /// the user's roles.
    /// </summary>
    public abstract partial class VelvobexComponentBase : ComponentBase
    {
        private IStringLocalizer _localizer;
        private bool _parametersSetBefore;

        [Inject] public JsonHttpClient Client { get; set; }
        [Inject] protected NavigationManager Navigation { get; set; }
        [Inject] protected IJSRuntime JSRuntime { get; set; }
        [Inject] protected IModalService Modal { get; set; }
        [Inject] protected IQueryDataService QueryDataService { get; set; }
        [Inject] protected INotificationService NotificationService { get; set; }
        [Inject] protected AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject] private IStringLocalizerFactory LocalizerFactory { get; set; }

        [CascadingParameter] protected Task<AuthenticationState> AuthenticationStateTask { get; set; }

        /// <summary>The portal's assemblies, cascaded by the app, searched for modals and widgets.</summary>
        [CascadingParameter] protected Assembly[] Assemblies { get; set; }

        /// <summary>Texts for this component, keyed "Key|Default text".</summary>
        protected IStringLocalizer T => _localizer ??= LocalizerFactory.Create(GetType());

        /// <summary>The loading overlay that ExecuteWithSpinner shows; null when none is rendered.</summary>
        protected Block Block { get; set; }

        /// <summary>True while the component receives its parameters for the first time.</summary>
        protected bool isFirstRender { get; private set; } = true;

        /// <summary>The signed-in user's state, known once the component has initialised.</summary>
        protected AuthenticationState AuthenticationState { get; set; }

        protected bool IsAuthenticated => AuthenticationState?.User?.Identity?.IsAuthenticated ?? false;

        public override Task SetParametersAsync(ParameterView parameters)
        {
            isFirstRender = !_parametersSetBefore;
            _parametersSetBefore = true;
            return base.SetParametersAsync(parameters);
        }

        protected override async Task OnInitializedAsync()
        {
            if (AuthenticationStateTask != null)
                AuthenticationState = await AuthenticationStateTask;
        }

        /// <summary>Runs the action with the Block overlay shown, hiding it again however the action ends.</summary>
        protected async Task ExecuteWithSpinner(Func<Task> action)
        {
            // Before the first render there is no Block yet: yielding lets the component render
            // it first, so that a Block shown on load is hidden here when the action ends.
            if (Block == null)
                await Task.Yield();
            if (Block != null)
                await Block.Show();
            try
            {
                await action();
            }
            finally
            {
                if (Block != null)
                    await Block.Hide();
            }
        }

        /// <summary>
        /// Opens TComponent as a modal with the properties of parameters as its parameters, titled
        /// and sized by its [Modal] attribute, and waits until it closes. With refresh, this
        /// component renders again afterwards.
        /// </summary>
        protected Task<ModalResult> ShowModal<TComponent>(object parameters = null, bool refresh = true, ModalOptions options = null)
            where TComponent : IComponent
        {
            var modalParameters = new ModalParameters();
            if (parameters != null)
                modalParameters.FromInstance(parameters);
            return ShowModal<TComponent>(modalParameters, refresh, options);
        }

        /// <summary>
        /// Opens TComponent as a modal with the tuple's items given to its [Parameter] properties
        /// in the order they are declared.
        /// </summary>
        protected Task<ModalResult> ShowModal<TComponent>(ITuple arguments, bool refresh = true, ModalOptions options = null)
            where TComponent : IComponent
        {
            var names = ParameterProperties(typeof(TComponent)).Select(p => p.Name).ToList();
            if (arguments.Length > names.Count)
                throw new ArgumentException($"{typeof(TComponent).Name} takes {names.Count} parameters, not {arguments.Length}");

            var modalParameters = new ModalParameters();
            for (var i = 0; i < arguments.Length; i++)
                modalParameters.Add(names[i], arguments[i]);
            return ShowModal<TComponent>(modalParameters, refresh, options);
        }

        private async Task<ModalResult> ShowModal<TComponent>(ModalParameters parameters, bool refresh, ModalOptions options)
        {
            var attribute = typeof(TComponent).GetCustomAttribute<ModalAttribute>();
            options ??= new ModalOptions { Size = attribute?.Size, DisableBackgroundCancel = attribute is { Backdrop: false } ? true : null };
            var result = await Modal.Show(typeof(TComponent), attribute?.Name ?? string.Empty, parameters, options).Result;
            if (refresh)
                StateHasChanged();
            return result;
        }

        /// <summary>Opens an administration component in the AdministrationModal its attribute describes.</summary>
        protected void ShowModelPage(Type modalType)
        {
            var attribute = modalType.GetCustomAttribute<ModalAttribute>();
            var administration = attribute as AdministrationModalAttribute;
            var parameters = new ModalParameters();
            parameters.Add(nameof(AdministrationModal.ComponentType), modalType);
            parameters.Add(nameof(AdministrationModal.HasSaveButton), administration?.HasSaveButton ?? false);
            parameters.Add(nameof(AdministrationModal.FormStyle), administration?.FormStyle);
            Modal.Show<AdministrationModal>(attribute?.Name ?? modalType.Name, parameters,
                new ModalOptions { Size = attribute?.Size ?? ModalSize.Large });
        }

        /// <summary>Renders a TComponent with the [Parameter] values of a component, or the properties of an object.</summary>
        protected RenderFragment RenderComponent<TComponent>(object componentOrParameters = null)
        {
            var values = componentOrParameters switch
            {
                null => new Dictionary<string, object>(),
                IComponent component => ParameterProperties(component.GetType())
                    .ToDictionary(p => p.Name, p => p.GetValue(component)),
                _ => componentOrParameters.ToObjectDictionary(),
            };

            return builder =>
            {
                builder.OpenComponent(0, typeof(TComponent));
                builder.AddMultipleAttributes(1, values.Where(v => v.Value != null));
                builder.CloseComponent();
            };
        }

        /// <summary>
        /// A label that opens the list modal of TModel (the component marked [ModelsModal] for it)
        /// when the user may open it; otherwise the plain label.
        /// </summary>
        protected RenderFragment ModelListModalLink<TModel>(string label)
        {
            var modal = Assemblies?.SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => t.GetCustomAttributes<ModelsModalAttribute>().Any(m => m.ModelType == typeof(TModel)));
            var attribute = modal?.GetCustomAttribute<ModalAttribute>();
            var allowed = modal != null && (attribute == null || UserHasPermission(attribute.RequireAuthentication, attribute.Roles));

            return builder =>
            {
                builder.OpenElement(0, "label");
                if (allowed)
                {
                    builder.OpenElement(1, "a");
                    builder.AddAttribute(2, "href", "javascript:void(0)");
                    builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowModelPage(modal)));
                    builder.AddContent(4, label);
                    builder.CloseElement();
                }
                else
                {
                    builder.AddContent(5, label);
                }
                builder.CloseElement();
            };
        }

        /// <summary>The HTML colour given to an enum value by its [HtmlColour] attribute, or null.</summary>
        protected string GetHtmlColor<TEnum>(TEnum value) where TEnum : struct, Enum =>
            typeof(TEnum).GetHtmlColourAttribute(value.ToString())?.Colour;

        /// <summary>Whether the user may see something that may need sign-in and one of some roles (any role when none are named).</summary>
        protected bool UserHasPermission(bool requireAuthentication, string[] roles)
        {
            if (!requireAuthentication)
                return true;
            if (!IsAuthenticated)
                return false;
            return roles == null || roles.Length == 0 || roles.Any(r => AuthenticationState.User.IsInRole(r));
        }

        /// <summary>Whether the user may see a component, by its [Authorize] and [AllowAnonymous] attributes.</summary>
        protected bool UserHasPermission(Type type)
        {
            if (type.GetCustomAttribute<AllowAnonymousAttribute>() != null)
                return true;
            var authorize = type.GetCustomAttributes<AuthorizeAttribute>().ToList();
            if (authorize.Count == 0)
                return true;
            return authorize.All(a => UserHasPermission(true,
                a.Roles?.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)));
        }

        private static IEnumerable<PropertyInfo> ParameterProperties(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetCustomAttribute<ParameterAttribute>() is { CaptureUnmatchedValues: false } && p.CanWrite);
    }
}
