/*
 * Renders a page made of user-arranged widgets inside a GridStack grid. In edit mode it also shows
 * a toolbar to add widgets, assign roles, set publish and expiry dates, and save. The widget list
 * arrives as a JSON string parameter and is deserialized in SetParametersAsync only when that
 * string changes. Each entry's stored Instance is re-rendered as a component through reflection,
 * which copies its [Parameter] properties. OnParametersSetAsync derives the viewer's identity
 * flags, loads the role and widget-type lists in edit mode, and parses the date parameters that
 * isVisible checks. OnSave serializes the list and dates back under the same parameter names and
 * forces a page reload, while navigation and Dispose both run CleanUp on the grid.
 */
using Humanizer;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Options;
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Widgets;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.Authentication.Queries;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Models;
using Velvobex.Portal.ServiceModel.Domain.Authorisation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Content.Commands;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Velvobex.Portal.Blazor.Pages.Viewers
{
    /// <summary>
    /// Page component that implements IDisposable so the LocationChanged subscription made in
    /// OnInitialized is removed in Dispose.
    /// </summary>
    public class WidgetViewer : VelvobexPageBase, IDisposable
    {
        /// <summary>
        /// Widgets currently on the page, in render order. The list is replaced wholesale whenever
        /// the Widgets parameter changes, and the picker and delete handlers add to or remove from
        /// it. OnSave serializes exactly this list.
        /// </summary>
        private List<WidgetInstance> widgetInstances = new();
        /// <summary>
        /// Set when a new widget list has been deserialized. OnAfterRenderAsync consumes it to
        /// clean up the grid after the next non-first render, then clears it.
        /// </summary>
        bool reload = true;
        /// <summary>
        /// Captured from the rendered GridStack component. It stays null until the grid has
        /// rendered, and the grid is only rendered while the page is visible or in edit mode.
        /// </summary>
        private GridStack gridStack;

        // used in architect mode.
        private List<RoleModelForView> roles;
        /// <summary>
        /// Roles already assigned to this content, as returned by the server. They are used only to
        /// preset the Selected flags on roles.
        /// </summary>
        private List<RoleModel> selectedRoles;
        /// <summary>
        /// Bound two-way to the date inputs. Null means no lower bound (publish) or no upper bound
        /// (expiry) in isVisible.
        /// </summary>
        public DateTimeOffset? publishDate;
        public DateTimeOffset? expiryDate;
        public string json;
        /// <summary>
        /// Switches the Save icon to a spinner and is set at the start of OnSave.
        /// </summary>
        public bool saving;

        [Inject]
        IStringLocalizer<WidgetViewer> T { get; set; }

        /// <summary>
        /// Hand-written render tree with fixed sequence numbers, where each loop iteration reuses
        /// the same numbers so the diff pairs items by position. It has three parts: a not-found
        /// alert with an early return, the edit toolbar, and then the grid.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // if never in edit mode, must be before publish.
            if (!Editor.Edit && !isVisible)
            {
                // The early return keeps this alert exclusive of the main element and everything
                // inside it.
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "content d-flex justify-content-center align-items-center");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "col-6");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "alert alert-danger");
                builder.AddAttribute(6, "role", "alert");
                builder.OpenElement(7, "p");
                builder.AddAttribute(8, "class", "text-center mb-0");
                builder.AddContent(9, T["NotFoundMessage|Sorry, the page you are requesting cannot be found."]);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(10, "main");
            // ✅ EDIT FORM
            if (Editor.Edit == true && !DisableEdit)
            {
                // The toolbar is shown only in edit mode and only when DisableEdit is false. The
                // grid below still receives Edit, so DisableEdit hides only this toolbar. The
                // component itself is the form model, so the inputs bind straight to its fields.
                builder.OpenComponent<EditForm>(11);
                builder.AddAttribute(12, "Model", this);
                builder.AddAttribute(13, "ChildContent", (RenderFragment<EditContext>)((context) => (builder2) =>
                {
                    builder2.OpenElement(14, "div");
                    builder2.AddAttribute(15, "class", "navbar navbar-expand-lg navbar-light bg-light");
                    builder2.AddMarkupContent(16, "<div class=\"text-center d-lg-none w-100\"><button type=\"button\" class=\"navbar-toggler dropdown-toggle\" data-toggle=\"collapse\" data-target=\"#navbar-second\"><i class=\"icon-unfold mr-2\"></i></button></div>\r\n\r\n                    ");
                    builder2.OpenElement(17, "div");
                    builder2.AddAttribute(18, "class", "navbar-collapse collapse");
                    builder2.AddAttribute(19, "id", "navbar-demo1-mobile");
                    builder2.OpenElement(20, "ul");
                    builder2.AddAttribute(21, "class", "nav navbar-nav");
                    builder2.OpenElement(22, "li");
                    builder2.AddAttribute(23, "class", "nav-item dropdown");
                    builder2.AddMarkupContent(24, "<a href=\"#\" class=\"navbar-nav-link dropdown-toggle\" data-toggle=\"dropdown\"><i class=\"fas fa-plus\"></i>\r\n                                    Add Widget\r\n                                </a>\r\n                                ");
                    builder2.OpenElement(25, "div");
                    builder2.AddAttribute(26, "class", "dropdown-menu dropdown-menu-left");

                    // widgetTypes is filled only in edit mode, so this null check covers renders
                    // that happen before OnParametersSetAsync has filled it.
                    if (widgetTypes != null)
                    {
                        foreach (var widgetType in widgetTypes.OrderBy(t => t.Name))
                        {
                            builder2.OpenElement(27, "a");
                            builder2.AddAttribute(28, "class", "dropdown-item");
                            // Each item captures its own widgetType, so clicking it adds an
                            // instance of that type to the page.
                            builder2.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)(() => OnTypeSelected(widgetType))));
                            // Inserts a space before every capital letter except the first. A type
                            // named NewsFeedWidget shows as News Feed Widget, while runs of
                            // capitals split letter by letter, so HTMLBlock becomes H T M L Block.
                            builder2.AddContent(30, string.Join(" ", Regex.Split(widgetType.Name, "(?<!^)(?=[A-Z])")));
                            builder2.CloseElement();
                        }
                    }
                    builder2.CloseElement();
                    builder2.CloseElement();
                    builder2.AddMarkupContent(31, "\r\n                            ");
                    builder2.OpenElement(32, "li");
                    builder2.AddAttribute(33, "class", "nav-item mega-menu-full");
                    builder2.AddMarkupContent(34, "<a href=\"#\" class=\"navbar-nav-link dropdown-toggle\" data-toggle=\"dropdown\"><i class=\"fas fa-user-tag\"></i>\r\n                                    Roles\r\n                                </a>\r\n                                ");
                    builder2.OpenElement(35, "div");
                    builder2.AddAttribute(36, "class", "dropdown-menu dropdown-content");
                    builder2.OpenElement(37, "div");
                    builder2.AddAttribute(38, "class", "dropdown-content-body");
                    builder2.OpenElement(39, "div");
                    builder2.AddAttribute(40, "class", "row");
                    // roles is loaded only in edit mode. The checkbox id and the label's for
                    // attribute both use the role Id, so clicking the name toggles the box.
                    if (roles != null)
                    {
                        foreach (var role in roles.OrderBy(r => r.Name))
                        {
                            builder2.OpenElement(41, "div");
                            builder2.AddAttribute(42, "class", "col-2");

                            builder2.OpenComponent<InputCheckbox>(43);
                            builder2.AddAttribute(44, "id", ((IdSource<string>)role).Id);
                            builder2.AddAttribute(45, "Value", role.Selected);
                            // Ticking a box only flips role.Selected in memory. Nothing is sent
                            // until OnSave collects the selected role ids.
                            builder2.AddAttribute(46, "ValueChanged", EventCallback.Factory.Create<bool>(this, EventCallback.Factory.CreateInferred(this, __value => role.Selected = __value, role.Selected)));
                            builder2.AddAttribute(47, "ValueExpression", (Expression<Func<bool>>)(() => role.Selected));
                            builder2.CloseComponent();
                            builder2.AddMarkupContent(48, "\r\n                                                        ");
                            builder2.OpenElement(49, "label");
                            builder2.AddAttribute(50, "for", ((IdSource<string>)role).Id);
                            builder2.AddAttribute(51, "class", "mt-1");
                            builder2.AddContent(52, role.Name);
                            builder2.CloseElement();

                            builder2.CloseElement();
                        }
                    }
                    builder2.CloseElement();
                    builder2.CloseElement();
                    builder2.CloseElement();
                    builder2.CloseElement();

                    // publish
                    builder2.AddMarkupContent(53, "\r\n\r\n                            ");
                    builder2.OpenElement(54, "li");
                    builder2.AddAttribute(55, "class", "nav-item dropdown");
                    builder2.AddMarkupContent(56, "<a href=\"#\" class=\"navbar-nav-link dropdown-toggle\" data-toggle=\"dropdown\"><i class=\"fas fa-calendar-alt\"></i>\r\n                                    Publish\r\n                                </a>\r\n                                ");
                    builder2.OpenElement(57, "div");
                    builder2.AddAttribute(58, "class", "dropdown-menu dropdown-content");
                    builder2.OpenElement(59, "div");
                    builder2.AddAttribute(60, "class", "dropdown-content-body");
                    builder2.OpenElement(61, "div");
                    builder2.AddAttribute(62, "class", "form-group");
                    builder2.AddMarkupContent(63, "<label><i class=\"fas fa-calendar-check\"></i>\r\n                                                Schedule for: \r\n                                            </label>\r\n                                            ");
                    // Date edits write straight into publishDate and expiryDate but are persisted
                    // only by OnSave. A later parameter set re-parses Publish and Expires and
                    // overwrites any unsaved values.
                    builder2.OpenComponent<InputDate<DateTimeOffset?>>(64);
                    builder2.AddAttribute(65, "class", "form-control");
                    builder2.AddAttribute(66, "Value", publishDate);
                    builder2.AddAttribute(67, "ValueChanged", EventCallback.Factory.Create<DateTimeOffset?>(this, EventCallback.Factory.CreateInferred(this, __value => publishDate = __value, publishDate)));
                    builder2.AddAttribute(68, "ValueExpression", (Expression<Func<DateTimeOffset?>>)(() => publishDate));
                    builder2.CloseComponent();
                    builder2.CloseElement();
                    builder2.AddMarkupContent(69, "\r\n                                        ");
                    builder2.OpenElement(70, "div");
                    builder2.AddAttribute(71, "class", "form-group");
                    builder2.AddMarkupContent(72, "<label><i class=\"fas fa-calendar-times\"></i>\r\n                                                Expires: \r\n                                            </label>\r\n                                            ");
                    builder2.OpenComponent<InputDate<DateTimeOffset?>>(73);
                    builder2.AddAttribute(74, "class", "form-control");
                    builder2.AddAttribute(75, "Value", expiryDate);
                    builder2.AddAttribute(76, "ValueChanged", EventCallback.Factory.Create<DateTimeOffset?>(this, EventCallback.Factory.CreateInferred(this, __value => expiryDate = __value, expiryDate)));
                    builder2.AddAttribute(77, "ValueExpression", (Expression<Func<DateTimeOffset?>>)(() => expiryDate));
                    builder2.CloseComponent();

                    builder2.CloseElement();
                    builder2.CloseElement();
                    builder2.CloseElement();
                    builder2.CloseElement();
                    builder2.AddMarkupContent(78, "\r\n                            ");
                    builder2.OpenElement(79, "li");
                    builder2.AddAttribute(80, "class", "nav-item mega-menu-full");
                    builder2.OpenElement(81, "div");
                    builder2.AddAttribute(82, "class", "navbar-nav-link");
                    // Shows the content id of the page being edited.
                    builder2.AddContent(83, ContentId);
                    builder2.CloseElement();
                    builder2.CloseElement();
                    builder2.CloseElement();
                    builder2.AddMarkupContent(84, "\r\n\r\n\t\t\t\t\t    ");
                    builder2.OpenElement(85, "ul");
                    builder2.AddAttribute(86, "class", "navbar-nav ml-xl-auto");
                    builder2.OpenElement(87, "li");
                    builder2.AddAttribute(88, "class", "nav-item");
                    builder2.OpenElement(89, "a");
                    builder2.AddAttribute(90, "class", "navbar-nav-link");
                    builder2.AddAttribute(91, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, (Func<Task>)(() => OnSave())));
                    builder2.OpenElement(92, "i");
                    // While saving is true the icon becomes a spinning notch. OnSave never resets
                    // it, because the forced reload at its end replaces the page.
                    builder2.AddAttribute(93, "class", "fas " + ((this.saving) ? "fas fa-circle-notch fa-spin" : "fa-save"));
                    builder2.CloseElement();
                    builder2.AddMarkupContent(94, "\r\n                                    Save\r\n                                ");
                    builder2.CloseElement();
                    builder2.CloseElement();
                    builder2.CloseElement();
                    builder2.CloseElement();
                    builder2.CloseElement();
                }));
                builder.CloseComponent();
            }

            // Edit mode shows the grid even outside the publish window, so a designer can still
            // work on scheduled or expired pages.
            if (isVisible || Editor.Edit)
            {
                builder.OpenElement(95, "div");
                builder.AddAttribute(96, "class", "content full-height");
                builder.OpenElement(97, "div");
                builder.AddAttribute(98, "class", "row");
                builder.OpenElement(99, "div");
                builder.AddAttribute(100, "class", "col-sm-12");

                builder.OpenComponent<GridStack>(101);
                builder.AddAttribute(102, "Edit", Editor.Edit);
                builder.AddAttribute(103, "ChildContent", (RenderFragment)((builder2) =>
                {
                    if (widgetInstances != null)
                    {
                        foreach (var instance in widgetInstances)
                        {
                            // Designers see every widget. Other users see a widget only if its
                            // IsVisible is set and, when they are not signed in, it also allows
                            // anonymous access. For example, an anonymous viewer of a widget with
                            // IsVisible true and AllowAnonymous false gets nothing rendered for
                            // it.
                            if (isPortalDesigner || (instance.IsVisible && ((isAnonymous && instance.AllowAnonymous) || !isAnonymous)))
                            {
                                // Entries whose Instance is null are skipped, so RenderInstance is
                                // only called with a non-null Instance.
                                if (instance.Instance != null)
                                {
                                    builder2.AddContent(104, RenderInstance(instance));
                                }
                            }
                        }
                    }
                }));
                // Keeps a reference to the grid for the delete handler, OnAfterRenderAsync and
                // CleanUp.
                builder.AddComponentReferenceCapture(105, (__value) => gridStack = (global::Velvobex.Portal.Blazor.Shared.Components.GridStack)__value);
                builder.CloseComponent();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// JSON array of WidgetInstance entries, in the form OnSave writes them. SetParametersAsync
        /// compares it by string value.
        /// </summary>
        [Parameter]
        public string Widgets { get; set; } // stored widgets.
        /// <summary>
        /// Publish and Expires are date strings, in round-trip format when produced by OnSave. They
        /// are parsed in OnParametersSetAsync, where a non-blank string that DateTimeOffset.Parse
        /// cannot read throws FormatException.
        /// </summary>
        [Parameter]
        public string Publish { get; set; }
        [Parameter]
        public string Expires { get; set; }
        /// <summary>
        /// When true, hides the edit toolbar even in edit mode.
        /// </summary>
        [Parameter]
        public bool DisableEdit { get; set; }

        /// <summary>
        /// Concrete widget types offered in the picker. The field stays null unless the page has
        /// been in edit mode.
        /// </summary>
        private Type[] widgetTypes { get; set; }
        /// <summary>
        /// True when now lies within [publishDate, expiryDate], with both ends inclusive. A missing
        /// date stands for now, so it never excludes anything. Example: a publish date of tomorrow
        /// with no expiry gives tomorrow &lt;= now as false, so the page is hidden. With no dates,
        /// now &lt;= now and now &gt;= now both hold, so it is visible.
        /// </summary>
        private bool isVisible
        {
            get
            {
                var now = DateTimeOffset.Now;
                return (publishDate ?? now) <= now && (expiryDate ?? now) >= now;
            }
        }
        /// <summary>
        /// True for holders of the Portal Designer or GodMode role, who bypass the per-widget
        /// visibility filter.
        /// </summary>
        private bool isPortalDesigner { get; set; }
        private bool isAnonymous { get; set; }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            // CleanUp also runs on every navigation, so it can run more than once for the same
            // component.
            Navigation.LocationChanged += Navigation_LocationChanged;
        }


        /// <summary>
        /// When routing from <c>/edit/mypage</c> to <c>/mypage</c>, OnContentLoad 
        /// will not trigger again because this component does not get restarted.
        /// Therefore we must subscribe and find out when we navigate OFF this page.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Navigation_LocationChanged(object sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs e)
        {
            CleanUp();
        }


        /// <summary>
        /// Runs before the base copies parameters, so Widgets still holds the previous value and
        /// the comparison detects a real change. Deserializing again only on change keeps the
        /// current list, including widgets added or removed in the editor, across unrelated
        /// parameter updates.
        /// </summary>
        public override Task SetParametersAsync(ParameterView parameters)
        {
            if (Widgets != parameters.GetValueOrDefault<string>(nameof(Widgets)))
            {
                Widgets = parameters.GetValueOrDefault<string>(nameof(Widgets));

                widgetInstances = new();

                if (!string.IsNullOrWhiteSpace(Widgets))
                {
                    // An empty or whitespace string yields an empty list without any
                    // deserialization.
                    widgetInstances = ServiceStack.Text.JsonSerializer.DeserializeFromString<List<WidgetInstance>>(Widgets);
                }
                else
                {
                    widgetInstances = new List<WidgetInstance>();
                }

                // Requests a grid cleanup after the next render that shows this new list.
                reload = true;
            }

            return base.SetParametersAsync(parameters);
        }

        /// <summary>
        /// Skips the cleanup on the first render, when the grid has just been created. It clears
        /// reload after every render, so the cleanup happens at most once per new list.
        /// </summary>
        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            if (gridStack != null)
            {
                if (reload && !firstRender)
                {
                    gridStack.CleanUp();
                }
            }

            reload = false;
            return base.OnAfterRenderAsync(firstRender);
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
            // A missing user or identity counts as anonymous.
            isAnonymous = !(this.AuthenticationState.User?.Identity?.IsAuthenticated ?? false);
            isPortalDesigner = (this.AuthenticationState.User?.IsInRole("Portal Designer") ?? false) || (this.AuthenticationState.User?.IsInRole("GodMode") ?? false);


            if (Editor.Edit)
            {
                // The widget picker lists only concrete VelvobexWidgetBase types the current user
                // is permitted to use. The reflection scan over every assembly runs only in edit
                // mode.
                widgetTypes = Assemblies.SelectMany(a =>
                                   a.GetTypes().Where(t => !t.IsAbstract && typeof(VelvobexWidgetBase).IsAssignableFrom(t) && UserHasPermission(t)).Select(t => t)
                                   ).ToArray();

                // Loads all roles, system roles included, as view models that back the checkboxes.
                // It then marks as Selected those whose Id appears among the roles assigned to
                // this content.
                var roles = await Client.GetAsync<GetUserRoles, QueryList<RoleModelForView>>(new GetUserRoles() { ShowSystem = true });
                this.roles = roles.Results;

                var selectedRoles = await Client.GetAsync<GetRolesByContent, QueryList<RoleModel>>(new GetRolesByContent() { SelectedContentId = this.ContentId, Assigned = true });
                this.selectedRoles = selectedRoles.Results;
                foreach (var role in this.roles)
                {
                    // Matching is by Id string, so a role counts as assigned even though the two
                    // lists hold different model objects.
                    role.Selected = this.selectedRoles.Select(r => ((IdSource<string>)r).Id).Contains(((IdSource<string>)role).Id);
                }
            }

            // Dates are parsed again on every parameter set, replacing any unsaved edits to
            // publishDate and expiryDate.
            if (!string.IsNullOrWhiteSpace(Publish))
            {
                publishDate = DateTimeOffset.Parse(Publish);
            }
            else
            {
                publishDate = null;
            }

            if (!string.IsNullOrWhiteSpace(Expires))
            {
                expiryDate = DateTimeOffset.Parse(Expires);
            }
            else
            {
                expiryDate = null;
            }
        }

        /// <summary>
        /// Appends to the end of the list, so a new widget renders after the existing ones.
        /// </summary>
        private void AddWidgetInstance(WidgetInstance instance)
        {
            widgetInstances.Add(instance);
        }

        /// <summary>
        /// Wraps a stored widget in a Widget frame and renders its Instance's runtime type as a
        /// fresh component, feeding it the stored object's [Parameter] property values. Sequence
        /// numbers come from a running counter rather than constants because the number of
        /// attributes depends on the type.
        /// </summary>
        private RenderFragment RenderInstance(WidgetInstance instance)
        {
            return builder =>
            {
                var index = 0;
                builder.OpenComponent(index++, typeof(Widget));
                builder.AddAttribute(index++, "WidgetInstance", instance);

                // Delete removes the entry from the list first, so a later save omits it, then
                // asks the grid to drop the element with the frame's Id.
                builder.AddAttribute(index++, "OnDeleteClick", EventCallback.Factory.Create<Widget>(this, async (Widget w) =>
                {
                    widgetInstances.Remove(instance);
                    await gridStack.RemoveWidget(w.Id);
                }));

                builder.AddAttribute(index++, "ChildContent", (RenderFragment)((builder2) =>
                {
                    // The child fragment resets the same captured counter so its own numbering
                    // restarts from zero.
                    index = 0;
                    var type = instance.Instance.GetType();
                    // Properties are collected from the runtime type and from each of its base
                    // types, public and non-public. This way, parameters declared non-publicly on
                    // a base class are included.
                    var allProperties = type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).ToList();
                    while (type.BaseType != null)
                    {
                        type = type.BaseType;
                        allProperties.AddRange(type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance));
                    }

                    type = instance.Instance.GetType();

                    builder2.OpenComponent(index++, instance.Instance.GetType());

                    // Every property marked [Parameter], including inherited marks, is passed as
                    // an attribute of the same name. This copies state from the stored object into
                    // the newly rendered component.
                    foreach (var propinfo in allProperties.Where(p => p.GetCustomAttributes(typeof(ParameterAttribute), true).Any()))
                    {
                        var value = propinfo.GetValue(instance.Instance);
                        builder2.AddAttribute(index++, propinfo.Name, value);
                    }

                    // If no stored object exists, the live component becomes the stored Instance.
                    // Otherwise the stored object keeps its own parameter state and takes the live
                    // component's cascading and injected values, so later reads of Instance see
                    // what the framework supplied.
                    builder2.AddComponentReferenceCapture(index++, (o) =>
                    {
                        if (instance.Instance == null)
                        {
                            instance.Instance = o;
                        }
                        else
                        {
                            // carries over captured references (injected from parents)
                            foreach (var prop in allProperties.Where(p => p.GetCustomAttributes(typeof(CascadingParameterAttribute), true).Any()))
                            {
                                prop.SetValue(instance.Instance, prop.GetValue(o));
                            }

                            foreach (var prop in allProperties.Where(p => p.GetCustomAttributes(typeof(InjectAttribute), true).Any()))
                            {
                                prop.SetValue(instance.Instance, prop.GetValue(o));
                            }
                        }
                    });

                    builder2.CloseComponent();
                }));

                builder.CloseComponent();
            };
        }

        /// <summary>
        /// Needs a public parameterless constructor on the type, since
        /// Activator.CreateInstance(Type) throws MissingMethodException otherwise.
        /// </summary>
        public Task OnTypeSelected(Type type)
        {
            var instance = new WidgetInstance();

            instance.Instance = Activator.CreateInstance(type)!;

            // Picker types are always VelvobexWidgetBase, because of the filter in
            // OnParametersSetAsync. This lets the widget configure its own instance before it
            // joins the grid.
            if (instance.Instance is VelvobexWidgetBase)
            {
                ((VelvobexWidgetBase)instance.Instance).ConfigureWidgetInstance(instance);
            }

            // Added widgets exist only in widgetInstances until OnSave serializes them.
            AddWidgetInstance(instance);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Persists the page and then reloads it. The parameter dictionary uses the same keys as
        /// the Widgets, Publish and Expires parameters. The "O" round-trip format is one that
        /// DateTimeOffset.Parse in OnParametersSetAsync reads back with the offset intact, and a
        /// null date yields a null entry.
        /// </summary>
        public async Task OnSave()
        {
            this.saving = true;

            var dict = new Dictionary<string, object>
            {
                { "Widgets", ServiceStack.Text.JsonSerializer.SerializeToString(widgetInstances) },
                { "Publish", publishDate?.ToString("O") },
                { "Expires", expiryDate?.ToString("O") },
            };

            // The dates travel both inside the parameters JSON and as separate fields. The role
            // ids sent are those whose checkbox is ticked.
            var command = new UpdatePageContentCommand
            {
                ParametersAsJson = ServiceStack.Text.JsonSerializer.SerializeToString(dict),
                SelectedRoleIds = roles.Where(r => r.Selected).Select(r => ((IdSource<string>)r).Id).ToList(),
                PublishDate = publishDate,
                ExpiryDate = expiryDate
            };
            ((IdSource<string>)command).Id = this.ContentId;

            // Posts once the content Id has been set on the command through its IdSource<string>
            // interface.
            await Client.PostAsync(command);

            // Forces a full browser load of the current address, so the page starts again and
            // reads the saved content rather than keeping in-memory state.
            Navigation.NavigateTo(Navigation.Uri, true);
        }

        /// <summary>
        /// Automatically cleans up the grid instance when switching pages.
        /// </summary>
        public void Dispose()
        {
            // Unsubscribes before cleaning up, so no navigation event reaches this component after
            // disposal.
            Navigation.LocationChanged -= Navigation_LocationChanged;
            CleanUp();
        }

        /// <summary>
        /// Runs from Dispose and from every LocationChanged. It tells the grid to clean up if the
        /// grid has rendered, then sets MakeWidget on each stored instance.
        /// </summary>
        private void CleanUp()
        {
            if (gridStack != null)
            {
                gridStack.CleanUp();
            }
            foreach (var i in this.widgetInstances)
            {
                i.MakeWidget = true;
            }
        }


        #region RoleModel
        /// <summary>
        /// Role with a Selected flag bound to the role checkboxes. Only its Id and Selected are
        /// read when saving.
        /// </summary>
        private class RoleModelForView : RoleModel
        {
            public bool Selected { get; set; }
        }
        #endregion
    }
}
