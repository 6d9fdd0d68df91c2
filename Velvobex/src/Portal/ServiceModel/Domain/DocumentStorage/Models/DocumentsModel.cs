/*
 * Adds the display names of the building, level and document type to a document, so searches can
 * match any of them.
 */
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models
{
    /// <summary>
    /// Modello che rappresenta il metadato di un documento
    /// </summary>
    public class DocumentsModel : DocumentModel
    {
        /// <summary>
        /// The Or fields are matched as alternatives to each other, while the Ensure filters
        /// inherited from DocumentModel still limit the result. For example, a single value can
        /// match either a building name or a level code.
        /// </summary>
        [QueryDataField(Term = QueryTerm.Or)]
        public string BuildingName { get; set; }

        [QueryDataField(Term = QueryTerm.Or)]
        public string LevelCode { get; set; }

        [QueryDataField(Term = QueryTerm.Or)]
        public string LevelDescription { get; set; }

        [QueryDataField(Term = QueryTerm.Or)]
        public string DocumentTypeName { get; set; }

        [QueryDataField(Term = QueryTerm.Or)]
        public string DocumentTypeModelName { get; set; }

        public bool DocumentTypeModelPinningSupported { get; set; }
    }
}
