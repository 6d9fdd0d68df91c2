/*
 * Provides a single-date or date-range picker that binds StartDate and EndDate into the cascaded
 * EditContext of an EditForm and leaves the picker UI to a JavaScript object. SetParametersAsync
 * captures the EditContext and field identifiers on the first parameter set. After the first
 * render, OnAfterRenderAsync creates the JavaScript widget and passes it a .NET reference, the
 * captured element, the options and the initial dates. The widget calls OnDateChange or OnClear.
 * Those callbacks parse text through the AsString properties into CurrentStartDate and
 * CurrentEndDate, which raise the binding callbacks, notify the EditContext and push the dates
 * back to JavaScript. InputDateRangeOptions derives the culture formats shared by parsing, display
 * and the widget.
 */
namespace Velvobex.Portal.Blazor.Shared.Components.Inputs
{
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.JSInterop;
    using ServiceStack;
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Threading.Tasks;

    /// <summary>
    /// Not derived from InputBase: it handles two bound values itself, and they share one
    /// ValidationMessageStore and one parse-failure flag.
    /// </summary>
    public class InputDateRange : ComponentBase, IDisposable
    {
        /// <summary>
        /// Created on first render and handed to JavaScript so it can call the JSInvokable methods;
        /// disposed in Dispose.
        /// </summary>
        DotNetObjectReference<InputDateRange> _this;
        ElementReference _element;
        /// <summary>
        /// Kept in a field so the same delegate instance can be unsubscribed in Dispose.
        /// </summary>
        private readonly EventHandler<ValidationStateChangedEventArgs> _validationStateChangedHandler;
        /// <summary>
        /// Per-instance key that the JavaScript side uses to find this widget in Clear and
        /// SetDates.
        /// </summary>
        private Guid _id = Guid.NewGuid();

        /// <summary>
        /// Shared by both date fields, so a failed end-date parse followed by a valid start-date
        /// parse still raises the validation-state notification.
        /// </summary>
        bool _previousParsingAttemptFailed;
        ValidationMessageStore? _parsingValidationMessages;
        /// <summary>
        /// Set in SetParametersAsync to DateTimeOffset, which lets an empty string map to null
        /// before TryParseValueFromString is tried.
        /// </summary>
        Type? _nullableUnderlyingType;
        public InputDateRange()
        {
            // Options exists before parameters arrive, so the SingleDate, ShowTime and
            // WorkingDaysOnly wrappers always have an object to write through to.
            Options = new InputDateRangeOptions();
            _validationStateChangedHandler = (sender, eventArgs) => StateHasChanged();
        }

        [Parameter]
        public InputDateRangeOptions Options { get; set; }
        [CascadingParameter]
        private EditContext? CascadedEditContext { get; set; }
        [Parameter(CaptureUnmatchedValues = true)]
        public IReadOnlyDictionary<string, object> AdditionalAttributes { get; set; }
        /// <summary>
        /// Has no storage of its own; reads and writes Options.SingleDate.
        /// </summary>
        [Parameter]
        public bool SingleDate {
            get { return Options.SingleDate; }
            set { Options.SingleDate = value; } 
        }
        [Parameter]
        public bool ShowTime
        {
            get { return Options.ShowTime; }
            set { Options.ShowTime = value; }
        }
        [Parameter]
        public bool IsButton { get; set; }
        [Parameter]
        public string? ButtonCssClass { get; set; }
        [Parameter]
        public bool WorkingDaysOnly
        {
            get { return Options.WorkingDaysOnly; }
            set { Options.WorkingDaysOnly = value; }
        }
        [Parameter]
        public DateTimeOffset? MinDate { get; set; }
        [Parameter]
        public DateTimeOffset? MaxDate { get; set; }
        [Parameter]
        public DateTimeOffset? StartDate { get; set; }
        [Parameter]
        public DateTimeOffset? EndDate { get; set; }
        [Parameter]
        public EventCallback DatesChanged { get; set; }
        [Parameter]
        public EventCallback<DateTimeOffset?> StartDateChanged { get; set; }
        [Parameter]
        public Expression<Func<DateTimeOffset?>> StartDateExpression { get; set; }
        [Parameter]
        public EventCallback<DateTimeOffset?> EndDateChanged { get; set; }
        [Parameter]
        public Expression<Func<DateTimeOffset?>> EndDateExpression { get; set; }


