/*
 * Codes survey template products by short letter names, each with a full-name Description.
 */
using System.ComponentModel;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models;
public enum SurveyTemplateProduct
{
    [Description("None")]
    None,

    /// <summary>
    /// Values are implicit and run from None at 0 to A_RA at 11, so S_PM is 6; inserting a member
    /// shifts every later value.
    /// </summary>
    [Description("Insight")] I,

    [Description("ServiceMaster")] S,

    [Description("ServiceMasterAllTasks")] S_AL,

    [Description("ServiceMasterBreakdown")]
    S_BD,

    [Description("ServiceMasterGeneric")] S_GEN,

    [Description("ServiceMasterPPM")] S_PM,

    [Description("ServiceMasterRiskAssessment")]
    S_RA,

    [Description("ServiceMasterRemedial")] S_RM,

    [Description("AssetInspectorBuildingCompletion")]
    A_B,

    [Description("AssetInspectorFabricSurvey")]
    A_F,

    [Description("AssetInspectorRiskAssessment")]
    A_RA
}
