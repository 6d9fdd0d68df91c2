/*
 * Reports whether the database is empty, whether it needs an upgrade, and a GodPassword.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Database.Models;

public class DatabaseStateModel
{
    public bool IsEmpty { get; set; }
    public bool DatabaseRequiresUpgrade { get; set; }
    public string GodPassword { get; set; }    
}