        protected EditContext EditContext { get; set; } = default!;
        protected FieldIdentifier StartDateFieldIdentifier { get; set; }
        protected FieldIdentifier EndDateFieldIdentifier { get; set; }
            [Inject]
        private IJSRuntime JsRuntime { get; set; }
        /// <summary>
        /// Runs the JavaScript setup once, after the first render, when _element has been captured
        /// by BuildRenderTree.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
            if (firstRender)
            {
                _this = DotNetObjectReference.Create(this);
                Options.WorkingDaysOnly = WorkingDaysOnly;
                Options.SingleDate = SingleDate;
                Options.ShowTime = ShowTime;                
                // Serialised with ServiceStack's ToJson extension, as are the initial dates on the
                // next line.
                var json = Options.ToJson();
                await JsRuntime.InvokeVoidAsync("VelvobexInputDateRange.Create", _this, _id, _element, json, new{StartDate,EndDate,MaxDate,MinDate}.ToJson());
            }
        }

        /// <summary>
        /// Called from JavaScript with text in Options.Format; the end text is ignored in
        /// single-date mode. DatesChanged is started but not awaited.
        /// </summary>
        [JSInvokable("VelvobexInputDateRange.OnDateChange")]
        public void OnDateChange(string startDate, string endDate)
        {
            CurrentStartDateAsString = startDate;
            if (!SingleDate)
            {
                CurrentEndDateAsString = endDate;
            }
            DatesChanged.InvokeAsync(this);
        }

        [JSInvokable("VelvobexInputDateRange.OnClear")]
        public async Task OnClear()
        {
            CurrentStartDate = null;
            if (!SingleDate)
            {
                CurrentEndDate = null;
            }
            await DatesChanged.InvokeAsync(this);
        }

        /// <summary>
        /// Only sends a clear request to the JavaScript widget identified by _id; no bound value is
        /// changed here.
        /// </summary>
        public async Task Clear()
        {
            await JsRuntime.InvokeVoidAsync("VelvobexInputDateRange.Clear", _id);
        }

        /// <summary>
        /// Setting an equal value does nothing. Otherwise it updates StartDate, raises
        /// StartDateChanged for two-way binding, notifies the EditContext and sends both dates back
        /// to JavaScript. None of these calls is awaited. Needs EditContext, so it is only usable
        /// after SetParametersAsync.
        /// </summary>
        public DateTimeOffset? CurrentStartDate
        {
            get
            {
                return StartDate; 
            }
            set
            {
                if (Equals(value, StartDate))
                {
                    return;
                }
                StartDate = value;
                StartDateChanged.InvokeAsync(value);
                EditContext.NotifyFieldChanged(StartDateFieldIdentifier);
                // Both dates are sent so the widget always holds the full current range.
                JsRuntime.InvokeVoidAsync("VelvobexInputDateRange.SetDates", _id, new{StartDate,EndDate}.ToJson());
            }
        }
        public DateTimeOffset? CurrentEndDate
        {
            get
            {
                return EndDate;
            }
            set
            {
                if (Equals(value, EndDate))
                {
                    return;
                }
                EndDate = value;
                EndDateChanged.InvokeAsync(value);
                EditContext.NotifyFieldChanged(EndDateFieldIdentifier);
                JsRuntime.InvokeVoidAsync("VelvobexInputDateRange.SetDates", _id, new{StartDate,EndDate}.ToJson());
            }
        }

