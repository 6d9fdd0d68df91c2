/*
 * Links a document, by DocumentId, to a level-building entry, which is held both as
 * LevelBuildingId and as a LevelBuilding object, along with a creation time.
 */
using Velvobex.Portal.ServiceModel.Objects;
using System;
using Velvobex.Portal.ServiceModel.Domain.Location.Models;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models
{
    /// <summary>
    /// Rappresenta la relazione tra un'entità e un documento
    /// </summary>    
    public class LevelBuildingDocumentModel : PortalModel
    {
        public string LevelBuildingId { get; set; }

        public LevelBuildingModel LevelBuilding { get; set; }

        public DateTimeOffset? Created { get; set; }

        public string DocumentId { get; set; }
    }
}
