/*
 * Registers the report designer as a full-size administration modal; the class body is empty, so
 * all behaviour comes from AdministrationComponent.
 */
using Velvobex.Portal.Blazor.Shared.Components;
using Velvobex.Portal.Blazor.Shared.Components.Administration;
using Velvobex.Portal.Blazor.Shared.Components.Modal;
using Velvobex.Portal.Blazor.Shared.Components.Modal.Command;

namespace Velvobex.Portal.Blazor.Modals.Administration.Report
{
    [AdministrationModal("Report Designer", "Reports & Dashboards", "pencil-ruler", ModalSize.FullSize, true, new[] { "GodMode", "KingMode", "Report Designer", }, true, true)]
    public class ReportDesignerModal : AdministrationComponent { }
}
