/*
 * Checks the client side of the service model without a server. JsonHttpClient is built over a
 * RecordingHandler, which answers every call with a fixed status and body and keeps the last
 * request. Each test can then inspect the URL, verb and body the client produced, and how the
 * client reads the answer or the error. One test instead finds the project validator by reflection
 * in the client's assembly.
 */
using System.Collections.Specialized;
using System.Net;
using System.Text;
using FluentValidation;
using Velvobex.Portal.ServiceModel.Domain.Projects.Commands;
using Velvobex.Portal.ServiceModel.Domain.Projects.Queries;
using Velvobex.Portal.ServiceModel.Infrastructure;

namespace Velvobex.Tests;

public class ServiceModelTests
{
    /// <summary>Answers every request with a fixed status and body, and keeps what it was sent.</summary>
    private class RecordingHandler(HttpStatusCode status, string body) : HttpMessageHandler
    {
        public HttpRequestMessage Request { get; private set; }
        public string RequestBody { get; private set; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
        {
            Request = request;
            // Requests without content, such as GETs, leave RequestBody null.
            RequestBody = request.Content == null ? null : await request.Content.ReadAsStringAsync(token);
            return new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
        }
    }

    private static (JsonHttpClient, RecordingHandler) Client(HttpStatusCode status, string body)
    {
        var handler = new RecordingHandler(status, body);
        return (new JsonHttpClient("http://portal.test/", "api", handler, null), handler);
    }

    [Fact]
    public void Validators_are_found_in_the_client_assembly_and_reject_a_project_without_a_name()
    {
        // Single fails if the assembly holds no concrete validator for the request, or more than
        // one.
        var validatorType = typeof(JsonHttpClient).Assembly.GetTypes()
            .Single(t => !t.IsAbstract && typeof(IValidator<CreateUpdateProject>).IsAssignableFrom(t));
        var validator = (IValidator<CreateUpdateProject>)Activator.CreateInstance(validatorType);

        var result = validator.Validate(new CreateUpdateProject { Id = "p1", Code = "C1" });

        Assert.False(result.IsValid);
        Assert.Equal("Name", Assert.Single(result.Errors).PropertyName);
        Assert.True(validator.Validate(new CreateUpdateProject { Id = "p1", Code = "C1", Name = "North" }).IsValid);
    }

    [Fact]
    public async Task Get_fills_the_route_placeholder_and_sends_the_rest_and_extra_arguments_in_the_query()
    {
        var (client, handler) = Client(HttpStatusCode.OK, "{\"Results\":[{\"Id\":\"x\",\"Name\":\"North\"}],\"Total\":7}");

        var byId = await client.GetAsync(new GetProjectById { ProjectId = "a b" });
        // The route placeholder is filled from ProjectId, with the space escaped as %20 in the
        // path.
        Assert.Equal("http://portal.test/api/Project/GetProjectById/a%20b", handler.Request.RequestUri.AbsoluteUri);
        Assert.Equal(HttpMethod.Get, handler.Request.Method);

        var list = await client.GetAsync<Velvobex.Portal.ServiceModel.Objects.QueryList<Velvobex.Portal.ServiceModel.Domain.Projects.Models.ProjectsModel>>(new GetProjects { IsPinning = false }, new NameValueCollection { ["take"] = "10" });
        Assert.Equal("/api/Project/GetProjects", handler.Request.RequestUri.AbsolutePath);
        // Properties outside the route go into the query first and the extra arguments follow; the
        // bool is written as "False".
        Assert.Equal("?IsPinning=False&take=10", handler.Request.RequestUri.Query);
        // Total is read from the body (7) even though only one result came back.
        Assert.Equal(7, list.Total);
        Assert.Equal("North", list.Results.Single().Name);
    }

    [Fact]
    public async Task Post_sends_the_request_as_a_json_body()
    {
        var (client, handler) = Client(HttpStatusCode.OK, "{}");

        await client.PostAsync(new CreateUpdateProject { Id = "p1", Name = "North" });

        Assert.Equal(HttpMethod.Post, handler.Request.Method);
        Assert.Equal("/api/Project/CreateUpdateProject", handler.Request.RequestUri.AbsolutePath);
        Assert.Contains("\"Name\":\"North\"", handler.RequestBody);
        Assert.Equal("application/json", handler.Request.Content.Headers.ContentType.MediaType);
    }

    [Fact]
    public async Task An_error_answer_throws_a_web_service_exception_with_its_field_errors()
    {
        var (client, _) = Client(HttpStatusCode.BadRequest,
            "{\"ResponseStatus\":{\"ErrorCode\":\"NotEmpty\",\"Message\":\"'Name' must not be empty.\",\"Errors\":[{\"FieldName\":\"Name\",\"Message\":\"'Name' must not be empty.\"}]}}");

        // The request is empty, but the error comes from the fixed answer; what is checked is how
        // the client turns that 400 body into an exception.
        var error = await Assert.ThrowsAsync<ServiceStack.WebServiceException>(() => client.PostAsync(new CreateUpdateProject()));

        Assert.Equal(400, error.StatusCode);
        Assert.Equal("NotEmpty", error.ErrorCode);
        Assert.Equal("'Name' must not be empty.", error.Message);
        Assert.Equal("Name", Assert.Single(error.ToResponseStatus().Errors).FieldName);
    }

    [Fact]
    public async Task Delete_sends_the_navigation_entry_id_in_the_path_with_the_delete_verb()
    {
        var (client, handler) = Client(HttpStatusCode.OK, "{}");

        await client.DeleteAsync(new Velvobex.Portal.ServiceModel.Domain.Navigation.Commands.DeleteNavigationCommand { Id = "n1" });

        Assert.Equal(HttpMethod.Delete, handler.Request.Method);
        // Id is placed in the path, so the query stays empty.
        Assert.Equal("/api/Navigation/n1", handler.Request.RequestUri.AbsolutePath);
        Assert.Equal("", handler.Request.RequestUri.Query);
    }
}
