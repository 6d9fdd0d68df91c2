// Stand-in for the portal's API server (and the older site that HomePage frames): it hosts the
// WebAssembly app and answers its requests from an in-memory store seeded from seed.json.
using Microsoft.AspNetCore.Authentication.Cookies;
using ServiceStack.Text;
using Velvobex.PortalServer;

// The same ServiceStack.Text settings as the app's Program.Main, so both sides read each other.
JsConfig.IncludeNullValues = true;
JsConfig.TimeSpanHandler = TimeSpanHandler.StandardFormat;
JsConfig.TextCase = TextCase.PascalCase;
JsConfig.AllowRuntimeType = _ => true;

var builder = WebApplication.CreateBuilder(args);
// Serves the referenced app's static web assets without publishing it.
builder.WebHost.UseStaticWebAssets();

builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie(o =>
{
    o.Cookie.Name = "ss-id";
    o.Events.OnRedirectToLogin = c => { c.Response.StatusCode = 401; return Task.CompletedTask; };
    o.Events.OnRedirectToAccessDenied = c => { c.Response.StatusCode = 403; return Task.CompletedTask; };
});
builder.Services.AddSingleton(_ => Store.Load(new[]
{
    Path.Combine(builder.Environment.ContentRootPath, "seed.json"),
    Path.Combine(AppContext.BaseDirectory, "seed.json"),
}.First(File.Exists)));
builder.Services.AddSingleton<Api>();

var app = builder.Build();

app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
app.UseAuthentication();

app.MapAuth();
Billing.MapPaymentSetup(app);
app.Services.GetRequiredService<Api>().Map(app);
app.MapGet("/v1/{**path}", (string path) => Results.Content(
    $"<!DOCTYPE html><html><head><title>Older site</title></head><body><h1>Older site</h1>" +
    $"<p>This page stands in for the older site at <code>/{System.Net.WebUtility.HtmlEncode(path)}</code>.</p></body></html>",
    "text/html"));
app.MapFallbackToFile("index.html");

app.Run();

public partial class Program
{
}
