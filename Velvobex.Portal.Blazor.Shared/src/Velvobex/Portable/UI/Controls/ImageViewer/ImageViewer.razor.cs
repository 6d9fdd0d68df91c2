/*
 * Image viewer modes: Icon or Draw, with values 0 and 1.
 */
namespace Velvobex.Portable.UI.Controls.ImageViewer;

public enum Mode
{
    Icon,
    Draw
}
