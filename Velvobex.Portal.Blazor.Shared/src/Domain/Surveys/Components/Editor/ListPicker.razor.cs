/*
 * Renders a survey list question as a dropdown inside a Label and writes the choice back to the
 * answer. Questions flagged as data bound list GUID-valued picker items in single or multi select
 * mode; other questions list the configured options, whose zero-based Value is stored in the
 * answer shifted up by one. OnParametersSet rebuilds the selection fields from the answer each
 * time parameters arrive. Each change handler writes the answer, refreshes those fields and passes
 * the answer to UpdateAnswer.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Velvobex.Portal.Blazor.Shared.Components.Inputs;
using Velvobex.Portal.Blazor.Shared.Domain.Surveys.Service;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.Editor;

public class ListPicker : SurveyEditingBase
{
    /// <summary>
    /// Selected option for questions that are not data bound, found from answer.Value_Int by
    /// SetParsedOption.
    /// </summary>
    private QuestionOption selectedParsedOption;
    /// <summary>
    /// Items chosen in multiselect mode, matched from the comma-separated GUID strings in
    /// answer.Value.
    /// </summary>
    private List<PickerItemModel> selectedPickerItems;
    /// <summary>
    /// Item chosen in single select mode, matched from answer.Value_Guid.
    /// </summary>
    private PickerItemModel selectedPickerItem;

    /// <summary>
    /// Sequence numbers are fixed constants so Blazor's diff can match each frame to its source
    /// position across renders, and each branch uses its own range.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Label>(0);
        builder.AddAttribute(1, "answer", answer);
        builder.AddAttribute(2, "question", question);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            // The same flag that OnParametersSet checks decides which of the three dropdowns is
            // built and which selection field feeds it.
            if (DataBoundListItem())
            {
                if (question.Configuration.Multiselect)
                {
                    content.OpenComponent<DynamicSelect<PickerItemModel>>(4);
                    content.AddAttribute(5, "FieldName", "selectedPickerItems");
                    content.AddAttribute(6, "MultiSelect", true);
                    content.AddAttribute(7, "SelectedItems", selectedPickerItems);
                    content.AddAttribute(8, "Items", (IEnumerable<PickerItemModel>)question.Configuration.ListPickerItems);
                    content.AddAttribute(9, "OnSelectedItemsChanged", EventCallback.Factory.Create<List<PickerItemModel>>(this, items => OnSelectedPickerItemsChanged(items)));
                    content.AddAttribute(10, "DefaultText", "Select Item");
                    content.AddAttribute(11, "Item", (RenderFragment<PickerItemModel>)(item => itemContent => itemContent.AddContent(12, item.Name)));
                    content.CloseComponent();
                }
                else
                {
                    content.OpenComponent<DynamicSelect<PickerItemModel>>(13);
                    content.AddAttribute(14, "FieldName", "selectedPickerItem");
                    content.AddAttribute(15, "SelectedItem", selectedPickerItem);
                    content.AddAttribute(16, "Items", (IEnumerable<PickerItemModel>)question.Configuration.ListPickerItems);
                    content.AddAttribute(17, "OnSelectedItemChanged", EventCallback.Factory.Create<PickerItemModel>(this, item => OnSelectedPickerItemChanged(item)));
                    content.AddAttribute(18, "DefaultText", "Select Item");
                    content.AddAttribute(19, "Item", (RenderFragment<PickerItemModel>)(item => itemContent => itemContent.AddContent(20, item.Name)));
                    content.CloseComponent();
                }
            }
            else
            {
                content.OpenComponent<DynamicSelect<QuestionOption>>(21);
                content.AddAttribute(22, "FieldName", "selectedParsedOption");
                content.AddAttribute(23, "SelectedItem", selectedParsedOption);
                content.AddAttribute(24, "Items", (IEnumerable<QuestionOption>)question.Configuration.Options);
                content.AddAttribute(25, "OnSelectedItemChanged", EventCallback.Factory.Create<QuestionOption>(this, option => SelectedTupleChanged(option)));
                content.AddAttribute(26, "DefaultText", "Select Item");
                content.AddAttribute(27, "Item", (RenderFragment<QuestionOption>)(option => optionContent => optionContent.AddContent(28, option.Text)));
                content.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs before each render after parameters change, so the dropdown reflects the current
    /// answer. An answer that is not data bound and has no Value_Int leaves selectedParsedOption as
    /// it was.
    /// </summary>
    protected override void OnParametersSet()
    {
        if (DataBoundListItem())
        {
            SetDataBountListItem();
        }
        else if (answer.Value_Int.HasValue)
        {
            SetParsedOption();
        }

        base.OnParametersSet();
    }

    private void SetParsedOption()
    {
        // Reverses the +1 from SelectedTupleChanged: Value_Int 3 looks for the option whose Value
        // is "2", and no match yields null.
        this.selectedParsedOption = question.Configuration.Options.Where(x => x.Value == (answer.Value_Int - 1).ToString()).FirstOrDefault();
    }

    private bool DataBoundListItem()
    {
        return question.Configuration.IsDataBound;
    }

    private void SetDataBountListItem()
    {
        // The selection is restored only when Value_Guid matches a picker item. In multiselect
        // mode that GUID is the first chosen item, set by OnSelectedPickerItemsChanged.
        if (this.answer.Value_Guid != null && question.Configuration.ListPickerItems.Any(x => x.Value == this.answer.Value_Guid.Value.ToString()))
        {
            if (question.Configuration.Multiselect)
            {
                // answer.Value holds every chosen GUID joined by commas, so "a,b" becomes
                // ["a","b"], and the matched items keep ListPickerItems order.
                List<string> answersGuid = this.answer.Value.Split(",").ToList();
                this.selectedPickerItems = question.Configuration.ListPickerItems.Where(x => answersGuid.Contains(x.Value)).ToList();
            }
            else
            {
                this.selectedPickerItem = question.Configuration.ListPickerItems.Where(x => x.Value == this.answer.Value_Guid.Value.ToString()).FirstOrDefault();
            }
        }
    }

    private void SelectedTupleChanged(QuestionOption parsedOption)
    {
        // ServiceStack's ToInt parses the option's Value, so option "2" becomes 3, and that number
        // is written to the string, int, long and decimal fields alike.
        int value = parsedOption.Value.ToInt() + 1;
        this.answer.Value = value.ToString();
        this.answer.Value_Int = value;
        this.answer.Value_Long = value;
        this.answer.Value_Decimal = value;

        // Refreshes selectedParsedOption from the new Value_Int so the dropdown shows the option
        // just picked.
        SetParsedOption();

        UpdateAnswer(answer);
    }

    private void OnSelectedPickerItemsChanged(List<PickerItemModel> items)
    {
        // Value keeps all chosen GUIDs, while Value_Guid keeps only the first one, or null when
        // nothing is chosen.
        this.answer.Value = items.Select(x => x.Value).Join(",");
        this.answer.Value_Guid = items.Count > 0 ? (Guid?)Guid.Parse(items[0].Value) : null;
        // Recomputes the selection fields from the answer just written, so they match it before
        // UpdateAnswer runs.
        SetDataBountListItem();

        UpdateAnswer(answer);
    }

    private void OnSelectedPickerItemChanged(PickerItemModel item)
    {
        this.answer.Value = item.Value;
        // Item values must be GUID strings, because Guid.Parse throws on anything else.
        this.answer.Value_Guid = Guid.Parse(item.Value);
        SetDataBountListItem();

        UpdateAnswer(answer);
    }
}
