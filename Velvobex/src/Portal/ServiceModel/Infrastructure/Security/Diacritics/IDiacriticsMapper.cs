/*
 * Maps characters to replacement strings and strips or detects diacritics in text.
 */
namespace Velvobex.Portal.ServiceModel.Infrastructure.Security.Diacritics;

public interface IDiacriticsMapper : IEnumerable<KeyValuePair<char, string>>
{
    string RemoveDiacritics(string source);

    bool HasDiacritics(string source);
}
