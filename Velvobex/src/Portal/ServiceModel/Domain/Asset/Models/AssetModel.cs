/*
 * Defines asset data in two tiers. A light model holds code, barcode and description plus a
 * computed display label, and a full model inherits it and adds location, hierarchy, risk, cost,
 * component, warranty and generic fields. Every bool and date property carries a PropertyRender
 * attribute naming RenderType.Bool or RenderType.DateTime, and no other property has one. Numeric
 * fields other than Latitude and Longitude are non-nullable floats, so an unset value reads as 0.
 */
using System;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Models
{
    

	/// <summary>
	/// Smallest asset shape, enough to label an asset, and anything that accepts it also accepts a
	/// full AssetModel.
	/// </summary>
	public class AssetModelLight : PortalModel
	{
		public string BarCode { get; set; }
		public string Description { get; set; }
		public string Code { get; set; }
		/// <summary>
		/// Joins the non-null parts with " | " after Code and BarCode. For example, Code "A1",
		/// BarCode null and Description "Pump" give "A1 | Pump". Code "A1", BarCode "B9" and
		/// Description null give "A1 | B9 | " with a trailing separator. All three null give "",
		/// because C# concatenation treats null as empty. An empty Code is not null and still adds
		/// " | ".
		/// </summary>
		public string ScheduleName => (Code != null ? Code + " | " : null) + (BarCode != null ? BarCode + " | " : null) + Description;
	}
    /// <summary>
    /// Full asset record; it inherits Code, BarCode, Description and ScheduleName, so the label
    /// follows those fields with no extra work.
    /// </summary>
    public class AssetModel : AssetModelLight
	{
        public string AccessEquipment { get; set; }
        public string AccessibilityId { get; set; }
        public string AccessMaintained { get; set; }
        /// <summary>
        /// The render tag pairs DateTime with each date property and Bool with each flag, and the
        /// same pairing repeats below.
        /// </summary>
        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? ActionDate { get; set; }
        public string ActionTypeId { get; set; }
        public string AssetClassId { get; set; }
        [PropertyRender(RenderType.Bool)]
        public bool Assumed { get; set; }
        public string BatteryType { get; set; }
        public string BlockName { get; set; }
        public string BuildingId { get; set; }
        public string BulkFuelTankId { get; set; }
        public string BusinessCriticalityId { get; set; }
        public string Colour { get; set; }
        public string ConditionId { get; set; }
        public string ConditionNotes { get; set; }
        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? Created { get; set; }
        public string CriticalityId { get; set; }
  
        public string DataSource { get; set; }
        [PropertyRender(RenderType.Bool)]
        public bool Deleted { get; set; }
        public string DeletedBy { get; set; }
        public string DutyRating { get; set; }
        public string EnergyEfficiencyRating { get; set; }
        /// <summary>
        /// Risk scores are non-nullable floats, so an unscored asset reads 0 and cannot be told
        /// apart from a real score of zero.
        /// </summary>
        public float EnvironmentalRisk { get; set; }
        public string EnvironmentId { get; set; }
        public string ExistingBarcode { get; set; }
        public string FSA { get; set; }
        public string FuelTypeId { get; set; }
        public string GasType { get; set; }
        public string GroupName { get; set; }
        [PropertyRender(RenderType.Bool)]
        public bool HealthandSafety { get; set; }
        public float HealthAndSafetyRisk { get; set; }
        [PropertyRender(RenderType.Bool)]
        public bool HeatingOrCooling { get; set; }
        public float Height { get; set; }
        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? InstallationDate { get; set; }
        [PropertyRender(RenderType.Bool)]
        public bool IsGroupAsset { get; set; }
        [PropertyRender(RenderType.Bool)]
        public bool IsLandLord { get; set; }
        [PropertyRender(RenderType.Bool)]
        public bool IsTemplateAsset { get; set; }
        public float Landings { get; set; }
        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? LastServiceDate { get; set; }
        /// <summary>
        /// Unlike the other numeric fields, coordinates are nullable, so a missing position stays
        /// null instead of reading as 0,0.
        /// </summary>
        public Single? Latitude { get; set; }
        public float Length { get; set; }
        public string LevelId { get; set; }
        public float LifeCycleYears { get; set; }
        public string LiftType { get; set; }
        public string LocationFreeText { get; set; }
        public string LocationId { get; set; }
        public string LocationType { get; set; }
        public Single? Longitude { get; set; }
        [PropertyRender(RenderType.Bool)]
        public bool MaintenanceRecordsReviewed { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public float NoSinglePoleWays { get; set; }
        public string Notes { get; set; }
        public string OperatingHoursId { get; set; }
        public float OperationalRisk { get; set; }
        public string OperationStatusId { get; set; }
        /// <summary>
        /// The parent is held both as an id and as a barcode, and the model does not derive one
        /// from the other.
        /// </summary>
        public string ParentAssetId { get; set; }
        public string ParentBarCode { get; set; }
        public string ParentTemplateAssetId { get; set; }
        /// <summary>
        /// Text and id forms sit side by side here, as with UoM and UoMId, and either can be set
        /// without the other.
        /// </summary>
        public string PermitsRequired { get; set; }
        public string PermitsRequiredId { get; set; }
        public string PhaseNumber { get; set; }
        public string ProjectId { get; set; }
        public float Quantity { get; set; }
        public string RefrigerantTypeId { get; set; }
        public string ReliabilityId { get; set; }
        public float ReplacementCost { get; set; }
        public string RoomNumber { get; set; }
        public string SerialNumber { get; set; }
        public float ServiceCost { get; set; }
        /// <summary>
        /// Status is a plain string, and nothing in this model checks it against the AssetStatus
        /// names handled by AssetStatusExtensions.
        /// </summary>
        public string Status { get; set; }

        public string SubSystemId { get; set; }
        public string SubSystemTypeId { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? SurveyDate { get; set; }
        public string SystemId { get; set; }
        [PropertyRender(RenderType.Bool)]
        public bool SystemResilient { get; set; }
        public float TotalNoSinglePoleWays { get; set; }

        public string UnitRatingCapacity { get; set; }
        public string UoM { get; set; }
        public string UoMId { get; set; }
        [PropertyRender(RenderType.Bool)]
        public bool Validated { get; set; }
        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? WarrantyDate { get; set; }
        public float WeightVolume { get; set; }
        public float Width { get; set; }
        public float WorkLoad { get; set; }
        public float WorkPressure { get; set; }
        public float Zones { get; set; }
        public float AirFlowRating { get; set; }
        public float AssetClassQuantity { get; set; }
        public string AssetSizeId { get; set; }
        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? BatteryDate { get; set; }
        public string BatteryDetails { get; set; }
        public float BatteryQuantity { get; set; }
        public string BeltsDetails { get; set; }
        public float BeltsQuantity { get; set; }
        public string CapacitorDetails { get; set; }
        public float CapacitorQuantity { get; set; }
        public float CompressorQuantity { get; set; }
        public float FanQuantity { get; set; }
        public string FilterDetails { get; set; }
        public float FilterQuantity { get; set; }
        public float GasFlowRating { get; set; }
        public string InspectionTypeId { get; set; }
        public string InstallationSystemLocalName { get; set; }
        public string InstallationSystemTypeId { get; set; }
        public float IOQuantity { get; set; }
        public float KVARating { get; set; }
        public float KWRatingCooling { get; set; }
        public float KWRatingElectrical { get; set; }
        public float KWRatingHeating { get; set; }
        public string LifeCycleStartTypeId { get; set; }
        public string LocationHoursAccessId { get; set; }
        public float PressureRating { get; set; }
        public float PressureVolume { get; set; }
        public float WaterFlowRating { get; set; }
        public string ReplacementUpliftId { get; set; }
        public string WarrantyTypeId { get; set; }
        public string PhaseTypeId { get; set; }
        /// <summary>
        /// Five slots each hold lookup ids, numbers and text, and the numeric slots default to 0
        /// like the other floats.
        /// </summary>
        public string CLookup1Id { get; set; }
        public string CLookup2Id { get; set; }
        public string CLookup3Id { get; set; }
        public string CLookup4Id { get; set; }
        public string CLookup5Id { get; set; }
        public float CNumber1 { get; set; }
        public float CNumber2 { get; set; }
        public float CNumber3 { get; set; }
        public float CNumber4 { get; set; }
        public float CNumber5 { get; set; }
        public string CText1 { get; set; }
        public string CText2 { get; set; }
        public string CText3 { get; set; }
        public string CText4 { get; set; }
        public string CText5 { get; set; }

        public string LocationName { get; set; }

        [PropertyRender(RenderType.Bool)]
        public bool? IsCritical { get; set; }

        public string CautionaryNotes { get; set; }
        public string WarrantyContractReference { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTime? WarrantyStartDate { get; set; }

        [PropertyRender(RenderType.DateTime)]
        public DateTimeOffset? DecommissionDate { get; set; }

        /// <summary>
        /// Optional; null when no user is set.
        /// </summary>
        public Guid? UserId { get; set; }
	}
}
