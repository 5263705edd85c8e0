using System.Collections.Generic;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools.Lists;
using ZalmeNo.Internal.Proto.CubeGames;

/// <summary>
/// The jackpots bar: one pooled JackpotController per jackpot in "Jackpots".
/// </summary>
public class JackpotList : ItemsListPoolReactive<JackpotController, PEventJackpot>
{
    protected override string Field => "Jackpots";

    protected override void UpdateList() => RefreshList(Model.Get(Field, new List<PEventJackpot>()));
}
