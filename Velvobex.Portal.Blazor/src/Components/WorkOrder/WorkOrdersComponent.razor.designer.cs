#pragma warning disable 1591

using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.CompilerServices;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Velvobex.Portal.Blazor.Shared.Components.Buttons;
using Velvobex.Portal.Blazor.Shared.Components.Displays;
using Velvobex.Portal.Blazor.Shared.Components.Grids;
using Velvobex.Portal.Blazor.Shared.Components.Grids.Columns;
using Velvobex.Portal.Blazor.Shared.Components.Menus;
using Velvobex.Portal.Blazor.Shared.Infrastructure;
using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;
using ServiceStack;

namespace Velvobex.Portal.Blazor.Components.WorkOrder
{
    [Authorize]
    public partial class WorkOrdersComponent : VelvobexComponentBase
    {
        private QueryGrid<WorkOrderModel> grid;

        /// <summary>
        /// BuildRenderTree (WorkOrdersComponent.razor)
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<QueryGrid<WorkOrderModel>>(0);
            __builder.AddAttribute(1, "Query", RuntimeHelpers.TypeCheck<object>(getClientRequests));
            __builder.AddAttribute(2, "ResetFilters", RuntimeHelpers.TypeCheck<EventCallback<QueryGrid<WorkOrderModel>>>(EventCallback.Factory.Create<QueryGrid<WorkOrderModel>>(this, SetGridFilters)));
            __builder.AddAttribute(3, "DefaultSort", RuntimeHelpers.TypeCheck<string>(DefaultSort));
            __builder.AddAttribute(4, "PageSize", RuntimeHelpers.TypeCheck<int>(DefaultPageSize));
            __builder.AddAttribute(5, "DefaultPageSize", RuntimeHelpers.TypeCheck<int>(DefaultPageSize));
            __builder.AddAttribute(6, "Columns", (RenderFragment)((__builder2) => {
                __builder2.OpenComponent<MenuColumn<WorkOrderModel>>(7);
                __builder2.AddAttribute(8, "Name", RuntimeHelpers.TypeCheck<string>(T["Global_ButtonEdit|Edit"]));
                __builder2.AddAttribute(9, "Size", RuntimeHelpers.TypeCheck<int>(1));
                __builder2.AddAttribute(10, "Menu", (RenderFragment<WorkOrderModel>)((i) => (__builder3) => {
                    __builder3.OpenComponent<DropdownMenu>(11);
                    __builder3.AddAttribute(12, "Icon", "cog");
                    __builder3.AddAttribute(13, "DropdownDirection", "left");
                    __builder3.AddAttribute(14, "Colour", "secondary");
                    __builder3.AddAttribute(15, "Class", "ml-2");
                    __builder3.AddAttribute(16, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.OpenComponent<DropdownItem>(17);
                        __builder4.AddAttribute(18, "Icon", "image");
                        __builder4.AddAttribute(19, "IconColour", "primary");
                        __builder4.AddAttribute(20, "OnClick", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, () => AddPhoto(i))));
                        __builder4.AddAttribute(21, "ChildContent", (RenderFragment)((__builder5) => {
                            __builder5.AddContent(22, T["AttachPhotoButton|Attach Photo"]);
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(23, "\r\n                    ");
                        __builder4.OpenComponent<DropdownItem>(24);
                        __builder4.AddAttribute(25, "Icon", "sticky-note");
                        __builder4.AddAttribute(26, "IconColour", "primary");
                        __builder4.AddAttribute(27, "OnClick", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, () => AddNote(i))));
                        __builder4.AddAttribute(28, "ChildContent", (RenderFragment)((__builder5) => {
                            __builder5.AddContent(29, T["AttachNoteButton|Attach Note"]);
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(30, "\r\n                    ");
                        __builder4.OpenComponent<DropdownItem>(31);
                        __builder4.AddAttribute(32, "Icon", "bell-plus");
                        __builder4.AddAttribute(33, "IconColour", "primary");
                        __builder4.AddAttribute(34, "OnClick", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, () => AddEvent(i))));
                        __builder4.AddAttribute(35, "ChildContent", (RenderFragment)((__builder5) => {
                            __builder5.AddContent(36, T["AddEventButton|Add Event"]);
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(37, "\r\n\r\n        ");
                __builder2.OpenComponent<PropertyColumn<WorkOrderModel, string>>(38);
                __builder2.AddAttribute(39, "Property", RuntimeHelpers.TypeCheck<Expression<Func<WorkOrderModel, string>>>(e => e.WorkOrderNo));
                __builder2.AddAttribute(40, "Size", RuntimeHelpers.TypeCheck<int>(2));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(41, "\r\n\r\n        ");
                __builder2.OpenComponent<CustomColumn<WorkOrderModel, WorkOrderStatus>>(42);
                __builder2.AddAttribute(43, "Property", RuntimeHelpers.TypeCheck<Expression<Func<WorkOrderModel, WorkOrderStatus>>>(e => e.Status));
                __builder2.AddAttribute(44, "Size", RuntimeHelpers.TypeCheck<int>(2));
                __builder2.AddAttribute(45, "Custom", (RenderFragment<WorkOrderModel>)((workOrderModel) => (__builder3) => {
                    __builder3.OpenComponent<StatusBadge>(46);
                    __builder3.AddAttribute(47, "Colour", RuntimeHelpers.TypeCheck<string>(GetHtmlColor<WorkOrderStatus>(workOrderModel.Status)));
                    __builder3.AddAttribute(48, "Title", RuntimeHelpers.TypeCheck<string>(workOrderModel.Status.ToDescription()));
                    __builder3.AddAttribute(49, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.AddContent(50, workOrderModel.Status.ToDescription());
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(51, "\r\n\r\n        ");
                __builder2.OpenComponent<CustomColumn<WorkOrderModel, string>>(52);
                __builder2.AddAttribute(53, "Property", RuntimeHelpers.TypeCheck<Expression<Func<WorkOrderModel, string>>>(e => e.Priority));
                __builder2.AddAttribute(54, "Size", RuntimeHelpers.TypeCheck<int>(3));
                __builder2.AddAttribute(55, "Custom", (RenderFragment<WorkOrderModel>)((workOrderModel) => (__builder3) => {
                    __builder3.OpenComponent<StatusBadge>(56);
                    __builder3.AddAttribute(57, "Colour", RuntimeHelpers.TypeCheck<string>(workOrderModel.PriorityColour));
                    __builder3.AddAttribute(58, "Title", RuntimeHelpers.TypeCheck<string>(workOrderModel.Priority));
                    __builder3.AddAttribute(59, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.AddContent(60, workOrderModel.Priority);
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(61, "\r\n\r\n        ");
                __builder2.OpenComponent<PropertyColumn<WorkOrderModel, string>>(62);
                __builder2.AddAttribute(63, "Property", RuntimeHelpers.TypeCheck<Expression<Func<WorkOrderModel, string>>>(e => e.Description));
                __builder2.AddAttribute(64, "Size", RuntimeHelpers.TypeCheck<int>(4));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(65, "\r\n\r\n        ");
                __builder2.OpenComponent<CustomColumn<WorkOrderModel, DateTimeOffset?>>(66);
                __builder2.AddAttribute(67, "Property", RuntimeHelpers.TypeCheck<Expression<Func<WorkOrderModel, DateTimeOffset?>>>(e => e.DateLogged));
                __builder2.AddAttribute(68, "Size", RuntimeHelpers.TypeCheck<int>(3));
                __builder2.AddAttribute(69, "Custom", (RenderFragment<WorkOrderModel>)((workOrder) => (__builder3) => {
                    if (workOrder.DateLogged.HasValue)
                    {
                        __builder3.OpenElement(70, "span");
                        __builder3.AddContent(71, workOrder.DateLogged.Value.Date.ToString("dd/MM/yyyy"));
                        __builder3.CloseElement();
                    }
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(72, "\r\n\r\n        ");
                __builder2.OpenComponent<PropertyColumn<WorkOrderModel, string>>(73);
                __builder2.AddAttribute(74, "Property", RuntimeHelpers.TypeCheck<Expression<Func<WorkOrderModel, string>>>(e => e.ContactEmail));
                __builder2.AddAttribute(75, "Size", RuntimeHelpers.TypeCheck<int>(4));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(76, "\r\n        ");
                __builder2.OpenComponent<PropertyColumn<WorkOrderModel, string>>(77);
                __builder2.AddAttribute(78, "Property", RuntimeHelpers.TypeCheck<Expression<Func<WorkOrderModel, string>>>(e => e.Location.RoomNumber));
                __builder2.AddAttribute(79, "Size", RuntimeHelpers.TypeCheck<int>(2));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(80, "\r\n        ");
                __builder2.OpenComponent<PropertyColumn<WorkOrderModel, string>>(81);
                __builder2.AddAttribute(82, "Property", RuntimeHelpers.TypeCheck<Expression<Func<WorkOrderModel, string>>>(e => e.Location.Name));
                __builder2.AddAttribute(83, "Size", RuntimeHelpers.TypeCheck<int>(4));
                __builder2.AddAttribute(84, "InitialVisible", RuntimeHelpers.TypeCheck<bool>(false));
                __builder2.AddAttribute(85, "Name", RuntimeHelpers.TypeCheck<string>(T["RoomNameFieldLabel|Room"]));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(86, "\r\n        ");
                __builder2.OpenComponent<PropertyColumn<WorkOrderModel, string>>(87);
                __builder2.AddAttribute(88, "Property", RuntimeHelpers.TypeCheck<Expression<Func<WorkOrderModel, string>>>(e => e.Building.Code));
                __builder2.AddAttribute(89, "Size", RuntimeHelpers.TypeCheck<int>(2));
                __builder2.AddAttribute(90, "InitialVisible", RuntimeHelpers.TypeCheck<bool>(false));
                __builder2.AddAttribute(91, "Name", RuntimeHelpers.TypeCheck<string>(T["BuildingCodeFieldLabel|Building Code"]));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(92, "\r\n        ");
                __builder2.OpenComponent<PropertyColumn<WorkOrderModel, string>>(93);
                __builder2.AddAttribute(94, "Property", RuntimeHelpers.TypeCheck<Expression<Func<WorkOrderModel, string>>>(e => e.Building.Name));
                __builder2.AddAttribute(95, "Size", RuntimeHelpers.TypeCheck<int>(4));
                __builder2.AddAttribute(96, "InitialVisible", RuntimeHelpers.TypeCheck<bool>(false));
                __builder2.AddAttribute(97, "Name", RuntimeHelpers.TypeCheck<string>(T["BuildingNameFieldLabel|Building Name"]));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(98, "\r\n        ");
                __builder2.OpenComponent<PropertyColumn<WorkOrderModel, string>>(99);
                __builder2.AddAttribute(100, "Property", RuntimeHelpers.TypeCheck<Expression<Func<WorkOrderModel, string>>>(e => e.AssetCode));
                __builder2.AddAttribute(101, "Size", RuntimeHelpers.TypeCheck<int>(2));
                __builder2.AddAttribute(102, "InitialVisible", RuntimeHelpers.TypeCheck<bool>(false));
                __builder2.CloseComponent();
            }));
            __builder.AddAttribute(103, "Filter", (RenderFragment<FilterContext<WorkOrderModel>>)((f) => (__builder2) => {
                __builder2.OpenElement(104, "ul");
                __builder2.AddAttribute(105, "class", "navbar-nav");
                __builder2.OpenElement(106, "div");
                __builder2.AddAttribute(107, "class", "d-flex justify-content-between align-items-center");
                __builder2.OpenElement(108, "div");
                __builder2.AddAttribute(109, "class", "form-check form-check-inline form-check-light form-group-feedback form-group-feedback-left");
                __builder2.OpenElement(110, "input");
                __builder2.AddAttribute(111, "type", "search");
                __builder2.AddAttribute(112, "class", "form-control wmin-xl-200");
                __builder2.AddAttribute(113, "placeholder", (string)T["Global_SearchFilterLabel|Type to filter..."]);
                __builder2.AddAttribute(114, "value", BindConverter.FormatValue(f["WorkOrderNoContains,DescriptionContains,LocationNumberContains,PriorityContains"].Filter, null));
                __builder2.AddAttribute(115, "oninput", EventCallback.Factory.CreateBinder(this, (string __value) => f["WorkOrderNoContains,DescriptionContains,LocationNumberContains,PriorityContains"].Filter = __value, f["WorkOrderNoContains,DescriptionContains,LocationNumberContains,PriorityContains"].Filter, null));
                __builder2.SetUpdatesAttributeName("value");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(116, "\r\n                    ");
                __builder2.AddMarkupContent(117, "<div class=\"form-control-feedback\"><i class=\"far fa-search text-muted font-size-base\"></i></div>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                if (getClientRequests != null && !getClientRequests.AllTasks)
                {
                    __builder2.OpenElement(118, "div");
                    __builder2.AddAttribute(119, "class", "d-none d-md-flex justify-content-between align-items-center d-md-none");
                    foreach (var filter in statusFilters)
                    {
                        __builder2.OpenElement(120, "div");
                        __builder2.AddAttribute(121, "class", "nav-item m-1");
                        __builder2.OpenElement(122, "div");
                        __builder2.AddAttribute(123, "class", "form-check form-check-inline form-check-light");
                        __builder2.OpenComponent<FilterButton>(124);
                        __builder2.AddAttribute(125, "Colour", RuntimeHelpers.TypeCheck<string>(GetHtmlColor<WorkOrderStatus>(filter)));
                        __builder2.AddAttribute(126, "CustomClass", RuntimeHelpers.TypeCheck<string>(f["StatusIn"].HasToggleFilter(filter.ToString()) ? "active" : ""));
                        __builder2.AddAttribute(127, "OnClick", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, () => f["StatusIn"].ToggleFilter(filter.ToString(), true))));
                        __builder2.AddAttribute(128, "ChildContent", (RenderFragment)((__builder3) => {
                            __builder3.AddContent(129, T["WorkOrderStatus" + filter.ToDescription() + "|" + filter.ToDescription()]);
                        }));
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                    }
                    __builder2.CloseElement();
                }
            }));
            __builder.AddAttribute(130, "Header", (RenderFragment<HeaderContext<WorkOrderModel>>)((h) => (__builder2) => {
                __builder2.OpenElement(131, "tr");
                __builder2.AddMarkupContent(132, "<th class=\"cw-2 text-center\"></th>\r\n        ");
                __builder2.OpenElement(133, "th");
                __builder2.AddAttribute(134, "class", "cw-6 text-center " + h["Status"].Class);
                __builder2.AddAttribute(135, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, h["Status"].OnClick));
                __builder2.AddContent(136, T["StatusField|Status"]);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(137, "\r\n        ");
                __builder2.OpenElement(138, "th");
                __builder2.AddAttribute(139, "class", "cw-6 text-center " + h["Priority"].Class);
                __builder2.AddAttribute(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, h["Priority"].OnClick));
                __builder2.AddContent(141, T["PriorityField|Priority"]);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(142, "\r\n        ");
                __builder2.OpenElement(143, "th");
                __builder2.AddAttribute(144, "class", "cw-6 " + h["WorkOrderNo"].Class);
                __builder2.AddAttribute(145, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, h["WorkOrderNo"].OnClick));
                __builder2.AddContent(146, T["TaskIdField|Task ID"]);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(147, "\r\n        ");
                __builder2.OpenElement(148, "th");
                __builder2.AddAttribute(149, "class", "cw-12 " + h["Description"].Class);
                __builder2.AddAttribute(150, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, h["Description"].OnClick));
                __builder2.AddContent(151, T["TaskDescriptionField|Task Description"]);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(152, "\r\n        ");
                __builder2.OpenElement(153, "th");
                __builder2.AddAttribute(154, "class", "cw-8 " + h["DateLogged"].Class);
                __builder2.AddAttribute(155, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, h["DateLogged"].OnClick));
                __builder2.AddContent(156, T["DateLoggedField|Date Logged"]);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(157, "\r\n        ");
                __builder2.OpenElement(158, "th");
                __builder2.AddAttribute(159, "class", "cw-8 " + h["ContactEmail"].Class);
                __builder2.AddAttribute(160, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, h["ContactEmail"].OnClick));
                __builder2.AddContent(161, T["LoggedByField|Logged By"]);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(162, "\r\n        ");
                __builder2.OpenElement(163, "th");
                __builder2.AddAttribute(164, "class", "cw-8 " + h["Location"].Class);
                __builder2.AddAttribute(165, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, h["Location"].OnClick));
                __builder2.AddContent(166, T["LocationField|Location"]);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(167, "\r\n        ");
                __builder2.OpenElement(168, "th");
                __builder2.AddAttribute(169, "class", "cw-8 " + h["LocationNumber"].Class);
                __builder2.AddAttribute(170, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, h["LocationNumber"].OnClick));
                __builder2.AddContent(171, T["RoomNumberField|Room Number"]);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(172, "\r\n        ");
                __builder2.OpenElement(173, "th");
                __builder2.AddAttribute(174, "class", "cw-6 " + h["AssetCode"].Class);
                __builder2.AddAttribute(175, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, h["AssetCode"].OnClick));
                __builder2.AddContent(176, T["AssetCodeField|Asset Code"]);
                __builder2.CloseElement();
                __builder2.CloseElement();
            }));
            __builder.AddAttribute(177, "Row", (RenderFragment<WorkOrderModel>)((context) => (__builder2) => {
                __builder2.OpenElement(178, "tr");
                __builder2.AddAttribute(179, "style", "cursor: pointer");
                __builder2.AddAttribute(180, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnShowTask(context)));
                __builder2.OpenElement(181, "td");
                __builder2.AddAttribute(182, "class", "cw-2 text-center");
                __builder2.OpenComponent<DropdownMenu>(183);
                __builder2.AddAttribute(184, "Icon", "cog");
                __builder2.AddAttribute(185, "DropdownDirection", "left");
                __builder2.AddAttribute(186, "Colour", "secondary");
                __builder2.AddAttribute(187, "Class", "ml-2");
                __builder2.AddAttribute(188, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<DropdownItem>(189);
                    __builder3.AddAttribute(190, "Icon", "image");
                    __builder3.AddAttribute(191, "IconColour", "primary");
                    __builder3.AddAttribute(192, "OnClick", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, () => AddPhoto(context))));
                    __builder3.AddAttribute(193, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.AddContent(194, T["AttachPhotoButton|Attach Photo"]);
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(195, "\r\n                    ");
                    __builder3.OpenComponent<DropdownItem>(196);
                    __builder3.AddAttribute(197, "Icon", "sticky-note");
                    __builder3.AddAttribute(198, "IconColour", "primary");
                    __builder3.AddAttribute(199, "OnClick", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, () => AddNote(context))));
                    __builder3.AddAttribute(200, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.AddContent(201, T["AttachNoteButton|Attach Note"]);
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(202, "\r\n                    ");
                    __builder3.OpenComponent<DropdownItem>(203);
                    __builder3.AddAttribute(204, "Icon", "bell-plus");
                    __builder3.AddAttribute(205, "IconColour", "primary");
                    __builder3.AddAttribute(206, "OnClick", RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, () => AddEvent(context))));
                    __builder3.AddAttribute(207, "ChildContent", (RenderFragment)((__builder4) => {
                        __builder4.AddContent(208, T["AddEventButton|Add Event"]);
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(209, "\r\n            ");
                __builder2.OpenElement(210, "td");
                __builder2.AddAttribute(211, "class", "cw-6 text-center text-truncate");
                __builder2.AddAttribute(212, "title", (object)context.Status);
                __builder2.OpenComponent<StatusBadge>(213);
                __builder2.AddAttribute(214, "Colour", RuntimeHelpers.TypeCheck<string>(GetHtmlColor<WorkOrderStatus>(context.Status)));
                __builder2.AddAttribute(215, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(216, context.Status.ToDescription());
                }));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(217, "\r\n            ");
                __builder2.OpenElement(218, "td");
                __builder2.AddAttribute(219, "class", "cw-6 text-center text-truncate");
                __builder2.AddAttribute(220, "title", context.Priority);
                __builder2.OpenComponent<StatusBadge>(221);
                __builder2.AddAttribute(222, "Colour", RuntimeHelpers.TypeCheck<string>(context.PriorityColour));
                __builder2.AddAttribute(223, "ChildContent", (RenderFragment)((__builder3) => {
                    __builder3.AddContent(224, context.Priority);
                }));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(225, "\r\n            ");
                __builder2.OpenElement(226, "td");
                __builder2.AddAttribute(227, "class", "cw-6 text-left text-truncate");
                __builder2.AddAttribute(228, "title", context.WorkOrderNo);
                __builder2.AddContent(229, context.WorkOrderNo);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(230, "\r\n            ");
                __builder2.OpenElement(231, "td");
                __builder2.AddAttribute(232, "class", "cw-12 text-left text-truncate");
                __builder2.AddAttribute(233, "title", context.Description);
                __builder2.AddContent(234, context.Description);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(235, "\r\n            ");
                __builder2.OpenElement(236, "td");
                __builder2.AddAttribute(237, "class", "cw-8 text-left text-truncate");
                __builder2.AddAttribute(238, "title", context.DateLogged?.DateTime.ToString("dd/MM/yyyy HH:mm"));
                __builder2.AddContent(239, context.DateLogged?.DateTime.ToString("dd/MM/yyyy HH:mm"));
                __builder2.CloseElement();
                __builder2.AddMarkupContent(240, "\r\n            ");
                __builder2.OpenElement(241, "td");
                __builder2.AddAttribute(242, "class", "cw-8 text-left text-truncate");
                __builder2.AddAttribute(243, "title", context.ContactEmail);
                __builder2.AddContent(244, context.ContactEmail);
                __builder2.CloseElement();
                __builder2.AddMarkupContent(245, "\r\n            ");
                __builder2.OpenElement(246, "td");
                __builder2.AddAttribute(247, "class", "cw-8 text-left text-truncate");
                __builder2.AddAttribute(248, "title", context.Location != null ? context.Location.Name : "");
                __builder2.AddContent(249, context.Location != null ? context.Location.Name : "");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(250, "\r\n            ");
                __builder2.OpenElement(251, "td");
                __builder2.AddAttribute(252, "class", "cw-8 text-left text-truncate");
                __builder2.AddAttribute(253, "title", context.Location != null ? context.Location.RoomNumber : "");
                __builder2.AddContent(254, context.Location != null ? context.Location.RoomNumber : "");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(255, "\r\n            ");
                __builder2.OpenElement(256, "td");
                __builder2.AddAttribute(257, "class", "cw-6 text-left text-truncate");
                __builder2.AddAttribute(258, "title", context.AssetCode);
                __builder2.AddContent(259, context.AssetCode);
                __builder2.CloseElement();
                __builder2.CloseElement();
            }));
            __builder.AddAttribute(260, "CardHeader", (RenderFragment<HeaderContext<WorkOrderModel>>)((context) => (__builder2) => {
            }));
            __builder.AddAttribute(261, "Card", (RenderFragment<WorkOrderModel>)((context) => (__builder2) => {
                __builder2.OpenElement(262, "div");
                __builder2.AddAttribute(263, "class", "col-sm-12 col-md-6 col-lg-6 col-xl-4");
                __builder2.OpenComponent<WorkOrderCardComponent>(264);
                __builder2.AddAttribute(265, "model", RuntimeHelpers.TypeCheck<WorkOrderModel>(context));
                __builder2.CloseComponent();
                __builder2.CloseElement();
            }));
            __builder.AddAttribute(266, "NoRows", (RenderFragment)((__builder2) => {
                __builder2.OpenElement(267, "td");
                __builder2.AddAttribute(268, "class", "d-inline-block col-12");
                __builder2.AddContent(269, T["Global_NoDataFoundMessage|No Data Found"]);
                __builder2.CloseElement();
            }));
            __builder.AddComponentReferenceCapture(270, (__value) => {
                grid = (QueryGrid<WorkOrderModel>)__value;
            });
            __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
