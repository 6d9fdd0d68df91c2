/*
 * GET request that returns one HomeItemModel by its Guid, open only to authenticated users holding
 * one of the listed roles.
 */
using Microsoft.AspNetCore.Authorization;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Survey.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Velvobex;
using System;

namespace Velvobex.Portal.ServiceModel.Domain.Survey.Queries
{
    [Authorize]
    [Route("/HomeItem/{Id}", "GET")]
    [RequiresAnyRole("GodMode", "KingMode", "Administrator", "Portal Designer")]
    public class GetHomeItem : QuerySingleton<HomeItemModel>, IQuery<QuerySingleton<HomeItemModel>>
    {
        /// <summary>
        /// Bound from the {Id} path segment; a segment that is not a valid Guid cannot bind.
        /// </summary>
        public Guid Id { get; set; }
        public UserContext Context { get; set; }
    }
}
