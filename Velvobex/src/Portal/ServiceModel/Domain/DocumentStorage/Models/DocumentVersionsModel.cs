using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models
{
    /// <summary>
    /// Modello che rappresenta il metadato di un documento
    /// </summary>
    public class DocumentVersionsModel : DocumentVersionModel
    {
        /// <summary>
        /// Here the type name is Ensure, not Or as in DocumentsModel, so it narrows results.
        /// </summary>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public string DocumentTypeModelName { get; set; }

        public bool DocumentTypeModelPinningSupported { get; set; }
    }
}
