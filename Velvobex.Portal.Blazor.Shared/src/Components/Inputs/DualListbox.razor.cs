/*
 * Renders a two-column pick list in which items move between an unassigned and an assigned
 * multi-select box, and reports the net moves to the parent. The parent's UnassignedList and
 * AssignedList are edited in place. _toAssignList and _toUnassignList collect the items that now
 * sit on a different side than in CurrentAssignedList and CurrentUnassignedList. The move buttons
 * call the assign or unassign methods, which update both lists, trim the pending lists against
 * those baselines, clear the browser selection and raise both callbacks. The selection is read
 * from the browser through JS interop whenever either select box changes, and one ID list serves
 * both boxes.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components;
namespace Velvobex.Portal.Blazor.Shared.Components.Inputs;
public class DualListbox<TValue> : ComponentBase
{
	/// <summary>
	/// The move methods change both lists in place, so the parent sees the new contents through its
	/// own references. A null list is replaced by an empty one in OnParametersSetAsync.
	/// </summary>
	[Parameter] public List<TValue> UnassignedList { get; set; }
	[Parameter] public List<TValue> AssignedList { get; set; }
	/// <summary>
	/// Baseline of items that started unassigned. An item moved back to this side is dropped from
	/// the pending unassign list instead of being reported.
	/// </summary>
	[Parameter] public List<TValue> CurrentUnassignedList { get; set; } = new();
	[Parameter] public List<TValue> CurrentAssignedList { get; set; } = new();
	/// <summary>
	/// Equality test for comparing items across lists. The selection paths compare by ItemId
	/// instead.
	/// </summary>
	[Parameter] public Func<TValue, TValue, bool> IsInstance { get; set; }
	[Parameter] public Action<List<TValue>> OnAssignedListUpdated { get; set; }
	[Parameter] public Action<List<TValue>> OnUnassignedListUpdated { get; set; }
	[Parameter] public Func<TValue, string> ItemName { get; set; }
	/// <summary>
	/// String key used as the option value and as the lookup key for selections and read-only
	/// checks. Lookups take the first item with a given key, and removals take every item with it.
	/// </summary>
	[Parameter] public Func<TValue, string> ItemId { get; set; }
	[Parameter] public Func<TValue, string, bool> SearchFilter { get; set; }
	[Parameter] public Func<TValue, bool> ItemHighlight { get; set; }
	[Parameter] public Func<TValue, bool> ItemReadOnly { get; set; }
	[Parameter] public Func<TValue, bool> HideItem { get; set; }

	/// <summary>
	/// The localizer is typed on the string instantiation, so every TValue shares one resource set.
	/// </summary>
	[Inject] IStringLocalizer<DualListbox<string>> T { get; set; }
	[Inject] private IJSRuntime JSRuntime { get; set; }

	/// <summary>
	/// Union of both lists as of the last parameter set, used to turn selected IDs back into items.
	/// </summary>
	List<TValue> _allItems = new();
	/// <summary>
	/// Option values selected in whichever select box changed last. Both boxes read and overwrite
	/// this one list.
	/// </summary>
	List<string> _selectedItems = new();
	/// <summary>
	/// IDs of the items that ItemReadOnly flags. The move methods skip these.
	/// </summary>
	List<string> _readOnlyItems = new();
	ElementReference _selectAssignReference;
	ElementReference _selectUnAssignReference;
	/// <summary>
	/// Pending moves passed to the callbacks: items now on one side that were not on that side in
	/// the baseline lists.
	/// </summary>
	List<TValue> _toAssignList = new();
	List<TValue> _toUnassignList = new();
	string _unassignedSearchText;
	string _assignedSearchText;
	/// <summary>
	/// Counters rebuilt during rendering. The unassigned one is zeroed after its label is written,
	/// so it starts from zero on the next render.
	/// </summary>
	int _unassignedItemCount = 0;
	int _assignedItemCount = 0;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "bootstrap-duallistbox-container row");

		// Unassigned column
		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "col-md-6");
		builder.AddMarkupContent(4, "<label for=\"bootstrap-duallistbox-nonselected-list_\" style=\"display: none;\"></label>\r\n\t\t");
		builder.OpenElement(5, "input");
		builder.AddAttribute(6, "class", "filter form-control");
		builder.AddAttribute(7, "type", "text");
		builder.AddAttribute(8, "placeholder", T["Type to filter..."].Value);
		// An EventCallback created with this as receiver re-renders a ComponentBase after the
		// handler runs, so storing the text is enough to refilter the list.
		builder.AddAttribute(9, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
		{
			_unassignedSearchText = (string)e.Value;
		}));
		builder.CloseElement();
		builder.AddMarkupContent(10, "\r\n\t\t");
		builder.OpenElement(11, "div");
		builder.AddAttribute(12, "class", "btn-group buttons mt-2 d-flex");
		builder.OpenElement(13, "button");
		builder.AddAttribute(14, "type", "button");
		builder.AddAttribute(15, "class", "btn moveall btn-light");
		builder.AddAttribute(16, "title", "Move all");
		builder.AddAttribute(17, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AssignAllUnassigned()));
		// Move all is disabled only when nothing is unassigned and nothing is pending
		// unassignment.
		builder.AddAttribute(18, "disabled", UnassignedList.Count == 0 && _toUnassignList.Count == 0);
		builder.AddMarkupContent(19, "<i class=\"far fa-chevron-double-right\"></i>");
		builder.CloseElement();
		builder.AddMarkupContent(20, "\r\n\t\t\t");
		builder.OpenElement(21, "button");
		builder.AddAttribute(22, "type", "button");
		builder.AddAttribute(23, "class", "btn move btn-light");
		builder.AddAttribute(24, "title", "Move selected");
		builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AssignSelectedItems()));
		builder.AddMarkupContent(26, "<i class=\"far fa-chevron-right\"></i>");
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(27, "\r\n\t\t");
		builder.OpenElement(28, "select");
		builder.AddAttribute(29, "multiple", "multiple");
		builder.AddAttribute(30, "id", "bootstrap-duallistbox-nonselected-list_");
		builder.AddAttribute(31, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnSelectionChanged(e, _selectUnAssignReference)));
		builder.AddAttribute(32, "class", "form-control mt-2");
		builder.AddAttribute(33, "name", "_helper1");
		builder.AddAttribute(34, "style", "height: 300px;");
		builder.AddElementReferenceCapture(35, value => _selectUnAssignReference = value);
		// Options are sorted by ItemName. An option is skipped when filter text is set and
		// SearchFilter rejects it, or when HideItem returns true. Only the options that are shown
		// are counted.
		foreach (var item in UnassignedList.OrderBy(x => ItemName(x)))
		{
			if (SearchFilter != null && !string.IsNullOrWhiteSpace(_unassignedSearchText) && !SearchFilter(item, _unassignedSearchText)) { continue; }
			if (HideItem != null && HideItem(item)) { continue; }
			_unassignedItemCount++;
			builder.OpenElement(36, "option");
			// Highlight adds text-info and read-only adds text-warning. Read-only items still
			// render and can be selected, but the move methods ignore them.
			builder.AddAttribute(37, "class", (ItemHighlight != null && ItemHighlight(item) ? "text-info" : "") + " " + (ItemReadOnly != null && ItemReadOnly(item) ? "text-warning" : ""));
			builder.AddAttribute(38, "value", ItemId(item));
			builder.AddAttribute(39, "selected", _selectedItems.Contains(ItemId(item)));
			builder.AddContent(40, ItemName(item));
			builder.CloseElement();
		}
		builder.CloseElement();
		builder.AddMarkupContent(41, "\r\n\t\t");
		builder.OpenElement(42, "p");
		builder.AddAttribute(43, "class", "mt-1 text-primary");
		builder.AddContent(44, string.Format(T["ShowingUnassignedLabel|Showing {0} unassigned Items"].Value, _unassignedItemCount));
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(45, "\r\n\t");

		// Assigned column
		builder.OpenElement(46, "div");
		builder.AddAttribute(47, "class", "col-md-6");
		builder.AddMarkupContent(48, "<label for=\"bootstrap-duallistbox-selected-list_\" style=\"display: none;\"></label>\r\n\t\t");
		builder.OpenElement(49, "input");
		builder.AddAttribute(50, "class", "filter form-control");
		builder.AddAttribute(51, "type", "text");
		builder.AddAttribute(52, "placeholder", T["Type to filter..."].Value);
		builder.AddAttribute(53, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
		{
			_assignedSearchText = (string)e.Value;
		}));
		builder.CloseElement();
		builder.AddMarkupContent(54, "\r\n\t\t");
		builder.OpenElement(55, "div");
		builder.AddAttribute(56, "class", "btn-group buttons mt-2 d-flex");
		builder.OpenElement(57, "button");
		builder.AddAttribute(58, "type", "button");
		builder.AddAttribute(59, "class", "btn move btn-light");
		builder.AddAttribute(60, "title", "Move selected");
		builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UnassignSelectedItems()));
		builder.AddMarkupContent(62, "<i class=\"far fa-chevron-left\"></i>");
		builder.CloseElement();
		builder.AddMarkupContent(63, "\r\n\t\t\t");
		builder.OpenElement(64, "button");
		builder.AddAttribute(65, "type", "button");
		builder.AddAttribute(66, "class", "btn moveall btn-light");
		builder.AddAttribute(67, "title", "Move all");
		builder.AddAttribute(68, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UnassignAllItems()));
		// Move all is disabled only when nothing is assigned and nothing is pending assignment.
		builder.AddAttribute(69, "disabled", AssignedList.Count == 0 && _toAssignList.Count == 0);
		builder.AddMarkupContent(70, "<i class=\"far fa-chevron-double-left\"></i>");
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(71, "\r\n\t\t");
		builder.OpenElement(72, "select");
		builder.AddAttribute(73, "multiple", "multiple");
		builder.AddAttribute(74, "id", "bootstrap-duallistbox-selected-list_");
		builder.AddAttribute(75, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnSelectionChanged(e, _selectAssignReference)));
		builder.AddAttribute(76, "class", "form-control mt-2");
		builder.AddAttribute(77, "name", "_helper2");
		builder.AddAttribute(78, "style", "height: 300px;");
		builder.AddElementReferenceCapture(79, value => _selectAssignReference = value);
		// The unassigned label has already been written at this point. Zeroing here keeps the
		// unassigned count from growing across renders.
		_unassignedItemCount = 0;
		_assignedItemCount = 0;
		// Same filtering as the unassigned loop, but against _assignedSearchText.
		foreach (var item in AssignedList.OrderBy(x => ItemName(x)))
		{
			if (SearchFilter != null && !string.IsNullOrWhiteSpace(_assignedSearchText) && !SearchFilter(item, _assignedSearchText)) { continue; }
			if (HideItem != null && HideItem(item)) { continue; }
			_assignedItemCount++;
			builder.OpenElement(80, "option");
			builder.AddAttribute(81, "class", (ItemHighlight != null && ItemHighlight(item) ? "text-info" : "") + "  " + (ItemReadOnly != null && ItemReadOnly(item) ? "text-warning" : ""));
			builder.AddAttribute(82, "value", ItemId(item));
			builder.AddAttribute(83, "selected", _selectedItems.Contains(ItemId(item)));
			builder.AddContent(84, ItemName(item));
			builder.CloseElement();
		}
		builder.CloseElement();
		builder.AddMarkupContent(85, "\r\n\t\t");
		builder.OpenElement(86, "p");
		builder.AddAttribute(87, "class", "mt-1 text-primary");
		builder.AddContent(88, string.Format(T["ShowingAssignedLabel|Showing {0} assigned Items"].Value, _assignedItemCount));
		builder.CloseElement();
		builder.CloseElement();

		builder.CloseElement();
	}

	protected override async Task OnParametersSetAsync()
    {
		await base.OnParametersSetAsync();
		// Initialize our reference data lists if necessary
		_allItems.Clear();
		// _allItems is filled only when both lists arrive non-null. If either is null, it stays
		// empty and no item is recorded as read-only.
		if (UnassignedList != null && AssignedList != null)
        {
			_allItems = _allItems.Concat(UnassignedList).Concat(AssignedList).ToList();
        }
		if (UnassignedList == null)
		{
			UnassignedList = new List<TValue>();
		}
		if (AssignedList == null)
		{
			AssignedList = new List<TValue>();
		}

		// build list of read only items
		_readOnlyItems.Clear();
		// Read-only status is captured as IDs once per parameter set. A later change in what
		// ItemReadOnly returns takes effect only on the next parameter set.
		if (_allItems.Count > 0)
		{
			foreach (var item in _allItems)
            {
				if (ItemReadOnly != null && ItemReadOnly(item)) { _readOnlyItems.Add(ItemId(item));}
			}
		}
	}

	/// <summary>
	/// Queues each unassigned item that is shown and not read-only, adds the queued items missing
	/// from AssignedList, and rebuilds UnassignedList without them. For example, with unassigned
	/// [A,B,C], the filter hiding C and B read-only, A is queued and moved, which leaves [B,C].
	/// </summary>
	private async Task AssignAllUnassigned()
	{
		// Appends to any items already pending. The loop below re-adds those items too, unless
		// IsInstance finds them already assigned.
		_toAssignList.AddRange(RemoveHiddenItems(UnassignedList, true).Where(item => !_readOnlyItems.Contains(ItemId(item))));
		foreach (var item in _toAssignList)
		{
			if (!AssignedList.Any(m => IsInstance(m, item)) && !_readOnlyItems.Contains(ItemId(item)))
            {
				AssignedList.Add(item);
			}
		}

		// Remove any assigned items from unassigned list. Leave read only items in unassigned list
		var filteredItemList = UnassignedList.Where(item => !_toAssignList.Any(assignedItem => IsInstance(assignedItem, item) && !_readOnlyItems.Contains(ItemId(item))))
		.ToList();
		// The list is cleared and refilled, not replaced, so the parent's reference stays valid.
		UnassignedList.Clear();
		foreach (var item in filteredItemList)
		{
			UnassignedList.Add(item);
		}
		// Drops items that were assigned in the baseline, so moving them back reports no change.
		await RemoveOriginallyAssignedItemFromTransit(_toAssignList);
		_toUnassignList.Clear();
		_selectedItems.Clear();
		ClearSelectList();
		OnAssignmentsUpdated();
	}
	private async Task AssignSelectedItems()
	{
		foreach (var item in _selectedItems.Except(_readOnlyItems))
        {
			if (!AssignedList.Any(x => ItemId(x) == item))
            {
				AssignItem(item);
            }
        }
		await RemoveOriginallyAssignedItemFromTransit(_toAssignList);
		_selectedItems.Clear();
		ClearSelectList();
		OnAssignmentsUpdated();
	}

	/// <summary>
	/// Moves the first unassigned item with this ID into AssignedList and the pending assign list.
	/// It removes every unassigned entry with that ID and cancels any pending unassignment of it,
	/// so the ID is not pending both ways after the call.
	/// </summary>
	private void AssignItem(string item)
	{
		var thisItem = UnassignedList.Where(x => ItemId(x) == item).FirstOrDefault();
		AssignedList.Add(thisItem);
		_toAssignList.Add(thisItem);
		UnassignedList.RemoveAll(x => ItemId(x) == item);
		_toUnassignList.RemoveAll(x => ItemId(x) == item);
	}

	/// <summary>
	/// Iterates a copy because matching items are removed from _toAssignList, which is the list
	/// both callers pass in.
	/// </summary>
	private async Task RemoveOriginallyAssignedItemFromTransit(List<TValue> items)
	{
		foreach (var item in items.ToList())
		{
			if (CurrentAssignedList.Any(m => IsInstance(m, item)))
			{
				_toAssignList.RemoveAll(m => IsInstance(m, item));
			}
		}
	}
	/// <summary>
	/// Mirror of AssignAllUnassigned. It queues the shown, non-read-only assigned items using the
	/// assigned filter text and adds them to UnassignedList when not already present. It then
	/// removes them from AssignedList and discards all pending assignments.
	/// </summary>
	private async Task UnassignAllItems()
	{
		_toUnassignList.AddRange(RemoveHiddenItems(AssignedList, false).Where(item => !_readOnlyItems.Contains(ItemId(item))));
		foreach (var item in _toUnassignList)
		{
			if (!UnassignedList.Any(m => IsInstance(m, item)) && !_readOnlyItems.Contains(ItemId(item)))
			{
				UnassignedList.Add(item);
			}
		}

		// Remove any unassigned items from assigned list. Leave read only items in assigned list
		var filteredItemList = AssignedList.Where(item => _toUnassignList.Any(assignedItem => IsInstance(assignedItem, item) && !_readOnlyItems.Contains(ItemId(item))))
		.ToList();
		foreach (var item in filteredItemList)
		{
			// List Remove drops only the first entry under default equality, not under IsInstance.
			AssignedList.Remove(item);
		}
		await RemoveOriginallyUnassignedItemFromTransit(_toUnassignList);
		_toAssignList.Clear();
		_selectedItems.Clear();
		ClearSelectList();
		OnAssignmentsUpdated();
	}
	private async Task UnassignSelectedItems()
	{
		// Keeps only the selected IDs whose items pass HideItem and the assigned filter, resolving
		// each ID through _allItems. The result replaces the shared selection list.
		_selectedItems = RemoveHiddenItems(_selectedItems, false);
		foreach (var item in _selectedItems.Except(_readOnlyItems))
		{
			if (!UnassignedList.Any(x => ItemId(x) == item))
			{
				UnassignItem(item);
			}
		}
		await RemoveOriginallyUnassignedItemFromTransit(_toUnassignList);
		_selectedItems.Clear();
		ClearSelectList();
		OnAssignmentsUpdated();
	}
	/// <summary>
	/// Mirror of AssignItem. It moves the first assigned item with this ID into UnassignedList and
	/// the pending unassign list, and cancels any pending assignment of it.
	/// </summary>
	private void UnassignItem(string item)
	{
		var thisItem = AssignedList.Where(x => ItemId(x) == item).FirstOrDefault();
		UnassignedList.Add(thisItem);
		_toUnassignList.Add(thisItem);
		AssignedList.RemoveAll(x => ItemId(x) == item);
		_toAssignList.RemoveAll(x => ItemId(x) == item);
	}

	/// <summary>
	/// Iterates a copy because matching items are removed from _toUnassignList, which is the list
	/// both callers pass in. Items that were unassigned in the baseline are not reported.
	/// </summary>
	private async Task RemoveOriginallyUnassignedItemFromTransit(List<TValue> items)
	{
		foreach (var item in items.ToList())
		{
			if (CurrentUnassignedList.Any(m => IsInstance(m, item)))
			{
				_toUnassignList.RemoveAll(m => IsInstance(m, item));
			}
		}
	}

	/// <summary>
	/// Reads the selection back from the browser instead of from the event value, and replaces the
	/// shared list whenever either box changes.
	/// </summary>
	async Task OnSelectionChanged(ChangeEventArgs eventArgs, ElementReference elementReference)
	{
		_selectedItems.Clear();
		_selectedItems = await GetSelections(elementReference);
	}

	private async Task<List<string>> GetSelections(ElementReference elementReference)
	{
		// Calls a JavaScript function on the page by name. The element reference is only valid
		// after the select has been rendered and captured.
		var items = await JSRuntime.InvokeAsync<List<string>>("VelvobexGetSelectedValues", elementReference);
		return items;
	}

	/// <summary>
	/// Passes the component's own pending lists, not copies, so later moves change what the parent
	/// holds. Both callbacks must be set.
	/// </summary>
	void OnAssignmentsUpdated()
	{
		OnAssignedListUpdated(_toAssignList);
		OnUnassignedListUpdated(_toUnassignList);
	}

	/// <summary>
	/// Because this is async void, callers continue without waiting, and the JavaScript clearing
	/// may finish after the callbacks have run.
	/// </summary>
	private async void ClearSelectList()
	{
		await JSRuntime.InvokeAsync<bool>("VelvobexClearSelectedValues", _selectAssignReference);
		await JSRuntime.InvokeAsync<bool>("VelvobexClearSelectedValues", _selectUnAssignReference);
	}

	/// <summary>
	/// Returns, in input order, the IDs whose items HiddenItem accepts. Each ID is resolved to the
	/// first matching item in _allItems.
	/// </summary>
	List<string> RemoveHiddenItems(List<string> itemList, bool assigning)
	{
		List<string> filteredItems = new();
		foreach (var item in itemList)
		{
			var thisItem = _allItems.Where(x => ItemId(x) == item).FirstOrDefault();
			if (HiddenItem(thisItem, assigning))
			{
				filteredItems.Add(item);
			}
		}
		return filteredItems;
	}
	/// <summary>
	/// Returns the items HiddenItem accepts. When assigning is true the unassigned filter text
	/// applies, otherwise the assigned filter text.
	/// </summary>
	List<TValue> RemoveHiddenItems(List<TValue> itemList, bool assigning)
	{
		List<TValue> filteredItems = new();
		foreach (var item in itemList)
		{
			if (HiddenItem(item, assigning))
			{
				filteredItems.Add(item);
			}
		}
		return filteredItems;
	}
	/// <summary>
	/// Returns the items that ItemReadOnly flags. It calls ItemReadOnly without a null check, so
	/// that parameter must be set.
	/// </summary>
	List<TValue> RemoveReadOnlyItems(List<TValue> itemList)
	{
		List<TValue> filteredItems = new();
		foreach (var item in itemList)
		{
			if (ItemReadOnly(item))
			{
				filteredItems.Add(item);
			}
		}
		return filteredItems;
	}
	/// <summary>
	/// Returns true when the item is shown in the column it leaves. It returns false if HideItem
	/// hides the item or if SearchFilter rejects it against that column's text, which is the
	/// unassigned box when assigning. Empty or whitespace filter text matches every item.
	/// </summary>
	bool HiddenItem(TValue item, bool assigning)
	{
		// Check against list filter callback
		if (HideItem != null && HideItem(item)) { return false; }
		if (assigning)
		{
			if (SearchFilter != null && !string.IsNullOrWhiteSpace(_unassignedSearchText) && !SearchFilter(item, _unassignedSearchText))
            {
				return false;
            }
        }
        else
		{
			if (SearchFilter != null && !string.IsNullOrWhiteSpace(_assignedSearchText) && !SearchFilter(item, _assignedSearchText))
			{
				return false;
			}
		}
		return true;
	}
}
