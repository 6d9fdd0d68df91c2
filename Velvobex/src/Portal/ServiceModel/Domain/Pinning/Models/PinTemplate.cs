/*
 * Pin template data on top of PortalModel: code, name, icon, pin type and survey template id.
 * PinTemplatesModel adds the survey template name.
 */
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Objects;
using QueryData = ServiceStack.QueryDataFieldAttribute;
using QueryTerms = ServiceStack.QueryTerm;

namespace Velvobex.Portal.ServiceModel.Domain.Pinning.Models;

public class PinTemplateModel: PortalModel
{
    public string Code { get; set; }
    public string Name { get; set; }    
    public IconModel Icon { get; set; }
    /// <summary>
    /// Ensure keeps this Type condition as a required filter even when other fields are combined
    /// with Or.
    /// </summary>
    [QueryDataField(Term = QueryTerms.Ensure)]
    public PinType Type { get; set; }
    public bool IsNew { get; set; }
    public string SurveyTemplateId { get; set; }
}

public class PinTemplatesModel : PinTemplateModel
{
    /// <summary>
    /// An Or term, so a SurveyTemplateName filter is joined to other conditions with OR.
    /// </summary>
    [QueryDataField(Term = QueryTerms.Or)]
    public string SurveyTemplateName { get; set; }
}
