/*
 * Renders one dashboard card inside a grid layout and keeps its position, size and header settings
 * in a WidgetInstance. Most parameters pass straight through to that instance. That one object
 * holds the layout that BuildRenderTree reads, that OnSizeChange updates from script and that
 * ToJson serializes. After a render that captures the outer element, OnAfterRenderAsync registers
 * the widget with the cascading GridStack and passes a .NET object reference that script uses to
 * report resizes. Authentication state is read at initialization and updated by an event handler;
 * together with the cascading editor it decides whether anything renders and which header buttons
 * appear.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Velvobex.Portal.Blazor.Shared.Components.Widgets.Interfaces;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Shared.Components.Widgets
{
    public class Widget : ComponentBase
    {
        /// <summary>
        /// Set on the first after-render pass so that the initial OnRefreshAsync call happens only
        /// once per component instance.
        /// </summary>
        private bool loaded;
        /// <summary>
        /// Records that GridStack registration has happened at least once; see OnAfterRenderAsync.
        /// </summary>
        private bool registered;
        /// <summary>
        /// Returned from ShouldRender; OnSizeChange is the only code that changes it, and it leaves
        /// it true on exit.
        /// </summary>
        private bool shouldRender = true;
        /// <summary>
        /// Reference handed to script on registration; it is replaced each time the widget
        /// registers and cleared when script calls OnDisposed.
        /// </summary>
        private DotNetObjectReference<Widget> _this;

        [Inject]
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        [CascadingParameter]
        public CascadingEditor Editor { get; set; }

        protected AuthenticationState authenticationState;
        /// <summary>
        /// A new GUID string per component instance; it is rendered as the outer div id and passed
        /// to GridStack.MakeWidget, so script can tie the element to this component.
        /// </summary>
        private string id = Guid.NewGuid().ToString();
        [CascadingParameter(Name = "PageType")]
        public System.Type PageType { get; set; }

        public string Id => id;
        protected DateTime? LastRefresh { get; set; }

        protected bool Refreshing { get; set; }

        [CascadingParameter]
        public GridStack GridStack { get; set; }

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public WidgetInstance WidgetInstance { get; set; }
        [Parameter]
        public string ColumnClass { get; set; }

        [Parameter]
        public EventCallback<Widget> OnDeleteClick { get; set; }

        public bool IsAuthenticated { get; set; }

        /// <summary>
        /// Gives every widget its own instance with a default layout: top-aligned, at column 0 and
        /// row 0, 12 wide and 6 high. Parameters assigned later overwrite these values through the
        /// pass-through properties below.
        /// </summary>
        public Widget()
        {
            this.WidgetInstance = new WidgetInstance();
            this.WidgetInstance.Alignment = "top";
            this.WidgetInstance.X = 0;
            this.WidgetInstance.Y = 0;
            this.WidgetInstance.Width = 12;
            this.WidgetInstance.Height = 6;
        }

        public bool IsEditing { get; set; }

        /// <summary>
        /// Each layout and header parameter below reads and writes the current WidgetInstance
        /// rather than a field, so a value set before a WidgetInstance parameter replaces the
        /// object is stored on the replaced one.
        /// </summary>
        [Parameter()]
        public string Link
        {
            get { return this.WidgetInstance.Link; }
            set { this.WidgetInstance.Link = value; }
        }

        [Parameter()]
        public string Alignment
        {
            get { return this.WidgetInstance.Alignment; }
            set { this.WidgetInstance.Alignment = value; }
        }

        [Parameter()]
        public bool AllowAnonymous
        {
            get { return this.WidgetInstance.AllowAnonymous; }
            set { this.WidgetInstance.AllowAnonymous = value; }
        }

        [Parameter()]
        public string Title
        {
            get { return this.WidgetInstance.Title; }
            set { this.WidgetInstance.Title = value; }
        }

        [Parameter()]
        public string Icon
        {
            get { return this.WidgetInstance.Icon; }
            set { this.WidgetInstance.Icon = value; }
        }

        [Parameter()]
        public int X
        {
            get { return this.WidgetInstance.X; }
            set { this.WidgetInstance.X = value; }
        }

        [Parameter()]
        public int Y
        {
            get { return this.WidgetInstance.Y; }
            set { this.WidgetInstance.Y = value; }
        }

        [Parameter()]
        public int Width
        {
            get { return this.WidgetInstance.Width; }
            set { this.WidgetInstance.Width = value; }
        }

        [Parameter()]
        public int Height
        {
            get { return this.WidgetInstance.Height; }
            set { this.WidgetInstance.Height = value; }
        }

        /// <summary>
        /// True when the wrapped instance implements IRefreshableWidget; this gates both the
        /// refresh button and OnRefreshAsync.
        /// </summary>
        protected bool IsRefreshable
        {
            get { return this.WidgetInstance.Instance is IRefreshableWidget; }
        }

        protected override bool ShouldRender()
        {
            return shouldRender;
        }

        private ElementReference Element { get; set; }

        ModalDialog editDialog;

        protected override async Task OnInitializedAsync()
        {
            this.authenticationState = await this.AuthenticationStateProvider.GetAuthenticationStateAsync();
            // Reading .Value on the nullable result throws if User is null. IsAuthenticated is set
            // here and updated again by the state-changed handler below.
            IsAuthenticated = (this.authenticationState.User?.Identity.IsAuthenticated).Value;
            // Subscribed once per component; the handler re-renders when the user signs in or out.
            this.AuthenticationStateProvider.AuthenticationStateChanged += AuthenticationStateProvider_AuthenticationStateChanged;
        }

        /// <summary>
        /// Called from script through the reference passed to GridStack.MakeWidget when the card is
        /// moved or resized. It only updates the stored layout, so a later ToJson reports the new
        /// position and size.
        /// </summary>
        [JSInvokable("VelvobexGridStack.OnSizeChange")]
        public void OnSizeChange(int x, int y, int width, int height)
        {
            try
            {
                // The assignments run with rendering off; the finally block turns it back on even
                // if an assignment throws, so the widget is not left unable to render.
                shouldRender = false;
                this.WidgetInstance.X = x;
                this.WidgetInstance.Y = y;
                this.WidgetInstance.Width = width;
                this.WidgetInstance.Height = height;
            }
            finally
            {
                shouldRender = true;
            }
        }

        [JSInvokable("VelvobexGridStack.OnDisposed")]
        public void OnDisposed()
        {
            // Drops the reference held for script; a later registration creates a new one.
            _this = null;
        }

        /// <summary>
        /// Declared async void because it is an event handler. The event may be raised off the
        /// renderer's synchronization context, so the re-render is marshalled through InvokeAsync.
        /// Unlike initialization, a missing user or identity yields false here.
        /// </summary>
        private async void AuthenticationStateProvider_AuthenticationStateChanged(Task<AuthenticationState> task)
        {
            this.authenticationState = await task;
            IsAuthenticated = this.authenticationState.User?.Identity?.IsAuthenticated ?? false;
            await this.InvokeAsync(this.StateHasChanged);
        }

        /// <summary>
        /// Returns at once for instances that are not refreshable. Otherwise it marks the widget as
        /// refreshing, optionally queues a render, stamps LastRefresh with local time and clears
        /// Refreshing in finally. The call from OnAfterRenderAsync passes false, so no extra render
        /// is queued from there.
        /// </summary>
        public async Task OnRefreshAsync(bool stateHasChanged = true)
        {
            if (!this.IsRefreshable) return;

            try
            {
                this.Refreshing = true;
                if (stateHasChanged)
                    this.StateHasChanged();
                this.LastRefresh = DateTime.Now;
            }
            finally
            {
                this.Refreshing = false;
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Element.Id stays null until a render has captured the outer div, so renders that
            // returned early for an unauthenticated user skip registration until one succeeds.
            if (Element.Id != null)
            {
                // Registration runs on the first render that captures the element and again
                // whenever the instance asks for it through MakeWidget. The flag is cleared before
                // the await so a render triggered during the call does not register the widget twice.
                if (!registered || this.WidgetInstance.MakeWidget)
                {
                    registered = true;
                    _this = DotNetObjectReference.Create(this);
                    this.WidgetInstance.MakeWidget = false;
                    await this.GridStack.MakeWidget(id, _this, true, Element);
                }
            }

            // The first after-render pass records a refresh time without queuing a render; later
            // passes skip this.
            if (!loaded)
            {
                loaded = true;

                await this.OnRefreshAsync(false);
            }
        }

        public async Task OnDelete()
        {
            await OnDeleteClick.InvokeAsync(this);
        }

        /// <summary>
        /// Uses ServiceStack to serialize, keyed by property name, every Parameter-attributed
        /// property on the runtime type whose type is a value type or string. Reference-typed
        /// parameters such as ChildContent and WidgetInstance are left out. For a default widget
        /// the result holds entries such as X 0, Y 0, Width 12, Height 6 and Alignment top.
        /// </summary>
        public string ToJson()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();

            foreach (var property in this.GetType().GetAllProperties().Where(p => p.GetCustomAttribute<ParameterAttribute>() != null && (p.PropertyType.IsValueType || p.PropertyType == typeof(string))))
            {
                values.Add(property.Name, property.GetValue(this));
            }

            return values.ToJson();
        }

        /// <summary>
        /// Emits nothing unless the instance allows anonymous viewing, the user is signed in or the
        /// cascading editor is in edit mode. Otherwise it builds an outer grid item carrying the
        /// gs-x, gs-y, gs-w and gs-h layout attributes, then a card with an optional header and an
        /// optional body. Sequence numbers are fixed literals so the diff can match nodes between
        /// renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var instance = this.WidgetInstance;
            bool editing = this.Editor != null && this.Editor.Edit;

            if (!(instance.AllowAnonymous || IsAuthenticated || editing))
                return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", Id);
            builder.AddAttribute(2, "class", "grid-stack-item mb-3 " + ColumnClass);
            builder.AddAttribute(3, "gs-x", instance.X);
            builder.AddAttribute(4, "gs-y", instance.Y);
            builder.AddAttribute(5, "gs-w", instance.Width);
            builder.AddAttribute(6, "gs-h", instance.Height);
            // In view mode a hidden instance still renders, outlined with a red dashed border; its
            // body content is withheld further down.
            builder.AddAttribute(7, "style", !editing && !instance.IsVisible ? "border-color: red;border-style: dashed; border-width: 1px;" : "");
            // Captures the outer div so OnAfterRenderAsync can hand it to GridStack.
            builder.AddElementReferenceCapture(8, value => Element = value);

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "grid-stack-item-content");

            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "card h-100");

            bool hasTitleOrIcon = !string.IsNullOrWhiteSpace(instance.Title) || !string.IsNullOrWhiteSpace(instance.Icon);
            bool hasLink = !string.IsNullOrWhiteSpace(instance.Link);

            // The header appears only when there is a title or icon, a link, a refresh action or
            // edit mode; otherwise the card starts with its body.
            if (hasTitleOrIcon || hasLink || IsRefreshable || editing)
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "card-header header-elements-inline d-flex justify-content-between");

                if (hasTitleOrIcon)
                {
                    builder.OpenElement(15, "h4");
                    builder.AddAttribute(16, "class", "card-title");
                    builder.OpenElement(17, "i");
                    // The icon element is emitted whenever a title or an icon exists, so with only
                    // a title it carries just the fixed size and colour classes.
                    builder.AddAttribute(18, "class", instance.Icon + " fa-2x mr-2 text-primary-600");
                    builder.CloseElement();
                    if (!string.IsNullOrWhiteSpace(instance.Title))
                        builder.AddContent(19, instance.Title);
                    builder.CloseElement();
                }

                // An IWidget instance on its own is enough to open this container, so it can
                // render empty when none of the buttons below applies.
                if (IsRefreshable || hasLink || editing || instance.Instance is IWidget)
                {
                    builder.OpenElement(20, "div");
                    builder.AddAttribute(21, "class", "list-icons ml-3");

                    if (IsRefreshable)
                    {
                        // For example, a refresh stamped at 14:05 gives the tooltip Refresh - Last
                        // refresh, then the culture's short date, then 14:05.
                        string refreshTitle = "Refresh";
                        if (LastRefresh.HasValue)
                            refreshTitle += " - Last refresh " + LastRefresh.Value.ToString("d") + " " + LastRefresh.Value.ToString("HH:mm");

                        builder.OpenComponent<NavLink>(22);
                        builder.AddAttribute(23, "class", "list-icons-item");
                        builder.AddAttribute(24, "title", refreshTitle);
                        builder.AddAttribute(25, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRefreshAsync(true)));
                        builder.AddAttribute(26, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenElement(27, "i");
                            content.AddAttribute(28, "class", "fas fa-sync " + (Refreshing ? "spinner" : ""));
                            content.CloseElement();
                        }));
                        builder.CloseComponent();
                    }

                    if (hasLink)
                    {
                        builder.OpenComponent<NavLink>(29);
                        builder.AddAttribute(30, "class", "list-icons-item");
                        builder.AddAttribute(31, "title", "See More");
                        builder.AddAttribute(32, "href", instance.Link);
                        builder.AddAttribute(33, "ChildContent", (RenderFragment)(content =>
                        {
                            content.AddMarkupContent(34, "<i class=\"far fa-external-link-square-alt\"></i>");
                        }));
                        builder.CloseComponent();
                    }

                    if (editing)
                    {
                        builder.OpenElement(35, "button");
                        builder.AddAttribute(36, "type", "button");
                        builder.AddAttribute(37, "class", "btn btn-primary text-white btn-icon");
                        // Edit is delegated to the wrapped instance, which receives the
                        // WidgetInstance it belongs to.
                        builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ((IWidget)instance.Instance).OnEdit(instance)));
                        builder.AddMarkupContent(39, "<i class=\"fas fa-pencil m-0\"></i>");
                        builder.CloseElement();

                        builder.OpenElement(40, "button");
                        builder.AddAttribute(41, "type", "button");
                        builder.AddAttribute(42, "class", "btn btn-danger text-white btn-icon");
                        // Delete raises OnDeleteClick with this widget through OnDelete; removing
                        // the widget is left to the parent.
                        builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDelete()));
                        builder.AddMarkupContent(44, "<i class=\"fas fa-trash m-0\"></i>");
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            if (ChildContent != null)
            {
                builder.OpenElement(45, "div");
                // Alignment becomes a flex class suffix; for example, the default top gives
                // align-items-top.
                builder.AddAttribute(46, "class", "card-body h-100 align-items-" + instance.Alignment);
                // While Refreshing, a spinner replaces the child content. Otherwise the content
                // shows only for visible instances or in edit mode, which leaves an empty body for
                // hidden instances in view mode.
                if (Refreshing)
                {
                    builder.AddMarkupContent(47, "<div class=\"col-sm-12 h-100 d-table\"><h1 class=\"d-table-cell align-middle text-center font-weight-bold\"><i class=\"fas fa-2x fa-sync spinner\"></i></h1></div>");
                }
                else if (instance.IsVisible || editing)
                {
                    builder.AddContent(48, ChildContent);
                }
                builder.CloseElement();
            }

            // Closes the card, the content wrapper and the outer grid item, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
