/*
 * Plain translation records with Guid ids and an override flag, plus a pairing of a key id with
 * its default value.
 */
namespace Velvobex.Portal.ServiceModel.Domain.Translation.Models;

public class TranslationModel
{
    public Guid Id { get; set; }

    public Guid? TranslationGroupId { get; set; }

    public string Key { get; set; }

    public string Value { get; set; }

    public bool IsOverridden { get; set; }
}

public class TranslationKeyModel
{
    public string Id { get; set; }
    public string DefaultValue { get; set; }
}
