/*
 * Set of feature switches, almost all plain booleans that default to false when unset, plus one
 * custom view name. A configuration that omits a flag therefore reads as that feature being off.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Customer.Models;

public class ServiceMasterConfig
{
    public bool EnableStartingMultipleWorkOrders { get; set; }
    public bool EnableSimpleTimeRecordEntry { get; set; }
    public bool PrefixAssetWithBuildingCode { get; set; }
    /// <summary>
    /// A string, so null means no custom new-work-order view is named.
    /// </summary>
    public string CustomNewWorkOrderView { get; set; }
    public bool Expenses { get; set; }
    public bool ExpensesPictureMandatory { get; set; }
    public bool StockIssue { get; set; }
    public bool StockAudit { get; set; }
    public bool Surveys { get; set; }
    public bool AssignTasks { get; set; }
    public bool UnassignTasks { get; set; }
    public bool RequestTasks { get; set; }
    public bool AbortTasks { get; set; }
    /// <summary>
    /// The only nullable flag. An absent value stays null instead of becoming false, so a reader
    /// can tell unset apart from explicitly off.
    /// </summary>
    public bool? SelfDeliver { get; set; }
    public bool AbortTasksRoleBased { get; set; }
    public bool TimeRecordEdit { get; set; }
    public bool TimeRecordMandatory { get; set; }
    public bool TimeRecordAssignment { get; set; }
    public bool TimeRecordTravelTo { get; set; }
    public bool TimeRecordArrived { get; set; }
    public bool TimeRecordContained { get; set; }
    public bool PowrAndSswMandatory { get; set; }
    public bool RemedialTasks { get; set; }
    public bool RemedialsCheck { get; set; }
    public bool AdhocTasks { get; set; }
    public bool PictureWithNotes { get; set; }
    public bool PictureAnnotation { get; set; }
    public bool SignoffQ1Mandatory { get; set; }
    public bool SignoffQ2Mandatory { get; set; }
    public bool SignoffQ3Mandatory { get; set; }
    public bool EngineerSignatureMandatory { get; set; }
    public bool CustomerSignatureMandatory { get; set; }
    public bool CustomerSignatureNameMandatory { get; set; }
    public bool NotesMandatory { get; set; }
    public bool EnableSurveyCompletion { get; set; }
    public bool DiaryPlanner { get; set; }
    public bool DeviceTracker { get; set; }
}