        /// <summary>
        /// The getter can return null despite the null-forgiving operator, because
        /// FormatValueAsString returns null for a null date.
        /// </summary>
        protected string CurrentStartDateAsString
        {
            get => FormatValueAsString(CurrentStartDate)!;
            set
            {
                // Clear() with no field clears every message in the store, so a valid start date
                // also removes an earlier end-date parse error.
                _parsingValidationMessages?.Clear();

                bool parsingFailed;

                // Empty text maps to null; whitespace-only text reaches TryParseValueFromString,
                // which also yields null.
                if (_nullableUnderlyingType != null && string.IsNullOrEmpty(value))
                {
                    parsingFailed = false;
                    CurrentStartDate = null;
                }
                else if (TryParseValueFromString(value, out var result, out var validationErrorMessage))
                {
                    parsingFailed = false;
                    CurrentStartDate = result;
                }
                else
                {
                    parsingFailed = true;

                    // The store is created on the first parse failure and then reused.
                    _parsingValidationMessages ??= new ValidationMessageStore(EditContext);
                    _parsingValidationMessages.Add(StartDateFieldIdentifier, validationErrorMessage);

                    // A failed parse leaves StartDate unchanged; only the message and the field
                    // notification are added.
                    EditContext.NotifyFieldChanged(StartDateFieldIdentifier);
                }

                // We can skip the validation notification if we were previously valid and still are
                if (parsingFailed || _previousParsingAttemptFailed)
                {
                    EditContext.NotifyValidationStateChanged();
                    _previousParsingAttemptFailed = parsingFailed;
                }
            }
        }
        /// <summary>
        /// Same flow as the start-date setter, but it updates CurrentEndDate and
        /// EndDateFieldIdentifier.
        /// </summary>
        protected string CurrentEndDateAsString
        {
            get => FormatValueAsString(CurrentEndDate)!;
            set
            {
                // This clears only the end-date messages, so a start-date error stays.
                _parsingValidationMessages?.Clear(EndDateFieldIdentifier);

                bool parsingFailed;

                if (_nullableUnderlyingType != null && string.IsNullOrEmpty(value))
                {
                    parsingFailed = false;
                    CurrentEndDate = null;
                }
                else if (TryParseValueFromString(value, out var result, out var validationErrorMessage))
                {
                    parsingFailed = false;
                    CurrentEndDate = result;
                }
                else
                {
                    parsingFailed = true;

                    _parsingValidationMessages ??= new ValidationMessageStore(EditContext);
                    _parsingValidationMessages.Add(EndDateFieldIdentifier, validationErrorMessage);

                    EditContext.NotifyFieldChanged(EndDateFieldIdentifier);
                }

                // We can skip the validation notification if we were previously valid and still are
                if (parsingFailed || _previousParsingAttemptFailed)
                {
                    EditContext.NotifyValidationStateChanged();
                    _previousParsingAttemptFailed = parsingFailed;
                }
            }
        }

        /// <summary>
        /// Text shown in the input. In range mode a null end date gives "start - ", because
        /// concatenating null adds nothing.
        /// </summary>
        protected string CurrentStartDateAndEndDateAsString
        {
            get
            {
                if (SingleDate)
                    return CurrentStartDateAsString ?? "";
                else
                    return CurrentStartDateAsString + " - " + CurrentEndDateAsString;
            }
        }

        /// <summary>
        /// Uses the same pattern as Options.Format, so text shown here parses back through
        /// TryParseValueFromString under the same culture.
        /// </summary>
        protected virtual string? FormatValueAsString(DateTimeOffset? value)
        {
            var format = Options.ShortDatePattern + (Options.ShowTime ? " " + Options.ShortTimePattern : "");
            if (value.HasValue)
                return ((IFormattable)value).ToString(format, System.Globalization.CultureInfo.CurrentCulture);
            else if (value is null)
            {
                return null;
            }
            else
                return value.Value.ToString();
        }


        /// <summary>
        /// Whitespace counts as a successful parse to null. Other text must match Options.Format
        /// exactly in the current culture, because the format provider is null. With AssumeLocal,
        /// text that has no offset takes the local offset. A failure reports the fixed message
        /// "Error".
        /// </summary>
        protected bool TryParseValueFromString(string value, out DateTimeOffset? result, out string? validationErrorMessage)
        {
            validationErrorMessage = null;

            if (string.IsNullOrWhiteSpace(value))
            {
                result = null;
                return true;
            }

            if (DateTimeOffset.TryParseExact(value, Options.Format, null,
                System.Globalization.DateTimeStyles.AssumeLocal,
                out var parsedValue))
            {
                result = parsedValue;
                return true;
            }

            result = default;
            validationErrorMessage = "Error";
            return false;
        }


