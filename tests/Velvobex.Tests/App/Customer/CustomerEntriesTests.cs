/*
 * Checks each Customer dialog of Administration: branding, client settings, customer details,
 * features, security and translations. Each test opens its dialog through CustomerContext, sets
 * fields with Type, Enter or Pick, and presses Save or Update. It then waits with Until for the
 * server to hold the value, reopens the dialog to see that the saved value loads again, and last
 * enters a value the dialog's DTO refuses and checks the message. Value and StartText read back an
 * input's value attribute and a translation the app loads at start.
 */
using Bunit;
using Microsoft.AspNetCore.Components.Forms;
using Velvobex.Portal.Blazor.Modals.Administration.Customer;
using Velvobex.Portal.ServiceModel.Domain.Customer.Commands;
using Velvobex.Portal.ServiceModel.Domain.Customer.Queries;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Commands;
using Velvobex.Portal.ServiceModel.Domain.Navigation.Queries;
using Velvobex.Portal.ServiceModel.Domain.Portal.Queries;

namespace Velvobex.Tests.App.Customer;

/// <summary>The Customer entries of Administration: each saves, shows what was saved on reopening, and refuses what its DTO refuses.</summary>
public class CustomerEntriesTests : CustomerContext
{
    /// <summary>
    /// Reads the value attribute of the matching input at that place, which the assertions compare
    /// after a reopen.
    /// </summary>
    private string Value(string selector, int at = 0) => Host.FindAll(selector)[at].GetAttribute("value");

    /// <summary>The text of the key among those the app loads as it starts (Program's GetTranslations).</summary>
    private async Task<string> StartText(string key) =>
        (await Client.GetAsync(new GetTranslations())).Results.Single(t => t.Key == key).Value;

    /// <summary>Opens the features dialog once its loads (fields, translation group, roles) have shown.</summary>
    private async Task OpenFeatures()
    {
        await Open<CustomerFeaturesModal>();
        await Shows("English (United Kingdom)");
        // The language name is the last of the dialog's loads to show, and Settle lets the redraws
        // after it finish before the test acts.
        Host.Settle();
    }

    [Fact]
    public async Task Branding_colours_and_logo_are_saved_shown_again_served_and_an_empty_colour_refused()
    {
        // Seven fixed bytes used as the uploaded logo, compared byte for byte with what the server
        // serves later.
        var logo = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 1, 2, 3 };
        await Open<BrandingModal>();
        // The first colour input is the foreground and the second the background, as the theme and
        // branding checks below show.
        await Type("input[type=color]", 0, "#123456");
        await Type("input[type=color]", 1, "#abcdef");
        await Host.InvokeAsync(() => Host.FindComponents<InputFile>()[0].UploadFiles(InputFileContent.CreateFromBinary(logo, "logo.png")));
        // The preview is a data URL built from the same bytes, so it shows the upload was read
        // before saving.
        await Shows("data:image/png;base64," + Convert.ToBase64String(logo));
        await Press("Save");
        // The background colour is the last value saved, so the test waits on it.
        await Until(async () => (await Client.GetAsync(new GetCustomerBranding())).BackgroundColor == "#abcdef");

