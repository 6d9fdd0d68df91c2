/*
 * Renders AssetScannerComponent and passes each page parameter straight through to it, so the
 * defaults below apply whenever a caller leaves a parameter unset. The field-list parameters are
 * comma-separated names handed on unchanged.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.Blazor.Components.AssetScanner;
using Velvobex.Portal.Blazor.Shared.Infrastructure;

namespace Velvobex.Portal.Blazor.Pages.AssetScanner
{
    [Authorize]
    public class AssetScannerPage : VelvobexPageBase
    {
        /// <summary>
        /// Passed to the component under the name Barcode, not AssetBarcode.
        /// </summary>
        [Parameter]
        public string AssetBarcode { get; set; }

        [Parameter]
        public int NoOfWorkOrders { get; set; } = 10;

        /// <summary>
        /// Passed through exactly as written, leading minus included.
        /// </summary>
        [Parameter]
        public string WorkOrderSort { get; set; } = "-DateLogged";

        [Parameter]
        public string ShowAssetFields { get; set; } = "BarCode,Description,LifeCycleYears";

        [Parameter]
        public string ShowLocationFields { get; set; } = "RoomNumber,Description,Key";

        [Parameter]
        public string ShowBuildingFields { get; set; } = "Name,Code,Postcode";

        [Parameter]
        public string ShowWorkOrderFields { get; set; } = "WorkOrderNo,Floor,Status";

        [Parameter]
        public bool PreventWorkOrderCreation { get; set; }

        /// <summary>
        /// Work orders use the contract TEST unless the caller supplies another.
        /// </summary>
        [Parameter]
        public string WorkOrderContract { get; set; } = "TEST";

        [Parameter]
        public string WorkOrderCreationHideFields { get; set; } = "ShortDescription,DeskNumber,DeskPhoneNumber";

        /// <summary>
        /// These string names must match AssetScannerComponent's parameter names, because Blazor
        /// throws when a component receives a parameter it does not declare.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<AssetScannerComponent>(0);
            __builder.AddAttribute(1, "NoOfWorkOrders", NoOfWorkOrders);
            __builder.AddAttribute(2, "WorkOrderSort", WorkOrderSort);
            __builder.AddAttribute(3, "Barcode", AssetBarcode);
            __builder.AddAttribute(4, "ShowAssetFields", ShowAssetFields);
            __builder.AddAttribute(5, "ShowBuildingFields", ShowBuildingFields);
            __builder.AddAttribute(6, "ShowLocationFields", ShowLocationFields);
            __builder.AddAttribute(7, "ShowWorkOrderFields", ShowWorkOrderFields);
            __builder.AddAttribute(8, "PreventWorkOrderCreation", PreventWorkOrderCreation);
            __builder.AddAttribute(9, "WorkOrderContract", WorkOrderContract);
            __builder.AddAttribute(10, "WorkOrderCreationHideFields", WorkOrderCreationHideFields);
            __builder.CloseComponent();
        }
    }
}
