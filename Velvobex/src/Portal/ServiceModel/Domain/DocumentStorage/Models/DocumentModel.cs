/*
 * Adds storage details such as path, size, checksum and metadata to the version fields, plus the
 * building and level a document belongs to. When AutoQuery filters on BuildingId or LevelId, the
 * Ensure term always applies that filter, even when the request's other filters are combined with
 * OR.
 */
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using static System.Net.Mime.MediaTypeNames;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models
{
    /// <summary>
    /// Modello che rappresenta il metadato di un documento
    /// </summary>
    public class DocumentModel : DocumentVersionModel
    {
        public string Path { get; set; }

        public string Group { get; set; }

        public long? DocumentSize { get; set; }

        public string DocumentChecksum { get; set; }

        public string DocumentIdentifier { get; set; }

        public string DocumentMetadata { get; set; }

        public string DrawingMetadata { get; set; }

        public bool IsNew { get; set; }

        [QueryDataField(Term = QueryTerm.Ensure)]
        public string BuildingId { get; set; }

        [QueryDataField(Term = QueryTerm.Ensure)]
        public string LevelId { get; set; }
    }
}
