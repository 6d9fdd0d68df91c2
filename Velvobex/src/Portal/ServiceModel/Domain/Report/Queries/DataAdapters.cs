/*
 * Defines the request for the data adapters route, which carries the caller's context. Alongside
 * it are three plain shapes: CommandJson for a command with connection, database, query text,
 * timeout and parameters; ParameterJson for one parameter; and Result for a reply with success,
 * notice, columns, rows, types and version fields.
 */
using ServiceStack;

using Velvobex.Portal.ServiceModel.Messages;
using ReportCommand = Velvobex.Portal.ServiceModel.Domain.Report.Commands;

namespace Velvobex.Portal.ServiceModel.Domain.Report.Queries
{
    [Route("/Report/DataAdapters")]
    public class DataAdapters : IUserBoundMessage
    {
        public UserContext Context { get; set; }
    }

    public class Result
    {
        public bool Success { get; set; }
        public string Notice { get; set; }
        public string[] Columns { get; set; }
        /// <summary>
        /// Rows is jagged: each inner array holds one row as strings.
        /// </summary>
        public string[][] Rows { get; set; }
        public string[] Types { get; set; }
        public string AdapterVersion { get; set; }
        public string HandlerVersion { get; set; }
        public bool CheckVersion { get; set; }
    }

    public class CommandJson
    {
        public string Command { get; set; }
        public string ConnectionString { get; set; }
        public string Database { get; set; }
        public string QueryString { get; set; }
        public string DataSource { get; set; }
        public int Timeout { get; set; }
        public ParameterJson[] Parameters { get; set; }
        public bool EscapeQueryParameters { get; set; }
    }

    public class ParameterJson
    {
        public string Name { get; set; }
        /// <summary>
        /// Value is typed as object, so its runtime type depends on the deserializer.
        /// </summary>
        public object Value { get; set; }
        public string TypeGroup { get; set; }
        public string TypeName { get; set; }
        public int Type { get; set; }
        public int Size { get; set; }
    }
}
