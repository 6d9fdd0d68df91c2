/*
 * Links a sub-system type to a project and a building, together with a survey template id, on the
 * shared portal model.
 */
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Asset.Models
{
    public class ProjectSubSystemTypeModel : PortalModel
    {
        public string SurveyTemplateId { get; set; }
        public string BuildingId { get; set; }
        public string ProjectId { get; set; }
        public string SubSystemTypeId { get; set; }
    }
}
