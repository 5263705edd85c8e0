namespace SolreTec.Common.Device
{
	/// <summary>
	/// The device a player plays at.
	/// </summary>
	public class APlayerDevice
	{
		public int PlayerIndex { get; set; }
	}
}
