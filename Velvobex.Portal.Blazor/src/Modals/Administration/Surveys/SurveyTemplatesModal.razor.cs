/*
 * Shows survey templates in a paged, filterable grid with a card view, and runs create, edit,
 * design, clone, publish, unpublish, archive and delete from it. BuildRenderTree lays out
 * everything by hand: a filter bar with free-text search, status toggle buttons, a product
 * dropdown and a data group dropdown, then the columns, the cards and an empty-rows message.
 * OnInitializedAsync turns the StatusFilters string into status buttons. Every parameter set
 * reloads the customer to rebuild productList, which feeds the product dropdown and is handed to
 * the create and edit modals. Each action handler opens a modal or posts a command through Client,
 * then refreshes the grid held in _queryGrid so rows show the new state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Extensions.Localization;
using Humanizer;
using ServiceStack;
using ServiceStack.Blazor;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Commands;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Domain.Survey.Queries;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.Surveys;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Buttons;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Filters;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Services;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Extensions;

namespace Velvobex.Portal.Blazor.Modals.Administration.Surveys
{
    /// <summary>
    /// Declares the component as an administration modal named Survey Templates in the Surveys
    /// category, full size, open only to the four listed roles and to authenticated users.
    /// StringLocalizerKey and ModelsModal tie it to the SurveyTemplates localizer key, to
    /// SurveyTemplatesModel and to the /Settings/SurveyTemplates path.
    /// </summary>
    [AdministrationModal(
        name: "Survey Templates",
        category: "Surveys",
        icon: "poll-h",
        size: ModalSize.FullSize,
        hasSaveButton: true,
        roles: new [] { "GodMode", "KingMode", "Administrator", "Survey Designer" },
        requireAuthentication: true,
        hide: false,
        HasSaveButton = false
    )]
    [StringLocalizerKey("SurveyTemplates")]
    [ModelsModal(typeof(SurveyTemplatesModel), "/Settings/SurveyTemplates")]
    public class SurveyTemplatesModal : AdministrationComponent {
	    
	    [Inject] private IJSRuntime JS { get; set; }

	    // Localizer for every visible label. Keys are written as a key, a bar and readable text,
	    // such as the search placeholder, and the product labels build their key the same way at
	    // render time.
	    [Inject] private IStringLocalizer<SurveyTemplatesModal> T { get; set; }
	    
	    [Inject] private NavigationManager NavigationManager { get; set; }

	    // Starts as an unrendered instance and is replaced by the reference capture at the end of
	    // BuildRenderTree with the grid actually rendered. The data group filter and every action
	    // handler use whichever instance the field holds at that moment.
	    private QueryGrid<SurveyTemplatesModel> _queryGrid = new QueryGrid<SurveyTemplatesModel>();
        // Captured from the ErrorSummary rendered at the top of the tree, so it is null until the
        // first render. The delete and clone handlers clear it and show WebServiceException
        // details in it.
        private ErrorSummary _errorSummary;

        // Comma-separated status names, parsed once in OnInitializedAsync. Their order is the
        // order of the status buttons, so this value renders Draft, Published and Archived left to
        // right.
        private string StatusFilters { get; set; } = "Draft,Published,Archived";
        // Parsed status values, filled only by OnInitializedAsync. Each entry becomes one toggle
        // button in the filter bar, so a name listed twice in StatusFilters would give two
        // buttons.
        private List<SurveyTemplateStatus> _statusFilters = new List<SurveyTemplateStatus>();
        private List<string> _productFilters = new List<string>();
        // Stays empty until LoadProducts has run, since the filter renders before the customer
        // arrives. It is rebuilt as a new list on every parameter set.
        private List<string> productList = new List<string>();

        // Builds the whole modal without markup. Block and ErrorSummary always render and are
        // captured first. The grid renders only once an authenticated user is present, because its
        // menus and the User column read roles from AuthenticationState.User. Sequence numbers are
        // fixed per call site, and loops reuse the same numbers for each item.
        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            // The FilterContext is indexed by this whole comma list, so the one value typed into
            // the search box is stored under a key naming the name, description, survey type, user
            // full name and data group name Contains fields.
            const string searchFilter = "NameContains,DescriptionContains,SurveyTypeContains,UserFullNameContains,DataGroupNameContains";
            // Day/month/year with 24-hour time. Both the Created column and the card use it.
            const string dateFormat = "dd/MM/yyyy HH:mm";

            builder.OpenComponent<Block>(0);
            builder.AddAttribute(1, "ShowOnLoad", false);
            // Captured into the inherited Block property.
            builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
            builder.CloseComponent();

            builder.OpenComponent<ErrorSummary>(4);
            builder.AddComponentReferenceCapture(5, value => _errorSummary = (ErrorSummary)value);
            builder.CloseComponent();

            // With no authentication state or no user, the method stops after Block and
            // ErrorSummary. Every later AuthenticationState.User call in the menus and columns
            // relies on this guard to avoid a null dereference.
            if (AuthenticationState == null || AuthenticationState.User == null) {
                return;
            }

            builder.OpenComponent<QueryGrid<SurveyTemplatesModel>>(6);
            // A new, empty GetSurveyTemplates is the base request on each render. Filters such as
            // StatusIn and ProductIn, which are names of this request's members, are set through
            // the grid's FilterContext.
            builder.AddAttribute(7, "Query", new GetSurveyTemplates());
            // On reset the grid calls SetGridFilters, which toggles the Draft and Published codes
            // in StatusIn. In the reset view those two statuses are switched on and Archived is
            // not.
            builder.AddAttribute(8, "ResetFilters", EventCallback.Factory.Create<QueryGrid<SurveyTemplatesModel>>(this, SetGridFilters));
            builder.AddAttribute(9, "PageSize", 50);
            builder.AddAttribute(10, "DefaultPageSize", 50);
            builder.AddAttribute(11, "DefaultSort", "-Created");
            builder.AddAttribute(12, "DefaultGridView", true);
            // The row's default action opens the edit modal. The Edit menu item and a click on a
            // card use the same handler.
            builder.AddAttribute(13, "DefaultAction", EventCallback.Factory.Create<SurveyTemplatesModel>(this, i => OnEditSurveyTemplate(i)));

            // Filter bar template. It receives the grid's FilterContext as f, so every read and
            // toggle through f acts on the grid rendering this bar.
            builder.AddAttribute(14, "Filter", new RenderFragment<FilterContext<SurveyTemplatesModel>>(f => filterBuilder => {
                filterBuilder.OpenElement(15, "ul");
                filterBuilder.AddAttribute(16, "class", "navbar-nav w-100");

                filterBuilder.OpenElement(17, "li");
                filterBuilder.AddAttribute(18, "class", "nav-item m-1 ml-3 w-auto");
                filterBuilder.OpenElement(19, "div");
                filterBuilder.AddAttribute(20, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left");
                filterBuilder.OpenElement(21, "input");
                filterBuilder.AddAttribute(22, "type", "search");
                filterBuilder.AddAttribute(23, "class", "form-control wmin-xl-200");
                filterBuilder.AddAttribute(24, "placeholder", T["Global_SearchFilterLabel|Type to filter..."].Value);
                // The value is formatted from the search filter and written back to it on each
                // input event. The binder gets the current filter as the existing value, and
                // SetUpdatesAttributeName tells the renderer that input updates the value
                // attribute, so typed text is not reset on rerender.
                filterBuilder.AddAttribute(25, "value", BindConverter.FormatValue(f[searchFilter].Filter));
                filterBuilder.AddAttribute(26, "oninput", EventCallback.Factory.CreateBinder(this, new Action<string>(value => f[searchFilter].Filter = value), f[searchFilter].Filter));
                filterBuilder.SetUpdatesAttributeName("value");
                filterBuilder.CloseElement();
                filterBuilder.AddMarkupContent(28, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
                filterBuilder.CloseElement();
                filterBuilder.CloseElement();

                filterBuilder.OpenElement(30, "div");
                filterBuilder.AddAttribute(31, "class", "d-none d-md-flex justify-content-between align-items-center d-md-none");

                // One button per parsed status. Filter values are the status cast to int and
                // turned into a string. That is the same form SetGridFilters toggles, so the
                // buttons it switched on show the active class.
                foreach (SurveyTemplateStatus filter in _statusFilters) {
                    // Cast once per button. Its string form is both the active test and the value
                    // the click toggles.
                    int filterInt = (int)filter;
                    filterBuilder.OpenElement(32, "div");
                    filterBuilder.AddAttribute(33, "class", "nav-item m-1");
                    filterBuilder.OpenElement(34, "div");
                    filterBuilder.AddAttribute(35, "class", "form-check form-check-inline form-check-light");
                    filterBuilder.OpenComponent<FilterButton>(36);
                    filterBuilder.AddAttribute(37, "Colour", GetHtmlColor<SurveyTemplateStatus>(filter));
                    filterBuilder.AddAttribute(38, "CustomClass", f["StatusIn"].HasToggleFilter(filterInt.ToString()) ? "active" : "");
                    // A click toggles this status code in StatusIn and passes true as the second
                    // argument. That is the argument SetGridFilters passes as refresh: false.
                    filterBuilder.AddAttribute(39, "OnClick", EventCallback.Factory.Create(this, () => f["StatusIn"].ToggleFilter(filterInt.ToString(), true)));
                    filterBuilder.AddAttribute(40, "ChildContent", new RenderFragment(statusBuilder => {
                        statusBuilder.AddContent(41, filter.ToString());
                    }));
                    filterBuilder.CloseComponent();
                    filterBuilder.CloseElement();
                    filterBuilder.CloseElement();
                }

                filterBuilder.OpenElement(42, "div");
                filterBuilder.AddAttribute(43, "class", "ml-1");
                filterBuilder.OpenComponent<FilterButtonDropdownMenu>(44);
                filterBuilder.AddAttribute(45, "Colour", "primary");
                filterBuilder.AddAttribute(46, "Title", T["FilterButtonLabel|Product"].Value);
                filterBuilder.AddAttribute(47, "KeepOpen", true);
                // The dropdown button is marked active whenever at least one product is selected
                // in ProductIn.
                filterBuilder.AddAttribute(48, "Class", f["ProductIn"].HasFilters() ? "active" : "");
                filterBuilder.AddAttribute(49, "ChildContent", new RenderFragment(menuBuilder => {
                    menuBuilder.OpenComponent<FilterButtonDropdownItems<string>>(50);
                    menuBuilder.AddAttribute(51, "Items", (IEnumerable<string>)productList);
                    menuBuilder.AddAttribute(52, "CustomStyle", "min-width: 350px;");
                    menuBuilder.AddAttribute(53, "Item", new RenderFragment<string>(p => itemBuilder => {
                        itemBuilder.OpenComponent<FilterButton>(54);
                        itemBuilder.AddAttribute(55, "Class", "mr-2 py-0 text-left");
                        itemBuilder.AddAttribute(56, "Colour", "primary");
                        // Filter values use hyphens where the enum name has underscores. The
                        // active test and the toggle convert p the same way, so a selected product
                        // shows as active.
                        itemBuilder.AddAttribute(57, "CustomClass", f["ProductIn"].HasToggleFilter(p.Replace('_', '-')) ? "active" : "");
                        itemBuilder.AddAttribute(58, "OnClick", EventCallback.Factory.Create(this, () => f["ProductIn"].ToggleFilter(p.Replace('_', '-'), true)));
                        itemBuilder.AddAttribute(59, "ChildContent", new RenderFragment(productBuilder => {
                            // Parses the name back to the enum. p comes from Enum.GetNames and C#
                            // names hold no hyphen, so the replace leaves p unchanged and the
                            // parse always finds a member.
                            var product = Enum.Parse<SurveyTemplateProduct>(p.Replace('-', '_'));
                            // The localizer key is "Product" plus the enum description, followed
                            // after the bar by that description humanized and title-cased.
                            productBuilder.AddContent(60, T["Product" + product.ToDescription() + "|" + product.ToDescription().Humanize().ToTitleCase()].Value);
                        }));
                        itemBuilder.CloseComponent();
                    }));
                    menuBuilder.CloseComponent();
                }));
                filterBuilder.CloseComponent();
                filterBuilder.CloseElement();

                // Data group filter over DataGroupsModel. Items are identified by Id and shown by
                // Name. It is bound to _queryGrid under the filter name DataGroup.
                filterBuilder.OpenComponent<DropDownFilter<DataGroupsModel, SurveyTemplatesModel>>(62);
                filterBuilder.AddAttribute(63, "QueryGrid", _queryGrid);
                filterBuilder.AddAttribute(64, "Name", "DataGroup");
                filterBuilder.AddAttribute(65, "T", (IStringLocalizer)T);
                filterBuilder.AddAttribute(66, "GetId", new Func<DataGroupsModel, string>(m => m.Id));
                filterBuilder.AddAttribute(67, "GetName", new Func<DataGroupsModel, string>(m => m.Name));
                // The ids argument is ignored. Each call returns a plain GetDataGroups request
                // with no criteria set.
                filterBuilder.AddAttribute(68, "OnGetRequest", new Func<List<string>, IQuery<QueryList<DataGroupsModel>>>(ids => new GetDataGroups()));
                filterBuilder.CloseComponent();
                filterBuilder.CloseElement();

                filterBuilder.OpenElement(70, "li");
                filterBuilder.AddAttribute(71, "class", "nav-item m-1 w-auto ml-auto");
                // Two add buttons share one handler. This one shows icon and label from the md
                // breakpoint up. The next shows the icon only, below that breakpoint.
                filterBuilder.OpenElement(72, "button");
                filterBuilder.AddAttribute(73, "type", "button");
                filterBuilder.AddAttribute(74, "class", "btn btn-primary d-none d-md-inline");
                filterBuilder.AddAttribute(75, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCreateSurveyTemplate()));
                filterBuilder.AddMarkupContent(76, "<i class=\"far fa-plus mr-2\"></i> ");
                filterBuilder.AddContent(77, T["AddSurveyTemplateButton|Add Survey Template"].Value);
                filterBuilder.CloseElement();
                filterBuilder.OpenElement(79, "button");
                filterBuilder.AddAttribute(80, "type", "button");
                filterBuilder.AddAttribute(81, "class", "btn btn-primary d-inline d-md-none");
                filterBuilder.AddAttribute(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCreateSurveyTemplate()));
                filterBuilder.AddMarkupContent(83, "<i class=\"far fa-plus\"></i>");
                filterBuilder.CloseElement();
                filterBuilder.CloseElement();

                filterBuilder.CloseElement();
            }));

            builder.AddAttribute(84, "Columns", new RenderFragment(columnsBuilder => {
                // Per-row actions menu. Design appears only when IsSurveyDesignerEnabled is set
                // and Publish only on drafts. Edit and Clone always appear. Archive, Delete and
                // Unpublish depend on the user's roles and the status, as noted below.
                columnsBuilder.OpenComponent<MenuColumn<SurveyTemplatesModel>>(85);
                columnsBuilder.AddAttribute(86, "Name", T["Global_ButtonEdit|Edit"].Value);
                columnsBuilder.AddAttribute(87, "Size", 1);
                columnsBuilder.AddAttribute(88, "Menu", new RenderFragment<SurveyTemplatesModel>(i => menuBuilder => {
                    menuBuilder.OpenComponent<DropdownMenu>(89);
                    menuBuilder.AddAttribute(90, "Icon", "bars");
                    menuBuilder.AddAttribute(91, "DropdownDirection", "left");
                    menuBuilder.AddAttribute(92, "ChildContent", new RenderFragment(itemsBuilder => {
                        if (i.IsSurveyDesignerEnabled) {
                            itemsBuilder.OpenComponent<DropdownItem>(93);
                            itemsBuilder.AddAttribute(94, "Icon", "pencil-ruler");
                            itemsBuilder.AddAttribute(95, "OnClick", EventCallback.Factory.Create(this, () => OnDesignSurveyTemplate(i)));
                            itemsBuilder.AddAttribute(96, "IconColour", "success");
                            itemsBuilder.AddAttribute(97, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(98, T["DesignOptionLabel|Design"].Value)));
                            itemsBuilder.CloseComponent();
                        }
                        if (i.Status == SurveyTemplateStatus.Draft) {
                            itemsBuilder.OpenComponent<DropdownItem>(99);
                            itemsBuilder.AddAttribute(100, "Icon", "check-square");
                            itemsBuilder.AddAttribute(101, "OnClick", EventCallback.Factory.Create(this, () => OnPublishSurveyTemplate(i)));
                            itemsBuilder.AddAttribute(102, "IconColour", "success");
                            itemsBuilder.AddAttribute(103, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(104, T["PublishOptionLabel|Publish"].Value)));
                            itemsBuilder.CloseComponent();
                        }
                        itemsBuilder.OpenComponent<DropdownItem>(105);
                        itemsBuilder.AddAttribute(106, "Icon", "edit");
                        itemsBuilder.AddAttribute(107, "OnClick", EventCallback.Factory.Create(this, () => OnEditSurveyTemplate(i)));
                        itemsBuilder.AddAttribute(108, "IconColour", "warning");
                        itemsBuilder.AddAttribute(109, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(110, T["EditOptionLabel|Edit"].Value)));
                        itemsBuilder.CloseComponent();

                        itemsBuilder.OpenComponent<DropdownItem>(112);
                        itemsBuilder.AddAttribute(113, "Icon", "copy");
                        itemsBuilder.AddAttribute(114, "OnClick", EventCallback.Factory.Create(this, () => OnCloneSurveyTemplate(i)));
                        itemsBuilder.AddAttribute(115, "IconColour", "warning");
                        itemsBuilder.AddAttribute(116, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(117, T["CloneOptionLabel|Clone"].Value)));
                        itemsBuilder.CloseComponent();

                        // In the grid menu, Archive is for Survey Designers and Velvobex or
                        // partner admins, and only on templates that are not archived. This menu
                        // has no UnArchive item.
                        if (AuthenticationState.User.IsInRole("Survey Designer") || AuthenticationState.User.IsVelvobexOrPartnerAdmin()) {
                            if (i.Status != SurveyTemplateStatus.Archived) {
                                itemsBuilder.OpenComponent<DropdownItem>(118);
                                itemsBuilder.AddAttribute(119, "Icon", "archive");
                                itemsBuilder.AddAttribute(120, "OnClick", EventCallback.Factory.Create(this, () => OnArchiveSurveyTemplate(i)));
                                itemsBuilder.AddAttribute(121, "IconColour", "danger");
                                itemsBuilder.AddAttribute(122, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(123, T["ArchiveOptionLabel|Archive"].Value)));
                                itemsBuilder.CloseComponent();
                            }
                        }
                        // Delete uses the same role test as Archive but does not depend on status,
                        // so archived templates can still be deleted from the grid.
                        if (AuthenticationState.User.IsInRole("Survey Designer") || AuthenticationState.User.IsVelvobexOrPartnerAdmin()) {
                            itemsBuilder.OpenComponent<DropdownItem>(124);
                            itemsBuilder.AddAttribute(125, "Icon", "trash-alt");
                            itemsBuilder.AddAttribute(126, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteSurveyTemplate(i)));
                            itemsBuilder.AddAttribute(127, "IconColour", "danger");
                            itemsBuilder.AddAttribute(128, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(129, T["DeleteOptionLabel|Delete"].Value)));
                            itemsBuilder.CloseComponent();
                        }
                        // Unpublish is offered only to Velvobex admins and only on published
                        // templates.
                        if (AuthenticationState.User.IsVelvobexAdmin() && i.Status == SurveyTemplateStatus.Published) {
                            itemsBuilder.OpenComponent<DropdownItem>(130);
                            itemsBuilder.AddAttribute(131, "Icon", "undo");
                            itemsBuilder.AddAttribute(132, "OnClick", EventCallback.Factory.Create(this, () => OnUnpublishSurveyTemplate(i)));
                            itemsBuilder.AddAttribute(133, "IconColour", "danger");
                            itemsBuilder.AddAttribute(134, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(135, T["UnpublishOptionLabel|Unpublish"].Value)));
                            itemsBuilder.CloseComponent();
                        }
                    }));
                    menuBuilder.CloseComponent();
                }));
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<PropertyColumn<SurveyTemplatesModel, string>>(137);
                columnsBuilder.AddAttribute(138, "Property", (Expression<Func<SurveyTemplatesModel, string>>)(item => item.Name));
                columnsBuilder.AddAttribute(139, "Size", 4);
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<PropertyColumn<SurveyTemplatesModel, string>>(141);
                columnsBuilder.AddAttribute(142, "Property", (Expression<Func<SurveyTemplatesModel, string>>)(item => item.Description));
                columnsBuilder.AddAttribute(143, "Size", 3);
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<PropertyColumn<SurveyTemplatesModel, string>>(145);
                columnsBuilder.AddAttribute(146, "Property", (Expression<Func<SurveyTemplatesModel, string>>)(item => item.SurveyType));
                columnsBuilder.AddAttribute(147, "Size", 2);
                columnsBuilder.AddAttribute(148, "Name", T["SurveyTypeFieldLabel|Survey Type"].Value);
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<CustomColumn<SurveyTemplatesModel, string>>(150);
                // The column is bound to the Product string but displays the ProductEnum
                // description, humanized and title-cased, inside a primary badge. The badge title
                // repeats the text so it shows on hover.
                columnsBuilder.AddAttribute(151, "Property", (Expression<Func<SurveyTemplatesModel, string>>)(item => item.Product));
                columnsBuilder.AddAttribute(152, "Size", 3);
                columnsBuilder.AddAttribute(153, "Name", T["ProductFieldLabel|Product"].Value);
                columnsBuilder.AddAttribute(154, "Custom", new RenderFragment<SurveyTemplatesModel>(surveyTemplate => productBuilder => {
                    var productName = surveyTemplate.ProductEnum.ToDescription().Humanize().ToTitleCase();
                    productBuilder.OpenComponent<StatusBadge>(155);
                    productBuilder.AddAttribute(156, "Colour", "primary");
                    productBuilder.AddAttribute(157, "Title", productName);
                    productBuilder.AddAttribute(158, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(159, productName)));
                    productBuilder.CloseComponent();
                }));
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<CustomColumn<SurveyTemplatesModel, DateTimeOffset?>>(161);
                // The cell stays empty when Created is null. DateTime on the offset keeps the
                // stored clock time and drops the offset, with no conversion to local time.
                columnsBuilder.AddAttribute(162, "Property", (Expression<Func<SurveyTemplatesModel, DateTimeOffset?>>)(t => t.Created));
                columnsBuilder.AddAttribute(163, "Size", 2);
                columnsBuilder.AddAttribute(164, "Custom", new RenderFragment<SurveyTemplatesModel>(surveyTemplateModel => createdBuilder => {
                    if (surveyTemplateModel.Created.HasValue) {
                        var created = surveyTemplateModel.Created.Value.DateTime.ToString(dateFormat);
                        createdBuilder.OpenElement(165, "span");
                        createdBuilder.AddAttribute(166, "title", created);
                        createdBuilder.AddContent(167, created);
                        createdBuilder.CloseElement();
                    }
                }));
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<CustomColumn<SurveyTemplatesModel, SurveyTemplateStatus>>(169);
                columnsBuilder.AddAttribute(170, "Property", (Expression<Func<SurveyTemplatesModel, SurveyTemplateStatus>>)(item => item.Status));
                columnsBuilder.AddAttribute(171, "Size", 2);
                columnsBuilder.AddAttribute(172, "Custom", new RenderFragment<SurveyTemplatesModel>(surveyTemplate => statusBuilder => {
                    statusBuilder.OpenComponent<StatusBadge>(173);
                    // Badge colour comes from GetHtmlColor for the status. The status filter
                    // buttons and the cards use the same helper, so a status has one colour in the
                    // bar, the grid and the cards.
                    statusBuilder.AddAttribute(174, "Colour", GetHtmlColor<SurveyTemplateStatus>(surveyTemplate.Status));
                    statusBuilder.AddAttribute(175, "Title", surveyTemplate.Status.ToString());
                    statusBuilder.AddAttribute(176, "ChildContent", new RenderFragment(textBuilder => {
                        textBuilder.OpenElement(177, "span");
                        textBuilder.AddAttribute(178, "style", "font-size: .8125rem;");
                        textBuilder.AddContent(179, surveyTemplate.Status.ToString());
                        textBuilder.CloseElement();
                    }));
                    statusBuilder.CloseComponent();
                }));
                columnsBuilder.CloseComponent();

                columnsBuilder.OpenComponent<PropertyColumn<SurveyTemplatesModel, string>>(181);
                columnsBuilder.AddAttribute(182, "Property", (Expression<Func<SurveyTemplatesModel, string>>)(item => item.DataGroupName));
                columnsBuilder.AddAttribute(183, "Size", 4);
                columnsBuilder.AddAttribute(184, "Name", T["DataGroupFieldLabel|Data Group"].Value);
                columnsBuilder.CloseComponent();

                // The User column is added only for Velvobex admins.
                if (AuthenticationState.User.IsVelvobexAdmin()) {
                    columnsBuilder.OpenComponent<PropertyColumn<SurveyTemplatesModel, string>>(185);
                    columnsBuilder.AddAttribute(186, "Property", (Expression<Func<SurveyTemplatesModel, string>>)(item => item.UserFullName));
                    columnsBuilder.AddAttribute(187, "Size", 2);
                    columnsBuilder.AddAttribute(188, "Name", T["UserFullNameFieldLabel|User"].Value);
                    columnsBuilder.CloseComponent();
                }

                // The Identifier column exists but starts hidden.
                columnsBuilder.OpenComponent<PropertyColumn<SurveyTemplatesModel, string>>(189);
                columnsBuilder.AddAttribute(190, "Property", (Expression<Func<SurveyTemplatesModel, string>>)(item => item.Id));
                columnsBuilder.AddAttribute(191, "Size", 4);
                columnsBuilder.AddAttribute(192, "InitialVisible", false);
                columnsBuilder.AddAttribute(193, "Name", T["IdentifierFieldLabel|Identifier"].Value);
                columnsBuilder.CloseComponent();
            }));

            // The card header is empty.
            builder.AddAttribute(194, "CardHeader", new RenderFragment<HeaderContext<SurveyTemplatesModel>>(context => headerBuilder => { }));

            // Card view template. A click anywhere on the card opens the edit modal. The card
            // holds the name and description, a status badge, its own actions menu, and the survey
            // type, user and created time below a rule.
            builder.AddAttribute(195, "Card", new RenderFragment<SurveyTemplatesModel>(i => cardBuilder => {
                cardBuilder.OpenElement(196, "div");
                cardBuilder.AddAttribute(197, "class", "col-sm-12 col-md-6 col-xl-4");
                cardBuilder.OpenElement(198, "div");
                cardBuilder.AddAttribute(199, "class", "card card-body cursor-pointer");
                cardBuilder.AddAttribute(200, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditSurveyTemplate(i)));

                cardBuilder.OpenElement(201, "div");
                cardBuilder.AddAttribute(202, "class", "d-flex row");

                cardBuilder.OpenElement(203, "div");
                cardBuilder.AddAttribute(204, "class", "col-6");
                cardBuilder.OpenElement(205, "h6");
                cardBuilder.AddAttribute(206, "class", "text-truncate");
                cardBuilder.AddAttribute(207, "title", i.Name);
                cardBuilder.AddContent(208, i.Name);
                cardBuilder.CloseElement();
                cardBuilder.OpenElement(210, "strong");
                cardBuilder.AddAttribute(211, "class", "text-truncate");
                cardBuilder.AddAttribute(212, "title", i.Description);
                cardBuilder.AddContent(213, i.Description);
                cardBuilder.CloseElement();
                cardBuilder.CloseElement();

                cardBuilder.OpenElement(215, "div");
                cardBuilder.AddAttribute(216, "class", "col-6");
                cardBuilder.AddAttribute(217, "style", "text-align:end;");
                cardBuilder.OpenElement(218, "div");
                cardBuilder.AddAttribute(219, "class", "row justify-content-end align-items-center");

                cardBuilder.OpenComponent<StatusBadge>(220);
                cardBuilder.AddAttribute(221, "class", "ml-1");
                cardBuilder.AddAttribute(222, "Colour", GetHtmlColor<SurveyTemplateStatus>(i.Status));
                cardBuilder.AddAttribute(223, "Title", i.Status.ToString());
                cardBuilder.AddAttribute(224, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(225, i.Status.ToString())));
                cardBuilder.CloseComponent();

                cardBuilder.OpenComponent<DropdownMenu>(227);
                cardBuilder.AddAttribute(228, "Icon", "bars");
                cardBuilder.AddAttribute(229, "DropdownDirection", "left");
                cardBuilder.AddAttribute(230, "ChildContent", new RenderFragment(itemsBuilder => {
                    // Design, Publish, Edit and Clone follow the same rules as the grid menu. Only
                    // the role test for Archive and Delete differs.
                    if (i.IsSurveyDesignerEnabled) {
                        itemsBuilder.OpenComponent<DropdownItem>(231);
                        itemsBuilder.AddAttribute(232, "Icon", "pencil-ruler");
                        itemsBuilder.AddAttribute(233, "OnClick", EventCallback.Factory.Create(this, () => OnDesignSurveyTemplate(i)));
                        itemsBuilder.AddAttribute(234, "IconColour", "success");
                        itemsBuilder.AddAttribute(235, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(236, T["DesignOptionLabel|Design"].Value)));
                        itemsBuilder.CloseComponent();
                    }
                    if (i.Status == SurveyTemplateStatus.Draft) {
                        itemsBuilder.OpenComponent<DropdownItem>(237);
                        itemsBuilder.AddAttribute(238, "Icon", "check-square");
                        itemsBuilder.AddAttribute(239, "OnClick", EventCallback.Factory.Create(this, () => OnPublishSurveyTemplate(i)));
                        itemsBuilder.AddAttribute(240, "IconColour", "success");
                        itemsBuilder.AddAttribute(241, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(242, T["PublishOptionLabel|Publish"].Value)));
                        itemsBuilder.CloseComponent();
                    }
                    itemsBuilder.OpenComponent<DropdownItem>(243);
                    itemsBuilder.AddAttribute(244, "Icon", "edit");
                    itemsBuilder.AddAttribute(245, "OnClick", EventCallback.Factory.Create(this, () => OnEditSurveyTemplate(i)));
                    itemsBuilder.AddAttribute(246, "IconColour", "warning");
                    itemsBuilder.AddAttribute(247, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(248, T["EditOptionLabel|Edit"].Value)));
                    itemsBuilder.CloseComponent();

                    itemsBuilder.OpenComponent<DropdownItem>(250);
                    itemsBuilder.AddAttribute(251, "Icon", "copy");
                    itemsBuilder.AddAttribute(252, "OnClick", EventCallback.Factory.Create(this, () => OnCloneSurveyTemplate(i)));
                    itemsBuilder.AddAttribute(253, "IconColour", "warning");
                    itemsBuilder.AddAttribute(254, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(255, T["CloneOptionLabel|Clone"].Value)));
                    itemsBuilder.CloseComponent();

                    // In the card menu, Archive and UnArchive are for Administrators and Velvobex
                    // or partner admins. The item is shown for every status, and its icon and
                    // label follow the current status.
                    if (AuthenticationState.User.IsInRole("Administrator") || AuthenticationState.User.IsVelvobexOrPartnerAdmin()) {
                        itemsBuilder.OpenComponent<DropdownItem>(256);
                        itemsBuilder.AddAttribute(257, "Icon", i.Status != SurveyTemplateStatus.Archived ? "archive" : "box-open");
                        // Same handler as the grid's Archive. It flips the status, so on an
                        // archived template this item sets it back to Draft.
                        itemsBuilder.AddAttribute(258, "OnClick", EventCallback.Factory.Create(this, () => OnArchiveSurveyTemplate(i)));
                        itemsBuilder.AddAttribute(259, "IconColour", "danger");
                        itemsBuilder.AddAttribute(260, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(261, i.Status == SurveyTemplateStatus.Archived
                            ? T["UnArchiveOptionLabel|UnArchive"].Value
                            : T["ArchiveOptionLabel|Archive"].Value)));
                        itemsBuilder.CloseComponent();
                    }
                    if (AuthenticationState.User.IsInRole("Administrator") || AuthenticationState.User.IsVelvobexOrPartnerAdmin()) {
                        itemsBuilder.OpenComponent<DropdownItem>(262);
                        itemsBuilder.AddAttribute(263, "Icon", "trash-alt");
                        itemsBuilder.AddAttribute(264, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteSurveyTemplate(i)));
                        itemsBuilder.AddAttribute(265, "IconColour", "danger");
                        itemsBuilder.AddAttribute(266, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(267, T["DeleteOptionLabel|Delete"].Value)));
                        itemsBuilder.CloseComponent();
                    }
                    // Unpublish is offered only to Velvobex admins and only on published
                    // templates, as in the grid menu.
                    if (AuthenticationState.User.IsVelvobexAdmin() && i.Status == SurveyTemplateStatus.Published) {
                        itemsBuilder.OpenComponent<DropdownItem>(268);
                        itemsBuilder.AddAttribute(269, "Icon", "undo");
                        itemsBuilder.AddAttribute(270, "OnClick", EventCallback.Factory.Create(this, () => OnUnpublishSurveyTemplate(i)));
                        itemsBuilder.AddAttribute(271, "IconColour", "danger");
                        itemsBuilder.AddAttribute(272, "ChildContent", new RenderFragment(textBuilder => textBuilder.AddContent(273, T["UnpublishOptionLabel|Unpublish"].Value)));
                        itemsBuilder.CloseComponent();
                    }
                }));
                cardBuilder.CloseComponent();

                cardBuilder.CloseElement();
                cardBuilder.CloseElement();
                cardBuilder.CloseElement();

                cardBuilder.AddMarkupContent(274, "<hr class=\"mt-1 mb-1\">");

                cardBuilder.OpenElement(275, "span");
                cardBuilder.AddAttribute(276, "class", "text-muted text-truncate");
                cardBuilder.AddAttribute(277, "title", i.SurveyType);
                // The "Survey Type: " and "User: " prefixes are plain text and do not pass through
                // the localizer.
                cardBuilder.AddContent(278, "Survey Type: ");
                cardBuilder.AddContent(279, i.SurveyType);
                cardBuilder.CloseElement();

                cardBuilder.OpenElement(281, "span");
                cardBuilder.AddAttribute(282, "class", "text-muted text-truncate");
                // User may be null. The title and text are then empty, and only the "User: "
                // prefix shows.
                cardBuilder.AddAttribute(283, "title", i.User?.FullName);
                cardBuilder.AddContent(284, "User: ");
                cardBuilder.AddContent(285, i.User?.FullName);
                cardBuilder.CloseElement();

                cardBuilder.OpenElement(287, "span");
                cardBuilder.AddAttribute(288, "class", "text-muted text-truncate");
                cardBuilder.AddMarkupContent(289, " Created: ");
                // The time is added only when Created has a value. Otherwise only the " Created: "
                // label remains.
                if (i.Created.HasValue) {
                    var created = i.Created.Value.DateTime.ToString(dateFormat);
                    cardBuilder.OpenElement(290, "span");
                    cardBuilder.AddAttribute(291, "title", created);
                    cardBuilder.AddContent(292, created);
                    cardBuilder.CloseElement();
                }
                cardBuilder.CloseElement();

                cardBuilder.CloseElement();
                cardBuilder.CloseElement();
            }));

            // Shown as a single full-width table cell when the query returns no rows.
            builder.AddAttribute(293, "NoRows", new RenderFragment(noRowsBuilder => {
                noRowsBuilder.OpenElement(294, "td");
                noRowsBuilder.AddAttribute(295, "class", "d-inline-block col-12");
                noRowsBuilder.AddContent(296, T["Global_NoDataFoundMessage|No Data Found"].Value);
                noRowsBuilder.CloseElement();
            }));

            // The capture comes after every attribute of the grid, as the render tree builder
            // requires. From here on _queryGrid holds the rendered grid.
            builder.AddComponentReferenceCapture(297, value => _queryGrid = (QueryGrid<SurveyTemplatesModel>)value);
            builder.CloseComponent();
        }

        // Runs the base initialization first, then parses StatusFilters once. Names that
        // Enum.TryParse rejects are skipped, so a bad entry drops a button instead of throwing. A
        // repeated name adds its status again.
        protected override async Task OnInitializedAsync() {

            await base.OnInitializedAsync();

            var filters = StatusFilters.Split(',');

            foreach (string filter in filters) {
                if (Enum.TryParse(filter, out SurveyTemplateStatus statusFilter)) {
                    _statusFilters.Add(statusFilter);
                }
            }
        }

        // After the base work, calls LoadProducts on every parameter set. The customer is fetched
        // again each time and productList is replaced.
        protected override async Task OnParametersSetAsync() {
            await base.OnParametersSetAsync();
            await LoadProducts();
        }

        // Handler for the grid's ResetFilters. nameof yields "StatusIn", the same key the status
        // buttons use. It toggles the Draft and Published codes with refresh: false, so neither
        // toggle reloads the grid from here.
        private async Task SetGridFilters(QueryGrid<SurveyTemplatesModel> queryGrid) {
            var userStatusFilter = queryGrid.FilterContext[nameof(GetSurveyTemplates.StatusIn)];
            await userStatusFilter.ToggleFilter(((int)SurveyTemplateStatus.Draft).ToString(), refresh: false);
            await userStatusFilter.ToggleFilter(((int)SurveyTemplateStatus.Published).ToString(), refresh: false);
        }

        // Opens the create/edit modal with a fresh GUID string as Id and the current productList.
        // The edit handler uses the same modal name. The grid reloads only when the modal closes
        // without being cancelled.
        private async Task OnCreateSurveyTemplate() {
	        var modalResult = await Modal.Show<SurveyTemplateModal>("SurveyTemplateCreateUpdate", new { Id = Guid.NewGuid().ToString(), productList }, new ModalOptions { Size = ModalSize.FullSize }).Result;
	        if (!modalResult.Cancelled) {
		        await _queryGrid.Refresh();
	        }
        }

        // Passes the row's existing Id instead of a new GUID. Otherwise the same as create,
        // including the refresh only on a non-cancelled result.
        private async Task OnEditSurveyTemplate(SurveyTemplatesModel model) {
	        var modalResult = await Modal.Show<SurveyTemplateModal>("SurveyTemplateCreateUpdate", new { model.Id, productList }, new ModalOptions { Size = ModalSize.FullSize }).Result;
	        if (!modalResult.Cancelled) {
		        await _queryGrid.Refresh();
	        }
        }

        // Asks for confirmation first. "is not {Cancelled: true}" passes for any result that is
        // not cancelled, and the cast then needs Data to be true to go ahead. Errors are cleared
        // before the post, and a WebServiceException is shown in the summary instead of being
        // thrown.
        private async Task OnDeleteSurveyTemplate(SurveyTemplatesModel model) {
            var modalResult = await Modal.Show<ConfirmModal>("Confirm Cancellation",
                new { Title = T["DeleteSurveyTemplateWarning|Are you sure you want to do this?"].Value,
                    Message = T["DeleteSurveyTemplateWarningMessage|This will be permanently deleted and cannot be recovered"].Value,
                    UseInBuiltIcon = true,
                    UseStandardModal = true
                }
            ).Result;
            
            if (modalResult is not {Cancelled: true} && (bool)modalResult.Data) {
	            _errorSummary.ClearErrors();
	            try {
		            await Client.PostAsync(new DeleteSurveyTemplate { TemplateId = model.Id });
	            } catch (WebServiceException ex) {
		            _errorSummary.DisplayErrors(ex);
	            }
	            // The refresh runs after success or after a caught WebServiceException. Any other
	            // exception leaves the method before the refresh.
	            await _queryGrid.Refresh();
            }
        }

        // Navigates client-side (forceLoad false) to the designer route for this template's Id and
        // adds a history entry (replace false). There is nothing to await, so it returns a
        // completed task.
        private Task OnDesignSurveyTemplate(SurveyTemplatesModel model) {
            Navigation.NavigateTo($"/Survey/Designer/{model.Id}", false, false);
            return Task.CompletedTask;
        }

        // Asks for the clone's name. A cancelled modal or a null name does nothing. Otherwise the
        // whole row model is sent as the source, with a GUID made here as the new Id and the
        // entered name. Errors go to the summary inside the spinner, and the grid refreshes
        // afterwards whether or not the clone succeeded.
        private async Task OnCloneSurveyTemplate(SurveyTemplatesModel model) {
	        var result = await Modal.Show<RenameModal>("Clone Survey",new { Title = T["CloneSurveyTemplateRename|Clone Survey"].Value }).Result;
	        if (!result.Cancelled && (string)result.Data != null) {
		        await ExecuteWithSpinner(async () => {
			        _errorSummary.ClearErrors();

			        try {
				        var guid = Guid.NewGuid().ToString();

				        await Client.PostAsync(new CloneSurveyTemplate {
					        Model = model,
					        NewId = guid,
					        NewName = (string)result.Data
				        });
			        }
			        catch (WebServiceException ex) {
				        _errorSummary.DisplayErrors(ex);
			        }
		        });

		        await _queryGrid.Refresh();
	        }
        }

        // Flips the status: Archived goes back to Draft and any other status becomes Archived. For
        // example, Published becomes Archived, and unarchiving that gives Draft, not Published.
        // The row model is changed before the post, and the refresh then reloads the rows.
        private async Task OnArchiveSurveyTemplate(SurveyTemplatesModel model) {
            model.Status = model.Status == SurveyTemplateStatus.Archived
	            ? SurveyTemplateStatus.Draft
	            : SurveyTemplateStatus.Archived;
            await ExecuteWithSpinner(async () => {
	            await Client.PostAsync(new ChangeSurveyTemplateStatus { Status = model.Status, SurveyTemplateId = model.Id });
            });
            await _queryGrid.Refresh();
        }

        // Uses the same confirmation pattern as delete. Only a confirmed result sets Published on
        // the row model, posts the status change inside the spinner and refreshes the grid. A
        // cancelled dialog leaves the row untouched.
        private async Task OnPublishSurveyTemplate(SurveyTemplatesModel model) {


            var modalResult = await Modal.Show<ConfirmModal>("Confirm Cancellation",
                new { Title = T["PublishSurveyTemplateWarning|Are you sure you want to do this?"].Value,
                    Message = T["PublishSurveyTemplateWarningMessage|Publishing cannot be reverted. Once the survey is published, only limited editing is allowed. Further editing is only possible by cloning a survey into a new draft."].Value,
                    UseInBuiltIcon = true,
                    UseStandardModal = true
                }
            ).Result;

            if (modalResult is not {Cancelled: true} && (bool)modalResult.Data) {
                model.Status = SurveyTemplateStatus.Published;
                await ExecuteWithSpinner(async () => {
		            await Client.PostAsync(new ChangeSurveyTemplateStatus { Status = model.Status, SurveyTemplateId = model.Id });
                });
                await _queryGrid.Refresh();
            }
        }

        // Sets the template back to Draft and posts it with no confirmation step. Both menus offer
        // this only to Velvobex admins and only on published templates.
        private async Task OnUnpublishSurveyTemplate(SurveyTemplatesModel model) {
            model.Status = SurveyTemplateStatus.Draft;
            await ExecuteWithSpinner(async () => {
		            await Client.PostAsync(new ChangeSurveyTemplateStatus { Status = model.Status, SurveyTemplateId = model.Id });
                });
            await _queryGrid.Refresh();
        }

        // Shows the import modal without awaiting its result, so the grid is not refreshed when it
        // closes.
        private void OnImportSurveyTemplate() {
            Modal.Show<ImportSurveyTemplateModal>();
        }

        private void OnExportSurveyTemplate(SurveyTemplatesModel model) {
        }

		// Builds the product names this customer may use, grouped by first letter: "I" for
		// Insight, "A" for Asset and "S" for Workorder. None is always left out. With Insight
		// and Asset enabled, every "I" name comes first, then every "A" name, each in
		// Enum.GetNames order. With no feature enabled the list is empty.
		private async Task LoadProducts() {
			// One customer request per call. Its Features flags decide which letter groups go into
			// the list.
			CustomerModel customer = await Client.GetAsync<CustomerModel>(new GetCustomer());
			// A new list replaces the old one instead of clearing it, so a modal already given the
			// previous list keeps its contents.
			productList = new List<string>();
			if (customer.Features.InsightEnabled) {
				productList.AddRange(Enum.GetNames(typeof(SurveyTemplateProduct)).Where(filter => filter != SurveyTemplateProduct.None.ToString() && filter.StartsWith("I")));
			}
			if (customer.Features.AssetEnabled) {
				productList.AddRange(Enum.GetNames(typeof(SurveyTemplateProduct)).Where(filter => filter != SurveyTemplateProduct.None.ToString() && filter.StartsWith("A")));
			}
			if (customer.Features.WorkorderEnabled) {
				productList.AddRange(Enum.GetNames(typeof(SurveyTemplateProduct)).Where(filter => filter != SurveyTemplateProduct.None.ToString() && filter.StartsWith("S")));
			}
		}
    }
}
