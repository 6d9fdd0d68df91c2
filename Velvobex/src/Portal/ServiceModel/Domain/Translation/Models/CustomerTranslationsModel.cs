/*
 * Adds derived Page and DisplayKey fields, and AutoQuery filter terms, to customer translation
 * rows.
 */
using ServiceStack;

namespace Velvobex.Portal.ServiceModel.Domain.Translation.Models;

public class CustomerTranslationsModel : CustomerTranslationModel
{
    /// <summary>
    /// Takes the text before the first underscore, so "Home_Title" gives "Home". Ensure makes this
    /// filter always apply. A Key with no underscore makes this throw.
    /// </summary>
    [QueryDataField(Term = QueryTerm.Ensure)] public string Page => Key![..Key.IndexOf('_')];
    [QueryDataField(Term = QueryTerm.Or)] public string DisplayValue { get; set; }
    /// <summary>
    /// Takes the text after the first underscore, so "Home_Title" gives "Title". A Key with no
    /// underscore returns the whole Key.
    /// </summary>
    [QueryDataField(Term = QueryTerm.Or)] public string DisplayKey => Key![(Key.IndexOf('_') + 1)..];
}
