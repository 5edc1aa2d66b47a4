/// <summary>
/// Static switch, true at start, shared by every scene unless reassigned.
/// </summary>
public class ControlSetting {
	public static bool control_by_wheel = true;
}
