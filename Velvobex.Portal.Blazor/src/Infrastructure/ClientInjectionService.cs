namespace Velvobex.Portal.Blazor.Shared.Infrastructure;

/// <summary>Tells the loader overlay when API requests start and when the last one has ended.</summary>
public class ClientInjectionService
{
    private int _running;

    public event Action OnSpinnerShow;
    public event Action OnSpinnerHide;

    public void Show()
    {
        if (Interlocked.Increment(ref _running) == 1)
            OnSpinnerShow?.Invoke();
    }

    public void Hide()
    {
        if (Interlocked.Decrement(ref _running) == 0)
            OnSpinnerHide?.Invoke();
    }
}
