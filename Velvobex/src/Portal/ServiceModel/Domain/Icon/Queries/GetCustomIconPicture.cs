/*
 * Two ways for any authenticated user to fetch an icon's picture by Id, with no role check.
 * GetCustomIconPicture returns the bare string and forces an SVG content type so a browser can
 * render it directly. GetCustomIconScalarPicture returns the same kind of string inside a
 * ScalarResponse, for clients that expect a serialized body.
 */
using Velvobex.Portal.FrameworkModel.Queries;
using Velvobex.Portal.ServiceModel.Domain.Icon.Models;
using Velvobex.Portal.ServiceModel.Messages;
using Velvobex.Portal.ServiceModel.Objects;
using ServiceStack;
using ServiceStack.Velvobex;

namespace Velvobex.Portal.ServiceModel.Domain.Icon.Queries
{
    [Authenticate]
    [AddHeader(ContentType = MimeTypes.ImageSvg)]
    [Route("/Icon/GetCustomIconPicture/{Id}", "GET")]
    public class GetCustomIconPicture: IQuery<string>, IUserBoundMessage
    {
        public string Id { get; set; }

        public UserContext Context { get; set; }
    }

    [Authenticate]
    [Route("/Icon/GetCustomIconScalarPicture/{Id}", "GET")]
    public class GetCustomIconScalarPicture : IQuery<ScalarResponse<string>>, IUserBoundMessage
    {
        public string Id { get; set; }

        public UserContext Context { get; set; }
    }
}
