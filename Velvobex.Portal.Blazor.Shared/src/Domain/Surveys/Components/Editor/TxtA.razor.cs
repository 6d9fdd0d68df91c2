using Microsoft.AspNetCore.Components.Forms;

namespace Velvobex.Portal.Blazor.Shared.Domain.Surveys.Components.Editor;

/// <summary>
/// Multi-line text answer: the single-line editor with a text area.
/// </summary>
public class TxtA : Txt
{
    protected override Type InputType => typeof(InputTextArea);
}
