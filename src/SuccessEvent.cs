/// <summary>
/// What an aura does when it is solved; Aura finds it on its own object.
/// </summary>
public interface SuccessEvent
{
    void DoEvent();
}
