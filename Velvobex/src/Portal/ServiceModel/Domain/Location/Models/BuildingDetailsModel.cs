/*
 * Building summary with a Guid id, name and postcode, a list of per-category counts and an integer
 * MyRequestsCount. It does not derive from PortalModel, so it declares its own Id.
 */
using System;
using System.Collections.Generic;

using Velvobex.Portal.ServiceModel.Domain.WorkOrder.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Location.Models
{
    public class BuildingDetailsModel
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Postcode { get; set; }

        public List<CategoryCountModel> Categories { get; set; }

        public int MyRequestsCount { get; set; }
    }
}