        await Open<BrandingModal>();
        await Host.WaitForAssertionAsync(() => Assert.Equal("#123456", Value("input[type=color]")));
        // The saved foreground colour reaches the default theme's stylesheet as a CSS variable.
        Assert.Contains("--brand-foreground: #123456", await Client.GetAsync<string>(new GetTheme { Theme = "default" }));
        Assert.Equal(logo, await Client.GetAsync<byte[]>(new GetLogo()));
        // An empty foreground colour must be refused with the named message.
        await Type("input[type=color]", 0, "");
        await Press("Save");
        await Shows("'Foreground Color' must not be empty.");
    }

    [Fact]
    public async Task A_client_setting_of_a_customer_type_is_saved_shown_again_and_deleted_when_blank()
    {
        await Open<ClientSettingModal>();
        // Pick opens the first drop-down, which lists customer types, and picks Healthcare from
        // the list rendered in the root component.
        await Pick(0, "Healthcare");
        await Type("textarea", 0, "Hospitals and clinics");
        await Press("Save");
        // SingleOrDefault gives null while nothing is saved, so the check is false until exactly
        // one setting holds the text.
        await Until(async () => (await Client.GetAsync(new GetCustomerSettings())).Results.SingleOrDefault()?.Value == "Hospitals and clinics");

        await Open<ClientSettingModal>();
        await Shows("Hospitals and clinics");
        await Type("textarea", 0, "");
        await Press("Save");
        // Saving an empty value deletes the setting, leaving none.
        await Until(async () => (await Client.GetAsync(new GetCustomerSettings())).Results.Count == 0);
    }

    [Fact]
    public async Task A_client_setting_whose_customer_type_is_gone_leaves_the_type_to_pick()
    {
        await SignIn("admin@velvobex.test", "admin");
        // A setting saved under a key that is not a listed customer type is present before the
        // dialog opens.
        await Client.PostAsync(new CreateUpdateCustomerSetting { Key = "Retired", Value = "Old" });
        await Open<ClientSettingModal>();
        await Pick(0, "Healthcare");
        await Type("textarea", 0, "Hospitals and clinics");
        await Press("Save");
        // Any is used because the older setting stays beside the new one.
        await Until(async () => (await Client.GetAsync(new GetCustomerSettings())).Results.Any(s => s.Value == "Hospitals and clinics"));
    }

    [Fact]
    public async Task Customer_details_are_saved_and_shown_again_and_a_missing_county_refused()
    {
        await Open<CustomerDetailsModal>();
        // The value attribute in the markup shows the saved details have loaded into the form.
        await Shows("value=\"Leeds\"");
        await Enter("County:", "North Yorkshire");
        await Enter("Postcode:", "YO1 7HH");
        await Press("Save");
        // The postcode is entered last, so once it is saved the county has been saved too.
        await Until(async () => (await Client.GetAsync(new GetCustomerAdminSettings())).PostCode == "YO1 7HH");

        await Open<CustomerDetailsModal>();
        await Host.WaitForAssertionAsync(() => Assert.Contains("North Yorkshire", Host.Markup));
        // An empty county must be refused.
        await Enter("County:", "");
        await Press("Save");
        await Shows("'County' must not be empty.");
    }

    [Fact]
    public async Task Customer_features_picked_and_ticked_are_saved_and_shown_again_and_a_long_pin_refused()
    {
        await OpenFeatures();
        // The first drop-down on the features dialog holds the picture size.
        await Pick(0, "large");
        // The checkbox in the Notes row is ticked; the server stores that as Notes in
        // HiddenFields, as checked below.
        await Act(() => Host.FindAll("tr").First(r => r.TextContent.Trim().StartsWith("Notes")).QuerySelector("input").ChangeAsync(new() { Value = true }));
        await Press("Save");
        await Until(async () => (await Client.GetAsync(new GetCustomer())).Features.PictureSize == "large");

        await OpenFeatures();
        // The reopened drop-down shows the saved size as its rendered selection.
        await Host.WaitForAssertionAsync(() => Assert.Equal("large", Host.FindAll(".select2-selection__rendered")[0].TextContent.Trim()));
        Assert.Equal("Notes", (await Client.GetAsync(new GetCustomer())).Features.HiddenFields);
        // Nine characters, one over the eight-character limit in the message below.
        await Enter("Self registration PIN:", "123456789");
        await Press("Save");
        await Shows("must be 8 characters or fewer");
    }

    [Fact]
    public async Task Resetting_content_and_navigation_brings_back_the_seeded_menu()
    {
        await Open<CustomerFeaturesModal>();
        // A submenu is added through the client after the dialog opens, so only the reset can
        // remove it.
        await Client.PostAsync(new CreateSubmenuNavigationCommand { Name = "Extra" });
        await Tab("Tools");
        await Press("Reset content and navigation");

        // The reset restores the seeded menu, which has no Extra entry.
        await Until(async () => (await Client.GetAsync(new GetUserNavigation())).NavigationItems.All(n => n.Name != "Extra"));
    }

    [Fact]
    public async Task Security_settings_are_saved_and_shown_again()
    {
        await Open<SecurityModal>();
        await Host.WaitForAssertionAsync(() => Host.Find("#useAdvancedSecurity"));
        await Act(() => Host.Find("#useAdvancedSecurity").ChangeAsync(new() { Value = true }));
        await Fill("Minimum required password length.", "12");
        await Press("Save");
        // Until waits for the server to hold the new length; the advanced security flag is checked
        // after reopening.
        await Until(async () => (await Client.GetAsync(new GetSecurityConfiguration())).MinRequiredPasswordLength == 12);

        await Open<SecurityModal>();
        await Host.WaitForAssertionAsync(() => Assert.Equal("12", Value("input[placeholder='Minimum required password length.']")));
        Assert.True((await Client.GetAsync(new GetSecurityConfiguration())).UseAdvancedSecurity);
    }

    [Fact]
    public async Task A_translation_found_by_its_key_is_set_shown_again_started_with_and_reset()
    {
        // The row is looked up again on each call, because the table is redrawn after the search
        // and after each change.
        AngleSharp.Dom.IElement Input() => Host.FindAll("tr").First(r => r.TextContent.Contains("SignIn")).QuerySelector("input");
        await Open<TranslationModal>();
        await Host.WaitForAssertionAsync(() => Host.Find("input[type=search]"));
        // The search box filters on input events, so only rows whose key contains SignIn remain.
        await Act(() => Host.Find("input[type=search]").InputAsync(new() { Value = "SignIn" }));
        // Before any change, the row shows its default text.
        await Host.WaitForAssertionAsync(() => Assert.Equal("Sign In", Input().GetAttribute("value")));
        await Act(() => Input().ChangeAsync(new() { Value = "Log in" }));
        await Until(async () => (await Client.GetAsync(new GetCustomerTranslations())).Results.Any(t => t.Value == "Log in"));
        // The new text is also what the app loads at start for this key.
        Assert.Equal("Log in", await StartText("NavHeader_SignIn"));

        await Open<TranslationModal>();
        await Host.WaitForAssertionAsync(() => Assert.Equal("Log in", Input().GetAttribute("value")));
        // The red button in the row removes the customer's own text for the key.
        await Act(() => Host.FindAll("tr").First(r => r.TextContent.Contains("SignIn")).QuerySelector("button.text-danger").ClickAsync(new()));

        await Host.WaitForAssertionAsync(() => Assert.Equal("Sign In", Input().GetAttribute("value")));
        // After the reset, no translation has a customer text left.
        Assert.DoesNotContain((await Client.GetAsync(new GetCustomerTranslations())).Results, t => t.HasCustomerTranslation);
        Assert.Equal("Sign In", await StartText("NavHeader_SignIn"));
    }
}
