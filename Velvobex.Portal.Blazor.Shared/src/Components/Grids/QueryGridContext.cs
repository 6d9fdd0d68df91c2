/*
 * Declares an empty generic grid context class with no members.
 */
#nullable enable

using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Velvobex.Portal.FrameworkModel.Queries;

namespace Velvobex.Portal.Blazor.Shared.Components.Grids;

public class QueryGridContext<TModel>
{
}
