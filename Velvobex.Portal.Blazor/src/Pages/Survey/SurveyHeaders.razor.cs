/*
 * Renders a survey header list as a paged query grid with a per-row action menu, status badges, an
 * optional approval column and area, building and template filters. Whenever parameters are set,
 * OnParametersSetAsync loads the customer record and the survey settings. BuildRenderTree shows
 * the grid only once settings is non-null, and by then _customer has also been assigned because it
 * is fetched first in the same step. Row actions open modals for the viewer, editor, approval
 * trail, reassignment and report viewer, and most of them then refresh the grid through the
 * captured queryGrid reference. The grid query and the settings request share the same product
 * code.
 */
using System.Linq.Expressions;
using Humanizer;
using Velvobex.Portal.Blazor.Modals.Administration.Surveys;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Filters;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Queries;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.Surveys;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ModalSize = Velvobex.Portal.Blazor.Shared.Components.Modal.ModalSize;
using ModalOptions = Velvobex.Portal.Blazor.Shared.Components.Modal.ModalOptions;
using GetSurveyTemplates = Velvobex.Portal.ServiceModel.Domain.Survey.Queries.GetSurveyTemplates;
using LookUpModel = Velvobex.Portal.ServiceModel.Domain.LookUps.Models.LookUpModel;

namespace Velvobex.Portal.Blazor.Pages.Survey;

/// <summary>
/// Only users holding at least one of these four roles reach the page; the reassign menu item also
/// checks the "Insight Supervisor" role when each row is rendered.
/// </summary>
[Authorize(Roles = "KingMode,GodMode,Insight Web Surveys,Insight")]
[Route("/Survey/Headers")]
public class SurveyHeaders : VelvobexComponentBase
{
    /// <summary>
    /// Comma-separated SurveyStatus names. OnInitialized parses them into statusFilters only once,
    /// so later changes to this parameter are not parsed again.
    /// </summary>
    [Parameter] public string StatusFilters { get; set; } = "Archived,Completed,StartedOnDevice,StartedOnWeb";

    /// <summary>
    /// Filled by OnInitialized with the parsed statuses, in the order given and with duplicates
    /// kept.
    /// </summary>
    private List<SurveyStatus> statusFilters = new List<SurveyStatus>();
    /// <summary>
    /// Passed to the grid as its Query. Product can be used here even though it is declared below,
    /// because it is a const.
    /// </summary>
    private GetSurveyHeaders getSurveys = new GetSurveyHeaders { Product = Product };
    /// <summary>
    /// Sent as Product on both the header query and GetSurveySettings, so both requests target the
    /// same product.
    /// </summary>
    private const string Product = "I";
    /// <summary>
    /// Starts as an empty instance so the filters and handlers never see null. The reference
    /// capture in BuildRenderTree then replaces it with the rendered grid, which is the instance
    /// Refresh is called on.
    /// </summary>
    private QueryGrid<SurveyHeadersModel> queryGrid = new();
    /// <summary>
    /// Stays null until OnParametersSetAsync finishes its requests. While it is null the grid is
    /// not rendered at all.
    /// </summary>
    private SurveySettingsModel settings;
    private WebServiceValidator webServiceValidator;
    private LookUpModel _selectedTemplate;
    /// <summary>
    /// Read during rendering for the EnableSurveyApprovals flag, both for the approval column and
    /// inside ShowApprovals.
    /// </summary>
    private CustomerModel _customer;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Outer container. The Block inside it always renders, while the grid renders only once
        // settings has loaded.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "content full-height");

        builder.OpenComponent<Block>(2);
        builder.AddAttribute(3, "ShowOnLoad", false);
        // Stores the rendered Block instance in the Block member so other code can reach it.
        builder.AddComponentReferenceCapture(4, value => Block = (Block)value);
        builder.CloseComponent();

