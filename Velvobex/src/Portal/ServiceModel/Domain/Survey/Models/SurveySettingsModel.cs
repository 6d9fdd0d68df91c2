/*
 * Carries survey settings: flags for whether a building reference is required and whether the user
 * is a supervisor, plus lookup lists of buildings, areas and templates.
 */
using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models
{
    /// <summary>
    /// SurveySettingsModel
    /// </summary>
    public class SurveySettingsModel
    {
        public bool IsBuildingReferenceRequired { get; set; }
        public bool IsSupervisor { get; set; }
        /// <summary>
        /// Buildings use their own lookup model; areas and templates share LookUpModel.
        /// </summary>
        public List<BuildingLookUpModel> Buildings { get; set; }
        public List<LookUpModel> Areas { get; set; }
        public List<LookUpModel> Templates { get; set; }
    }
}
