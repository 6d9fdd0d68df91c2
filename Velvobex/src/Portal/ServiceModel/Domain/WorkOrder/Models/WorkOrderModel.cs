/*
 * Flat read model of a work order that the work order queries return, mixing scalar fields with
 * optional nested Asset, Location, Problem and Building objects. Date, image and flag fields carry
 * a PropertyRender tag for their kind, and the nested objects and Status are tagged Ignore. Status
 * and UserId carry QueryTerm.Ensure, so their conditions are always applied with AND, even in
 * requests such as GetWorkOrders whose default term is Or.
 */
using ServiceStack.DataAnnotations;
using System;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.Asset.Models;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types.WorkOrder;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models
{
    public class WorkOrderModel : PortalModel
    {
        /// <summary>
        /// Overrides the Id declared on PortalModel. WorkOrderNo, WorkOrderKey, Key, KeyGuid,
        /// KeyInt and KeyLong are separate values, and nothing in this class keeps them in step
        /// with Id.
        /// </summary>
        public override string Id { get; set; }

        public string AbortReason { get; set; }

        public string AssetCode { get; set; }

        public string AssetDescription { get; set; }

        public string BuildingAddress { get; set; }

        public string BuildingLocation { get; set; }

        public string BuildingName { get; set; }

        /// <summary>
        /// A plain string; GetWorkOrders has a Category property of the same name.
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// CDate1 to CDate3 and CText1 to CText5 are numbered slots whose meaning this class does
        /// not fix; CText4 and CText5 are declared further down.
        /// </summary>
        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? CDate1 { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? CDate2 { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? CDate3 { get; set; }

        public string ClientName { get; set; }

        public string ClientNo { get; set; }

        public string Config { get; set; }

        public string ContactEmail { get; set; }

        public string ContactName { get; set; }

        public string ContactNumber { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? Created { get; set; }

        public string CText1 { get; set; }

        public string CText2 { get; set; }

        public string CText3 { get; set; }

        public string CustomerSignatureName { get; set; }

        /// <summary>
        /// CustSign, EngineerSign and Picture are image-tagged but hold their image as a string,
        /// whereas WorkOrderPhotoModel.Picture holds bytes.
        /// </summary>
        [PropertyRender(RenderType.Image)]
        public string CustSign { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? DateLogged { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? Delivered { get; set; }

        public string Description { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? DueDate { get; set; }

        [PropertyRender(RenderType.Image)]
        public string EngineerSign { get; set; }

        /// <summary>
        /// A float with no unit stated; it reads as 0 when a source leaves it out.
        /// </summary>
        public float EstimatedTime { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? ETA { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? ETC { get; set; }

        public string FullDetails { get; set; }

        public string HazardDetail { get; set; }

        public string Notes { get; set; }

        /// <summary>
        /// OnHold, POWR, SoQ1 to SoQ3 and SSW are non-nullable, so a missing value reads as false
        /// and cannot be told apart from a real false.
        /// </summary>
        [PropertyRender(RenderType.Bool)]
        public bool OnHold { get; set; }

        public string OperationalStatusId { get; set; }

        [PropertyRender(RenderType.Image)]
        public string Picture { get; set; }

        [PropertyRender(RenderType.Bool)]
        public bool POWR { get; set; }

        public string Priority { get; set; }

        public string PriorityColour { get; set; }

        public string RejectReason { get; set; }

        public string RiskAssessmentSurveyTemplateId { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? ScheduledDate { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? SignedOff { get; set; }

        [PropertyRender(RenderType.Bool)]
        public bool SoQ1 { get; set; }

        [PropertyRender(RenderType.Bool)]
        public bool SoQ2 { get; set; }

        [PropertyRender(RenderType.Bool)]
        public bool SoQ3 { get; set; }

        [PropertyRender(RenderType.Bool)]
        public bool SSW { get; set; }

        /// <summary>
        /// Non-nullable, so a missing status becomes the enum's default value. Ensure keeps any
        /// Status condition mandatory under an Or default, and RenderType.Ignore leaves it out of
        /// the rendered fields.
        /// </summary>
        [PropertyRender(RenderType.Ignore)]
        [QueryDataField(Term = QueryTerm.Ensure)]
        public WorkOrderStatus Status { get; set; }

        public string StatusColour { get; set; }

        public string SurveyId { get; set; }

        /// <summary>
        /// Nullable, unlike Status, so a work order may have no type at all.
        /// </summary>
        public WorkOrderType? Type { get; set; }

        public string WorkOrderKey { get; set; }

        public string WorkOrderNo { get; set; }

        public string Key { get; set; }

        /// <summary>
        /// Processed is free text, and ProcessedDate is a DateTime? with no offset, unlike the
        /// DateTimeOffset? dates elsewhere in this class.
        /// </summary>
        public string Processed { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTime? ProcessedDate { get; set; }

        public string CustomerId { get; set; }

        public string KeyGuid { get; set; }

        public int KeyInt { get; set; }

        public long KeyLong { get; set; }

        public string SubcontractorId { get; set; }

        public string CText4 { get; set; }

        public string CText5 { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? AttendanceTarget { get; set; }

        public string AssetBarcode { get; set; }

        public string RejectionId { get; set; }

        public string ResolutionCodeId { get; set; }

        public string PinningData { get; set; }

        /// <summary>
        /// Each nested object (Asset, Location, Problem, Building) sits beside its string id.
        /// Nothing here fills one from the other, so whoever builds the model must set both.
        /// </summary>
        public string AssetId { get; set; }

        [PropertyRender(RenderType.Ignore)]
        public AssetModel Asset { get; set; }

        public string LocationId { get; set; }

        [PropertyRender(RenderType.Ignore)]
        public LocationModel Location { get; set; }

        public string ProblemId { get; set; }

        [PropertyRender(RenderType.Ignore)]
        public WorkOrderProblemModel Problem { get; set; }

        public string BuildingId { get; set; }

        [PropertyRender(RenderType.Ignore)]
        public BuildingModel Building { get; set; }

        /// <summary>
        /// With Ensure, a filter on UserId cannot be widened by OR conditions on other fields.
        /// </summary>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public string UserId { get; set; }

    }
}