        // settings is assigned after _customer inside the same load step. Reaching this branch
        // therefore means _customer is set as well, so the _customer.Features reads below have a
        // value.
        if (settings != null)
        {
            // The grid's attributes, column fragments, filter bar and empty-state content are all
            // supplied from this one component block.
            builder.OpenComponent<QueryGrid<SurveyHeadersModel>>(5);
            builder.AddAttribute(6, "Query", getSurveys);
            // Default sort string for the Created column. PageSize and DefaultPageSize are both
            // 50.
            builder.AddAttribute(7, "DefaultSort", "-Created");
            builder.AddAttribute(8, "PageSize", 50);
            builder.AddAttribute(9, "DefaultPageSize", 50);
            // Triggering a row's default action opens the editor for that row and refreshes the
            // grid once the editor returns.
            builder.AddAttribute(10, "DefaultAction", EventCallback.Factory.Create<SurveyHeadersModel>(this, new Func<SurveyHeadersModel, Task>(OnEditSurvey)));
            builder.AddAttribute(11, "DefaultGridView", true);
            builder.AddAttribute(12, "Columns", (RenderFragment)(columns =>
            {
                // The first column holds no data; it hosts the per-row action dropdown.
                columns.OpenComponent<MenuColumn<SurveyHeadersModel>>(13);
                columns.AddAttribute(14, "Name", T["Global_ButtonEdit|Edit"].Value);
                columns.AddAttribute(15, "Size", 1);
                // Builds the menu from the row model i, so the items are chosen per row at render
                // time.
                columns.AddAttribute(16, "Menu", (RenderFragment<SurveyHeadersModel>)(i => menu =>
                {
                    menu.OpenComponent<DropdownMenu>(17);
                    menu.AddAttribute(18, "Icon", "bars");
                    menu.AddAttribute(19, "DropdownDirection", "left");
                    menu.AddAttribute(20, "ChildContent", (RenderFragment)(items =>
                    {
                        items.OpenComponent<DropdownItem>(21);
                        items.AddAttribute(22, "Icon", "eye");
                        // The View item is present on every row, whatever the survey's state.
                        items.AddAttribute(23, "OnClick", EventCallback.Factory.Create(this, () => OnViewSurvey(i)));
                        items.AddAttribute(24, "IconColour", "primary");
                        items.AddAttribute(25, "ChildContent", (RenderFragment)(content => content.AddContent(26, T["GridActionView|View"].Value)));
                        items.CloseComponent();

                        // Approvals and Revert/Reassign never appear together. A row with
                        // approvals enabled does not offer reassign, even to a supervisor viewing
                        // a processed survey.
                        if (ShowApprovals(i.TemplateConfig?.ApprovalConfig))
                        {
                            items.OpenComponent<DropdownItem>(27);
                            items.AddAttribute(28, "Icon", "tasks");
                            items.AddAttribute(29, "OnClick", EventCallback.Factory.Create(this, () => OnViewApprovals(i)));
                            items.AddAttribute(30, "IconColour", "primary");
                            items.AddAttribute(31, "ChildContent", (RenderFragment)(content => content.AddContent(32, T["GridActionViewApprovals|Approvals"].Value)));
                            items.CloseComponent();
                        }
                        else if (i.Processed.HasValue && ServiceStack.ClaimUtils.HasRole(AuthenticationState.User, "Insight Supervisor"))
                        {
                            // Reached only when approvals are not shown, the row has a Processed
                            // value, and the current user's claims include the "Insight
                            // Supervisor" role.
                            items.OpenComponent<DropdownItem>(33);
                            items.AddAttribute(34, "Icon", "undo");
                            items.AddAttribute(35, "OnClick", EventCallback.Factory.Create(this, () => OnReassignSurvey(i)));
                            items.AddAttribute(36, "IconColour", "warning");
                            items.AddAttribute(37, "ChildContent", (RenderFragment)(content => content.AddContent(38, T["GridActionReassign|Revert/Reassign"].Value)));
                            items.CloseComponent();
                        }

                        // The divider is added on every row, so it appears even when the row has
                        // no reports.
                        items.AddMarkupContent(39, "<div class=\"dropdown-divider\"></div>");

                        // Adds one menu item per report attached to the row. Each item opens the
                        // report viewer filtered to this survey header.
                        foreach (var report in i.Reports)
                        {
                            items.OpenComponent<DropdownItem>(40);
                            items.AddAttribute(41, "Icon", "analytics");
                            // report is the foreach variable, which C# scopes to each iteration,
                            // so every click handler captures its own report.
                            items.AddAttribute(42, "OnClick", EventCallback.Factory.Create(this, () => OnShowReport(i, report)));
                            items.AddAttribute(43, "IconColour", "success");
                            items.AddAttribute(44, "ChildContent", (RenderFragment)(content => content.AddContent(45, report.Name)));
                            items.CloseComponent();
                        }
                    }));
                    menu.CloseComponent();
                }));
                columns.CloseComponent();

                columns.OpenComponent<CustomColumn<SurveyHeadersModel, string>>(47);
                // The column sorts and filters on the Status string but displays it as a coloured
                // badge.
                columns.AddAttribute(48, "Property", (Expression<Func<SurveyHeadersModel, string>>)(t => t.Status));
                columns.AddAttribute(49, "Size", 3);
                columns.AddAttribute(50, "Custom", (RenderFragment<SurveyHeadersModel>)(survey => badge =>
                {
                    badge.OpenComponent<StatusBadge>(51);
                    badge.AddAttribute(52, "class", "ml-2 mr-auto align-self-center");
                    badge.AddAttribute(53, "style", "font-size: 100% !important;");
                    // Enum.Parse throws if Status is not a SurveyStatus member name, so each row's
                    // status text must match an enum name exactly, including case.
                    badge.AddAttribute(54, "Colour", GetHtmlColor<SurveyStatus>(Enum.Parse<SurveyStatus>(survey.Status)));
                    // Humanize splits the PascalCase name into words; for example, "StartedOnWeb"
                    // becomes "Started on web".
                    badge.AddAttribute(55, "Title", survey.Status.Humanize());
                    badge.AddAttribute(56, "ChildContent", (RenderFragment)(content => content.AddContent(57, survey.Status.Humanize())));
                    badge.CloseComponent();
                }));
                columns.CloseComponent();

                // The approval status column exists only when the customer has survey approvals
                // enabled. The columns after it keep their order either way.
                if (_customer.Features.Survey.I.EnableSurveyApprovals)
                {
                    columns.OpenComponent<CustomColumn<SurveyHeadersModel, string>>(58);
                    columns.AddAttribute(59, "Property", (Expression<Func<SurveyHeadersModel, string>>)(t => t.ApprovalStatus));
                    columns.AddAttribute(60, "Size", 3);
                    columns.AddAttribute(61, "Custom", (RenderFragment<SurveyHeadersModel>)(survey => badge =>
                    {
                        badge.OpenComponent<StatusBadge>(62);
                        badge.AddAttribute(63, "class", "ml-2 mr-auto align-self-center");
                        badge.AddAttribute(64, "style", "font-size: 100% !important;");
                        // The colour comes from GetApprovalStatusColour, which handles the
                        // "Awaiting approval" prefix before parsing the text.
                        badge.AddAttribute(65, "Colour", GetApprovalStatusColour(survey));
                        badge.AddAttribute(66, "Title", survey.ApprovalStatus.Humanize());
                        badge.AddAttribute(67, "ChildContent", (RenderFragment)(content => content.AddContent(68, survey.ApprovalStatus.Humanize())));
                        badge.CloseComponent();
                    }));
                    columns.CloseComponent();
                }

                columns.OpenComponent<PropertyColumn<SurveyHeadersModel, string>>(69);
                columns.AddAttribute(70, "Property", (Expression<Func<SurveyHeadersModel, string>>)(t => t.SurveyNumber));
                columns.AddAttribute(71, "Size", 3);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SurveyHeadersModel, string>>(73);
                columns.AddAttribute(74, "Property", (Expression<Func<SurveyHeadersModel, string>>)(t => t.Name));
                columns.AddAttribute(75, "Size", 3);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SurveyHeadersModel, string>>(77);
                columns.AddAttribute(78, "Property", (Expression<Func<SurveyHeadersModel, string>>)(t => t.TemplateName));
                columns.AddAttribute(79, "Size", 6);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SurveyHeadersModel, DateTimeOffset?>>(81);
                columns.AddAttribute(82, "Property", (Expression<Func<SurveyHeadersModel, DateTimeOffset?>>)(t => t.Created));
                columns.AddAttribute(83, "Size", 4);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SurveyHeadersModel, string>>(85);
                columns.AddAttribute(86, "Property", (Expression<Func<SurveyHeadersModel, string>>)(t => t.CreatedByName));
                columns.AddAttribute(87, "Size", 4);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SurveyHeadersModel, DateTimeOffset?>>(89);
                columns.AddAttribute(90, "Property", (Expression<Func<SurveyHeadersModel, DateTimeOffset?>>)(t => t.Scheduled));
                columns.AddAttribute(91, "Size", 3);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SurveyHeadersModel, DateTimeOffset?>>(93);
                columns.AddAttribute(94, "Property", (Expression<Func<SurveyHeadersModel, DateTimeOffset?>>)(t => t.Completed));
                columns.AddAttribute(95, "Size", 3);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SurveyHeadersModel, DateTimeOffset?>>(97);
                columns.AddAttribute(98, "Property", (Expression<Func<SurveyHeadersModel, DateTimeOffset?>>)(t => t.Archived));
                columns.AddAttribute(99, "Size", 3);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SurveyHeadersModel, string>>(101);
                columns.AddAttribute(102, "Property", (Expression<Func<SurveyHeadersModel, string>>)(t => t.OwnedByName));
                columns.AddAttribute(103, "Size", 4);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SurveyHeadersModel, long>>(105);
                columns.AddAttribute(106, "Property", (Expression<Func<SurveyHeadersModel, long>>)(t => t.Pictures));
                columns.AddAttribute(107, "Size", 2);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SurveyHeadersModel, long>>(109);
                columns.AddAttribute(110, "Property", (Expression<Func<SurveyHeadersModel, long>>)(t => t.CorrectiveActions));
                columns.AddAttribute(111, "Size", 2);
                columns.CloseComponent();

                columns.OpenComponent<CustomColumn<SurveyHeadersModel, decimal?>>(113);
                // Sorts on Answers but displays answers over questions; for example, 7 and 10
                // render as "7 / 10".
                columns.AddAttribute(114, "Property", (Expression<Func<SurveyHeadersModel, decimal?>>)(t => t.Answers));
                columns.AddAttribute(115, "Size", 2);
                columns.AddAttribute(116, "Custom", (RenderFragment<SurveyHeadersModel>)(surveyHeaderModel => content =>
                {
                    content.AddContent(117, surveyHeaderModel.Answers);
                    content.AddContent(118, " / ");
                    content.AddContent(119, surveyHeaderModel.Questions);
                }));
                columns.CloseComponent();

                columns.OpenComponent<CustomColumn<SurveyHeadersModel, decimal?>>(121);
                columns.AddAttribute(122, "Property", (Expression<Func<SurveyHeadersModel, decimal?>>)(t => t.Score));
                columns.AddAttribute(123, "Size", 2);
                columns.AddAttribute(124, "Custom", (RenderFragment<SurveyHeadersModel>)(surveyHeaderModel => content =>
                {
                    // Score is treated as a 0–100 value. It is divided by 100 and then formatted
                    // with "P2", which multiplies by 100 again, so 85 shows as 85.00 % (layout
                    // depends on culture). A null score shows as 0.00 %.
                    content.AddContent(125, (surveyHeaderModel.Score.GetValueOrDefault() / 100m).ToString("P2"));
                }));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SurveyHeadersModel, string>>(127);
                columns.AddAttribute(128, "Property", (Expression<Func<SurveyHeadersModel, string>>)(t => t.AreaName));
                columns.AddAttribute(129, "Size", 4);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SurveyHeadersModel, string>>(131);
                columns.AddAttribute(132, "Property", (Expression<Func<SurveyHeadersModel, string>>)(t => t.BuildingName));
                columns.AddAttribute(133, "Size", 6);
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<SurveyHeadersModel, string>>(135);
                columns.AddAttribute(136, "Property", (Expression<Func<SurveyHeadersModel, string>>)(t => t.Location));
                columns.AddAttribute(137, "Size", 4);
                columns.CloseComponent();
            }));
            // Builds the filter bar, with global text search plus the area, building and template
            // dropdowns, all bound to queryGrid.
            builder.AddAttribute(138, "Filter", (RenderFragment<FilterContext<SurveyHeadersModel>>)(f => filters =>
            {
                filters.OpenElement(139, "ul");
                filters.AddAttribute(140, "class", "navbar-nav w-100");
                filters.AddAttribute(141, "style", "flex-direction: row;");

                filters.OpenComponent<GlobalSearchFilter<SurveyHeadersModel>>(142);
                // The global search text is applied to each of these Contains fields.
                filters.AddAttribute(143, "Filter", "NameContains,SurveyNumberContains,TemplateNameContains,LocationContains,BuildingNameContains,OwnedByNameContains,CreatedByNameContains,SurveyTypeContains,StatusContains,ApprovalStatusContains");
                filters.CloseComponent();

                filters.OpenComponent<DropDownFilter<AreasModel, SurveyHeadersModel>>(145);
                filters.AddAttribute(146, "QueryGrid", queryGrid);
                filters.AddAttribute(147, "Name", "Area");
                filters.AddAttribute(148, "T", T);
                filters.AddAttribute(149, "GetId", new Func<AreasModel, string>(m => m.Id));
                filters.AddAttribute(150, "GetName", new Func<AreasModel, string>(m => m.Name));
                // The area list ignores the ids it is given and always requests every area.
                filters.AddAttribute(151, "OnGetRequest", new Func<List<string>, IQuery<QueryList<AreasModel>>>(ids => new GetAreas()));
                filters.AddAttribute(152, "ChildContent", (RenderFragment)(child =>
                {
                    // The building filter sits inside the area filter's content, and its request
                    // receives the ids handed in by the parent filter.
                    child.OpenComponent<DropDownFilter<BuildingModel, SurveyHeadersModel>>(153);
                    child.AddAttribute(154, "QueryGrid", queryGrid);
                    child.AddAttribute(155, "Name", "Building");
                    child.AddAttribute(156, "T", T);
                    child.AddAttribute(157, "GetId", new Func<BuildingModel, string>(m => m.Id));
                    child.AddAttribute(158, "GetName", new Func<BuildingModel, string>(m => m.Name));
                    // When no area ids are passed in, a new empty AreaIds list is sent in place of
                    // the passed one.
                    child.AddAttribute(159, "OnGetRequest", new Func<List<string>, IQuery<QueryList<BuildingModel>>>(ids =>
                        new GetBuildingsByAreas { AreaIds = ids.Any() ? ids : new List<string>() }));
                    child.CloseComponent();
                }));
                filters.CloseComponent();

                filters.OpenComponent<DropDownFilter<SurveyTemplatesModel, SurveyHeadersModel>>(161);
                filters.AddAttribute(162, "QueryGrid", queryGrid);
                filters.AddAttribute(163, "Name", "SurveyTemplate");
                filters.AddAttribute(164, "T", T);
                filters.AddAttribute(165, "GetId", new Func<SurveyTemplatesModel, string>(m => m.Id));
                filters.AddAttribute(166, "GetName", new Func<SurveyTemplatesModel, string>(m => m.Name));
                // The template list is requested without arguments, ignoring ids.
                // GetSurveyTemplates here is the alias to the Survey.Queries type.
                filters.AddAttribute(167, "OnGetRequest", new Func<List<string>, IQuery<QueryList<SurveyTemplatesModel>>>(ids => new GetSurveyTemplates()));
                filters.CloseComponent();

                filters.CloseElement();
            }));
            // Content shown in place of rows when the query returns none.
            builder.AddAttribute(168, "NoRows", (RenderFragment)(noRows =>
            {
                noRows.OpenElement(169, "td");
                noRows.AddAttribute(170, "class", "d-inline-block col-12");
                noRows.AddContent(171, T["Global_NoDataFoundMessage|No Data Found"].Value);
                noRows.CloseElement();
            }));
            // On each render, replaces the queryGrid field with the live grid instance, so later
            // Refresh calls reach the grid on screen.
            builder.AddComponentReferenceCapture(172, value => queryGrid = (QueryGrid<SurveyHeadersModel>)value);
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Runs once per component instance, before the first OnParametersSetAsync.
    /// </summary>
    protected override void OnInitialized()
    {
        // A null, empty or whitespace value leaves statusFilters empty.
        if (!string.IsNullOrWhiteSpace(StatusFilters))
        {
            var statues = StatusFilters.Split(',');

            foreach (var status in statues)
            {
                // Names that are not SurveyStatus members are skipped without error; for example,
                // "Completed,Bogus" yields only Completed. Enum.TryParse also accepts numeric text
                // such as "2" as the matching underlying value.
                if (Enum.TryParse<SurveyStatus>(status, out var value))
                {
                    statusFilters.Add(value);
                }
            }
        }
    }

    /// <summary>
    /// Runs on every parameter set, so the customer and the settings are fetched again each time.
    /// The grid appears once settings becomes non-null.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await ExecuteWithSpinner(async () =>
        {
            // Fetched before the settings, so that by the time settings is non-null and the grid
            // renders, _customer is available for the feature checks.
            _customer = await Client.GetAsync(new GetCustomer());

            var settingsResponse = await Client.GetAsync(new GetSurveySettings { Product = Product });

            settings = settingsResponse.Item;
        });

