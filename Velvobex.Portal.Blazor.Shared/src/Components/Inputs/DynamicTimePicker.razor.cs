/*
 * Offers a time of day through DynamicSelect<TimeSpan?>. Each time parameters are set, it rebuilds
 * the candidate times from MinTime to MaxTime, inclusive, in Step increments. Each option is shown
 * as hours and minutes, and selection goes straight to OnSelectedTimeChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.Inputs
{
    public class DynamicTimePicker : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<DynamicSelect<TimeSpan?>>(0);
            __builder.AddAttribute(1, "FieldName", "Time");
            __builder.AddAttribute(2, "SelectedItem", ((TimeSpan?)(SelectedTime)));
            // ToArray hands the child a copy, so clearing Times on the next parameter set does not
            // change the items the child already has.
            __builder.AddAttribute(3, "Items", ((global::System.Collections.Generic.IEnumerable<global::System.Nullable<global::System.TimeSpan>>)(Times.ToArray())));
            __builder.AddAttribute(4, "OnSelectedItemChanged", (Microsoft.AspNetCore.Components.EventCallback<TimeSpan?>)EventCallback.Factory.Create<global::System.Nullable<global::System.TimeSpan>>(this, OnSelectedTimeChanged));
            __builder.AddAttribute(5, "Item", (Microsoft.AspNetCore.Components.RenderFragment<TimeSpan?>)((TimeSpan? n) => (__builder2) =>
            {
                __builder2.AddContent(6, DisplayTime(n));
            }
            ));
            __builder.CloseComponent();
        }
        [Parameter] public TimeSpan? MinTime { get; set; }

        [Parameter] public TimeSpan? MaxTime { get; set; }

        [Parameter] public TimeSpan? Step { get; set; }

        [Parameter] public TimeSpan? SelectedTime { get; set; }

        [Parameter] public EventCallback<TimeSpan?> OnSelectedTimeChanged { get; set; }

        private List<TimeSpan?> Times = new List<TimeSpan?>();

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            Times.Clear();
            // Lifted nullable operators make the comparison false if any bound is null, leaving
            // the list empty; Step must be positive for the loop to end. Example: 08:00 to 09:00
            // by 00:30 gives 08:00, 08:30 and 09:00.
            for (var _time = MinTime; _time <= MaxTime; _time += Step)
                Times.Add(_time);
        }

        private string DisplayTime(TimeSpan? time)
        {
            // Shows only the Hours and Minutes components, so 09:05 becomes "09:05" and any day
            // part is dropped; the value must be non-null.
            return $"{time.Value.Hours.ToString("00")}:{time.Value.Minutes.ToString("00")}";
        }
    }
}
