/*
 * Renders a modal form for editing a device's booking panel configuration, built directly with
 * RenderTreeBuilder calls instead of markup. OnParametersSetAsync takes the configuration from the
 * model parameter, then loads buildings, levels and locations in that order, because each list
 * depends on the ids chosen before it. Each select appears only once its list is loaded. Changing
 * a building or level clears the choices below it and reloads the next list, and a single-entry
 * list is picked automatically (buildings only when none is chosen yet). On a valid submit the
 * chosen room number is copied into LocationText, an UpdateDeviceConfiguration request is posted
 * and the modal closes; server errors are shown through the captured WebServiceValidator instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Device.Commands;
using Velvobex.Portal.ServiceModel.Domain.Device.Models;
using Velvobex.Portal.ServiceModel.Domain.Device.Models.Configuration;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Device
{
    [StringLocalizerKey("ConfigBookingPanel")]
    public class ConfigurationBookingPanelModal : VelvobexComponentBase
    {
        [Parameter]
        public DeviceModel model { get; set; }

        /// <summary>
        /// Cascaded from the surrounding modal host; used to close after a successful save and by
        /// the Cancel button.
        /// </summary>
        [CascadingParameter] private ModalInstance ModalInstance { set; get; }
        /// <summary>
        /// The form's model. OnParametersSetAsync replaces it with the model's Configuration cast
        /// to BookingPanelConfiguration, so every binding below reads and writes that object's
        /// properties.
        /// </summary>
        private BookingPanelConfiguration configuration = new BookingPanelConfiguration();

        /// <summary>
        /// Set by the component reference capture in BuildFormContent, so it exists only after the
        /// form has rendered; HandleValidSubmit can only run from a rendered form, so it finds it
        /// set.
        /// </summary>
        WebServiceValidator webServiceValidator;
        /// <summary>
        /// These lists stay null until they can be loaded, and a null list hides its select in
        /// BuildFormContent, so null means not applicable yet rather than empty.
        /// </summary>
        private List<BuildingModel> buildings;
        private List<LevelModel> Levels;
        private List<LocationModel> locations;

        [Inject]
        private IStringLocalizer<ConfigurationBookingPanelModal> T { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private JsonHttpClient Client { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-content 100vh");
            builder.OpenComponent<EditForm>(2);
            builder.AddAttribute(3, "Model", configuration);
            // EditForm calls this only when the DataAnnotationsValidator inside the form reports
            // no errors; the bool that HandleValidSubmit returns is dropped by this callback.
            builder.AddAttribute(4, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
            // The EditContext passed to the child content is ignored; the lambda just returns
            // BuildFormContent as a RenderFragment, which gets its own builder, so its sequence
            // numbers start again at 0.
            builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => BuildFormContent));
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildFormContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card-header header-elements-inline");
            builder.OpenElement(2, "h5");
            builder.AddAttribute(3, "class", "modal-title");
            builder.AddContent(4, T["RoomBookingPanelConfiguration|Room Booking Panel Configuration"].Value);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-body");
            builder.OpenComponent<DataAnnotationsValidator>(7);
            builder.CloseComponent();
            builder.OpenComponent<WebServiceValidator>(8);
            // Captures the validator instance after render so HandleValidSubmit can clear and show
            // server-side errors on it.
            builder.AddComponentReferenceCapture(9, reference => webServiceValidator = (WebServiceValidator)reference);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(10);
            builder.CloseComponent();

            builder.OpenElement(11, "fieldset");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "row");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-6");
            if (buildings != null)
            {
                // Each helper call sits in its own region because the helpers restart their
                // sequence numbers at 0; a region gives its content a separate numbering space, so
                // those repeats don't clash with the numbers used in this method.
                builder.OpenRegion(16);
                BuildSelectGroup(builder, "Building|Building:", "far fa-building", configuration.BuildingId,
                    EventCallback.Factory.Create<string>(this, OnBuildingChanged),
                    () => configuration.BuildingId, BuildBuildingOptions);
                builder.CloseRegion();
            }
            if (Levels != null)
            {
                builder.OpenRegion(17);
                BuildSelectGroup(builder, "level|level:", "far fa-layer-group", configuration.LevelId,
                    EventCallback.Factory.Create<string>(this, OnlevelChanged),
                    () => configuration.LevelId, BuildLevelOptions);
                builder.CloseRegion();
            }
            if (locations != null)
            {
                builder.OpenRegion(18);
                BuildSelectGroup(builder, "Location|Location:", "far fa-door-open", configuration.LocationId,
                    EventCallback.Factory.Create<string>(this, value => configuration.LocationId = value),
                    () => configuration.LocationId, BuildLocationOptions);
                builder.CloseRegion();
            }
            builder.OpenRegion(19);
            BuildSwitchGroup(builder, "DisableInteractiveFeatures|Disable Interactive Features:", configuration.DisableInteractiveFeatures,
                value => configuration.DisableInteractiveFeatures = value, () => configuration.DisableInteractiveFeatures);
            builder.CloseRegion();
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "col-6");
            builder.OpenRegion(22);
            BuildSwitchGroup(builder, "AllowAdhoc|Allow Adhoc:", configuration.AllowAdhoc,
                value => configuration.AllowAdhoc = value, () => configuration.AllowAdhoc);
            builder.CloseRegion();
            builder.OpenRegion(23);
            BuildSwitchGroup(builder, "AutoCancel|Auto Cancel:", configuration.AutoCancel,
                value => configuration.AutoCancel = value, () => configuration.AutoCancel);
            builder.CloseRegion();
            builder.OpenRegion(24);
            BuildNumberGroup(builder, "AutoCancellationGracePeriod|Auto Cancellation Grace Period:", configuration.AutoCancellationGracePeriod,
                value => configuration.AutoCancellationGracePeriod = value, () => configuration.AutoCancellationGracePeriod);
            builder.CloseRegion();
            builder.OpenRegion(25);
            BuildNumberGroup(builder, "AdhocBookingMinimumLength|Adhoc Booking Minimum Length:", configuration.AdhocBookingMinimumLength,
                value => configuration.AdhocBookingMinimumLength = value, () => configuration.AdhocBookingMinimumLength);
            builder.CloseRegion();
            builder.OpenRegion(26);
            BuildNumberGroup(builder, "PreStartCheckInGracePeriod|Pre-Start Check In Grace Period:", configuration.PreStartCheckInGracePeriod,
                value => configuration.PreStartCheckInGracePeriod = value, () => configuration.PreStartCheckInGracePeriod);
            builder.CloseRegion();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "modal-footer");
            builder.OpenElement(29, "button");
            builder.AddAttribute(30, "type", "submit");
            builder.AddAttribute(31, "class", "btn btn-primary text-white");
            builder.AddContent(32, T["SaveButton|Save"].Value);
            builder.CloseElement();
            builder.OpenElement(33, "button");
            builder.AddAttribute(34, "type", "button");
            builder.AddAttribute(35, "class", "btn btn-primary text-white");
            // Cancel closes the modal without a result and sends nothing to the server.
            builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ModalInstance.CloseAsync()));
            builder.AddContent(37, T["CancelButton|Cancel"].Value);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a labelled InputSelect with an icon overlay and a validation message; the same
        /// valueExpression goes to InputSelect and ValidationMessage so the message shows errors
        /// for exactly the bound field, and options becomes the select's child content.
        /// </summary>
        private void BuildSelectGroup(RenderTreeBuilder builder, string labelKey, string iconClass, string value,
            EventCallback<string> valueChanged, Expression<Func<string>> valueExpression, RenderFragment options)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "label");
            builder.AddContent(3, T[labelKey].Value);
            builder.CloseElement();
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "form-group form-group-feedback form-group-feedback-left");
            builder.OpenComponent<InputSelect<string>>(6);
            builder.AddAttribute(7, "class", "form-control");
            builder.AddAttribute(8, "Value", value);
            builder.AddAttribute(9, "ValueChanged", valueChanged);
            builder.AddAttribute(10, "ValueExpression", valueExpression);
            builder.AddAttribute(11, "ChildContent", options);
            builder.CloseComponent();
            builder.AddMarkupContent(12, "<div class=\"form-control-feedback form-control-feedback-lg\"><i class=\"" + iconClass + "\"></i></div>");
            builder.CloseElement();
            builder.OpenComponent<ValidationMessage<string>>(13);
            builder.AddAttribute(14, "For", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildBuildingOptions(RenderTreeBuilder builder)
        {
            // The placeholder option has an empty value; choosing it hands a blank id to the
            // change handler, which GetLevels and GetLocations treat as no selection.
            builder.AddMarkupContent(0, "<option value>Choose your building.</option>");
            // Every iteration reuses sequence numbers 1 to 3, the usual Blazor pattern for loops,
            // where repeated entries are matched by position.
            foreach (var building in buildings)
            {
                builder.OpenElement(1, "option");
                builder.AddAttribute(2, "value", building.Id);
                builder.AddContent(3, building.Name);
                builder.CloseElement();
            }
        }

        private void BuildLevelOptions(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<option value>Choose your level.</option>");
            foreach (var level in Levels)
            {
                // Levels without a code are left out, so they can never be chosen here.
                if (string.IsNullOrEmpty(level.Code))
                {
                    continue;
                }

                builder.OpenElement(1, "option");
                builder.AddAttribute(2, "value", level.Id);
                builder.AddContent(3, level.Code);
                // The description is added only when it differs from the code: code "L1" with
                // description "Lobby" shows "L1 - Lobby", while code "L2" with description "L2"
                // shows just "L2".
                if (level.Code != level.Description)
                {
                    builder.AddContent(4, " - ");
                    builder.AddContent(5, level.Description);
                }
                builder.CloseElement();
            }
        }

        private void BuildLocationOptions(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<option value>Choose your location.</option>");
            foreach (var location in locations)
            {
                builder.OpenElement(1, "option");
                builder.AddAttribute(2, "value", location.Id);
                // Each location shows as room number and description, e.g. "101 - Meeting"; the
                // room number is also the value SetLocationText stores.
                builder.AddContent(3, location.RoomNumber);
                builder.AddContent(4, " - ");
                builder.AddContent(5, location.Description);
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Renders a labelled InputSwitch for one bool setting; setValue is wrapped in an
        /// EventCallback so the component re-renders after the switch changes.
        /// </summary>
        private void BuildSwitchGroup(RenderTreeBuilder builder, string labelKey, bool value,
            Action<bool> setValue, Expression<Func<bool>> valueExpression)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "label");
            builder.AddContent(3, T[labelKey].Value);
            builder.CloseElement();
            builder.OpenComponent<InputSwitch>(4);
            builder.AddAttribute(5, "OnText", T["Enabled"].Value);
            builder.AddAttribute(6, "OffText", T["Disabled"].Value);
            builder.AddAttribute(7, "LabelWidth", 90);
            builder.AddAttribute(8, "HandleWidth", 90);
            builder.AddAttribute(9, "Value", value);
            builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(11, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a labelled InputNumber for one int setting; the required attribute is passed to
        /// the rendered input, and text that can't be parsed as an int is reported by InputNumber
        /// through the ValidationMessage below it.
        /// </summary>
        private void BuildNumberGroup(RenderTreeBuilder builder, string labelKey, int value,
            Action<int> setValue, Expression<Func<int>> valueExpression)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.OpenElement(2, "label");
            builder.AddContent(3, T[labelKey].Value);
            builder.CloseElement();
            builder.OpenComponent<InputNumber<int>>(4);
            builder.AddAttribute(5, "class", "form-control");
            builder.AddAttribute(6, "required", true);
            builder.AddAttribute(7, "Value", value);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(9, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<int>>(10);
            builder.AddAttribute(11, "For", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs each time parameters are set, so the configuration and all three lists are reloaded
        /// then. The order matters: with one building and one level, GetBuildings sets BuildingId,
        /// GetLevels then sets LevelId, and only then can GetLocations load anything.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // model.Configuration must hold a BookingPanelConfiguration, otherwise this cast
            // throws.
            configuration = (BookingPanelConfiguration)model.Configuration;
            await GetBuildings();
            await GetLevels();
            await GetLocations();
        }

        private async Task Save()
        {
            await ModalInstance.CloseAsync(ModalResult.Ok(true));
        }

        /// <summary>
        /// Returns true after a successful post and close, false when the server rejects the
        /// request; in that case the modal stays open with the errors shown.
        /// </summary>
        private async Task<bool> HandleValidSubmit()
        {
            // Clears errors from any earlier failed attempt so only the ones from this submit are
            // shown.
            webServiceValidator.ClearErrors();
            // Must run before the post so the request carries the chosen room number in
            // LocationText.
            SetLocationText();
            try
            {
                // Sends model.Configuration, the same property the form's configuration was cast
                // from in OnParametersSetAsync.
                await Client.PostAsync(new UpdateDeviceConfiguration
                {
                    Id = model.Id,
                    Configuration = model.Configuration
                });
                await ModalInstance.CloseAsync();
                return true;
            }
            catch (WebServiceException ex)
            {
                // Maps the server's error response onto the form's validation messages.
                webServiceValidator.DisplayErrors(ex);
            }

            // Reached only after a WebServiceException; any other exception propagates out of the
            // handler.
            return false;
        }

        /// <summary>
        /// The level and location ids are cleared because they belonged to the old building.
        /// StateHasChanged is called after the await so the level select shows the newly loaded
        /// list.
        /// </summary>
        private async Task OnBuildingChanged(string value)
        {
            configuration.BuildingId = value;
            configuration.LevelId = null;
            configuration.LocationId = null;
            await GetLevels();
            StateHasChanged();
        }

        /// <summary>
        /// Clears the location id that belonged to the previous level, then loads locations for the
        /// new building and level pair.
        /// </summary>
        private async Task OnlevelChanged(string value)
        {
            configuration.LevelId = value;
            configuration.LocationId = null;
            await GetLocations();
            StateHasChanged();
        }

        private async Task GetBuildings()
        {
            buildings = await Client.GetAsync<List<BuildingModel>>(new GetBuildings());
            // Auto-selects only when there is exactly one building and none is chosen yet, e.g.
            // one building and an empty BuildingId makes that building chosen and loads its
            // levels; a saved BuildingId is never overwritten.
            if (buildings.Count == 1 && string.IsNullOrWhiteSpace(configuration.BuildingId))
            {
                configuration.BuildingId = buildings.First().Id;
                await OnBuildingChanged(configuration.BuildingId);
            }
        }

        private async Task GetLevels()
        {
            // Without a building there are no levels, so the list is set to null and the level
            // select is hidden.
            if (string.IsNullOrWhiteSpace(configuration.BuildingId))
            {
                Levels = null;
            }
            else
            {
                Levels = await Client.GetAsync<List<LevelModel>>(new GetLevels(configuration.BuildingId));
            }

            // A single level is chosen automatically even if a different LevelId was set before,
            // since it is the only valid choice for this building.
            if (Levels != null && Levels.Count == 1)
            {
                configuration.LevelId = Levels.First().Id;
            }
        }

        private async Task GetLocations()
        {
            // Locations need both ids; if either is blank the list becomes null and the location
            // select is hidden.
            if (string.IsNullOrWhiteSpace(configuration.BuildingId) ||
                string.IsNullOrWhiteSpace(configuration.LevelId))
            {
                locations = null;
            }
            else
            {
                locations = await Client.GetAsync<List<LocationModel>>(new GetLocations(configuration.BuildingId, configuration.LevelId));
            }

            // As with levels, a single location is chosen automatically and replaces any earlier
            // LocationId.
            if (locations != null && locations.Count == 1)
            {
                configuration.LocationId = locations.First().Id;
            }
        }

        private void SetLocationText()
        {
            // With no loaded locations or no chosen id there is nothing to look up, so
            // LocationText is left as it was.
            if (locations == null || !locations.Any() || string.IsNullOrWhiteSpace(configuration.LocationId))
            {
                return;
            }

            // This looks up the chosen id in the currently loaded list. If LocationId is not one
            // of those entries, LocationText keeps its value.
            configuration.LocationText = locations.Where(x => x.Id == configuration.LocationId).FirstOrDefault()?.RoomNumber ?? configuration.LocationText;
        }
    }
}
