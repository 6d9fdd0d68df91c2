/*
 * Read model for one customer setting: its id, key, value and an attached LookUpModel.
 */
using Velvobex.Portal.ServiceModel.Domain.LookUps.Models;

namespace Velvobex.Portal.ServiceModel.Domain.Customer.Models;

public class CustomerSettingModel
{
    public string SettingId { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
    public LookUpModel LookUp { get; set; }
}
