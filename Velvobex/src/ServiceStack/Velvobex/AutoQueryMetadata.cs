/*
 * Request and response shapes of the AutoQuery metadata call: viewer config, the operations with
 * their routes, the metadata types, and the error status.
 */
namespace ServiceStack.Velvobex;

/// <summary>
/// With this route, JsonHttpClient GETs autoquery/metadata below its service root instead of
/// json/reply.
/// </summary>
[Route("/autoquery/metadata", "GET")]
public class AutoQueryMetadata : IReturn<AutoQueryMetadataResponse>
{
}

public class AutoQueryMetadataResponse
{
    public AutoQueryViewerConfig Config { get; set; }
    public List<AutoQueryOperation> Operations { get; set; }
    public List<MetadataType> Types { get; set; }
    public ResponseStatus ResponseStatus { get; set; }
}

public class AutoQueryViewerConfig
{
    public string ServiceBaseUrl { get; set; }
}

public class AutoQueryOperation
{
    public string Request { get; set; }
    public List<MetadataRoute> Routes { get; set; }
    public string From { get; set; }
    public string To { get; set; }
}
