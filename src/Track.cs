public class Track {
	public static int loop_count = 3;

	private static int car_count;

	/// <summary>
	/// Numbers the cars 0, 1, 2, ... in the order they ask.
	/// </summary>
	public static int InitCarNum () {
		return car_count++;
	}
}
