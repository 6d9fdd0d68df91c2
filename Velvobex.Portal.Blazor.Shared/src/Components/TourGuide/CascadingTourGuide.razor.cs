/*
 * Runs a guided tour over its child content. It cascades the tour service to descendants and
 * collects each registered Tour by step number. When the service's start event fires, it disables
 * scrolling and walks the steps. For each step it asks a lazily imported JavaScript module for the
 * target's rectangle, scrolls the container, measures the tooltip and its margins, then picks
 * top/bottom and left/right offsets and an arrow class. The module is loaded in the first
 * OnAfterRenderAsync, and Start, Resize and SetStep all call through it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.TourGuide.Interfaces;
using Velvobex.Portal.Blazor.Shared.Components.TourGuide.Models;

namespace Velvobex.Portal.Blazor.Shared.Components.TourGuide
{
    public class CascadingTourGuide : ComponentBase, IAsyncDisposable
    {
        [Parameter] public TourGuideOptions Options { get; set; } = default!; //set in OnParametersAsync
        [Parameter] public RenderFragment ChildContent { get; set; } = default!;
        /// <summary>
        /// Cast to the concrete Services.TourGuideService in initialization and disposal to reach
        /// its internal events, so any other registered implementation makes those casts throw
        /// InvalidCastException.
        /// </summary>
        [Inject] private ITourGuideService TourGuideService { get; set; } = default!;
        [Inject] private IJSRuntime JSRuntime { get; set; } = default!;
        [Inject] IWebAssemblyHostEnvironment Env { get; set; } = default!;

        /// <summary>
        /// Captured from the rendered tooltip div; CalculatePosition measures it for size and
        /// margins relative to the container.
        /// </summary>
        public ElementReference TooltipReference { get; set; }
        public ElementReference TourGuideReference { get; set; }

        /// <summary>
        /// Both rectangles are filled only by CalculatePosition; TourGuidePosition supplies the
        /// container width used for the left/right choice.
        /// </summary>
        public BoundingClientRect TooltipPosition { get; set; } = default!;
        public BoundingClientRect TourGuidePosition { get; set; } = default!;

        /// <summary>
        /// Tooltip pixel offsets written into its style; a zero value renders as "unset", and each
        /// branch in CalculatePosition zeroes one of Top/Bottom and one of Left/Right.
        /// </summary>
        private int Top { get; set; }
        private int Bottom { get; set; }
        private int Left { get; set; }
        private int Right { get; set; }

        private string TooltipArrowClass { get; set; } = default!;

        /// <summary>
        /// Keyed by Step; the first Tour registered for a step is kept, and SetStep treats the
        /// highest key plus one as past the end.
        /// </summary>
        private readonly Dictionary<int, Tour> Tours = new();
        /// <summary>
        /// Scroll recorded when step 1 is positioned and restored by SetStep after the tour stops.
        /// </summary>
        private int originalScrollX { get; set; }
        private int originalScrollY { get; set; }

        /// <summary>
        /// Handed to the JavaScript module so the browser resize handler can call Resize on this
        /// instance.
        /// </summary>
        private DotNetObjectReference<CascadingTourGuide> reference = default!;
        private bool started;
        /// <summary>
        /// Lazy wrapper around the module import, created on first render only.
        /// </summary>
        private Lazy<Task<IJSObjectReference>> moduleTask = default!;
        private IJSObjectReference module = default!;

        /// <summary>
        /// Returned by ShouldRender; SetStep clears it around its awaits so only its own
        /// StateHasChanged calls produce renders.
        /// </summary>
        private bool shouldRender = true;

        protected override async Task OnInitializedAsync()
        {
            // Checked before the casts below dereference the service.
            if (TourGuideService is null)
            {
                throw new InvalidOperationException($"{GetType()} requires a cascading " +
                                            $"parameter of type {nameof(ITourGuideService)}.");
            }
            //attach this base component (CascadingTourGuide) to event triggered by 
            //child config element (Tour)
            ((Services.TourGuideService)TourGuideService).OnTourInstanceAdded += Update;
            ((Services.TourGuideService)TourGuideService).OnTourStarted += Start;
#pragma warning disable BL0006
            // Created during initialization so it already exists when the first render passes it
            // to the module.
            reference = DotNetObjectReference.Create(this);
#pragma warning restore BL0006
        }
        protected override Task OnParametersSetAsync()
        {
            // Falls back to default options, giving a highlight padding of 5.
            if (Options is null)
            {
                Options = new TourGuideOptions();
            }
            return base.OnParametersSetAsync();
        }
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // When the hosting environment has that exact name, the static asset path gains a
                // "v2/" prefix; otherwise the module loads from the root.
                var prefix = Env.Environment == "clubmanager" ? "v2/" : "";
                moduleTask = new(()=> JSRuntime.InvokeAsync<IJSObjectReference>("import", 
                    "./" + prefix + "_content/Velvobex.Portal.Blazor.Shared/Components/TourGuide/CascadingTourGuide.razor.js").AsTask());
                // Awaiting the lazy value performs the import once and keeps the module for all
                // later calls.
                module = await moduleTask.Value;
                // Registers the browser resize hook, which calls back into Resize through the .NET
                // object reference.
                await module.InvokeVoidAsync("blazorTourGuideRegisterResize", reference);
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        ///<summary>
        /// Method invoked when the browser window has resized, called from JavaScript
        ///</summary>
        [JSInvokable]
        public async Task Resize()
        {
            // Resizes outside a running tour are ignored; during one the current step is
            // repositioned and re-rendered.
            if (started)
            {
                await CalculatePosition();
                StateHasChanged();
            }
        }

        private async void Start()
        {
            // Set before SetStep so SetStep takes the CalculatePosition branch and BuildTourGuide
            // renders the step dialogs.
            started = true;
            await module.InvokeVoidAsync("blazorTourGuideDisableScroll", TourGuideReference, true);
            SetStep(1);
        }

        private async Task Stop()
        {
            // Cleared first so SetStep(1) restores the saved scroll instead of positioning, and
            // the dialogs stop rendering.
            started = false;
            await module.InvokeVoidAsync("blazorTourGuideDisableScroll", TourGuideReference, false);
            SetStep(1);
        }

        protected override bool ShouldRender() => shouldRender;

        /// <summary>
        /// Moves to a step: it stores it as CurrentStep, reads the target's viewport rectangle,
        /// renders once so the active class moves, then positions or restores scroll with renders
        /// suppressed, and renders again with the final offsets.
        /// </summary>
        private async Task SetStep(int step)
        {
            // With steps 1, 2 and 3 registered, step 4 ends the tour; with no tours registered,
            // Max throws InvalidOperationException.
            if (step == Tours.Max(t => t.Key) + 1)
            {
                Stop();
                return;
            }
            shouldRender = false;
            TourGuideService.CurrentStep = step;
            // A missing step number, for example a gap between registered steps, throws
            // KeyNotFoundException here.
            var tour = Tours[TourGuideService.CurrentStep];
            tour.Position =  await module.InvokeAsync<BoundingClientRect>("blazorTourGuideGetBoundingClientRect",tour.Reference, null);

            shouldRender = true;
            StateHasChanged();

            shouldRender = false;
            if (started)
            {
                await CalculatePosition();
            }
            else
            {
                await module.InvokeVoidAsync("blazorTourGuideSetParentElementScroll",
                    TourGuideReference, originalScrollX, originalScrollY);
            }
            shouldRender = true;
            StateHasChanged();
        }

        /// <summary>
        /// Tour calls AddTour after every one of its renders, so repeated registrations of the same
        /// step are expected and ignored.
        /// </summary>
        private void Update(Tour tour)
        {
            //only append to Tours :if key not exists
            //pre-render all tours for TourGuideService.CurrentStep will
            //be invoked by OnTourInstanceAdded event
            if (!Tours.ContainsKey(tour.Step))
                Tours[tour.Step] = tour;
        }

        /// <summary>
        /// Unsubscribes so later AddTour or Start calls on the service no longer reach this
        /// component.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            ((Services.TourGuideService)TourGuideService).OnTourInstanceAdded -= Update;
            ((Services.TourGuideService)TourGuideService).OnTourStarted -= Start;
            if (module is not null)
            {
                await module.DisposeAsync();
            }
        }


        /// <summary>
        /// Positions the current step's tooltip: it re-measures the target relative to the
        /// container, scrolls the container proportionally, measures the tooltip and container,
        /// then places the tooltip below or above and left- or right-aligned, correcting for
        /// overflow and for scroll the browser cannot reach.
        /// </summary>
        private async Task CalculatePosition()
        {
            var tour = Tours[TourGuideService.CurrentStep];

            // Retrieve the JSON object from JavaScript for the current step
            // recalculate target position on Y,X
            tour.Position = await module.InvokeAsync<BoundingClientRect>(
                "blazorTourGuideGetBoundingClientRect",
                tour.Reference,
                // See CascadingTourGuide.razor.js for a note about relativeRef
                TourGuideReference);

            // If this is the first step, store the current X,Y scroll for later
            if (TourGuideService.CurrentStep == 1)
            {
                // Rounded scroll values kept so Stop can scroll the container back to where step 1
                // found it.
                originalScrollX = Convert.ToInt32(tour.Position.ScrollX);
                originalScrollY = Convert.ToInt32(tour.Position.ScrollY);
            }

            //default
            var yOffset = 0;
            // Gap in pixels kept between the scrolled edge and the target.
            var breathspace = 30;

            // browse the header
            var horizontal_scrollsize = Convert.ToInt32(tour.Position.BodyHeight - tour.Position.ViewHeight);
            // BodyHeight minus ViewHeight is the scrollable range; with BodyHeight 2000 and
            // ViewHeight 800 it is 1200, otherwise no scroll is applied.
            if (horizontal_scrollsize > 0)
            {
                // determine scroll speed
                var scrollspeed = tour.Position.ViewHeight / tour.Position.Top;
                // The scroll grows with the target's Top against the view height: Top 400 with
                // ViewHeight 800 gives speed 2 and yOffset 1200 / 2 = 600.
                yOffset = Convert.ToInt32(horizontal_scrollsize / scrollspeed);
                if (yOffset > breathspace && yOffset != horizontal_scrollsize)
                {
                    // Continuing the example, 600 becomes 570, leaving the gap above the target; a
                    // full-range scroll is left as is.
                    yOffset = yOffset - breathspace;
                }
            }

            //browse the tutorial container (always at 0)
            await module.InvokeVoidAsync(
                "blazorTourGuideSetParentElementScroll",
                TourGuideReference,
                0,
                yOffset
            );

            // Retrieve the JSON object from JavaScript again for the current step tooltip
            TooltipPosition = await module.InvokeAsync<BoundingClientRect>(
                "blazorTourGuideGetBoundingClientRect",
                TooltipReference,
                TourGuideReference);
            // Measured without a relative element, so its Width and Right are the container's own.
            TourGuidePosition = await module.InvokeAsync<BoundingClientRect>(
                "blazorTourGuideGetBoundingClientRect",
                TourGuideReference);

            // Calculate margin created by tooltip margin vertical and horizontal
            var marginTop = await module.InvokeAsync<double>(
                "blazorTourGuideGetStyleNumber",
                TooltipReference,
                "margin-top");
            var marginBottom = await module.InvokeAsync<double>(
                "blazorTourGuideGetStyleNumber",
                TooltipReference,
                "margin-bottom");
            var marginLeft = await module.InvokeAsync<double>(
                "blazorTourGuideGetStyleNumber",
                TooltipReference,
                "margin-left");
            var marginRight = await module.InvokeAsync<double>(
                "blazorTourGuideGetStyleNumber",
                TooltipReference,
                "margin-right");
            // Margins are added to the tooltip size, so the fit tests compare the full space the
            // tooltip occupies.
            var verticalMarginSum = marginTop + marginBottom;
            var horizontalMarginSum = marginLeft + marginRight;

            // Room below
            if (tour.Position.ViewHeight - tour.Position.ViewBottom
                > TooltipPosition.Height + verticalMarginSum
                // Or no room above
                || tour.Position.ViewTop < TooltipPosition.Height + verticalMarginSum)
            {
                Console.WriteLine("1");
                // Below the target: with Top 300, Height 40 and yOffset 0 the tooltip starts at
                // 340 and its arrow points up.
                Top = Convert.ToInt32(tour.Position.Top + tour.Position.Height - yOffset);
                Bottom = 0;
                TooltipArrowClass = "guided-tour-arrow-top";
            }
            else
            {
                Console.WriteLine("2");
                // Above the target: with ViewHeight 800, Top 500 and yOffset 0 the tooltip sits
                // 300 px from the bottom.
                Bottom = Convert.ToInt32((tour.Position.ViewHeight - tour.Position.Top) + yOffset);
                Top = 0;
                TooltipArrowClass = "guided-tour-arrow-bottom";
            }
            //operations on scroll of the container
            tour.Position.Top -= yOffset;

            // Room on right
            if (TourGuidePosition.Width - tour.Position.Left
                > TooltipPosition.Width + horizontalMarginSum
                // Or no room on left
                || TourGuidePosition.Right < TooltipPosition.Width + horizontalMarginSum)
            {
                Console.WriteLine("3");
                // Aligned with the target's left edge when the tooltip fits to its right or cannot
                // fit to its left.
                Left = Convert.ToInt32(tour.Position.Left);
                Right = 0;
            }
            else
            {
                Console.WriteLine("4");
                // Aligned with the target's right edge: a container width of 1000 and target Right
                // of 900 give Right 100.
                Right = Convert.ToInt32(TourGuidePosition.Width - tour.Position.Right);
                Left = 0;
            }

            // Remaining space on the bottom is not enough
            // required for the tooltip (not for the element)
            // if there is horizontal scroll to #tutorial container
            if(Bottom < 0)
            {
                //Let's recalculate with the correct scroll
                var newbottom = Convert.ToInt32(tour.Position.Height) + breathspace;
                //update browsing - but remaining space on element is eaten
                yOffset += Math.Abs(Bottom) + newbottom;
                // Scrolls further by the overflow plus the target height and gap: Bottom -50 and
                // Height 40 give newbottom 70 and add 120 to yOffset.
                await module.InvokeVoidAsync(
                    "blazorTourGuideSetParentElementScroll",
                    TourGuideReference,
                    0,
                    Convert.ToInt32(yOffset)
                );
                Bottom = newbottom;
                // Moves the highlight so the target sits directly above the tooltip that now rests
                // newbottom pixels from the bottom.
                tour.Position.Top = tour.Position.ViewHeight - Bottom;
            }

            // Remaining space with the top of the page
            if (yOffset > horizontal_scrollsize && horizontal_scrollsize > 0)
            {
                // The browser cannot scroll past the scrollable range, so the excess is added back
                // to the highlight and tooltip: a range of 1200 and yOffset 1300 shift both by
                // 100.
                if (tour.Position.Top != 0)
                {
                    tour.Position.Top += yOffset - horizontal_scrollsize;
                    Bottom -= Convert.ToInt32(yOffset - horizontal_scrollsize);
                }
                else if (tour.Position.Bottom != 0)
                {
                    tour.Position.Bottom -= yOffset - horizontal_scrollsize;
                    Top += Convert.ToInt32(yOffset - horizontal_scrollsize);
                }
            }

        }

        /// <summary>
        /// Cascades the service so each descendant Tour receives it as its cascading parameter and
        /// can register itself.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<ITourGuideService>>(0);
            builder.AddAttribute(1, "Value", TourGuideService);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)BuildTourGuide);
            builder.CloseComponent();
        }

        /// <summary>
        /// The container div is always rendered and captured; step dialogs appear only while
        /// started and only for tours whose Position has been measured.
        /// </summary>
        private void BuildTourGuide(RenderTreeBuilder builder)
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "guided-tour");
            builder.AddElementReferenceCapture(5, value => TourGuideReference = value);
            builder.AddContent(6, ChildContent);
            if (started)
            {
                foreach (var tour in Tours.OrderBy(t => t.Key).Select(v => v.Value))
                {
                    if (tour.Position != null)
                    {
                        var firstClass = tour.Step == 1 ? "guided-tour-step-first" : "";
                        // Only the step with the highest registered key gets the last-step class.
                        var lastClass = tour.Step == Tours.Keys.OrderByDescending(v => v).First() ? "guided-tour-step-last" : "";
                        var activeClass = started && tour.Step == TourGuideService.CurrentStep ? "active" : "";

                        builder.OpenElement(7, "div");
                        builder.AddAttribute(8, "role", "dialog");
                        builder.AddAttribute(9, "class", "guided-tour-step " + firstClass + " " + lastClass + " " + activeClass);

                        builder.OpenElement(10, "div");
                        builder.AddAttribute(11, "class", "guided-tour-step-highlight");
                        // The highlight grows by Options.Padding on each side: Top 100 with
                        // padding 5 gives top 95 and a height 10 larger.
                        builder.AddAttribute(12, "style",
                            $"top: {Convert.ToInt32(tour.Position.Top - Options.Padding)}px; " +
                            $"left: {Convert.ToInt32(tour.Position.Left - Options.Padding)}px; " +
                            $"width: {Convert.ToInt32(tour.Position.Width + Options.Padding * 2)}px; " +
                            $"height: {Convert.ToInt32(tour.Position.Height + Options.Padding * 2)}px;");
                        builder.CloseElement();

                        builder.OpenElement(14, "div");
                        builder.AddAttribute(15, "role", "tooltip");
                        builder.AddAttribute(16, "class", "guided-tour-step-tooltip " + TooltipArrowClass);
                        // Zero offsets become "unset" so the stylesheet decides that side.
                        builder.AddAttribute(17, "style",
                            "opacity: 1; top: " + (Top != 0 ? $"{Top}px" : "unset") +
                            "; bottom: " + (Bottom != 0 ? $"{Bottom}px" : "unset") +
                            "; right: " + (Right != 0 ? $"{Right}px" : "unset") +
                            "; left: " + (Left != 0 ? $"{Left}px" : "unset") + ";");
                        builder.AddElementReferenceCapture(18, value => TooltipReference = value);
                        builder.AddMarkupContent(19,
                            "<div aria-hidden=\"true\" class=\"guided-tour-arrow\" style=\"right: 97px;\"></div>" +
                            "<div role=\"figure\" class=\"guided-tour-step-image\"></div>");

                        builder.OpenElement(20, "div");
                        builder.AddAttribute(21, "role", "heading");
                        builder.AddAttribute(22, "class", "guided-tour-step-title");
                        builder.AddContent(23, tour.Title);
                        builder.CloseElement();

                        builder.OpenElement(25, "div");
                        builder.AddAttribute(26, "class", "guided-tour-step-content");
                        builder.AddContent(27, tour.TourContent);
                        builder.CloseElement();

                        builder.OpenElement(29, "div");
                        builder.AddAttribute(30, "class", "guided-tour-step-footer");

                        builder.OpenComponent<NavLink>(31);
                        builder.AddAttribute(32, "role", "button");
                        builder.AddAttribute(33, "class", "guided-tour-step-button guided-tour-step-button-close");
                        builder.AddAttribute(34, "title", "End tour");
                        // The close button ends the tour through Stop, restoring scroll and hiding
                        // the dialogs.
                        builder.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Stop()));
                        builder.AddAttribute(36, "ChildContent", (RenderFragment)(content =>
                            content.AddMarkupContent(37, "<i class=\"far fa-times\"></i>")));
                        builder.CloseComponent();

                        builder.OpenComponent<NavLink>(39);
                        builder.AddAttribute(40, "role", "button");
                        builder.AddAttribute(41, "class", "guided-tour-step-button guided-tour-step-button-next");
                        builder.AddAttribute(42, "title", "Next step");
                        // Increments CurrentStep before SetStep reassigns the same value; past the
                        // last key, SetStep calls Stop.
                        builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetStep(++TourGuideService.CurrentStep)));
                        builder.AddAttribute(44, "ChildContent", (RenderFragment)(content =>
                            content.AddMarkupContent(45, "<i class=\"far fa-chevron-right\"></i>")));
                        builder.CloseComponent();

                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
            }
            builder.CloseElement();
        }

    }
}