        // The base implementation runs only after both requests have completed.
        await base.OnParametersSetAsync();
    }

    /// <summary>
    /// Sets or clears the SurveyTemplateId filter for a chosen template, and records the choice in
    /// _selectedTemplate. A lookup with a null Id clears the filter rather than setting it.
    /// </summary>
    private async void OnTemplateChanged(LookUpModel templateModel, FilterContext<SurveyHeadersModel> filter)
    {
        _selectedTemplate = templateModel;
        if (templateModel.Id == null)
        {
            // Clearing is awaited, while setting the filter in the other branch is a plain
            // assignment.
            await filter["SurveyTemplateId"].Clear();
        }
        else
        {
            filter["SurveyTemplateId"].Filter = templateModel.Id;
        }
    }

    private async Task OnCreateSurvey()
    {
        await Task.CompletedTask;
    }

    /// <summary>
    /// Opens the report viewer with the report's resource id and a parameter string naming this
    /// header; for example, Id "abc" gives "SelectedSurveyHeaderId=abc".
    /// </summary>
    private async Task OnShowReport(SurveyHeadersModel model, SurveyTemplateResourceModel report)
    {
        await ShowModal<ReportViewerModal>(new
        {
            ReportId = report.ResourceId,
            Parameters = $"SelectedSurveyHeaderId={model.Id}"
        });
    }

    /// <summary>
    /// Opens the viewer and waits for it to return, then reloads the grid so that changes made in
    /// the viewer show up.
    /// </summary>
    private async Task OnViewSurvey(SurveyHeadersModel model)
    {
        await ShowModal<SurveyViewerModal>(new { SurveyHeaderId = model.Id });

        await queryGrid.Refresh();
        await Task.CompletedTask;
    }

    /// <summary>
    /// Follows the same pattern as viewing but opens the editor modal. This is also the grid's
    /// default row action.
    /// </summary>
    private async Task OnEditSurvey(SurveyHeadersModel model)
    {
        await ShowModal<SurveyEditorModal>(new { SurveyHeaderId = model.Id });

        await queryGrid.Refresh();
        await Task.CompletedTask;
    }

    private Task OnViewApprovals(SurveyHeadersModel model)
    {
        // Calls the modal service directly rather than ShowModal so it can request Large size.
        // Returns the Result of the modal reference, and does not refresh the grid afterwards.
        return Modal.Show<SurveyAuthorisationTrailModal>("SurveyApprovals", new
        {
            Id = model.Id
        }, new ModalOptions
        {
            Size = ModalSize.Large
        }).Result;
    }

    private async Task OnDeleteSurvey(SurveyHeadersModel model)
    {
        await Task.CompletedTask;
    }

    private async Task OnReassignSurvey(SurveyHeadersModel model)
    {
        // IsComplete is derived from whether the survey has a Completed time. The survey's user is
        // passed as its owner.
        var result = await ShowModal<SurveyHeaderAssignModal>(new
        {
            Id = model.Id,
            SurveyOwnerId = model.UserId,
            IsComplete = model.Completed.HasValue,
        });

        // The grid reloads only when the assign modal was confirmed; cancelling leaves the current
        // page as it is.
        if (result.Cancelled is false)
        {
            await queryGrid.Refresh();
        }
    }

    /// <summary>
    /// The approvals item appears only when the customer's feature flag is on and the row's
    /// template has an approval config with Enabled true. A row with no template config passes null
    /// here and gets false.
    /// </summary>
    private bool ShowApprovals(ApprovalConfig approvalConfig)
    {
        if (_customer.Features.Survey.I.EnableSurveyApprovals is false)
        {
            return false;
        }
        
        if (approvalConfig == null)
        {
            return false;
        }

        return approvalConfig.Enabled;
    }

    /// <summary>
    /// Maps approval text to a colour. Text beginning with "Awaiting approval" uses the
    /// AwaitingApproval colour whatever follows. Any other value must be an exact
    /// SurveyApprovalStatus name, or Enum.Parse throws.
    /// </summary>
    private string GetApprovalStatusColour(SurveyHeaderModel survey)
    {
        if (survey.ApprovalStatus.StartsWith("Awaiting approval"))
        {
            return GetHtmlColor<SurveyApprovalStatus>(Enum.Parse<SurveyApprovalStatus>("AwaitingApproval"));
        }

        return GetHtmlColor<SurveyApprovalStatus>(Enum.Parse<SurveyApprovalStatus>(survey.ApprovalStatus));
    }
}
