/*
 * Edits one area record in a modal dialog. On the first parameter pass it loads the area by Id
 * along with the project and country lists, then builds a form whose inputs write straight into
 * the loaded AreaModel. If no area comes back for the Id, a new AreaModel with a fresh GUID is
 * prepared instead, so the same screen serves both creating and updating. Project and country
 * picks are held in their own fields and only merged into the CreateUpdateArea command when Save
 * is clicked. Server errors flow back into the form through the captured WebServiceValidator, and
 * a successful save closes the modal with a true result.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ServiceStack;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using System.Threading.Tasks;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Commands;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Domain.Projects.Queries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components.Forms;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Country.Models;
using Velvobex.Portal.ServiceModel.Domain.Country.Queries;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings
{
    [StringLocalizerKey("Area")]
    public class AreaModal : VelvobexComponentBase
    {
        /// <summary>
        /// Replaced once the area is loaded; the first instance wraps an empty AreaModel so a
        /// context exists before loading finishes.
        /// </summary>
        private EditContext editContext;
        /// <summary>
        /// Null until OnParametersSetAsync loads or creates it; the body renders no tabs or form
        /// while it is null, and every form binding reads and writes this instance.
        /// </summary>
        private AreaModel areaModel;
        private QueryList<ProjectModel> projectList;
        /// <summary>
        /// Chosen project, kept apart from areaModel.ProjectId; it can be the placeholder entry
        /// whose Id is null, which the save turns into a null ProjectId.
        /// </summary>
        private ProjectModel projectModel;
        private QueryList<DataGroupModel> dataGroupList;
        private DataGroupModel dataGroupModel;
        private QueryList<CountryModel> countryList;
        /// <summary>
        /// Chosen country, held the same way as projectModel, including the null-Id placeholder
        /// case.
        /// </summary>
        private CountryModel countryModel;
        /// <summary>
        /// Set by the reference capture in BuildForm, so it only exists after the form has rendered
        /// at least once.
        /// </summary>
        private WebServiceValidator webServiceValidator;

        [CascadingParameter] private ModalInstance ModalInstance { get; set; }
        [Inject] IStringLocalizer<AreaModal> T { get; set; }
        /// <summary>
        /// Area to load; when GetAreaById returns no item for it, a new area with a generated id is
        /// prepared instead.
        /// </summary>
        [Parameter] public string Id { get; set; }

        /// <summary>
        /// Each sequence number is fixed to its source position so Blazor can diff one render
        /// against the next; when adding elements, use numbers that are not already taken.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ModalComponent>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenElement(2, "div");
                header.AddAttribute(3, "class", "modal-header header-elements-inline");
                header.OpenElement(4, "h5");
                header.AddAttribute(5, "class", "modal-title");
                header.AddContent(6, T["AreaLabel|Area"]);
                header.CloseElement();
                header.CloseElement();
            }));
            builder.AddAttribute(7, "Body", (RenderFragment)(body =>
            {
                body.OpenComponent<Velvobex.Portal.Blazor.Shared.Components.Block>(8);
                body.AddAttribute(9, "ShowOnLoad", false);
                // Stores the rendered Block in the base class's Block property so base members can
                // reach it.
                body.AddComponentReferenceCapture(10, value => base.Block = (Velvobex.Portal.Blazor.Shared.Components.Block)value);
                body.CloseComponent();

                // Tabs and form are emitted only after loading, because BuildForm reads areaModel
                // properties directly.
                if (areaModel != null)
                {
                    body.OpenComponent<TabContainer>(11);
                    body.AddAttribute(12, "Tabs", (RenderFragment)(tabs =>
                    {
                        tabs.OpenComponent<Tab>(13);
                        tabs.AddAttribute(14, "Title", (string)T["DetailsTitle|Details"]);
                        tabs.AddAttribute(15, "Icon", "far fa-info");
                        tabs.AddAttribute(16, "ChildContent", (RenderFragment)(tab =>
                        {
                            tab.OpenComponent<EditForm>(17);
                            tab.AddAttribute(18, "EditContext", editContext);
                            // The EditForm content ignores its context argument and builds the
                            // fields from this component's own state through BuildForm.
                            tab.AddAttribute(19, "ChildContent", (RenderFragment<EditContext>)(context => form => BuildForm(form)));
                            tab.CloseComponent();
                        }));
                        tabs.CloseComponent();
                    }));
                    body.CloseComponent();
                }
            }));
            // Sequence numbers resume at 143 because BuildForm uses 20 through 142 inside the
            // body.
            builder.AddAttribute(143, "Footer", (RenderFragment)(footer =>
            {
                footer.OpenElement(144, "button");
                footer.AddAttribute(145, "type", "submit");
                footer.AddAttribute(146, "class", "btn btn-success text-white");
                // The click calls HandleValidSubmit directly; the footer lies outside the
                // EditForm, so the button is not wired to the form's submit.
                footer.AddAttribute(147, "onclick", EventCallback.Factory.Create(this, () => HandleValidSubmit()));
                footer.AddContent(148, T["Global_Save|Save"]);
                footer.CloseElement();
                footer.OpenElement(150, "button");
                footer.AddAttribute(151, "type", "button");
                footer.AddAttribute(152, "class", "btn btn-danger text-white");
                footer.AddAttribute(153, "onclick", EventCallback.Factory.Create(this, () => ModalInstance.CloseAsync()));
                footer.AddContent(154, T["Global_Close|Close"]);
                footer.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Every input binds to an areaModel property through Value, ValueChanged and
        /// ValueExpression; the ValueExpression identifies the field so the ValidationMessage
        /// entries with the same For expression show that field's errors.
        /// </summary>
        private void BuildForm(RenderTreeBuilder form)
        {
            form.OpenComponent<DataAnnotationsValidator>(20);
            form.CloseComponent();
            // This is the validator HandleValidSubmit clears before posting and fills from a
            // WebServiceException afterwards.
            form.OpenComponent<WebServiceValidator>(22);
            form.AddComponentReferenceCapture(23, value => webServiceValidator = (WebServiceValidator)value);
            form.CloseComponent();
            form.OpenComponent<ValidationSummary>(25);
            form.CloseComponent();

            form.OpenElement(27, "div");
            form.AddAttribute(28, "class", "row");

            form.OpenElement(29, "div");
            form.AddAttribute(30, "class", "col-md-4");
            form.OpenElement(31, "div");
            form.AddAttribute(32, "class", "form-group");
            form.OpenElement(33, "label");
            form.AddContent(34, T["CodeLabel|Code"]);
            form.AddContent(35, ":");
            form.CloseElement();
            form.OpenComponent<InputText>(37);
            form.AddAttribute(38, "type", "text");
            form.AddAttribute(39, "class", "form-control");
            form.AddAttribute(40, "required", true);
            form.AddAttribute(41, "Value", areaModel.Code);
            form.AddAttribute(42, "ValueChanged", EventCallback.Factory.Create<string>(this, value => areaModel.Code = value));
            form.AddAttribute(43, "ValueExpression", (Expression<Func<string>>)(() => areaModel.Code));
            form.CloseComponent();
            form.OpenComponent<ValidationMessage<string>>(45);
            form.AddAttribute(46, "For", (Expression<Func<string>>)(() => areaModel.Code));
            form.CloseComponent();
            form.CloseElement();
            form.CloseElement();

            form.OpenElement(48, "div");
            form.AddAttribute(49, "class", "col-md-4");
            form.OpenElement(50, "div");
            form.AddAttribute(51, "class", "form-group");
            form.OpenElement(52, "label");
            form.AddContent(53, T["NameLabel|Name"]);
            form.AddContent(54, ":");
            form.CloseElement();
            form.OpenComponent<InputText>(56);
            form.AddAttribute(57, "type", "text");
            form.AddAttribute(58, "class", "form-control");
            form.AddAttribute(59, "required", true);
            form.AddAttribute(60, "Value", areaModel.Name);
            form.AddAttribute(61, "ValueChanged", EventCallback.Factory.Create<string>(this, value => areaModel.Name = value));
            form.AddAttribute(62, "ValueExpression", (Expression<Func<string>>)(() => areaModel.Name));
            form.CloseComponent();
            form.OpenComponent<ValidationMessage<string>>(64);
            form.AddAttribute(65, "For", (Expression<Func<string>>)(() => areaModel.Name));
            form.CloseComponent();
            form.CloseElement();
            form.CloseElement();

            form.CloseElement();

            form.AddMarkupContent(66, "<hr>");

            form.OpenElement(67, "div");
            form.AddAttribute(68, "class", "row");
            form.OpenElement(69, "div");
            form.AddAttribute(70, "class", "col-md-12");
            form.OpenElement(71, "label");
            form.AddContent(72, T["AddressLabel|Address"]);
            form.AddContent(73, ":");
            form.CloseElement();
            form.OpenComponent<InputTextArea>(75);
            form.AddAttribute(76, "type", "text");
            form.AddAttribute(77, "rows", "4");
            form.AddAttribute(78, "class", "form-control mb-3");
            form.AddAttribute(79, "Value", areaModel.Address);
            form.AddAttribute(80, "ValueChanged", EventCallback.Factory.Create<string>(this, value => areaModel.Address = value));
            form.AddAttribute(81, "ValueExpression", (Expression<Func<string>>)(() => areaModel.Address));
            form.CloseComponent();
            form.OpenComponent<ValidationMessage<string>>(83);
            form.AddAttribute(84, "For", (Expression<Func<string>>)(() => areaModel.Address));
            form.CloseComponent();
            form.CloseElement();
            form.CloseElement();

            form.OpenElement(86, "div");
            form.AddAttribute(87, "class", "row");

            form.OpenElement(88, "div");
            form.AddAttribute(89, "class", "col-md-2");
            form.OpenElement(90, "label");
            form.AddContent(91, T["PostcodeLabel|Postcode"]);
            form.AddContent(92, ":");
            form.CloseElement();
            form.OpenComponent<InputText>(94);
            form.AddAttribute(95, "type", "text");
            form.AddAttribute(96, "class", "form-control");
            form.AddAttribute(97, "Value", areaModel.Postcode);
            form.AddAttribute(98, "ValueChanged", EventCallback.Factory.Create<string>(this, value => areaModel.Postcode = value));
            form.AddAttribute(99, "ValueExpression", (Expression<Func<string>>)(() => areaModel.Postcode));
            form.CloseComponent();
            form.OpenComponent<ValidationMessage<string>>(101);
            form.AddAttribute(102, "For", (Expression<Func<string>>)(() => areaModel.Postcode));
            form.CloseComponent();
            form.CloseElement();

            form.OpenElement(104, "div");
            form.AddAttribute(105, "class", "col-md-6");
            form.OpenElement(106, "div");
            form.AddAttribute(107, "class", "form-group");
            // The select appears only once countryList has loaded; before that only the link label
            // is shown.
            form.AddContent(108, ModelListModalLink<CountryModel>(T["CountryLabel|Country:"]));
            if (countryList != null)
            {
                form.OpenComponent<DynamicSelect<CountryModel>>(109);
                form.AddAttribute(110, "FieldName", "CountryId");
                // Items match by Id, so a selection still matches after a list reload creates new
                // instances, and the placeholder with a null Id matches another null Id.
                form.AddAttribute(111, "IsInstance", new Func<CountryModel, CountryModel, bool>((m1, m2) => m1.Id == m2.Id));
                form.AddAttribute(112, "SelectedItem", countryModel);
                form.AddAttribute(113, "Items", (IEnumerable<CountryModel>)countryList.Results);
                form.AddAttribute(114, "OnSelectedItemChanged", EventCallback.Factory.Create<CountryModel>(this, n => OnSelectCountry(n)));
                // Case-insensitive contains on NativeName: search "ita" against "Italia" compares
                // "ITALIA" with "ITA" and matches; entries with a null or empty name never match.
                form.AddAttribute(115, "SearchFilter", new Func<CountryModel, string, bool>((c, search) =>
                    !string.IsNullOrEmpty(c.NativeName) && c.NativeName.ToUpper().Contains(search.ToUpper())));
                form.AddAttribute(116, "Item", (RenderFragment<CountryModel>)(n => item => item.AddContent(117, n?.NativeName)));
                form.CloseComponent();
            }
            form.CloseElement();
            form.CloseElement();

            form.CloseElement();

            form.AddMarkupContent(118, "<hr>");

            form.OpenElement(119, "div");
            form.AddAttribute(120, "class", "row");
            form.OpenElement(121, "div");
            form.AddAttribute(122, "class", "col-md-6");
            form.OpenElement(123, "div");
            form.AddAttribute(124, "class", "form-group");
            form.AddContent(125, ModelListModalLink<ProjectsModel>(T["ProjectLabel|Project:"]));
            if (projectList != null)
            {
                form.OpenComponent<DynamicSelect<ProjectModel>>(126);
                form.AddAttribute(127, "FieldName", "ProjectId");
                // Same Id-based matching as the country select, so the separately fetched
                // projectModel is recognised in the list.
                form.AddAttribute(128, "IsInstance", new Func<ProjectModel, ProjectModel, bool>((m1, m2) => m1.Id == m2.Id));
                form.AddAttribute(129, "SelectedItem", projectModel);
                form.AddAttribute(130, "Items", (IEnumerable<ProjectModel>)projectList.Results);
                form.AddAttribute(131, "OnSelectedItemChanged", EventCallback.Factory.Create<ProjectModel>(this, n => OnSelectProject(n)));
                // Uppercases both sides, so "site" finds a project named "North Site"; unnamed
                // projects are filtered out.
                form.AddAttribute(132, "SearchFilter", new Func<ProjectModel, string, bool>((p, search) =>
                    !string.IsNullOrEmpty(p.Name) && p.Name.ToUpper().Contains(search.ToUpper())));
                form.AddAttribute(133, "Item", (RenderFragment<ProjectModel>)(n => item => item.AddContent(134, n?.Name)));
                form.CloseComponent();
            }
            form.CloseElement();
            form.CloseElement();
            form.CloseElement();

            form.AddMarkupContent(135, "<hr>");

            form.OpenElement(136, "div");
            form.AddAttribute(137, "class", "row");
            form.OpenElement(138, "div");
            form.AddAttribute(139, "class", "col-md-12");
            form.OpenComponent<DataGroupSelect>(140);
            // The chosen group's id is written straight into areaModel, unlike project and
            // country, which are held in separate fields until save.
            form.AddAttribute(141, "ValueChanged", EventCallback.Factory.Create<DataGroupModel>(this, d => OnDataGroupSelected(d)));
            // Preselects the group the area already has, or none when DataGroupId is null.
            form.AddAttribute(142, "Id", areaModel.DataGroupId);
            form.CloseComponent();
            form.CloseElement();
            form.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Gives EditForm-related code a non-null context before the real model exists.
            editContext = new EditContext(new AreaModel());
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            await ExecuteWithSpinner(async () =>
            {
                // Guarded by the base class's isFirstRender flag, so the loading below runs only
                // while that flag is set; otherwise a parameter pass leaves areaModel and the
                // picks as they are.
                if (isFirstRender)
                {
                    areaModel = (await Client.GetAsync(new GetAreaById { AreaId = Id })).Item;

                    // Both lists must load before the picks below, because each fallback takes
                    // Results[0], the placeholder inserted by LoadProjects and LoadCountries.
                    await LoadProjects();
                    await LoadCountries();

                    if (areaModel != null)
                    {
                        if (areaModel.ProjectId != null)
                        {
                            // The saved project is fetched by id instead of being looked up in
                            // projectList; the select still highlights it because IsInstance
                            // compares Ids.
                            projectModel = (await Client.GetAsync(new GetProjectById { ProjectId = areaModel.ProjectId })).Item;
                        }
                        else
                        {
                            // No project on the area, so the placeholder is selected; its Id is
                            // null, which the save sends as a null ProjectId.
                            projectModel = projectList.Results[0];
                        }
                                     
                        if( areaModel.CountryId != null)
                        {
                            // Fetched by id for the same reason as the project, and matched in the
                            // select by Id.
                            countryModel = (await Client.GetAsync(new GetCountryById { Id = areaModel.CountryId })).Item;
                        }
                        else
                        {
                            countryModel = countryList.Results[0];
                        }
                    }
                    else
                    {                       
                        // No area exists for this Id: a new model gets a fresh GUID string so
                        // CreateUpdateArea always receives an id, and both picks start on their
                        // placeholders.
                        areaModel = new AreaModel
                        {
                            Id = Guid.NewGuid().ToString() 
                        };
                        projectModel = projectList.Results[0];
                        countryModel = countryList.Results[0];
                    }

                    // The context is rebuilt around the real model; the validators and the modal
                    // must see this instance, not the empty one made in OnInitializedAsync.
                    editContext = new EditContext(areaModel);
                    ModalInstance.SetEditContext(editContext);
                }          
            });
        }

        /// <summary>
        /// Posts the whole area as one CreateUpdateArea command, returning true and closing the
        /// modal on success, or false with errors shown in the form.
        /// </summary>
        protected async Task<bool> HandleValidSubmit()
        {
            // Clearing first keeps messages from an earlier failed attempt from lingering beside
            // the new result.
            webServiceValidator.ClearErrors();
            try
            {
                await ExecuteWithSpinner(async () =>
                {
                    // Ids are strings in the models but Guid? in the command: a null id becomes
                    // null, otherwise Guid.Parse runs, which throws FormatException for a non-GUID
                    // string, and the handler below does not catch that.
                    await Client.PostAsync(new CreateUpdateArea
                    {
                        Id = areaModel.Id,                   
                        Code = areaModel.Code,
                        Name = areaModel.Name,
                        Address = areaModel.Address,
                        Postcode = areaModel.Postcode,
                        CountryId = countryModel.Id == null ? (Guid?)null : Guid.Parse(countryModel.Id), 
                        ProjectId = projectModel.Id == null ? (Guid?)null : Guid.Parse(projectModel.Id),
                        DataGroupId = areaModel.DataGroupId == null ? null : Guid.Parse(areaModel.DataGroupId)
                    });
                });
                // Reached only after the post succeeded; the modal is closed with an Ok(true)
                // result.
                await ModalInstance.ForceCloseAsync(ModalResult.Ok(true));
                return true;
            }
            catch (WebServiceException webEx)
            {
                // Server-side validation errors are shown in the form and the modal stays open for
                // another try.
                webServiceValidator.DisplayErrors(webEx);
            }

            return false;
        }

        /// <summary>
        /// Keeps the pick, then reloads the list; the new instances still match the pick because
        /// IsInstance compares Ids.
        /// </summary>
        private async Task OnSelectProject(ProjectModel project)
        {
            projectModel = project;
            await LoadProjects();
        }

        /// <summary>
        /// Replaces projectList on each call and puts a nameless-id placeholder at index 0, so
        /// after a load Results[0] is always that placeholder.
        /// </summary>
        private async Task LoadProjects()
        {
            projectList = await Client.GetAsync<QueryList<ProjectModel>>(new GetProjects());

            // The placeholder has no Id, which is how choosing it maps to a null ProjectId on
            // save.
            projectList.Results.Insert(0, new ProjectModel
            {
                Name = T["SelectProject|Select Project..."]
            });
        }

        private void OnDataGroupSelected( DataGroupModel dataGroup)
        {
            // Only the id is kept; the DataGroupModel itself is not stored.
            areaModel.DataGroupId = dataGroup.Id;
        }

        /// <summary>
        /// Same flow as OnSelectProject: store the pick, then reload countries.
        /// </summary>
        private async Task OnSelectCountry(CountryModel country)
        {
            countryModel = country;
            await LoadCountries();
        }
        /// <summary>
        /// Replaces countryList and inserts a placeholder with no Id at index 0, which the
        /// fallbacks in OnParametersSetAsync select.
        /// </summary>
        private async Task LoadCountries()
        {
            countryList = await Client.GetAsync(new GetCountries());

            countryList.Results.Insert(0, new CountryModel
            {
                NativeName = T["SelectCountry|Select Country"]
            });
        }
    }
}
