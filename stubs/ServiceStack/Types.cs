// Stand-in for the ServiceStack.Interfaces/ServiceStack.Client types the portal uses (not served).
using System.Net;
using ServiceStack.Model;

namespace ServiceStack
{
    public interface IReturn { }
    public interface IReturn<T> : IReturn { }
    public interface IReturnVoid : IReturn { }

    /// <summary>Base of the AutoQuery request DTOs: paging and sorting travel as query arguments.</summary>
    public abstract class QueryData<T>
    {
        public int? Skip { get; set; }
        public int? Take { get; set; }
        public string OrderBy { get; set; }
        public string OrderByDesc { get; set; }
        public string Include { get; set; }
        public string Fields { get; set; }
    }

    public class ResponseError
    {
        public string ErrorCode { get; set; }
        public string FieldName { get; set; }
        public string Message { get; set; }
        public Dictionary<string, string> Meta { get; set; }
    }

    public class ResponseStatus
    {
        public ResponseStatus() { }
        public ResponseStatus(string errorCode, string message) { ErrorCode = errorCode; Message = message; }
        public string ErrorCode { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public List<ResponseError> Errors { get; set; }
        public Dictionary<string, string> Meta { get; set; }
    }

    public class ErrorResponse
    {
        public ResponseStatus ResponseStatus { get; set; }
    }

    /// <summary>
    /// ResponseStatus here is only what a caller assigns, while ServiceStack's exception also reads
    /// it from the response it received.
    /// </summary>
    public class WebServiceException : Exception, IResponseStatusConvertible
    {
        public WebServiceException() { }
        public WebServiceException(string message) : base(message) { }

        public int StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public string ResponseBody { get; set; }
        public ResponseStatus ResponseStatus { get; set; }

        public string ErrorCode => ResponseStatus?.ErrorCode ?? StatusDescription;
        public string ErrorMessage => ResponseStatus?.Message;
        public override string Message => ResponseStatus?.Message ?? base.Message;

        public ResponseStatus ToResponseStatus() => ResponseStatus;
    }

    [Route("/auth", "GET,POST")]
    [Route("/auth/{provider}", "GET,POST")]
    public class Authenticate : IReturn<AuthenticateResponse>
    {
        public string provider { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool? RememberMe { get; set; }
        public string AccessToken { get; set; }
    }

    /// <summary>
    /// This carries only these fields, while ServiceStack's AuthenticateResponse also has
    /// BearerToken and RefreshToken.
    /// </summary>
    public class AuthenticateResponse
    {
        public string UserId { get; set; }
        public string SessionId { get; set; }
        public string UserName { get; set; }
        public string DisplayName { get; set; }
        public ResponseStatus ResponseStatus { get; set; }
    }

    public class MetadataType
    {
        public string Name { get; set; }
        public List<MetadataPropertyType> Properties { get; set; }
    }

    public class MetadataPropertyType
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }

    public class MetadataRoute
    {
        public string Path { get; set; }
        public string Verbs { get; set; }
    }
}

namespace ServiceStack.Model
{
    public interface IResponseStatusConvertible
    {
        ResponseStatus ToResponseStatus();
    }
}

namespace ServiceStack.Web
{
    /// <summary>
    /// This is an empty marker, while ServiceStack's IHttpResult carries a status code, headers and
    /// the response body.
    /// </summary>
    public interface IHttpResult { }
}
