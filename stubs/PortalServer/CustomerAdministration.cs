// Part of the stand-in for the portal's API server: the customer's administration entries that no
// convention answers — the admin view of the customer record, the branding's theme stylesheet and
// logo, the customer's own translations (also in the texts the app starts with), and the Customer
// Features tools (reset content and navigation, schedule a test job).
using System.Text;
using ServiceStack.Text;
using Velvobex.Portal.ServiceModel.Domain.Content.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Models;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Database.Commands;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Models;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Translation.Commands;
using Velvobex.Portal.ServiceModel.Domain.Translation.Models;

namespace Velvobex.PortalServer;

public class CustomerAdministration : IHandler
{
    private const string Placeholder =
        "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"120\" height=\"40\" viewBox=\"0 0 120 40\"><rect width=\"120\" height=\"40\" rx=\"4\" fill=\"#e0e0e0\"/></svg>";

    private readonly Store _store;

    /// <summary>The content and navigation as seeded: what a reset brings back.</summary>
    private readonly string _seededContent, _seededNavigation;

    public CustomerAdministration(Store store)
    {
        _store = store;
        _seededContent = JsonSerializer.SerializeToString(store.All(typeof(ContentModel)).Cast<ContentModel>().ToList());
        _seededNavigation = JsonSerializer.SerializeToString(store.All(typeof(NavigationModel)).Cast<NavigationModel>().ToList());
    }

    public bool TryAnswer(object request, SeedUser user, out object answer)
    {
        answer = null;
        switch (request)
        {
            case GetCustomerAdminSettings:
                answer = Store.As(Customer(user) ?? throw new ApiError(404, "NotFound", "The store holds no customer."), typeof(CustomerAdminModel));
                return true;
            case GetTheme:
                var branding = Branding(user);
                answer = "/* The customer's theme, built from its branding colours. */\n" +
                    $":root {{ --brand-foreground: {Colour(branding.ForegroundColor)}; --brand-background: {Colour(branding.BackgroundColor)}; }}\n" +
                    "body { background-color: var(--brand-background); }\n" +
                    ".navbar { border-bottom: 3px solid var(--brand-foreground); }\n" +
                    ".nav-tabs .nav-link.active { border-top: 2px solid var(--brand-foreground); }\n";
                return true;
            case GetLogo:
                answer = Branding(user).Logo is { Length: > 0 } uploaded ? uploaded : Encoding.UTF8.GetBytes(Placeholder);
                return true;
            case GetTranslations:
                // The texts the app starts with: the defaults, in the acting customer's own words where it has them.
                var mine = Own(user).Where(t => t.Value != null).ToDictionary(t => t.Key, t => t.Value);
                answer = Answers.List(_store.All(typeof(TranslationModel)).Cast<TranslationModel>().Select(t => !mine.TryGetValue(t.Key, out var value) ? t
                    : new TranslationModel { Id = t.Id, TranslationGroupId = t.TranslationGroupId, Key = t.Key, Value = value, IsOverridden = true }));
                return true;
            case GetCustomerTranslations:
                // The customer's rows are brought up to date; the conventions filter, sort and page them.
                Translations(user);
                return false;
            case CreateUpdateCustomerTranslationCommand edit:
                var row = Translations(user).FirstOrDefault(t => t.Key == edit.Key);
                if (row == null)
                    _store.Add(row = new CustomerTranslationsModel { Key = edit.Key, CustomerId = Auth.CustomerOf(user) });
                (row.Id, row.Value, row.DisplayValue) = (edit.TranslationId, edit.Value, edit.Value);
                return true;
            case DeleteCustomerTranslation reset:
                foreach (var own in Translations(user).Where(t => t.Id == reset.TranslationId))
                    (own.Id, own.Value, own.DisplayValue) = (Guid.Empty.ToString(), null, own.DefaultValue);
                return true;
            case ResetContentAndNavigation:
                Restore(typeof(ContentModel), JsonSerializer.DeserializeFromString<List<ContentModel>>(_seededContent));
                Restore(typeof(NavigationModel), JsonSerializer.DeserializeFromString<List<NavigationModel>>(_seededNavigation));
                return true;
            case ScheduleTestJob:
                // The stand-in runs no scheduled jobs: the test job is accepted and nothing follows.
                return true;
        }
        return false;
    }

    private CustomerModel Customer(SeedUser user)
    {
        var customers = _store.All(typeof(CustomerModel)).Cast<CustomerModel>().ToList();
        return customers.FirstOrDefault(c => c.CustomerId == Auth.CustomerOf(user)) ?? customers.FirstOrDefault();
    }

    private CustomerBrandingModel Branding(SeedUser user) =>
        _store.Single(typeof(CustomerBrandingModel), user?.CustomerId) as CustomerBrandingModel ?? new CustomerBrandingModel();

    /// <summary>A colour as CSS takes it; anything that could end the declaration is dropped.</summary>
    private static string Colour(string value) => System.Text.RegularExpressions.Regex.Replace(value ?? "", @"[^#\w(),.% ]", "");

    /// <summary>
    /// The customer's translations: a row for each stored key (those of the form page_name) with its
    /// default value and the customer's own value, where it has one (Id Guid.Empty where not).
    /// </summary>
    private List<CustomerTranslationsModel> Translations(SeedUser user)
    {
        var rows = Own(user);
        foreach (var key in _store.All(typeof(TranslationModel)).Cast<TranslationModel>().Where(t => t.Key?.Contains('_') == true))
        {
            var row = rows.FirstOrDefault(r => r.Key == key.Key);
            if (row == null)
            {
                row = new CustomerTranslationsModel { Id = Guid.Empty.ToString(), Key = key.Key, CustomerId = Auth.CustomerOf(user) };
                _store.Add(row);
                rows.Add(row);
            }
            row.DefaultValue = key.Value;
            row.DisplayValue = row.Value ?? key.Value;
        }
        return rows;
    }

    /// <summary>The stored translation rows of the customer the session acts for.</summary>
    private List<CustomerTranslationsModel> Own(SeedUser user) =>
        _store.Stored(typeof(CustomerTranslationsModel)).OfType<CustomerTranslationsModel>().Where(r => r.CustomerId == Auth.CustomerOf(user)).ToList();

    private void Restore<T>(Type type, List<T> seeded)
    {
        foreach (var entity in _store.Stored(type))
            _store.Remove(entity);
        seeded.ForEach(e => _store.Add(e));
    }
}
