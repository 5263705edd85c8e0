/*
 * Builds the rocket game scene: scene-level components, windows a SceneBinder shows from model
 * keys, the round and multiplier labels, the jackpot bar and the player's panel, all under the
 * root that Build keeps inactive until every field is set. Buttons raise named events on
 * Model.EventManager. A component that needs another gets it by reference, so the referenced one
 * is always added first.
 */
using System.Linq;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Tools.Anims.AnimCore;
using RocketGame.PilotCommon.UI;
using RocketGame.Tools;
using RocketGame.UI.Players;
using SolreTec;
using SolreTec.Common.GameComponents.GameEvent.Popup;
using SolreTec.RocketGameMobile;
using SolreTec.RocketGameMobile._SRC.MobileGame;
using SolreTec.RocketGameMobile.Lobby;
using TMPro;
using Tools.Directors;
using UnityEngine;
using UnityEngine.UI;
using ZalmeNo.Internal.Proto.CubeGames;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Texts indexed by player state value. Index 0 is blank. Index 4 never becomes a label:
		/// Player puts the StateWin window in that slot and gives its text to WinTitle.
		/// </summary>
		private static readonly string[] PlayerStates = { "", "Place your bet", "Bet placed, waiting for the flight", "Flying", "You won", "Win", "Jackpot!" };

		private static void RocketGame() => Build(Game, root =>
		{
			root.AddComponent<MobileRocketGameMain>();
			root.AddComponent<MobileRocketGameUpdater>();
			root.AddComponent<MobileFocusDetector>();
			root.AddComponent<RocketPlayerFsmMobile>();
			var binder = root.AddComponent<SceneBinder>();

			var loading = Window(root, "LoadingWindow", binder, "LoadingWindow");
			Label(loading, "Loading", "Waiting for the next round...");
			var blocked = Window(root, "GameBlockedWindow", binder, "GameBlockedWindow");
			binder.Text(Label(blocked, "GameBlockedMessage"), "GameBlockedMessage", true);
			var system = Window(root, "SystemMessageWindow", binder, "SystemMessageShow", true);
			binder.Text(Label(system, "SystemMessage"), "SystemMessage", true);

			var round = Label(root, "Round");
			// Shows the game state and round id as "<GameState> #<Id>". Any value that is not a
			// PPilotState, null included, clears the label.
			binder.Bind("State", false, state => round.text = state is PPilotState s ? $"{s.GameState} #{s.Id}" : "");
			var multiplier = Label(root, "Multiplier");
			// Only a long value is shown, prefixed with "x" and passed through
			// GameUtils.FormatValue. Anything else leaves the label empty.
			binder.Bind("MainKfView", false, kf => multiplier.text = kf is long k ? $"x{GameUtils.FormatValue(k)}" : "");
			binder.Interactable(Button(root, "Lobby", () => Model.EventManager.Invoke("OnLobbyButtonClick")), "BtnLobbyButtonEnable");
			Button(root, "Sound", () => Model.EventManager.Invoke("OnVolumeButtonClick"));

			Jackpots(root);
			Player(root, binder);

			var grab = Window(root, "Grab", binder, "TextGrabEnable");
			// TextAutoSizer is added before MobileRocketGrab because the next line fetches it with
			// GetComponent. In the other order that lookup would return null.
			Set(grab.AddComponent<TextAutoSizer>(), ("_text", Label(grab, "GrabText")));
			Set(grab.AddComponent<MobileRocketGrab>(), ("_text", grab.GetComponent<TextAutoSizer>()));
		});

		/// <summary>
		/// The player's panel and its buttons.
		/// </summary>
		private static void Player(GameObject root, SceneBinder binder)
		{
			var player = Child(root, "Player");
			var balance = Label(player, "PlayerBalance");
			var bet = Label(player, "PlayerBet");
			var error = Window(player, "PlayerError");
			var popup = Window(player, "Popup");
			var states = Child(player, "PlayerState");
			var win = Window(states, "StateWin");
			// Builds one object per PlayerStates entry, in index order, each named from the enum
			// value with that index. For example, i = 1 gives a label named after
			// EPilotPlayerStateType value 1 with the text "Place your bet", while i = 4 takes the
			// win window instead.
			var labels = PlayerStates.Select((text, i) => i == 4 ? win : Label(states, $"State{(RocketGame.EPilotPlayerStateType)i}", text).gameObject).ToArray();
			// Every state object starts hidden, the win window included.
			foreach (var label in labels)
				label.SetActive(false);
			Label(win, "WinTitle", PlayerStates[4]);
			Set(states.AddComponent<PlayerStateSwitcher>(), ("_states", labels));
			Set(player.AddComponent<PlayerPopupController>(), ("_popup", popup), ("_title", Label(popup, "PopupTitle")), ("_amount", Label(popup, "PopupAmount")));
			// The popup controller added on the line above is passed through GetComponent. The
			// balance label carries two components, a cache setter and an animated counter, both
			// pointing at the same text.
			Set(player.AddComponent<RocketPlayerMobile>(),
				("popups", player.GetComponent<PlayerPopupController>()), ("tError", Label(error, "PlayerErrorText")), ("tBet", bet),
				("tKf", Label(win, "WinKf")), ("tWin", Label(win, "WinAmount")), ("goError", error),
				("tBalance", Set(balance.gameObject.AddComponent<TextMPCacheSetter>(), ("_text", balance))),
				("tBalanceAnim", Set(balance.gameObject.AddComponent<RocketTextAnimCounterMP>(), ("_text", balance))),
				("_animBalanceBack", Anim(player, "BalanceBack")), ("_animBetBack", Anim(player, "BetBack")));

			var main = Button(root, "MainButton", () => Model.EventManager.Invoke("OnMainButtonClick"));
			binder.Interactable(main, "BtnMainButtonEnable");
			binder.Text(Label(main.gameObject, "MainButtonText"), "MainButtonText");
			binder.Interactable(Button(root, "BetUp", () => Model.EventManager.Invoke("OnBetUpClick")), "BtnBetUpEnable");
			binder.Interactable(Button(root, "BetDown", () => Model.EventManager.Invoke("OnBetDownClick")), "BtnBetDownEnable");
		}

		/// <summary>
		/// The jackpots bar: a pooled grid that rocks when wider than its frame, or a placeholder.
		/// </summary>
		private static void Jackpots(GameObject root)
		{
			var frame = Child(root, "JackpotsFrame");
			((RectTransform)frame.transform).sizeDelta = new Vector2(400, 200);
			var bar = Child(frame, "JackpotBar");
			var grid = Child(bar, "JackpotGrid");
			var layout = grid.AddComponent<GridLayoutGroup>();
			layout.cellSize = new Vector2(240, 90);
			layout.spacing = new Vector2(10, 10);
			// The jackpot template is inactive and has no parent, so it stays outside the scene
			// root and activating the root does not activate it. JackpotList gets only its
			// controller as prefab.
			var item = new GameObject("Jackpot");
			item.SetActive(false);
			Set(item.AddComponent<JackpotController>(), ("jackpotName", Label(item, "JackpotName")), ("jackpotText", Label(item, "JackpotValue")));
			Set(grid.AddComponent<JackpotList>(), ("prefab", item.GetComponent<JackpotController>()), ("sizeStart", 2), ("parent", grid.transform));
			var empty = Label(frame, "JackpotEmpty", "No jackpots").gameObject;
			Set(frame.AddComponent<MobileJackpotEmptySpace>(), ("_emptySpace", empty), ("_jpBar", bar));
			Set(frame.AddComponent<MobileJackpotScroller>(), ("_gridLayout", layout), ("_containerRect", (RectTransform)grid.transform),
				("_parentRect", (RectTransform)frame.transform), ("_scrollSpeed", 0.5f));
		}

		/// <summary>
		/// Makes a named child holding an AxAnim whose _animator field points to an Animator added
		/// to the same child.
		/// </summary>
		private static AxAnim Anim(GameObject parent, string name)
		{
			var go = Child(parent, name);
			return Set(go.AddComponent<AxAnim>(), ("_animator", go.AddComponent<Animator>()));
		}
	}
}
