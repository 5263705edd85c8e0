/*
 * Keeps the active referrer id and the list of known ids in the global model and saved storage.
 * SetReferrerId updates both models and saves the id as the last one. It also records new non-zero
 * ids and turns LocalServerEnable on exactly when the id is 0. HandleReferrerError drops the
 * current id after matching server errors, or when hard is set, then falls back to the first
 * remaining id and raises a referrer-changed event.
 */
using System;
using System.Linq;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools.Internal;
using ZalmeNo.Internal.Proto.CubeGames;

namespace SolreTec.RocketGameMobile
{
	public static class ReferrerUtils
	{
		public static long ReferrerId
		{
			get => GlobalModel.GetLong("ReferrerId");
			set => SetReferrerId(value);
		}

		public static System.Collections.Generic.List<long> ReferrerIds
		{
			get => GlobalModel.GetList<long>("ReferrerAllIds", new System.Collections.Generic.List<long>());
			set
			{
				GlobalModel.Set("ReferrerAllIds", value);
				DataSaver.Save(ReferrerIds, "ReferrerAllIds");
			}
		}
		
		public static void SetReferrerId(long value)
		{
			Model.Set("ReferrerId", value);
			// 0 means no referrer and is stored as an empty string.
			Model.Set("ReferrerIdStr", value == 0 ? "" : $"{value}");

			GlobalModel.Set("ReferrerIdStr", value == 0 ? "" : $"{value}");
			GlobalModel.Set("ReferrerId", value);
			
			DataSaver.Save(value, "ReferrerIdLast");
			
			var ids = ReferrerIds;
			if (!ids.Contains(value) && value != 0)
			{
				ids.Add(value);
				ReferrerIds = ids;
			}

			var localEnableState = GlobalModel.GetBool("LocalServerEnable");

			bool localEnable = value == 0;
			
			if(localEnableState != localEnable)
				GlobalModel.Set("LocalServerEnable", localEnable);
		}
		
		public static bool HandleReferrerError(GameTcpException<PStatus> requestError, bool hard = false)
		{
			if (requestError.Message.Contains("record not found") ||
			    requestError.Message.Contains("The input value must not exceed 12 digits") || hard)
			{
				ReferrerIds.Remove(ReferrerId);
				// With no ids left, FirstOrDefault gives 0, which clears the referrer and enables
				// the local server.
				var nextRefer = ReferrerIds.FirstOrDefault();
				ReferrerIds = ReferrerIds;
				
				SetReferrerId(nextRefer);
				
				Model.EventManager.Invoke("OnGameEvent", new object[]
				{
					new PGameEvent()
					{
						// ReferrerId now reads the id just set, so the event reports the
						// replacement referrer.
						ReferrerChanged = new PGameEventReferrerChanged()
						{
							Referrer = (ulong)ReferrerId
						}
					}
				});
				
				return true;
			}

			return false;
		}
	}
}
