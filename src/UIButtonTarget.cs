/// <summary>
/// When triggered, raises a "target" event carrying the target name, with 1 when toScene is set and
/// 0 otherwise.
/// </summary>
public class UIButtonTarget : UIButton
{
    public string target = string.Empty;
    public bool toScene = false;

    public override void TriggerEvent()
    {
        // Trigger event
        EventManager.TriggerEvent("target", target, toScene ? 1 : 0);
    }
}
