using org.ElvoMex.Core;
using SolreTec.Common.Internal.Client;
using SolreTec.Common.Scripts;
using SolreTec.Common.Scripts.DeepLink;

namespace SolreTec.RocketGameMobile._SRC.MobileLobby.Internal
{
    public class MobileLobbyClientModule : AGameClientModule
    {
    }
}
