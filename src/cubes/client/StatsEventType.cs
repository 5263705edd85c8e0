/*
 * Stats event kinds, with the lowercase names disconnect and reconnect.
 */
namespace cubes.client
{
	public enum StatsEventType
	{
		disconnect,
		reconnect,
	}
}
