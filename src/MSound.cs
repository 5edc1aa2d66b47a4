/// <summary>
/// Static volume level shared by all readers, 1 at start.
/// </summary>
public class MSound {
	public static float volume = 1;
}
