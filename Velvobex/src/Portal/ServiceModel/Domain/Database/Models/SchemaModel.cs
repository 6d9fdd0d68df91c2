/*
 * Forms a three-level tree in which a schema holds tables, each table holds its columns, and each
 * column holds only its name.
 */
using System.Collections.Generic;

namespace Velvobex.Portal.ServiceModel.Domain.Database.Models;

public class SchemaModel
{
    public List<SchemaTableModel> Tables { get; set; }
}

public class SchemaTableModel
{
    public string TableName { get; set; }
    public List<SchemaColumnModel> Columns { get; set; }
}

public class SchemaColumnModel
{
    public string ColumnName { get; set; }
}
