/*
 * Read models for projects, each level adding fields to the one below it. The Ensure markers keep
 * certain filters applied whatever join term a query uses.
 */
using System;
using Velvobex.Portal.ServiceModel.Attributes;
using Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Projects.Models
{
    /// <summary>
    /// Smallest projection: the PortalModel base plus a name.
    /// </summary>
    public class ProjectModelLight : PortalModel
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// Full project view built on ProjectModelLight.
    /// </summary>
    public class ProjectModel : ProjectModelLight
    {
        public string Code { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// QueryTerm.Ensure ANDs this filter into a query even when the other fields are ORed.
        /// StartDate and EndDate use the same term.
        /// </summary>
        [QueryDataField(Term = QueryTerm.Ensure)]
        public bool IsPinning { get; set; }
        public string DataGroupId { get; set; }
        public DataGroupModel DataGroup { get; set; }
        /// <summary>
        /// Typed as Product, whereas commands send an int.
        /// </summary>
        public Product Products { get; set; }

        public bool IsNew { get; set; }

        [QueryDataField(Term = QueryTerm.Ensure)]
        public DateTimeOffset? StartDate { get; set; }

        [QueryDataField(Term = QueryTerm.Ensure)]
        public DateTimeOffset? EndDate { get; set; }      
    }

    /// <summary>
    /// List-row variant that adds a flattened data group name and an integer product value.
    /// </summary>
    public class ProjectsModel : ProjectModel
    {
        public string DataGroupName { get; set; }
        /// <summary>
        /// Integer form of Products.
        /// </summary>
        public int ProductInt { get; set; }
    }
}
