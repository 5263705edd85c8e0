using UnityEngine;

namespace SolreTec.RocketGameMobile
{
	/// <summary>
	/// Component with no members of its own.
	/// </summary>
	public class InstallReferrerManager : MonoBehaviour
	{
	}
}