        /// <summary>
        /// Validation classes come only from the start-date field, so an end-date error does not
        /// change the CSS class.
        /// </summary>
        private string? FieldClass
            => EditContext.FieldCssClass(StartDateFieldIdentifier);

        /// <summary>
        /// For example, class="form-control" with a modified, valid start field gives "form-control
        /// modified valid".
        /// </summary>
        protected string? CssClass
        {
            get
            {
                if (AdditionalAttributes is { } attributes && attributes.TryGetValue("class", out var classAttributeValue) &&
                !string.IsNullOrEmpty(Convert.ToString(classAttributeValue)))
                {
                    // Append the css class from the user's attribute to the
                    // calculated field class names
                    return $"{classAttributeValue} {FieldClass}";
                }
                else
                {
                    // No additional class given
                    return FieldClass;
                }
            }
        }
        /// <summary>
        /// Assigns the parameters itself. On the first call it checks requirements and captures the
        /// EditContext. On later calls it rejects a different cascaded EditContext. The base call
        /// gets an empty view so parameters are not assigned twice, while the normal lifecycle
        /// still runs.
        /// </summary>
        public override Task SetParametersAsync(ParameterView parameters)
        {
            parameters.SetParameterProperties(this);

            // For derived components, retain the usual lifecycle with OnInit/OnParametersSet/etc.
            if (EditContext is null)
            {
                // This is the first run
                // Could put this logic in OnInit, but its nice to avoid forcing people who override OnInit to call base.OnInit()
                if (CascadedEditContext is null)
                {
                    throw new InvalidOperationException($"{GetType()} requires a cascading " +
                        $"parameter of type {nameof(EditContext)}. For example, you can use {GetType().FullName} " +
                        $"inside an {nameof(EditForm)}.");
                }

                if (StartDateExpression is null)
                {
                    throw new InvalidOperationException($"{GetType()} requires a value for the " +
                        $"'{nameof(StartDateExpression)}' parameter. Normally this is provided automatically when using " +
                        $"'bind-{nameof(StartDate)}'.");
                }

                // SingleDate has already been assigned from this parameter set, so an end-date
                // binding is required only in range mode.
                if (EndDateExpression is null && !SingleDate)
                {
                    throw new InvalidOperationException($"{GetType()} requires a value for the " +
                        $"'{nameof(EndDateExpression)}' parameter. Normally this is provided automatically when using " +
                        $"'bind-{nameof(EndDate)}'.");
                }

                EditContext = CascadedEditContext;
                StartDateFieldIdentifier = FieldIdentifier.Create(StartDateExpression);
                // In single-date mode EndDateFieldIdentifier stays default and is never used for
                // messages.
                if (!SingleDate)
                    EndDateFieldIdentifier = FieldIdentifier.Create(EndDateExpression!);
                // Always non-null, because the type passed is nullable.
                _nullableUnderlyingType = Nullable.GetUnderlyingType(typeof(DateTimeOffset?));
                // Re-renders on every validation-state change so FieldClass stays current.
                EditContext.OnValidationStateChanged += _validationStateChangedHandler;
            }
            else if (CascadedEditContext != EditContext)
            {
                // Not the first run

                // We don't support changing EditContext because it's messy to be clearing up state and event
                // handlers for the previous one, and there's no strong use case. If a strong use case
                // emerges, we can consider changing this.
                throw new InvalidOperationException($"{GetType()} does not support changing the " +
                    $"{nameof(EditContext)} dynamically.");
            }

            return base.SetParametersAsync(ParameterView.Empty);
        }


