/*
 * Describes a survey header as a data record, with a subclass that adds building, area and
 * template details, and a configuration object held on each header. The header carries template
 * and customer ids marked with the Ensure query term, nullable timestamps and counters, and
 * approval fields. SurveyHeadersModel inherits all of it and adds names drawn through CustomSelect
 * paths such as Building.Name.
 */
using System;
using System.Collections.Generic;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models;

public class SurveyHeaderModel : PortalModel
{
    [QueryDataField(Term = QueryTerm.Ensure)]
    public Guid SurveyTemplateId { get; set; }
    public Guid? ParentTableId { get; set; }
    public String Name { get; set; }
    public String TemplateName { get; set; }
    public Boolean? IsInternal { get; set; }
    public DateTimeOffset? Created { get; set; }
    public DateTimeOffset? Completed { get; set; }
    public DateTimeOffset? Updated { get; set; }
    public DateTimeOffset? Scheduled { get; set; }
    public DateTimeOffset? Started { get; set; }
    public Decimal? ScoringValue { get; set; }
    public Decimal? ScoringMaxValue { get; set; }
    public Decimal? SurveyOrder { get; set; }
    public Decimal? Questions { get; set; }
    public Decimal? Answers { get; set; }
    public Decimal? CompulsoryQuestionCount { get; set; }
    public Decimal? CompulsoryAnsweredCount { get; set; }
    public String SurveyNumber { get; set; }
    public Boolean? ShowWarning { get; set; }
    public DateTimeOffset? Archived { get; set; }
    public DateTimeOffset? SentForReview { get; set; }
    public HeaderConfig Config { get; set; }
    public Guid? UserId { get; set; }
    public Guid? ModifiedById { get; set; }
    public Guid? InsertId { get; set; }
    public Int32? AnswerRecords { get; set; }
    public Guid? Export { get; set; }
    public String Status { get; set; }
    /// <summary>
    /// Unlike most counters here these are non-nullable, so an unset value reads as 0 rather than
    /// null.
    /// </summary>
    public Int64 Pictures { get; set; }
    public Int64 CorrectiveActions { get; set; }
    public String Location { get; set; }
    public List<SurveyTemplateResourceModel> Reports { get; set; }
    public String ApprovalNotes { get; set; }
    public String ApprovalStatus { get; set; }

    public DateTimeOffset? Authorised { get; set; }
    public DateTimeOffset? Rejected { get; set; }
    /// <summary>
    /// Non-nullable, so it is false unless set.
    /// </summary>
    public bool CanApprove { get; set; }

    [QueryDataField(Term = QueryTerm.Ensure)]
    public string CustomerId { get; set; }
    public string ApprovalLink { get; set; }
    public Guid? Processed { get; set; }
}

/// <summary>
/// Every header field and attribute applies here too; the extra fields carry display names, a score
/// and the template configuration.
/// </summary>
public class SurveyHeadersModel : SurveyHeaderModel
{

    public String CreatedByName { get; set; }
    public String OwnedByName { get; set; }
    public Decimal? Score { get; set; }
    [QueryDataField(Term = QueryTerm.Ensure)]
    public String BuildingId { get; set; }
    [CustomSelect("Building.Name")]
    public String BuildingName { get; set; }
    [CustomSelect("Building.Code")]
    public String BuildingCode { get; set; }
    /// <summary>
    /// Computed on each read and never stored: code B12 and name Main give "B12 | Main". A null
    /// part concatenates as empty, so a missing code gives " | Main".
    /// </summary>
    public string BuildingDisplayName => BuildingCode + " | " + BuildingName;

    [QueryDataField(Term = QueryTerm.Ensure)]
    public String AreaId { get; set; }
    [CustomSelect("Area.Name")]
    public String AreaName { get; set; }
    [CustomSelect("SurveyTemplate.TemplateConfig")]
    public TemplateConfig TemplateConfig { get; set; }

}

/// <summary>
/// Holds per-header settings: three lists of answer Guids, ExpandoObject items whose members no
/// type fixes, a string-to-string map, an auto-fill flag and key, and a list of field names, all
/// with camelCase names.
/// </summary>
public class HeaderConfig
{
    public IList<Guid> answersRequiringNotes { get; set; }
    public IList<Guid> answersRequiringPicture { get; set; }
    public IList<Guid> answersRequiringAction { get; set; }
    public IList<System.Dynamic.ExpandoObject> externalAnswers { get; set; }
    public IDictionary<string, string> locationAutofillValues { get; set; }
    public bool autoFilled { get; set; }
    public string autoFillKey { get; set; }
    public IList<string> readOnlyFields { get; set; }
}
