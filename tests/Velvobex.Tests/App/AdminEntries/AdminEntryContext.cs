using Bunit;

namespace Velvobex.Tests.App.AdminEntries;

/// <summary>An admin entry opened as the hub opens it, with the row menus and dialog inputs its lists have.</summary>
public abstract class AdminEntryContext : Security.AdminModalContext
{
    /// <summary>Picks the action (Edit, Delete, Clone ...) from the menu of the row that shows the text.</summary>
    protected Task RowAction(string row, string action) => Act(() => Host.FindAll("tr").First(r => r.TextContent.Contains(row))
        .QuerySelectorAll(".dropdown-item").First(i => i.TextContent.Trim() == action).ClickAsync(new()));

    /// <summary>Changes the n-th input (or select, textarea) matching the selector in the topmost dialog.</summary>
    protected Task Change(string selector, int n, object value) => Act(() => Host.FindAll(".modal-content").Last()
        .QuerySelectorAll(selector)[n].ChangeAsync(new() { Value = value }));
}
