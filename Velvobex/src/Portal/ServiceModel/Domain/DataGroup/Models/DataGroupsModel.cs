/*
 * Extends the data group fields with TypeName for list results.
 */
namespace Velvobex.Portal.ServiceModel.Domain.DataGroup.Models;

public class DataGroupsModel : DataGroupModel
{
    public string TypeName { get; set; }
}
