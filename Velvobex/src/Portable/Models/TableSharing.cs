/*
 * Two table sharing modes, with None as the zero default.
 */
namespace Velvobex.Portable.Models
{
    public enum TableSharing
    {
        None = 0,
        Full = 1
    }
}
