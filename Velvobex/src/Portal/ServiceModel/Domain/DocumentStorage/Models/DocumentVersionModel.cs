/*
 * Holds the per-version fields of a document, which the other document models inherit.
 */
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models
{
    /// <summary>
    /// Modello che rappresenta il metadato di un documento
    /// </summary>
    public class DocumentVersionModel : PortalModel
    {
        public string Name { get; set; }

        public int Version { get; set; }

        public string Document { get; set; }

        /// <summary>
        /// With Ensure, filters on DocumentType and DocumentTypeModelId are always applied with
        /// AND, so a query's OR terms can't bring in documents of another type.
        /// </summary>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public DocumentType DocumentType { get; set; }

        [QueryDataField(Term = QueryTerm.Ensure)]
        public string DocumentTypeModelId { get; set; }
        
        public bool IsDrawing { get; set; }

        public DateTimeOffset? Created { get; set; }
    }
}
