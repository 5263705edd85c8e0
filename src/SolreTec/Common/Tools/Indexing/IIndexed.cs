namespace SolreTec.Common.Tools.Indexing
{
	/// <summary>
	/// A part of a player's panel that takes the player's index from the panel.
	/// </summary>
	public interface IIndexed
	{
		int Index { set; }
	}
}
