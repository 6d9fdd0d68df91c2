/*
 * Shows import configurations in a paged query grid that has a column view and a card view, and
 * every row offers edit, delete and clone. Create and edit open ImportConfigModal under the key
 * "ImportConfigsCreateUpdate", passing either a fresh GUID or the row's Id, and refresh the grid
 * only when that dialog is not cancelled. Delete asks for confirmation, posts DeleteImportConfig
 * and sends a WebServiceException to the error summary. Clone posts a CreateUpdateImportConfig
 * copy under a new Id. The grid and error-summary fields are filled by reference capture during
 * rendering, and every handler calls them afterwards.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;
using Velvobex.Portal.Blazor.Shared.Components.Modals;
using Velvobex.Portal.Blazor.Shared.Components.Notification.Interfaces;
using Velvobex.Portal.Blazor.Shared.Extensions;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Import.Commands;
using Velvobex.Portal.ServiceModel.Domain.Import.Models;
using Velvobex.Portal.ServiceModel.Domain.Import.Queries;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Modals.Administration.Import
{
	[AdministrationModal("Import Configs", "Data Import", "file-edit", ModalSize.Large, true, new[] { "GodMode" }, true, false, HasSaveButton = false)]
	[Authorize(Roles = "GodMode,Data Import")]
	[ModelsModal(typeof(ImportConfigsModel), "/Settings/ImportConfigs")]
	[StringLocalizerKey("ImportConfigs")]
	public class ImportConfigsModal : AdministrationComponent
	{
		// The single search box reads and writes the filter entry stored under this exact combined
		// string, so changing it changes which entry the box is bound to.
		private const string SearchFilterKey = "NameContains,CodeContains,DataGroupNameContains";

		// Starts as a standalone instance and is replaced by the rendered grid through the
		// reference capture in BuildRenderTree; each Refresh call in the handlers goes to
		// whichever instance is held when it runs.
		QueryGrid<ImportConfigsModel> queryGrid = new QueryGrid<ImportConfigsModel>();

		[Inject]
		INotificationService NotificationService { get; set; } = null!;

		[Inject]
		private IStringLocalizer<ImportConfigsModal> T { get; set; } = null!;
		// Holds null until the ErrorSummary component renders and its reference capture assigns
		// it.
		private ErrorSummary webServiceValidator = null!;

		// Renders three components in order: Block, the error summary, and the grid. The region
		// lets the ErrorSummary restart its sequence numbers at 0 without clashing with the
		// numbers used around it.
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenComponent<Block>(0);
			builder.AddAttribute(1, "ShowOnLoad", false);
			builder.AddComponentReferenceCapture(2, value => Block = (Block)value);
			builder.CloseComponent();
			// The summary above the list shows what the server refuses (a delete).
			builder.OpenRegion(3);
			builder.OpenComponent<ErrorSummary>(0);
			builder.AddComponentReferenceCapture(1, value => webServiceValidator = (ErrorSummary)value);
			builder.CloseComponent();
			builder.CloseRegion();
			builder.OpenComponent<QueryGrid<ImportConfigsModel>>(4);
			builder.AddAttribute(5, "Query", typeof(GetImportConfigs));
			builder.AddAttribute(6, "DefaultSort", "-Created");
			builder.AddAttribute(7, "PageSize", 25);
			builder.AddAttribute(8, "DefaultPageSize", 25);
			builder.AddAttribute(9, "DefaultGridView", true);
			// A row's default action opens the same edit dialog as the menu's Edit item and a
			// click on a card.
			builder.AddAttribute(10, "DefaultAction", EventCallback.Factory.Create<ImportConfigsModel>(this, model => OnEditImportConfig(model)));
			builder.AddAttribute(11, "Columns", (RenderFragment)BuildColumns);
			// The grid supplies its FilterContext for each render, and BuildFilter binds the
			// search box to that context instead of to a field on this component.
			builder.AddAttribute(12, "Filter", (RenderFragment<FilterContext<ImportConfigsModel>>)(filter => filterBuilder => BuildFilter(filterBuilder, filter)));
			// An empty fragment, so the card view gets no header content from this modal.
			builder.AddAttribute(13, "CardHeader", (RenderFragment<HeaderContext<ImportConfigsModel>>)(context => headerBuilder => { }));
			builder.AddAttribute(14, "NoRows", (RenderFragment)BuildNoRows);
			builder.AddAttribute(15, "Card", (RenderFragment<ImportConfigsModel>)(model => cardBuilder => BuildCard(cardBuilder, model)));
			builder.AddComponentReferenceCapture(16, value => queryGrid = (QueryGrid<ImportConfigsModel>)value);
			builder.CloseComponent();
		}

		// Adds columns in display order: menu, Name, IsPublic icon, Created, then Config and
		// DataGroupName, which both start hidden. Only the menu and DataGroupName columns receive
		// an explicit localized name.
		private void BuildColumns(RenderTreeBuilder builder)
		{
			builder.OpenComponent<MenuColumn<ImportConfigsModel>>(0);
			builder.AddAttribute(1, "Name", (string)T["Global_ButtonEdit|Edit"]);
			builder.AddAttribute(2, "Size", 1);
			// A new menu fragment is built for each row, and the labels are resolved when it is
			// built. The card view uses different label keys for the same menu.
			builder.AddAttribute(3, "Menu", (RenderFragment<ImportConfigsModel>)(model => ImportConfigMenu(model, T["GridEdit|Edit"], T["GridDelete|Delete"])));
			builder.CloseComponent();
			builder.AddMarkupContent(4, "\r\n\r\n        ");

			builder.OpenComponent<PropertyColumn<ImportConfigsModel, string>>(5);
			builder.AddAttribute(6, "Property", (Expression<Func<ImportConfigsModel, string>>)(t => t.Name));
			builder.AddAttribute(7, "Size", 9);
			builder.CloseComponent();
			builder.AddMarkupContent(8, "\r\n        ");

			builder.OpenComponent<BoolIconColumn<ImportConfigsModel>>(9);
			builder.AddAttribute(10, "Property", (Expression<Func<ImportConfigsModel, bool>>)(t => t.IsPublic));
			builder.AddAttribute(11, "Size", 2);
			builder.AddAttribute(12, "TrueColour", "success");
			builder.AddAttribute(13, "FalseColour", "danger");
			builder.AddAttribute(14, "TrueIcon", "check");
			builder.AddAttribute(15, "FalseIcon", "times");
			builder.CloseComponent();
			builder.AddMarkupContent(16, "\r\n        ");

			builder.OpenComponent<CustomColumn<ImportConfigsModel, DateTimeOffset?>>(17);
			builder.AddAttribute(18, "Property", (Expression<Func<ImportConfigsModel, DateTimeOffset?>>)(t => t.Created));
			builder.AddAttribute(19, "Size", 3);
			// Created is formatted from DateTimeOffset.DateTime, which keeps the stored clock time
			// and drops the offset. A value of 14:07 at +02:00 therefore shows 14:07, not the
			// viewer's local time. In the custom format, "/" and ":" become the current culture's
			// separators. A null Created renders an empty cell.
			builder.AddAttribute(20, "Custom", (RenderFragment<ImportConfigsModel>)(importConfigModel => createdBuilder =>
			{
				if (importConfigModel.Created.HasValue)
				{
					createdBuilder.OpenElement(0, "span");
					createdBuilder.AddAttribute(1, "title", importConfigModel.Created.Value.DateTime.ToString("dd/MM/yyyy HH:mm"));
					createdBuilder.AddContent(2, importConfigModel.Created.Value.DateTime.ToString("dd/MM/yyyy HH:mm"));
					createdBuilder.CloseElement();
				}
			}));
			builder.CloseComponent();
			builder.AddMarkupContent(21, "\r\n        ");

			builder.OpenComponent<PropertyColumn<ImportConfigsModel, string>>(22);
			builder.AddAttribute(23, "Property", (Expression<Func<ImportConfigsModel, string>>)(t => t.Config));
			builder.AddAttribute(24, "Size", 10);
			builder.AddAttribute(25, "InitialVisible", false);
			builder.CloseComponent();
			builder.AddMarkupContent(26, "\r\n        ");

			builder.OpenComponent<PropertyColumn<ImportConfigsModel, string>>(27);
			builder.AddAttribute(28, "Property", (Expression<Func<ImportConfigsModel, string>>)(t => t.DataGroupName));
			builder.AddAttribute(29, "Size", 4);
			builder.AddAttribute(30, "InitialVisible", false);
			builder.AddAttribute(31, "Name", (string)T["DataGroupFieldLabel|Data Group"]);
			builder.CloseComponent();
		}

		// Returns a fragment that captures the row's model and both labels, so each item's click
		// acts on that row. Both the grid column and the card use it. The Clone label is always
		// looked up under one fixed key, whatever labels the caller passes.
		private RenderFragment ImportConfigMenu(ImportConfigsModel model, string editLabel, string deleteLabel) => builder =>
		{
			builder.OpenComponent<DropdownMenu>(0);
			builder.AddAttribute(1, "Icon", "bars");
			builder.AddAttribute(2, "DropdownDirection", "left");
			builder.AddAttribute(3, "ChildContent", (RenderFragment)(itemsBuilder =>
			{
				itemsBuilder.OpenComponent<DropdownItem>(0);
				itemsBuilder.AddAttribute(1, "Icon", "edit");
				itemsBuilder.AddAttribute(2, "OnClick", EventCallback.Factory.Create(this, () => OnEditImportConfig(model)));
				itemsBuilder.AddAttribute(3, "IconColour", "warning");
				itemsBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(0, editLabel)));
				itemsBuilder.CloseComponent();
				itemsBuilder.AddMarkupContent(5, "\r\n                    ");

				itemsBuilder.OpenComponent<DropdownItem>(6);
				itemsBuilder.AddAttribute(7, "Icon", "trash-alt");
				itemsBuilder.AddAttribute(8, "OnClick", EventCallback.Factory.Create(this, () => OnDeleteImportConfig(model)));
				itemsBuilder.AddAttribute(9, "IconColour", "danger");
				itemsBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(0, deleteLabel)));
				itemsBuilder.CloseComponent();
				itemsBuilder.AddMarkupContent(11, "\r\n                    ");

				itemsBuilder.OpenComponent<DropdownItem>(12);
				itemsBuilder.AddAttribute(13, "Icon", "copy");
				itemsBuilder.AddAttribute(14, "OnClick", EventCallback.Factory.Create(this, () => OnCloneImportConfig(model)));
				itemsBuilder.AddAttribute(15, "IconColour", "blue");
				itemsBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(0, (string)T["CloneOptionLabel|Clone"])));
				itemsBuilder.CloseComponent();
			}));
			builder.CloseComponent();
		};

		// Builds a navbar row that holds the search box on the left and the Add buttons pushed to
		// the right by ml-auto.
		private void BuildFilter(RenderTreeBuilder builder, FilterContext<ImportConfigsModel> filter)
		{
			builder.OpenElement(0, "ul");
			builder.AddAttribute(1, "class", "navbar-nav w-100");
			builder.AddAttribute(2, "style", "flex-direction: row;");

			builder.OpenElement(3, "li");
			builder.AddAttribute(4, "class", "nav-item m-1 ml-3 w-auto");
			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "form-check form-check-inline form-check-light mb-0 form-group-feedback form-group-feedback-left ");
			builder.OpenElement(7, "input");
			builder.AddAttribute(8, "type", "search");
			builder.AddAttribute(9, "class", "form-control wmin-xl-200");
			builder.AddAttribute(10, "placeholder", (string)T["Global_SearchFilterLabel|Type to filter..."]);
			builder.AddAttribute(11, "value", BindConverter.FormatValue(filter[SearchFilterKey].Filter));
			// The binder fires on oninput, so each keystroke writes the current text into the
			// filter entry instead of waiting for the change event.
			builder.AddAttribute(12, "oninput", EventCallback.Factory.CreateBinder(this, value => filter[SearchFilterKey].Filter = value, filter[SearchFilterKey].Filter));
			// Marks the value attribute as one the event updates, so a re-render does not
			// overwrite text the user is still typing.
			builder.SetUpdatesAttributeName("value");
			builder.CloseElement();
			builder.AddMarkupContent(13, "\r\n                    ");
			builder.AddMarkupContent(14, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(15, "\r\n            ");

			builder.OpenElement(16, "li");
			builder.AddAttribute(17, "class", "nav-item m-1 w-auto ml-auto");
			builder.OpenElement(18, "button");
			builder.AddAttribute(19, "type", "button");
			// The two Add buttons swap by screen width through Bootstrap display classes: this
			// labelled one shows from the md breakpoint up, and the icon-only one shows below it.
			// Both start the same create flow.
			builder.AddAttribute(20, "class", "btn btn-primary d-none d-md-inline");
			builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCreateImportConfig()));
			builder.AddMarkupContent(22, "<i class=\"far fa-plus mr-2\"></i> ");
			builder.AddContent(23, (string)T["AddImportConfigButtonLabel|Add Config"]);
			builder.CloseElement();
			builder.AddMarkupContent(24, "\r\n                ");
			builder.OpenElement(25, "button");
			builder.AddAttribute(26, "type", "button");
			builder.AddAttribute(27, "class", "btn btn-primary d-inline d-md-none");
			builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCreateImportConfig()));
			builder.AddMarkupContent(29, "<i class=\"far fa-plus\"></i>");
			builder.CloseElement();
			builder.CloseElement();

			builder.CloseElement();
		}

		// Rendered as a single full-width cell when the query returns no rows.
		private void BuildNoRows(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "td");
			builder.AddAttribute(1, "class", "d-inline-block col-12");
			builder.AddContent(2, (string)T["Global_NoDataFoundMessage|No Data Found"]);
			builder.CloseElement();
		}

		// Each card fills one column of a responsive row: 12 of 12 on small screens, 6 on medium
		// and 4 on extra-large, so one, two or three cards fit per row. A click anywhere on the
		// card opens the edit dialog.
		private void BuildCard(RenderTreeBuilder builder, ImportConfigsModel model)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "col-sm-12 col-md-6 col-xl-4");
			builder.OpenElement(2, "div");
			builder.AddAttribute(3, "class", "card card-body cursor-pointer");
			builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEditImportConfig(model)));

			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "d-flex row");
			builder.OpenElement(7, "div");
			builder.AddAttribute(8, "class", "col-10");
			builder.OpenElement(9, "h6");
			builder.AddAttribute(10, "class", "text-truncate");
			builder.AddAttribute(11, "title", model.Name);
			builder.AddContent(12, model.Name);
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(13, "\r\n                    ");
			builder.OpenElement(14, "div");
			builder.AddAttribute(15, "class", "col-2");
			builder.AddAttribute(16, "style", "text-align: end;");
			// The card uses EditOptionLabel and DeleteOptionLabel, not the grid column's GridEdit
			// and GridDelete keys.
			builder.AddContent(17, ImportConfigMenu(model, T["EditOptionLabel|Edit"], T["DeleteOptionLabel|Delete"]));
			builder.CloseElement();
			builder.CloseElement();
			builder.AddMarkupContent(18, "\r\n                <hr class=\"mt-1 mb-1\">\r\n                ");

			builder.OpenElement(19, "span");
			builder.AddAttribute(20, "class", "text-muted text-truncate");
			builder.AddAttribute(21, "title", model.IsPublic);
			builder.AddContent(22, "Is Public: ");
			builder.AddContent(23, (object)model.IsPublic);
			builder.CloseElement();
			builder.AddMarkupContent(24, "\r\n                ");
			builder.OpenElement(25, "span");
			builder.AddAttribute(26, "class", "text-muted text-truncate");
			builder.AddAttribute(27, "title", (object)model.Created);
			builder.AddContent(28, "Created: ");
			// Like the grid column, a configuration with a null Created shows no date.
			builder.AddContent(29, model.Created.HasValue ? model.Created.Value.DateTime.ToString("dd/MM/yyyy HH:mm") : string.Empty);
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
		}

		private async Task OnCreateImportConfig()
		{
			// The new Id is generated here and passed to the dialog as a string, so the
			// configuration's identity is fixed before the dialog opens.
			var result = await Modal.Show<ImportConfigModal>(
				"ImportConfigsCreateUpdate",
				new { Id = Guid.NewGuid().ToString() },
				new ModalOptions() { Size = ModalSize.Large }).Result;

			// Cancelling leaves the grid as it is; any other result reloads it to show the new
			// configuration.
			if (!result.Cancelled)
			{
				await queryGrid.Refresh();
			}
		}

		private async Task OnEditImportConfig(ImportConfigsModel model)
		{
			// Unlike create, the edit dialog runs inside ExecuteWithSpinner, which wraps the whole
			// open-wait-refresh sequence.
			await ExecuteWithSpinner(async () =>
			{
				var result = await Modal.Show<ImportConfigModal>(
					"ImportConfigsCreateUpdate",
					new { Id = model.Id },
					new ModalOptions() { Size = ModalSize.Large }).Result;

				if (!result.Cancelled)
				{
					await queryGrid.Refresh();
				}
			});
		}

		private async Task OnDeleteImportConfig(ImportConfigsModel model)
		{
			var result = await Modal.Show<ConfirmModal>("Confirm Cancellation",
				new
				{
					Title = (string)T["DeleteImportConfigWarning|Are you sure you want to do this?"],
					Message = (string)T["DeleteImportConfigWarningMessage|This will be permanently deleted and cannot be recovered"],
					UseStandardModal = true,
				}).Result;

			// Continues only when the dialog was not cancelled and its Data is the boolean true. A
			// null result, a cancellation, a false answer or Data of any other type returns
			// without deleting.
			if (result is not { Cancelled: false, Data: true })
				return;

			try
			{
				await Client.PostAsync(new DeleteImportConfig
				{
					ImportConfigId = model.Id,
				});
			}
			catch (WebServiceException exception)
			{
				// Only WebServiceException is caught and shown in the summary above the grid. Any
				// other exception leaves the method before the refresh.
				webServiceValidator.DisplayErrors(exception);
			}
			// Runs after both a successful delete and a caught service error, so the grid reloads
			// from the server either way.
			await queryGrid.Refresh();
		}
		// Copies Name, IsPublic, DataGroupId and Config into a new configuration under a fresh
		// GUID, so the clone keeps the same name as its source.
		private async Task OnCloneImportConfig(ImportConfigsModel model)
		{
			await ExecuteWithSpinner(async () =>
			{
				await Client.PostAsync(new CreateUpdateImportConfig
				{
					Id = Guid.NewGuid().ToString(),
					Name = model.Name,
					IsPublic = model.IsPublic,
					DataGroupId = model.DataGroupId == null ? null : Guid.Parse(model.DataGroupId),
					Config = model.Config
				});
			});
			// Runs after the spinner block finishes. No WebServiceException is caught here, so a
			// failed post ends the method before the refresh.
			await queryGrid.Refresh();
		}
	}
}
