/*
 * Holds one customer's feature switches and nested settings as plain mutable objects, with one
 * lookup method. FeatureConfig collects the flags, the nested survey, ServiceMaster and Timex
 * settings, and the sync interval. ProductSurveyConfig picks one of its three SurveyConfig objects
 * from the first letter of a product name.
 */
using System;
using System.Linq;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Models
{
    public class FeatureConfig
    {
        public string PictureSize { get; set; }
        public bool InsightEnabled { get; set; }
        public bool WorkorderEnabled { get; set; }
        public bool AssetEnabled { get; set; }
        public bool AssetMaintenanceEnabled { get; set; }
        public bool AssetAuthorisation { get; set; }
        public string[] AssetGroupedAssetOptionalFields { get; set; }
        public string AssetDefaultGroupedAssetValidationFlags { get; set; }
        public bool IvrEnabled { get; set; }
        public bool TimexEnabled { get; set; }
        public bool BookingsEnabled { get; set; }
        public bool AssetFabricSurveyEnabled { get; set; }
        public bool AssetLocationEditEnabled { get; set; }
        public bool AssetBuildingSurveyEnabled { get; set; }
        public bool AssetQaEnabled { get; set; }
        public string HiddenFields { get; set; }
        public string DisplayedFields { get; set; }
        public bool DataImportEnabled { get; set; }
        /// <summary>
        /// These three nested objects are created with the parent, so they can be read without a
        /// null check unless null is assigned later.
        /// </summary>
        public ProductSurveyConfig Survey { get; set; } = new ProductSurveyConfig();
        public ServiceMasterConfig ServiceMaster { get; set; } = new ServiceMasterConfig();
        public TimexConfig Timex { get; set; } = new TimexConfig();
        public bool EnableKeepLoggedIn { get; set; }
        public bool Enable2FA { get; set; }
        public int WarnIfNotSyncedAfterDays { get; set; }
        /// <summary>
        /// Unlike the nested settings above, this has no initialiser, so it is null until something
        /// sets it.
        /// </summary>
        public SyncIntervalConfig SyncInterval { get; set; }
    }

    public class SyncIntervalConfig
    {
        /// <summary>
        /// Nullable, so an unset value stays distinct from zero.
        /// </summary>
        public int? I { get; set; }
        public int? A { get; set; }
        public int? S { get; set; }
        public int? X { get; set; }
    }

    public class ProductSurveyConfig
    {
        /// <summary>
        /// Only the first character matters, so "survey" and "Sample" both return S. A null or
        /// empty name, or a name starting with any letter other than I, S or A, returns null.
        /// </summary>
        public SurveyConfig GetConfigForProduct(string productName)
        {
            if (string.IsNullOrEmpty(productName))
                return null;

            // Upper-casing with the invariant culture lets a lower-case first letter such as "i"
            // match case "I".
            switch (productName.First().ToString().ToUpperInvariant())
            {
                case "I": return I;
                case "S": return S;
                case "A": return A;
            }

            return null;
        }

        /// <summary>
        /// Each starts as a default SurveyConfig, so a matching letter returns a non-null object
        /// unless the property is reassigned.
        /// </summary>
        public SurveyConfig I { get; set; } = new SurveyConfig();
        public SurveyConfig S { get; set; } = new SurveyConfig();
        public SurveyConfig A { get; set; } = new SurveyConfig();
    }

    public class SurveyConfig
    {
        public bool EnableSurveyApprovals { get; set; }
        public bool ShowSurveyDetails { get; set; }
        public bool EnableAnswerDetails { get; set; }
        public bool ArchiveOnCompletion { get; set; }
        public bool EnableCorrectiveActions { get; set; }
        public bool DesignerEnabled { get; set; }
        public bool WebSurveyEnabled { get; set; }
        public bool RestrictSurveyCreation { get; set; }
        public bool BuildingReferenceRequired { get; set; }
        public bool ExportToExcel { get; set; }

    }
}
