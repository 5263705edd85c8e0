/*
 * A lobby client module whose behavior all comes from AGameClientModule.
 */
using org.ElvoMex.Core;
using SolreTec.Common.Internal.Client;

namespace SolreTec.RocketGameMobile._SRC.MobileLobby.Internal
{
    public class MobileLobbyClientModule : AGameClientModule
    {
    }
}
