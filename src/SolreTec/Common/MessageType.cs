namespace SolreTec.Common
{
	/// <summary>
	/// Kinds of "OnMessageNotify" notices; each is the index of the notice's background sprite.
	/// </summary>
	public static class MessageType
	{
		public const int CashIn = 0;
		public const int CashOut = 1;
		public const int Referrer = 2;
	}
}