        /// <summary>
        /// Releases the resources used by the <see cref="InputDateRange"/>.
        /// </summary>
        /// <param name="disposing">Whether the object is being disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Unsubscribes from the EditContext and disposes the .NET reference, so JavaScript can no
        /// longer call back into this instance.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (EditContext is not null)
            {
                EditContext.OnValidationStateChanged -= _validationStateChangedHandler;
            }
            _this?.Dispose();
            Dispose(true);
        }

        /// <summary>
        /// Button mode renders an icon button with an empty span; otherwise an icon prefix and a
        /// text input are rendered. Both capture _element, which is handed to JavaScript on first
        /// render. The input has no change handler: its value is display text, and edits arrive
        /// through the JavaScript callbacks.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
        {
            if (IsButton)
            {
                builder.OpenElement(0, "button");
                builder.AddAttribute(1, "type", "button");
                builder.AddAttribute(2, "class", $"btn daterange-ranges-button dropdown-toggle " + ButtonCssClass);
                builder.AddElementReferenceCapture(3, r => _element = r);
                builder.OpenElement(4, "i");
                builder.AddAttribute(5, "class", $"far fa-calendar-alt mr-2");
                builder.CloseElement();
                builder.OpenElement(6, "span");
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", $"input-group");

                builder.OpenElement(2, "span");
                builder.AddAttribute(3, "class", $"input-group-prepend");
                builder.OpenElement(4, "span");
                builder.AddAttribute(5, "class", $"input-group-text");
                builder.OpenElement(6, "i");
                builder.AddAttribute(7, "class", $"far fa-calendar-alt");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(8, "input");
                builder.AddMultipleAttributes(9, AdditionalAttributes); // Add additional attributes
                builder.AddAttribute(10, "class", CssClass); // Add the CSS class
                builder.AddAttribute(11, "value", BindConverter.FormatValue(CurrentStartDateAndEndDateAsString));
                builder.AddElementReferenceCapture(13, r => _element = r);
                builder.CloseElement();
                builder.CloseElement();
            }
        }
    }

    /// <summary>
    /// Every pattern is recomputed from CultureInfo.CurrentCulture on each access, so it follows
    /// the culture of the current thread.
    /// </summary>
    public class InputDateRangeOptions 
    {
        public string CurrentCulture => System.Globalization.CultureInfo.CurrentCulture.ToString();
        /// <summary>
        /// Forces two-digit day and month: "d/M/yyyy" becomes "dd/M/yyyy" and then "dd/MM/yyyy".
        /// "dd/MM/yyyy" is first shortened to "d/MM/yyyy" and then widened back, so it ends
        /// unchanged.
        /// </summary>
        public string? ShortDatePattern => System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern
            .Replace("dd", "d")
            .Replace("d", "dd")
            .Replace("MM", "M")
            .Replace("M", "MM");

        /// <summary>
        /// Turns a 12-hour pattern into 24-hour form: "h:mm tt" becomes "HH:mm tt", then "HH:mm ",
        /// then "HH:mm" after Trim. A pattern with only "H" is left as it is, because Replace is
        /// case-sensitive.
        /// </summary>
        public string? ShortTimePattern => System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern
            .Replace("h", "HH")
            .Replace("tt", "")
            .Trim();
        /// <summary>
        /// Upper-cases the .NET date tokens for the JavaScript side, for example "dd/MM/yyyy"
        /// becomes "DD/MM/YYYY".
        /// </summary>
        public string JsShortDatePattern => ShortDatePattern.ToUpper();
        public string JsShortTimePattern => ShortTimePattern;

        public bool ShowTime { get; set; }
        public bool WorkingDaysOnly { get; set; }
        public bool SingleDate { get; set; }

        List<DateRange> _ranges = new List<DateRange>();
        /// <summary>
        /// Has no setter; callers add ranges to this same list instance.
        /// </summary>
        public List<DateRange> Ranges => _ranges;

        /// <summary>
        /// The pattern TryParseValueFromString requires, for example "dd/MM/yyyy HH:mm" when
        /// ShowTime is set.
        /// </summary>
        public string Format => ShortDatePattern + (ShowTime ? " " + ShortTimePattern : "");
        public string JsFormat => JsShortDatePattern + (ShowTime ? " " + JsShortTimePattern : "");
    }
}
