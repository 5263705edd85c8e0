/*
 * Keeps the mobile lobby's balance label and connection state in step with the game server for the
 * referrer stored in the model. At start it clears the connecting flag, shows an empty balance and
 * binds to referrer changes and game events. Balance lists from the base updater are narrowed to
 * the entry for the current referrer, adding a blank one when none matches, and stored under
 * "AllBalances" so later referrer switches and cash notifications can reuse them. While the app is
 * paused balance updates are reported as unavailable, and server errors either open the update
 * scene or raise the connecting message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.Collections;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Settings;
using org.ElvoMex.Core.Translation;
using org.ElvoMex.Tools;
using org.ElvoMex.Tools.Internal;
using SolreTec.Common;
using SolreTec.Common.Internal.Client;
using ZalmeNo.Internal.Proto.CubeGames;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SolreTec.RocketGameMobile.Lobby
{
    public class MobileLobbyUpdater : GameUpdater
    {
        [SerializeField] 
        private TMP_Text _balance;
        
        /// <summary>
        /// Referrer last applied by SetNewReferrer; it stays zero until the first one, which keeps
        /// that first switch from raising a change notification.
        /// </summary>
        private long _lastReferrerId;
        
        private long ReferrerId => Model.GetLong("ReferrerId", 0L);

        public MobileLobbyUpdater()
        {
            // Registered in the constructor so the base updater runs it at start.
            AddStart(UpdateStartBalance);
        }

        private void UpdateStartBalance()
        {
            Model.Set("ConnectingMessage", false);
            SetBalance(new PBalance());
            AutoBind(Constants.OnChanged("ReferrerId"), OnRefreshBalance);
            AutoBind<PGameEvent>("OnGameEvent", OnGameEvent);
        }

        private bool _isNotPaused = true;

        /// <summary>
        /// Unity calls this on pause and resume; on resume ResponseLastTime is reset to now, so the
        /// response timer restarts from the moment of resuming.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            _isNotPaused = !paused;
            if(!paused) //unpause
                ResponseLastTime = DateTime.Now;
        }
        
        /// <summary>
        /// Subscribes to all game modules for a single player, tagged with the referrer currently
        /// in the model.
        /// </summary>
        public override IObservable<PClientResponse> Request()
        {
            return GameClient.Instance.Request(new PClientRequest
            {
                Module = PModule.PGamesUnknownOrAll,
                PlayersCount = new PPlayersCount {PlayerCount = 1},
                Referrer = ReferrerId,
                Connection = new PConnection
                {
                    Type = PRequestType.Subscribe,
                    Modules = {PModule.PGamesUnknownOrAll},
                }
            }, null, false);
        }

        public override void ApplyResponse(PClientResponse res)
        {
            Model.Set("ConnectingMessage", false);
        }

        protected override void ApplyError(Exception err)
        {
            base.ApplyError(err);
            
            if (err is GameTcpException<PStatus> e)
            {
                ReferrerUtils.HandleReferrerError(e);
                // An outdated client leaves the lobby for the update scene, while any other server
                // error only shows the connecting message.
                if (e.Message.Contains("client version is too old"))
                {
                    SceneLogger.ChangeScene("Update");
                }
                else
                {
                    Model.Set("ConnectingMessage", true);
                }
            }
        }

        protected override void PingLog()
        {
        }

        protected override void GoToDisconnect()
        {
            // Stores the current scene name under ReturnGameScene before the base class moves to
            // the disconnect screen.
            GlobalModel.Set("ReturnGameScene", SceneManager.GetActiveScene().name);
            base.GoToDisconnect();
        }

        /// <summary>
        /// Returns false while the app is paused.
        /// </summary>
        protected override bool CheckAvailableBalanceUpdate()
        {
            return _isNotPaused;
        }

        private void SetBalance(PBalance balance)
        {
            _balance.text = GameUtils.FormatValue(balance.Value, balance.ValueFormat, balance.Currency);
        }
        
        protected override void OnUpdateBalance(RepeatedField<PBalance> balances)
        {
            if (!UpdateBalance)
                return;
            
            SinglePlayerBalanceUpdate(balances.ToList());
        }
        
        /// <summary>
        /// Takes the first balance whose referrer equals ReferrerId, or appends a blank one with
        /// place 1 and empty currency, so the stored list always holds an entry for it. For
        /// example, balances for referrers 5 and 7 with ReferrerId 9 gain a third entry for 9.
        /// </summary>
        protected void SinglePlayerBalanceUpdate(List<PBalance> balances)
        {
            PBalance balance;
            if (balances.Any(b => (long) b.Referrer == ReferrerId))
            {
                balance = balances.First(b => (long) b.Referrer == ReferrerId);
            }
            else
            {
                balance = new PBalance
                {
                    Currency = string.Empty, 
                    Place = 1, 
                    Referrer = (ulong) ReferrerId
                };
                balances.Add(balance);
            }

            Model.Set("AllBalances", balances);
            
            SetBalance(balance);
            // This calls the overload that takes a single PBalance, not the list overload above.
            OnUpdateBalance(balance);
        }
        
        protected void OnRefreshBalance()
        {
            SetNewReferrer(ReferrerId, true);
        }

        protected void OnGameEvent(PGameEvent gameEvent)
        {
            if (gameEvent.ReferrerChanged != null)
            {
                // A zero referrer in the event is ignored.
                if (gameEvent.ReferrerChanged.Referrer != 0)
                {
                    SetNewReferrer((long) gameEvent.ReferrerChanged.Referrer, false);
                    Fsm.Invoke("OnReferrerChanged", (long) gameEvent.ReferrerChanged.Referrer);
                }
            }
            if (gameEvent.Balance != null)
            {
                // Balance events for other referrers are dropped, and the amount is formatted with
                // the stored balance's format and currency, which are null until AllBalances has
                // been filled.
                if ((long) gameEvent.Balance.Referrer != ReferrerId)
                    return;
                
                var balances = Model.GetList<PBalance>("AllBalances", null);
                var balance = balances?.FirstOrDefault(b => (long) b.Referrer == ReferrerId);
                
                var changed = gameEvent.Balance.Amount;
                // A positive amount raises a cash-in notice, a negative one a cash-out notice with
                // its absolute value, and zero raises nothing.
                if (changed > 0)
                {
                    Model.EventManager.Invoke("OnMessageNotify", MessageType.CashIn, 
                        Text.Get("app.rocket_mobile.notify.cash_in", GameUtils.FormatValue(gameEvent.Balance.Amount, balance?.ValueFormat, balance?.Currency)));
                }
                else if(changed < 0)
                {
                    Model.EventManager.Invoke("OnMessageNotify", MessageType.CashOut, 
                        Text.Get("app.rocket_mobile.notify.cash_out", GameUtils.FormatValue(Math.Abs(gameEvent.Balance.Amount), balance?.ValueFormat, balance?.Currency)));
                }
            }
        }

        private void SetNewReferrer(long referrerId, bool isNotify)
        {
            if (_lastReferrerId != referrerId)
            {
                // The notice appears only for a switch between two nonzero referrers and only when
                // the model change triggered it, not a server event.
                if (isNotify && _lastReferrerId != 0 && referrerId != 0)
                {
                    Model.EventManager.Invoke("OnMessageNotify", MessageType.Referrer, 
                        Text.Get("app.rocket_mobile.notify.change_referrer"));
                }
                
                _lastReferrerId = referrerId;
            }

            // Re-selects the stored balance for the new referrer; before the first balance update
            // there is no list, so nothing changes.
            var balances = Model.GetList<PBalance>("AllBalances", null);
            if (balances != null)
            {
                SinglePlayerBalanceUpdate(balances);
            }
        }
    }
}
