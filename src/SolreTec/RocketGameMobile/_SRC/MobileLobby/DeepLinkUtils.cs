using System;
using System.Text.RegularExpressions;
using org.ElvoMex.Core;
using org.ElvoMex.Tools;
using SolreTec.Common.Internal.Client;
using UnityEngine;

namespace SolreTec.RocketGameMobile._SRC.MobileLobby
{
    public class DeepLinkUtils
    {
        /// <summary>
        /// Parse the referrer from the url passed in param
        /// </summary>
        /// <param name="url">String (url)</param>
        /// <returns></returns>
        public static long ExtractReferrer(string url)
        {
            // Define a regex pattern to capture the referrer value
            string pattern = @"referrer=(\d+)";
            // Regex.Match throws on a null url.
            Match match = Regex.Match(url, pattern);

            // Check if a match was found and the group contains the referrer
            if (match.Success && match.Groups.Count > 1)
            {
                // Convert the matched string to a long
                if (long.TryParse(match.Groups[1].Value, out long referrer))
                {
                    return referrer;
                }
            }
        
            // If no match was found or conversion failed, return 0
            return 0;
        }
    }
}
