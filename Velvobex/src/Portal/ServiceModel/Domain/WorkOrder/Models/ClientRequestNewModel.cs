/*
 * Holds a new client request's Guid id, description, additional information and version number.
 * Its single constructor requires all four values, so the type has no parameterless constructor,
 * although each property can still be set afterwards.
 */
using System;

namespace Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models
{
    public class ClientRequestNewModel
    {
        public Guid Id { get; set; }
        public string Description { get; set; }
        public string AdditionalInformation { get; set; }
        public int Version { get; set; }

        public ClientRequestNewModel(Guid id, string description, string additionalInformation, int version)
        {
            Id = id;
            Description = description;
            AdditionalInformation = additionalInformation;
            Version = version;
        }
    }
}
