/*
 * Request DTOs for the DocumentStorage GET routes. Each class carries Authenticate and
 * RequiresAnyRole attributes naming the same four roles. GetDocument returns a byte array wrapped
 * in ScalarResponse. GetDocumentById returns a single DocumentModel, and its validator requires a
 * DocumentId. GetDocuments and GetDocumentsByBuildingLevel derive from QueryData, so they return
 * lists.
 */
using FluentValidation;
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using Velvobex.Portal.ServiceModel.Types;
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.DocumentStorage.Queries;

[ServiceStack.Velvobex.Authenticate]
[Route("/DocumentStorage/GetDocument", "GET")]
[ServiceStack.Velvobex.RequiresAnyRole(new string[]
{
	"GodMode",
	"KingMode",
	"Administrator",
	"Data Administrator"
})]
public class GetDocument : UserBoundPortalQuery<ScalarResponse<byte[]>>
{
	public string DocumentId { get; set; }
}

[ServiceStack.Velvobex.Authenticate]
[Route("/DocumentStorage/GetDocumentById", "GET")]
[ServiceStack.Velvobex.RequiresAnyRole(new string[]
{
	"GodMode",
	"Administrator",
	"KingMode",
	"Data Administrator"
})]
public class GetDocumentById : UserBoundPortalQuery<QuerySingleton<DocumentModel>>, IQuery<QuerySingleton<DocumentModel>>
{
	public string DocumentId { get; set; }
}

public class GetDocumentByIdValidator : AbstractValidator<GetDocumentById>
{
	public GetDocumentByIdValidator()
	{
		// FluentValidation's NotEmpty fails on a null, empty or whitespace-only string, so a
		// request like DocumentId = " " is rejected.
		RuleFor(x => x.DocumentId).NotEmpty();
	}
}

[ServiceStack.Velvobex.Authenticate]
[Route("/DocumentStorage/GetDocuments", "GET")]
[ServiceStack.Velvobex.RequiresAnyRole(new string[]
{
	"GodMode",
	"Administrator",
	"KingMode",
	"Data Administrator"
})]
[QueryData(DefaultTerm = QueryTerm.Or)]
public class GetDocuments : QueryData<DocumentsModel>, IQuery<QueryList<DocumentsModel>>, IUserBoundMessage
{
	public UserContext Context { get; set; }

	public string SelectedDocumentType { get; set; }

	public string SelectedDocumentTypeName { get; set; }

	public string AnchorPointSet { get; set; }
}

[ServiceStack.Velvobex.Authenticate]
[Route("/DocumentStorage/GetDocumentsByBuildingLevel", "GET")]
[ServiceStack.Velvobex.RequiresAnyRole(new string[]
{
	"GodMode",
	"Administrator",
	"KingMode",
	"Data Administrator"
})]
[QueryData(DefaultTerm = QueryTerm.Or)]
public class GetDocumentsByBuildingLevel : QueryData<DocumentModel>, IQuery<QueryList<DocumentModel>>, IUserBoundMessage
{
	public string LevelId { get; set; }

	public string BuildingId { get; set; }

	public string LevelBuildingId { get; set; }

	public bool AnchoredOnly { get; set; }

	public UserContext Context { get; set; }
}
