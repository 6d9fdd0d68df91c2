/*
 * Asynchronously copies a given text string to the clipboard.
 */
using System.Threading.Tasks;

public interface IClipboardService
{
    Task CopyToClipboard(string text);
}
