/*
 * Requires a Serialize method returning a string; distinct from
 * System.Runtime.Serialization.ISerializable.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Survey.Models;

public interface ISerializable
{
    string Serialize();
}
