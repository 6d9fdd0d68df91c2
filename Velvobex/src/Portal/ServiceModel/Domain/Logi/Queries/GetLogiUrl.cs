/*
 * POST request that asks for a report link. It only requires a signed-in caller, with no role
 * check, and carries the caller's context.
 */
using ServiceStack;
using ServiceStack.Velvobex;

using Velvobex.Portal.FrameworkModel.Messages;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Logi.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;

namespace Velvobex.Portal.ServiceModel.Domain.Logi.Queries;

[Route("/Logi/GetUrl", "POST")]
[Authenticate]
public class GetLogiUrl : IQuery<QuerySingleton<LogiUrlModel>>, IMessage, IUserBoundMessage
{
	/// <summary>
	/// Customer the report is for.
	/// </summary>
	public string CustomerId { get; set; }

	/// <summary>
	/// Host value sent with the request.
	/// </summary>
	public string Host { get; set; }

	/// <summary>
	/// Application name.
	/// </summary>
	public string Application { get; set; }

	/// <summary>
	/// Report to build a link for.
	/// </summary>
	public string Report { get; set; }

	/// <summary>
	/// Extra flag from the caller. It is false when omitted.
	/// </summary>
	public bool Debug { get; set; }

	/// <summary>
	/// Calling user's context, required by the user-bound interface.
	/// </summary>
	public UserContext Context { get; set; }
}
