/*
 * Loads one look-up record by Id, or starts a new one with a fresh Guid when the fetch returns no
 * item, and lets the user edit it across Details, Attributes and JSON tabs before posting every
 * field in a single CreateUpdateLookUp request. On the first parameter set it fetches the record
 * and the project, data group and hierarchy lists, each list getting a placeholder with a null Id
 * at index 0, and then resolves the record's stored ids into selected objects or that placeholder.
 * The markup is built by hand on RenderTreeBuilder, and the helper methods wrap each piece in a
 * region so their sequence numbers can restart at zero. The selected project, hierarchy and data
 * group live in their own fields rather than on the look-up model, and the save reads them from
 * there. Server errors are shown through WebServiceValidator, and a successful save force-closes
 * the modal with an Ok result.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using System.Threading.Tasks;
using System.Linq;
using System.Linq.Expressions;
using ServiceStack;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using System.Collections.Generic;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Queries;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Commands;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.ServiceModel.Infrastructure;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.ServiceModel.Domain.Projects.Queries;
using Velvobex.Portal.ServiceModel.Domain.Projects.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.Asset.Queries;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using GetLookUpById = Velvobex.Portal.ServiceModel.Domain.Location.Queries.GetLookUpById;

namespace Velvobex.Portal.Blazor.Modals.Administration.Settings
{
    [ModelModal(typeof(LookUpModel))]
    [Modal("LookUp", ModalSize.ExtraLarge)]
    public class LookUpModal : VelvobexComponentBase
    {
        /// <summary>
        /// Cascaded from the hosting modal; used to register the edit context once loaded, to close
        /// on the Close button and to force-close after a successful save.
        /// </summary>
        [CascadingParameter] ModalInstance _ModalInstance { get; set; }
        /// <summary>
        /// Id of the look-up to edit; when the GetLookUpById call returns no item,
        /// OnParametersSetAsync builds a new record instead.
        /// </summary>
        [Parameter] public string Id { get; set; }

        /// <summary>
        /// Starts over a blank model in OnInitializedAsync and is replaced by one over _lookUpModel
        /// after the first load; the EditForm binds to whichever instance is current when it
        /// renders.
        /// </summary>
        EditContext _editContext;
        /// <summary>
        /// Filled by the component reference capture in RenderForm, so it stays null until the form
        /// has rendered at least once; HandleValidSubmit clears and fills its errors.
        /// </summary>
        WebServiceValidator _webServiceValidator;
        LookUpModel _lookUpModel;
        /// <summary>
        /// Each list below gets a placeholder with a null Id at index 0 from its Load method; the
        /// matching model field holds the current choice, which can be that placeholder, a list
        /// item, or an object fetched by Id.
        /// </summary>
        QueryList<ProjectModel> _projectList;
        ProjectModel _projectModel;
        QueryList<DataGroupModel> _dataGroupList;
        /// <summary>
        /// Set on first load and by OnSelectDataGroup; HandleValidSubmit reads its Id as the data
        /// group to save.
        /// </summary>
        DataGroupModel _dataGroupModel;
        QueryList<AssetHierarchyModel> _hierarchyList;
        AssetHierarchyModel _hierarchyModel;
        /// <summary>
        /// Only JSONChanged assigns it, and always to true, on each input event in the JSON text
        /// area.
        /// </summary>
        bool _jsonChanged { get; set; }

        /// <summary>
        /// Builds the modal with its header, tabbed edit form and footer buttons.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers here are fixed literals, which Blazor's diffing needs in order to
            // match frames between renders.
            builder.OpenComponent<ModalComponent>(0);
            builder.AddAttribute(1, "Header", (RenderFragment)(header =>
            {
                header.OpenElement(0, "h5");
                header.AddAttribute(1, "class", "modal-title");
                header.AddContent(2, (string)T["LookUpLabel|Look Up"]);
                header.CloseElement();
            }));
            builder.AddAttribute(2, "Body", (RenderFragment)RenderBody);
            builder.AddAttribute(3, "Footer", (RenderFragment)RenderFooter);
            builder.CloseComponent();
        }

        private void RenderBody(RenderTreeBuilder builder)
        {
            // Rendered ahead of the form, so it exists even while the body has no form yet; the
            // capture stores the instance in Block.
            builder.OpenComponent<Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
            builder.CloseComponent();

            // Until OnParametersSetAsync has set the model, the body holds only the Block.
            if (_lookUpModel != null)
            {
                builder.OpenComponent<EditForm>(3);
                builder.AddAttribute(4, "EditContext", _editContext);
                // The lambda ignores the EditContext argument and hands the RenderForm method
                // group over as the child content; the form itself binds to the _editContext
                // field.
                builder.AddAttribute(5, "ChildContent", (RenderFragment<EditContext>)(context => RenderForm));
                builder.CloseComponent();
            }
        }

        private void RenderForm(RenderTreeBuilder builder)
        {
            // DataAnnotationsValidator checks the model's attributes, WebServiceValidator carries
            // server-side errors, and ValidationSummary lists messages from both.
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.OpenComponent<WebServiceValidator>(1);
            builder.AddComponentReferenceCapture(2, value => _webServiceValidator = (WebServiceValidator)value);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(3);
            builder.CloseComponent();

            builder.OpenComponent<TabContainer>(4);
            builder.AddAttribute(5, "Tabs", (RenderFragment)(tabs =>
            {
                // Each tab gets its own region number, 0 to 2, so RenderTab can reuse the same
                // inner sequence numbers for all three.
                RenderTab(tabs, 0, T["DetailsTab|Details"], "far fa-info", RenderDetailsTab);
                RenderTab(tabs, 1, T["AttributesTab|Attributes"], "far fa-list", RenderAttributesTab);
                RenderTab(tabs, 2, T["JSONTab|JSON"], "far fa-code", RenderJsonTab);
            }));
            builder.CloseComponent();
        }

        private static void RenderTab(RenderTreeBuilder builder, int region, string title, string icon, RenderFragment content)
        {
            // A region gives the helper's frames their own sequence-number scope, so callers only
            // need a distinct region number per call, not unique numbers across the whole tree.
            builder.OpenRegion(region);
            builder.OpenComponent<Tab>(0);
            builder.AddAttribute(1, "Title", title);
            builder.AddAttribute(2, "Icon", icon);
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void RenderDetailsTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row mb-1");
            // Each field passes its current value, a setter for ValueChanged and an expression
            // that the input and its ValidationMessage use to identify the bound property.
            RenderTextInput(builder, 4, "col-md-8", T["NameLabel|Name"], _lookUpModel.Name, value => _lookUpModel.Name = value, () => _lookUpModel.Name);
            RenderTextInput(builder, 5, "col-md-4", T["CodeLabel|Code"], _lookUpModel.Code, value => _lookUpModel.Code = value, () => _lookUpModel.Code);
            builder.CloseElement();

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "row mb-1");
            RenderTextInput(builder, 8, "col-md-6", T["PrimaryFilterLabel|Primary Filter"], _lookUpModel.PrimaryFilter, value => _lookUpModel.PrimaryFilter = value, () => _lookUpModel.PrimaryFilter);
            RenderTextInput(builder, 9, "col-md-6", T["SecondaryFilterLabel|Secondary Filter"], _lookUpModel.SecondaryFilter, value => _lookUpModel.SecondaryFilter = value, () => _lookUpModel.SecondaryFilter);
            builder.CloseElement();

            builder.AddMarkupContent(10, "<hr>");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "row mb-1");
            // TValue for the number input is inferred from the CustomFlag property type.
            RenderNumberInput(builder, 13, "col-md-2", T["CustomFlagLabel|Custom Flag"], _lookUpModel.CustomFlag, value => _lookUpModel.CustomFlag = value, () => _lookUpModel.CustomFlag);
            RenderTextInput(builder, 14, "col-md-5", T["ExternalReferenceLabel|External Reference"], _lookUpModel.ExternalReference, value => _lookUpModel.ExternalReference = value, () => _lookUpModel.ExternalReference);
            RenderTextInput(builder, 15, "col-md-5", T["KeyLabel|Key"], _lookUpModel.Key, value => _lookUpModel.Key = value, () => _lookUpModel.Key);
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "row mb-1");
            // Project and hierarchy pickers share one row and take regions 18 and 19.
            RenderProjectSelect(builder, 18);
            RenderHierarchySelect(builder, 19);
            builder.CloseElement();

            builder.AddMarkupContent(20, "<hr>");

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "row");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "col-md-12");
            // The select receives the record's stored DataGroupId, but a choice goes to
            // OnSelectDataGroup and updates only _dataGroupModel, so _lookUpModel.DataGroupId
            // keeps its loaded value.
            builder.OpenComponent<DataGroupSelect>(25);
            builder.AddAttribute(26, "ValueChanged", EventCallback.Factory.Create<DataGroupModel>(this, d => OnSelectDataGroup(d)));
            builder.AddAttribute(27, "Id", _lookUpModel.DataGroupId);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        private void RenderProjectSelect(RenderTreeBuilder builder, int region)
        {
            builder.OpenRegion(region);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-6");
            builder.AddContent(2, ModelListModalLink<ProjectsModel>((string)T["ProjectLabel|Project"] + ":"));
            // Before LoadProjects has run, the dropdown is left out, but the validation message
            // below still renders.
            if (_projectList != null)
            {
                // Re-resolves the selection against the freshly loaded list by Id, so SelectedItem
                // is the same instance as one of the Items. The placeholder at index 0 has a null
                // Id. A null selection therefore matches it, since null?.Id is null, and so does
                // the placeholder itself. A project missing from the list keeps the fetched one.
                _projectModel = _projectList.Results.FirstOrDefault(c => c.Id == _projectModel?.Id) ?? _projectModel;
                builder.OpenComponent<DynamicSelect<ProjectModel>>(3);
                builder.AddAttribute(4, "FieldName", "ProjectId");
                builder.AddAttribute(5, "SelectedItem", _projectModel);
                builder.AddAttribute(6, "Items", (IEnumerable<ProjectModel>)_projectList.Results);
                builder.AddAttribute(7, "OnSelectedItemChanged", EventCallback.Factory.Create<ProjectModel>(this, n => OnSelectProject(n)));
                // Match is case-insensitive by upper-casing both sides; for example, search "ab"
                // matches "Cab" because "CAB" contains "AB". Items with a blank Name never match.
                builder.AddAttribute(8, "SearchFilter", new Func<ProjectModel, string, bool>((p, search) =>
                    !string.IsNullOrWhiteSpace(p.Name) && p.Name.ToUpper().Contains(search.ToUpper())));
                // Each option shows the item's Name, null-safe on the item.
                builder.AddAttribute(9, "Item", (RenderFragment<ProjectModel>)(n => item => item.AddContent(0, n?.Name)));
                builder.CloseComponent();
            }
            // The field identifier is built from whatever _projectModel object is current at
            // render, with field name Id, not from a property of the look-up model.
            RenderValidationMessage(builder, 10, () => _projectModel.Id);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderHierarchySelect(RenderTreeBuilder builder, int region)
        {
            builder.OpenRegion(region);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-6");
            builder.AddContent(2, ModelListModalLink<AssetHierarchyModel>((string)T["HierarchyLabel|Hierarchy"] + ":"));
            if (_hierarchyList != null)
            {
                // This assignment runs during rendering, so rendering alone can swap
                // _hierarchyModel for the list's instance with the same Id; HandleValidSubmit then
                // reads that resolved object.
                _hierarchyModel = _hierarchyList.Results.FirstOrDefault(c => c.Id == _hierarchyModel?.Id) ?? _hierarchyModel;
                builder.OpenComponent<DynamicSelect<AssetHierarchyModel>>(3);
                builder.AddAttribute(4, "FieldName", "HierarchyId");
                builder.AddAttribute(5, "SelectedItem", _hierarchyModel);
                builder.AddAttribute(6, "Items", (IEnumerable<AssetHierarchyModel>)_hierarchyList.Results);
                builder.AddAttribute(7, "OnSelectedItemChanged", EventCallback.Factory.Create<AssetHierarchyModel>(this, n => OnSelectHierarchy(n)));
                builder.AddAttribute(8, "SearchFilter", new Func<AssetHierarchyModel, string, bool>((p, search) =>
                    !string.IsNullOrWhiteSpace(p.Name) && p.Name.ToUpper().Contains(search.ToUpper())));
                builder.AddAttribute(9, "Item", (RenderFragment<AssetHierarchyModel>)(n => item => item.AddContent(0, n?.Name)));
                builder.CloseComponent();
            }
            // As with projects, messages are keyed to the current hierarchy object's Id.
            RenderValidationMessage(builder, 10, () => _hierarchyModel.Id);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderAttributesTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row mb-1");
            // The last argument is evaluated at render time, so attribute 1 shows its validation
            // message only while it holds a value; attributes 2 and 3 always show theirs.
            RenderNumberInput(builder, 4, "col-md-4", T["NumericAttribute1Label|Numeric Attribute 1"], _lookUpModel.NumericAttribute1, value => _lookUpModel.NumericAttribute1 = value, () => _lookUpModel.NumericAttribute1, _lookUpModel.NumericAttribute1.HasValue);
            RenderNumberInput(builder, 5, "col-md-4", T["NumericAttribute2Label|Numeric Attribute 2"], _lookUpModel.NumericAttribute2, value => _lookUpModel.NumericAttribute2 = value, () => _lookUpModel.NumericAttribute2);
            RenderNumberInput(builder, 6, "col-md-4", T["NumericAttribute3Label|Numeric Attribute 3"], _lookUpModel.NumericAttribute3, value => _lookUpModel.NumericAttribute3 = value, () => _lookUpModel.NumericAttribute3);
            builder.CloseElement();

            builder.AddMarkupContent(7, "<hr>");

            // The twelve text attributes each take a full-width row in regions 8 to 19.
            RenderTextRow(builder, 8, T["TextAttribute1|Text Attribute 1"], _lookUpModel.TextAttribute1, value => _lookUpModel.TextAttribute1 = value, () => _lookUpModel.TextAttribute1);
            RenderTextRow(builder, 9, T["TextAttribute2|Text Attribute 2"], _lookUpModel.TextAttribute2, value => _lookUpModel.TextAttribute2 = value, () => _lookUpModel.TextAttribute2);
            RenderTextRow(builder, 10, T["TextAttribute3|Text Attribute 3"], _lookUpModel.TextAttribute3, value => _lookUpModel.TextAttribute3 = value, () => _lookUpModel.TextAttribute3);
            RenderTextRow(builder, 11, T["TextAttribute4|Text Attribute 4"], _lookUpModel.TextAttribute4, value => _lookUpModel.TextAttribute4 = value, () => _lookUpModel.TextAttribute4);
            RenderTextRow(builder, 12, T["TextAttribute5|Text Attribute 5"], _lookUpModel.TextAttribute5, value => _lookUpModel.TextAttribute5 = value, () => _lookUpModel.TextAttribute5);
            RenderTextRow(builder, 13, T["TextAttribute6|Text Attribute 6"], _lookUpModel.TextAttribute6, value => _lookUpModel.TextAttribute6 = value, () => _lookUpModel.TextAttribute6);
            RenderTextRow(builder, 14, T["TextAttribute7|Text Attribute 7"], _lookUpModel.TextAttribute7, value => _lookUpModel.TextAttribute7 = value, () => _lookUpModel.TextAttribute7);
            RenderTextRow(builder, 15, T["TextAttribute8|Text Attribute 8"], _lookUpModel.TextAttribute8, value => _lookUpModel.TextAttribute8 = value, () => _lookUpModel.TextAttribute8);
            RenderTextRow(builder, 16, T["TextAttribute9|Text Attribute 9"], _lookUpModel.TextAttribute9, value => _lookUpModel.TextAttribute9 = value, () => _lookUpModel.TextAttribute9);
            RenderTextRow(builder, 17, T["TextAttribute10|Text Attribute 10"], _lookUpModel.TextAttribute10, value => _lookUpModel.TextAttribute10 = value, () => _lookUpModel.TextAttribute10);
            RenderTextRow(builder, 18, T["TextAttribute11|Text Attribute 11"], _lookUpModel.TextAttribute11, value => _lookUpModel.TextAttribute11 = value, () => _lookUpModel.TextAttribute11);
            RenderTextRow(builder, 19, T["TextAttribute12|Text Attribute 12"], _lookUpModel.TextAttribute12, value => _lookUpModel.TextAttribute12 = value, () => _lookUpModel.TextAttribute12);

            builder.CloseElement();
        }

        private void RenderJsonTab(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            builder.AddContent(1, (string)T["JSONLabel|JSON"]);
            builder.AddContent(2, ":");
            builder.CloseElement();

            // Value is updated through ValueChanged on the text area's change event, while the
            // extra oninput attribute fires JSONChanged on every keystroke.
            builder.OpenComponent<InputTextArea>(3);
            builder.AddAttribute(4, "class", "form-control");
            builder.AddAttribute(5, "rows", "12");
            builder.AddAttribute(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, JSONChanged));
            builder.AddAttribute(7, "Value", _lookUpModel.JSON);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _lookUpModel.JSON = value));
            builder.AddAttribute(9, "ValueExpression", (Expression<Func<string>>)(() => _lookUpModel.JSON));
            builder.CloseComponent();
        }

        private void RenderFooter(RenderTreeBuilder builder)
        {
            // The click calls HandleValidSubmit directly, and the bool it returns is discarded by
            // the callback.
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", "submit");
            builder.AddAttribute(2, "class", "mb-1 btn btn-success text-white");
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create(this, () => HandleValidSubmit()));
            builder.AddContent(4, (string)T["Global_Save|Save"]);
            builder.CloseElement();

            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "type", "button");
            builder.AddAttribute(7, "class", "mb-1 btn btn-danger text-white");
            // Closes through CloseAsync, whereas a successful save uses ForceCloseAsync.
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create(this, () => _ModalInstance.CloseAsync()));
            builder.AddContent(9, (string)T["Global_Close|Close"]);
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps one text input in its own full-width row so the Attributes tab can stack rows with
        /// one call each.
        /// </summary>
        private void RenderTextRow(RenderTreeBuilder builder, int region, string label, string value, Action<string> setter, Expression<Func<string>> field)
        {
            builder.OpenRegion(region);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-1");
            RenderTextInput(builder, 2, "col-md-12", label, value, setter, field);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderTextInput(RenderTreeBuilder builder, int region, string columnClass, string label, string value, Action<string> setter, Expression<Func<string>> field)
        {
            RenderInput<InputText, string>(builder, region, columnClass, label, "text", value, setter, field, true);
        }

        /// <summary>
        /// Passes "number" as the input type; showValidation defaults to true, and only
        /// NumericAttribute1 sets it from a runtime value.
        /// </summary>
        private void RenderNumberInput<TValue>(RenderTreeBuilder builder, int region, string columnClass, string label, TValue value, Action<TValue> setter, Expression<Func<TValue>> field, bool showValidation = true)
        {
            RenderInput<InputNumber<TValue>, TValue>(builder, region, columnClass, label, "number", value, setter, field, showValidation);
        }

        /// <summary>
        /// TInput is any InputBase-style component. Value, ValueChanged and ValueExpression are
        /// supplied together because InputBase throws when ValueExpression is missing.
        /// </summary>
        private void RenderInput<TInput, TValue>(RenderTreeBuilder builder, int region, string columnClass, string label, string inputType, TValue value, Action<TValue> setter, Expression<Func<TValue>> field, bool showValidation)
            where TInput : IComponent
        {
            builder.OpenRegion(region);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", columnClass);
            builder.OpenElement(2, "label");
            builder.AddContent(3, label);
            builder.AddContent(4, ":");
            builder.CloseElement();
            builder.OpenComponent<TInput>(5);
            // "type" and "class" are not component parameters, so they reach the rendered input
            // element as extra attributes.
            builder.AddAttribute(6, "type", inputType);
            builder.AddAttribute(7, "class", "form-control");
            builder.AddAttribute(8, "Value", value);
            builder.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<TValue>(this, setter));
            builder.AddAttribute(10, "ValueExpression", field);
            builder.CloseComponent();
            // The message uses the same expression as the input, so it shows errors for exactly
            // that field.
            if (showValidation)
            {
                RenderValidationMessage(builder, 11, field);
            }
            builder.CloseElement();
            builder.CloseRegion();
        }

        private static void RenderValidationMessage<TValue>(RenderTreeBuilder builder, int region, Expression<Func<TValue>> field)
        {
            builder.OpenRegion(region);
            // ValidationMessage resolves the For expression into model and field name to find
            // messages in the cascaded EditContext.
            builder.OpenComponent<ValidationMessage<TValue>>(0);
            builder.AddAttribute(1, "For", field);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Init lookUp as blank
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The base initialisation runs first, before the placeholder context is created.
            await base.OnInitializedAsync();

            // Gives _editContext a non-null value before any data is loaded.
            _editContext = new EditContext(new LookUpModel());
        }

        /// <summary>
        /// Prepare our component's input parameters.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            //No need to call this whole process on subsequent renders.
            await ExecuteWithSpinner(async () =>
            {
                // isFirstRender limits the fetching below to a single pass; later parameter sets
                // only rerun the wrapper.
                if (isFirstRender)
                {
                    // Grab lookup through the API via the Id. 
                    var result = await Client.GetAsync<QuerySingleton<LookUpModel>>(new GetLookUpById { Id = Id });
                    // A null Item leads to the new-record branch below.
                    _lookUpModel = result.Item;

                    // The three lists must load before the selections are resolved, because every
                    // fallback reads the placeholder at Results[0].
                    await LoadDataGroups();
                    await LoadProjects();
                    await LoadHierarchies();

                    if (_lookUpModel != null)
                    {
                        // A null Id or one equal to Guid.Empty's text counts as no project and
                        // falls back to the placeholder.
                        if (_lookUpModel.ProjectId != Guid.Empty.ToString() && _lookUpModel.ProjectId != null)
                        {
                            //Project exists 
                            //Grab project through the API and Id.
                            var projectResult = await Client.GetAsync(new GetProjectById { ProjectId = _lookUpModel.ProjectId });
                            // The fetched object is a separate instance from the list entries;
                            // RenderProjectSelect later swaps it for the list item with the same
                            // Id.
                            _projectModel = projectResult.Item;
                        }
                        else
                        {
                            _projectModel = _projectList.Results[0];
                        }

                        if (_lookUpModel.HierarchyId != Guid.Empty.ToString() && _lookUpModel.HierarchyId != null)
                        {
                            //Hierarchy exists 
                            //Grab hierarchy through the API and HierarchyId.
                            var hierarchyResult = await Client.GetAsync(new GetAssetHierarchyById { HierarchyId = _lookUpModel.HierarchyId });
                            _hierarchyModel = hierarchyResult.Item;
                        }
                        else
                        {
                           _hierarchyModel = _hierarchyList.Results[0];
                        }

                        // Same rule as above: a null or Guid.Empty id selects the placeholder.
                        if (_lookUpModel.DataGroupId != Guid.Empty.ToString() && _lookUpModel.DataGroupId != null)
                        {
                            //DataGroup exists 
                            //Grab DataGroup through the API and DataGroupId.
                            var dataGroupResult = await Client.GetAsync(new GetDataGroupById { DataGroupId = _lookUpModel.DataGroupId });
                            _dataGroupModel = dataGroupResult.Item;
                        }
                        else
                        {
                            _dataGroupModel = _dataGroupList.Results[0];
                        }
                    }
                    else
                    {
                        // A new record gets a client-generated Guid as its Id, which is sent
                        // unchanged on save, and every picker starts on its placeholder.
                        _lookUpModel = new LookUpModel { Id = Guid.NewGuid().ToString(), IsNew = true };
                        _projectModel = _projectList.Results[0];
                        _dataGroupModel = _dataGroupList.Results[0];
                        _hierarchyModel = _hierarchyList.Results[0];
                    }

                    // The context is rebuilt over the loaded or new model and handed to the modal
                    // instance, so validation applies to the real record.
                    _editContext = new EditContext(_lookUpModel);
                    _ModalInstance.SetEditContext(_editContext);
                }
            });
        }

        /// <summary>
        /// Update our LookUp.
        /// </summary>
        protected async Task<bool> HandleValidSubmit()
        {
            // Errors from an earlier failed save are cleared first so only the current attempt's
            // errors show.
            _webServiceValidator.ClearErrors();

            try
            {
                await ExecuteWithSpinner(async () =>
                {
                    // Ids are converted from the selected objects, not the model: a placeholder's
                    // null Id is sent as null, and any other Id is parsed with Guid.Parse, which
                    // needs GUID text. All other fields are copied from _lookUpModel as they are.
                    await Client.PostAsync(new CreateUpdateLookUp
                    {
                        Id = _lookUpModel.Id,
                        Name = _lookUpModel.Name,
                        Code = _lookUpModel.Code,
                        PrimaryFilter = _lookUpModel.PrimaryFilter,
                        SecondaryFilter = _lookUpModel.SecondaryFilter,
                        CustomFlag = _lookUpModel.CustomFlag,
                        ExternalReference = _lookUpModel.ExternalReference,
                        Key = _lookUpModel.Key,
                        ProjectId = _projectModel.Id == null ? null : Guid.Parse(_projectModel.Id),
                        HierarchyId = _hierarchyModel.Id == null ? null : Guid.Parse(_hierarchyModel.Id),
                        DataGroupId = _dataGroupModel.Id == null ? null : Guid.Parse(_dataGroupModel.Id),
                        NumericAttribute1 = _lookUpModel.NumericAttribute1,
                        NumericAttribute2 = _lookUpModel.NumericAttribute2,
                        NumericAttribute3 = _lookUpModel.NumericAttribute3,
                        TextAttribute1 = _lookUpModel.TextAttribute1,
                        TextAttribute2 = _lookUpModel.TextAttribute2,
                        TextAttribute3 = _lookUpModel.TextAttribute3,
                        TextAttribute4 = _lookUpModel.TextAttribute4,
                        TextAttribute5 = _lookUpModel.TextAttribute5,
                        TextAttribute6 = _lookUpModel.TextAttribute6,
                        TextAttribute7 = _lookUpModel.TextAttribute7,
                        TextAttribute8 = _lookUpModel.TextAttribute8,
                        TextAttribute9 = _lookUpModel.TextAttribute9,
                        TextAttribute10 = _lookUpModel.TextAttribute10,
                        TextAttribute11 = _lookUpModel.TextAttribute11,
                        TextAttribute12 = _lookUpModel.TextAttribute12,
                        JSON = _lookUpModel.JSON
                    });
                });

                // Reached only after the post returns without an exception; the modal closes with
                // ModalResult.Ok(false).
                await _ModalInstance.ForceCloseAsync(ModalResult.Ok(false));

                return true;
            }
            catch (WebServiceException ex)
            {
                // A WebServiceException that reaches this point is shown through the validator,
                // the modal stays open and the method returns false.
                _webServiceValidator.DisplayErrors(ex);
            }
            return false;
        }

        private async Task OnSelectProject(ProjectModel project)
        {
            // The list reload below creates new instances, so the chosen project no longer matches
            // any item by reference; RenderProjectSelect matches it again by Id.
            _projectModel = project;
            await LoadProjects();
        }

        private async Task LoadProjects()
        {
            // Replaces the whole list with a fresh query result on every call.
            _projectList = await Client.GetAsync<QueryList<ProjectModel>>(new GetProjects());
            // The placeholder has no Id and serves as the "no selection" entry and the default in
            // OnParametersSetAsync; Results must be non-null for the insert.
            _projectList.Results.Insert(0, new ProjectModel { Name = T["SelectProject|Select Project..."] });
        }

        private async Task OnSelectDataGroup(DataGroupModel dataGroup)
        {
            // Stores the choice that HandleValidSubmit will send as DataGroupId.
            _dataGroupModel = dataGroup;
            await LoadDataGroups();
        }

        private async Task LoadDataGroups()
        {
            _dataGroupList = await Client.GetAsync<QueryList<DataGroupModel>>(new GetDataGroups());
            // Because a placeholder is always inserted, Results[0] exists even when the query
            // returns no data groups.
            _dataGroupList.Results.Insert(0, new DataGroupModel { Name = T["SelectDataGroup|Select DataGroup..."] });
        }

        private async Task OnSelectHierarchy(AssetHierarchyModel hierarchy)
        {
            // The reload below gives fresh instances, which RenderHierarchySelect matches back to
            // this choice by Id.
            _hierarchyModel = hierarchy;
            await LoadHierarchies();
        }

        private async Task LoadHierarchies()
        {
            // The response type here is inferred from the request rather than given explicitly,
            // unlike the other two loads.
            _hierarchyList = await Client.GetAsync(new GetAssetHierarchies());
            _hierarchyList.Results.Insert(0, new AssetHierarchyModel { Name = T["SelectHierarchy|Select Hierarchy..."] });
        }

        private void JSONChanged()
        {
            // Sets the flag on every input event and leaves the model's JSON value to the
            // ValueChanged binding.
            _jsonChanged = true;
        }
    }
}
