using Velvobex.Portal.ServiceModel.Domain.Location.Models;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models
{
    /// <summary>
    /// Modello che rappresenta il metadato di un disegno.
    /// </summary>
    public class DrawingModel : DocumentModel
    {
        /// <summary>
        /// When supplied, the project filter always applies, like the inherited building and level
        /// filters.
        /// </summary>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public string ProjectId { get; set; }

        public string BuildingName { get; set; }

        public string LevelCode { get; set; }

        public string LevelDescription { get; set; }

        /// <summary>
        /// Computed, not stored. For example, LevelCode "L1" and LevelDescription "Ground" give "L1
        /// | Ground"; if both are null the result is " | ".
        /// </summary>
        public string LevelDisplayName { get { return $"{LevelCode} | {LevelDescription}"; } }

        public string ProjectName { get; set; }

        /// <summary>
        /// Numero di ordini di lavoro associati al disegno per utente loggato
        /// </summary>
        public int WorkOrderCount { get; set; }

        /// <summary>
        /// Numero di pin associati al disegno per utente loggato
        /// </summary>
        public int PinCount { get; set; }
    }
}
