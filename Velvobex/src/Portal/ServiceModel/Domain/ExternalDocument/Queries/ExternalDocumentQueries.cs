/*
 * Request DTOs for the authenticated ExternalDocument GET routes. They download a document by id
 * as an IHttpResult, fetch one model, fetch its data as an untyped object, or list models through
 * QueryData.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.ExternalDocument.Models;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Web;

namespace Velvobex.Portal.ServiceModel.Domain.ExternalDocument.Queries;

[ServiceStack.Velvobex.Authenticate]
[Route("/ExternalDocument/Download/{id}", "GET")]
public class DownloadExternalDocument : IReturn<IHttpResult>
{
	/// <summary>
	/// Bound from the {id} segment of the download route.
	/// </summary>
	public string Id { get; set; }
}

[ServiceStack.Velvobex.Authenticate]
[Route("/ExternalDocument/{id}", "GET")]
public class GetExternalDocument : IQuery<QuerySingleton<ExternalDocumentModel>>
{
	public string Id { get; set; }
}

[ServiceStack.Velvobex.Authenticate]
[Route("/ExternalDocument/Data/{Id}", "GET")]
public class GetExternalDocumentData : IQuery<object>
{
	public string Id { get; set; }
}

[ServiceStack.Velvobex.Authenticate]
[Route("/ExternalDocument", "GET")]
public class GetExternalDocuments : QueryData<ExternalDocumentModel>, IQuery<QueryList<ExternalDocumentModel>>
{
}
