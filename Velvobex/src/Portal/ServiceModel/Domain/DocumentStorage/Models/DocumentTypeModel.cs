using Velvobex.Portal.ServiceModel.Objects;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models
{
    /// <summary>
    /// Represents an Document Type used to handle different type of documents
    /// </summary>
    public class DocumentTypeModel : PortalModel
    {
        /// <summary>
        /// The code of the document type
        /// </summary>        
        public string Code { get; set; }


        /// <summary>
        /// The generic name for the entity
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Indica se il tipo documento contiene pin
        /// </summary>
        public bool PinningSupported { get; set; }

    }
}
