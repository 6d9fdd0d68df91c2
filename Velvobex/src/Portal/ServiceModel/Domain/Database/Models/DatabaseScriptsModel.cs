/*
 * Holds two lists of script names: those to execute and those executed.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Database.Models;

public class DatabaseScriptsModel
{
    public string[] ToExecute { get; set; }
    
    public string[] Executed { get; set; }
}
