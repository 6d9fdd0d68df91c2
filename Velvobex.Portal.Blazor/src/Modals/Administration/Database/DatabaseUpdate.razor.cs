/*
 * Modal that shows the database's upgrade state and lets the user run an upgrade. On
 * initialisation it fetches the database state and the two script lists; the render tree then
 * shows either an unauthorised alert or the upgrade form with executed and pending scripts.
 * Clicking Upgrade copies the fetched god password and the typed upgrade code into the request,
 * posts it, and shows service validation errors through the WebServiceValidator. Once an upgrade
 * has been started, an EventSource listens on the DatabaseUpdate channel. Each string message it
 * receives is prepended to the log and triggers a refetch of the state and scripts.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Database.Commands;
using Velvobex.Portal.ServiceModel.Domain.Database.Models;
using Velvobex.Portal.ServiceModel.Domain.Database.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using ServiceStack;
using ServiceStack.Blazor;
using ServiceStack.Text;

namespace Velvobex.Portal.Blazor.Modals.Administration.Database;

[AdministrationModal("Database Update", "Database", "database", ModalSize.ExtraLarge, true, new[] { "GodMode" }, true, false, HasSaveButton = false)]
[ModelsModal(typeof(DatabaseStateModel), "/DatabaseUpdate")]
public class DatabaseUpdateModal : AdministrationComponent
{
    // Serves both as the EditForm model and as the request body that is posted, so its fields are
    // overwritten on every upgrade.
    private readonly UpgradeDatabase _upgradeDatabase = new();
    private DatabaseScriptsModel _scriptsModel;
    private DatabaseStateModel _databaseState;
    // Only ever set to true, on the Upgrade click, so once set the event stream and log stay
    // rendered for the life of the component.
    private bool _startDatabaseUpdate;
    private bool _databaseUpdateStarted;
    private string _log;
    private string _upgradeCode;
    private WebServiceValidator _webServiceValidator;
    // Starts as true because the role check is skipped for an empty database, which must still
    // render the form.
    private bool _authorised = true;

    private string EventSourceUrl => "api/event-stream?channel=DatabaseUpdate";

    [Inject] private Velvobex.Portal.ServiceModel.Infrastructure.JsonHttpClient Client { get; set; }

    [Inject] private IStringLocalizer<AdministrationComponent> T { get; set; }
    [Inject] protected AuthenticationStateProvider AuthenticationStateProvider { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(0);
        builder.AddAttribute(1, nameof(EditForm.Model), _upgradeDatabase);
        // The EditContext argument is ignored; the whole form body comes from BuildFormContent.
        builder.AddAttribute(2, nameof(EditForm.ChildContent), (RenderFragment<EditContext>)(_ => BuildFormContent));
        builder.CloseComponent();
    }

    private void BuildFormContent(RenderTreeBuilder builder)
    {
        // The alert uses sequence numbers 68–77, which no other branch uses, and returns early so
        // nothing else renders.
        if (_authorised == false)
        {
            builder.OpenElement(68, "div");
            builder.AddAttribute(69, "class", "content d-flex justify-content-center align-items-center");
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "col-6");
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "alert alert-danger");
            builder.AddAttribute(74, "role", "alert");
            builder.OpenElement(75, "p");
            builder.AddAttribute(76, "class", "text-center mb-0");
            builder.AddContent(77, T["UnauthorizedMessage|You are not authorized to access this resource."].Value);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            return;
        }

        // The first render happens while OnInitializedAsync is still awaiting its fetches, so
        // nothing is drawn until both results are present.
        if (_databaseState == null || _scriptsModel == null)
            return;

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "form-group row");
        builder.AddMarkupContent(5, "<label class=\"col-form-label col-2\">Upgrade Code</label>");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "col-8");
        builder.OpenComponent<InputText>(8);
        builder.AddAttribute(9, "type", "text");
        builder.AddAttribute(10, "class", "form-control");
        builder.AddAttribute(11, nameof(InputText.Value), _upgradeCode);
        // Two-way binding is wired by hand: ValueChanged writes the field, and InputText requires
        // ValueExpression to identify the bound field for validation.
        builder.AddAttribute(12, nameof(InputText.ValueChanged), EventCallback.Factory.Create<string>(this, value => _upgradeCode = value));
        builder.AddAttribute(13, nameof(InputText.ValueExpression), (Expression<Func<string>>)(() => _upgradeCode));
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "col-2");
        builder.OpenElement(17, "button");
        builder.AddAttribute(18, "type", "button");
        builder.AddAttribute(19, "class", "btn btn-success text-white");
        // Clicking runs UpgradeDatabase with the current _upgradeCode.
        builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, UpgradeDatabase));
        builder.AddContent(21, "Upgrade");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // The generated god password is shown read-only only while the database is empty.
        if (_databaseState.IsEmpty)
        {
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "form-group row");
            builder.AddMarkupContent(24, "<label class=\"col-form-label col-2\">God Password</label>");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "col-10");
            builder.OpenElement(27, "input");
            builder.AddAttribute(28, "type", "text");
            builder.AddAttribute(29, "class", "form-control");
            builder.AddAttribute(30, "readonly");
            builder.AddAttribute(31, "value", _databaseState.GodPassword);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenComponent<WebServiceValidator>(32);
        // Captures the validator instance after render; UpgradeDatabase uses it, and it exists by
        // then because it renders in the same branch as the Upgrade button.
        builder.AddComponentReferenceCapture(33, value => _webServiceValidator = (WebServiceValidator)value);
        builder.CloseComponent();

        builder.OpenComponent<ValidationSummary>(35);
        builder.CloseComponent();

        // The subscription is only mounted after Upgrade is clicked, so progress messages arrive
        // only from then on.
        if (_startDatabaseUpdate)
        {
            builder.OpenComponent<EventSource>(36);
            builder.AddAttribute(37, "Url", EventSourceUrl);
            builder.AddAttribute(38, "MessageEvent", EventCallback.Factory.Create<CommandEvent>(this, EventSourceMessage));
            builder.CloseComponent();

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "form-group row");
            builder.OpenComponent<InputTextArea>(42);
            builder.AddAttribute(43, "class", "form-control");
            builder.AddAttribute(44, nameof(InputTextArea.Value), _log);
            builder.AddAttribute(45, nameof(InputTextArea.ValueChanged), EventCallback.Factory.Create<string>(this, value => _log = value));
            builder.AddAttribute(46, nameof(InputTextArea.ValueExpression), (Expression<Func<string>>)(() => _log));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "row");

        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "col-sm-6");
        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "card card-body border-top-success");
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "list-feed");
        // Scripts already run are listed in the left (success) column; pending ones are listed in
        // the right (warning) column.
        foreach (var script in _scriptsModel.Executed)
        {
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "list-feed-item border-success-400");
            builder.AddContent(57, script);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "col-sm-6");
        builder.OpenElement(61, "div");
        builder.AddAttribute(62, "class", "card card-body border-top-warning");
        builder.OpenElement(63, "div");
        builder.AddAttribute(64, "class", "list-feed");
        foreach (var script in _scriptsModel.ToExecute)
        {
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "list-feed-item border-warning-400");
            builder.AddContent(67, script);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // The two fetches run one after the other, and the form appears only once the second
        // completes.
        _databaseState = await Client.GetAsync<DatabaseStateModel>(new GetDatabaseState());
        _scriptsModel = await Client.GetAsync<DatabaseScriptsModel>(new GetDatabaseScripts());
    }

    protected override async Task OnParametersSetAsync()
    {
        // Blazor finishes OnInitializedAsync before calling this, so the state fetched there is
        // available. A non-empty database requires an authenticated user in the GodMode role,
        // while an empty one leaves _authorised at true.
        if (_databaseState.IsEmpty == false)
        {
            var authenticationState = await AuthenticationStateProvider.GetAuthenticationStateAsync();

            _authorised = authenticationState.IsAuthenticated() && authenticationState.User.HasRole("GodMode");
        }

        await base.OnParametersSetAsync();
    }

    protected async Task EventSourceMessage(CommandEvent e)
    {
        // Only events whose command name is "String" are handled; any other command is ignored.
        if (e.Command == nameof(String))
        {
            // Newest line first: with a log of "a", a message "b" makes the log "b\r\na".
            _log = e.Json.FromJson<string>() + "\r\n" + _log;
            // The state and scripts are refetched after each message so the two columns track the
            // upgrade's progress.
            _databaseState = await Client.GetAsync<DatabaseStateModel>(new GetDatabaseState());
            _scriptsModel = await Client.GetAsync<DatabaseScriptsModel>(new GetDatabaseScripts());
        }
    }

    protected async Task UpgradeDatabase()
    {
        // The flag is set and a render requested before posting, so the EventSource is mounted and
        // listening while the request runs.
        _startDatabaseUpdate = true;

        StateHasChanged();
        // Errors from an earlier attempt are cleared before the new request.
        _webServiceValidator.ClearErrors();

        try
        {
            // The password sent is the one fetched with the database state, not one typed by the
            // user.
            _upgradeDatabase.GodPassword = _databaseState.GodPassword;
            _upgradeDatabase.UpgradeCode = _upgradeCode;

            await Client.PostAsync(_upgradeDatabase);
        }
        catch (WebServiceException e)
        {
            _webServiceValidator.DisplayErrors(e);
        }
        finally
        {
            // The state and scripts are refreshed whether the post succeeded or failed, so the
            // columns and god password reflect the server afterwards.
            _databaseState = await Client.GetAsync<DatabaseStateModel>(new GetDatabaseState());
            _scriptsModel = await Client.GetAsync<DatabaseScriptsModel>(new GetDatabaseScripts());

            _databaseUpdateStarted = false;

            StateHasChanged();
        }
    }
}
