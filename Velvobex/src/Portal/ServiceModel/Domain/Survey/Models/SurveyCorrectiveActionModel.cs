/*
 * Carries one corrective action raised from a survey as a flat data record on top of PortalModel.
 * It links back to its survey header and answer through string ids, and holds text fields,
 * nullable timestamps and four scores kept as strings.
 */
using System;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models;

public class SurveyCorrectiveActionModel : PortalModel
{
    public String Description { get; set; }
    public String Impact { get; set; }
    public String Location { get; set; }
    public String Number { get; set; }
    public String Probability { get; set; }
    public String RequiredAction { get; set; }
    public String Status { get; set; }
    public String SurveyHeaderId { get; set; }
    public String SurveyAnswerId { get; set; }
    public String TemplateName { get; set; }
    /// <summary>
    /// Each of these timestamps stays null until set; there is no default date.
    /// </summary>
    public DateTimeOffset? DateReported { get; set; }
    public DateTimeOffset? DueDate { get; set; }
    public String Category { get; set; }
    public DateTimeOffset? Completed { get; set; }
    public DateTimeOffset? Archived { get; set; }
    public String ContractualScore { get; set; }
    public String EnvironmentalScore { get; set; }
    public String HealthAndSafetyScore { get; set; }
    public String ReputationalScore { get; set; }
    public String PriorityId { get; set; }
}
