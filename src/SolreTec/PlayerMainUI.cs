/*
 * Drives the main game screen's overlay UI from named model events that BindOnStart binds. The
 * model keys `BalanceValue`, `ViewBalance`, `CanLeaveToLobby` and `BetIsDisplayed` are the state
 * it shares with the rest of the game. It copies the real balance into the displayed one and shows
 * the win and KF panels. It keeps at most one entry of `InputTooltips` visible at a time and runs
 * the exit-hold tooltip from double-button input. Error and warning text goes through
 * `ErrorHandler`.
 */
using org.RvnTools.Core;
using SolreTec.Common.Device;
using UnityEngine;

namespace SolreTec
{
    public class PlayerMainUI : Binder
    {
        public CurrencyDataBindAnimatedPro ViewBalanceText;
        public org.RvnTools.Tools.Anims.AnimCore.AxAnim ClickFlash;
        public org.RvnTools.Tools.Anims.AnimCore.AxAnim BetFlash;

        private static float BalanceChangeAnimTime = 1f;

        [Space(5)]
        public LobbyErrorGeneric ErrorHandler;
        public WinPanelAnimations WinPanel;
        public KFPanelAnimations KFPanel;
        public GameObject[] InputTooltips;
        public ExitingTooltip ExitTooltip;

        /// <summary>
        /// The mid-game bindings hard-code indices 1 to 4 into `InputTooltips`, and
        /// ShowStartInputTooltip uses index 0. The inspector order of that array must match: start,
        /// generic, Frogger, Balloon, Tower.
        /// </summary>
        protected override void BindOnStart()
        {
            AutoBind("SyncBalance", SyncBalance);
            AutoBind<ulong, float, float>("UI_ShowWinSum", ShowWinSum);
            AutoBind("UI_HideAllTooltips", HideAllTooltips);
            AutoBind("UI_ShowStartTooltip", ShowStartInputTooltip);
            AutoBind("UI_MidGameTooltipGeneric", () => ShowTooltip(1));
            AutoBind("UI_MidGameTooltipFrogger", () => ShowTooltip(2));
            AutoBind("UI_MidGameTooltipBalloon", () => ShowTooltip(3));
            AutoBind("UI_MidGameTooltipTower", () => ShowTooltip(4));
            AutoBind<ECustomInputCode, EButtonMode>("OnPlayerInputEvent", InputReceived);
            AutoBind("OnBetValueChanged", BetChanged);
            AutoBind<bool>("OnCanLeaveToLobbyChanged", LobbyLeaveChanged);
            AutoBind("StartHoldExit", ShowExitingTooltip);
            AutoBind("StopHoldExit", HideExitingTooltip);
            AutoBind("UI_CantLeaveToLobby", ShowCantLeaveToLobbyTooltip);
            AutoBind("UI_InsufficientBalance", ShowInsufficientBalanceTooltip);
            AutoBind<ulong, float>("UI_ShowKFPanel", ShowKF);
            AutoBind<string>("UI_ShowErrorMessage", ShowError);
        }

        private void ShowKF(ulong value, float time)
        {
            KFPanel.ShowTimed(time,value);
        }

        
        /// <summary>
        /// `ClickFlash` plays on every button release, whatever the input code. The exit hold only
        /// reacts to `DoubleButton`, and only while the model allows leaving: pressing it starts
        /// the hold and releasing it hides the tooltip and stops the hold.
        /// </summary>
        private void InputReceived(ECustomInputCode input, EButtonMode mode)
        {
            if (mode == EButtonMode.Up)
            {
                ClickFlash.Play();
            }
            
            if (Model.GetBool("CanLeaveToLobby"))
            {
                if (input == ECustomInputCode.DoubleButton && mode == EButtonMode.Down)
                {
                    ShowExitingTooltip();
                }

                else if (input == ECustomInputCode.DoubleButton && mode == EButtonMode.Up)
                {
                    HideExitingTooltip();
                }
            }
        }

        /// <summary>
        /// When leaving becomes disallowed, a hold already in progress is stopped and hidden. Only
        /// false is acted on; true waits for the next double-button press.
        /// </summary>
        private void LobbyLeaveChanged(bool val)
        {
            if (!val)
            {
                HideExitingTooltip();
            }
        }


        /// <summary>
        /// The flash is suppressed while the bet is not on screen, so bet changes made in the
        /// background stay silent.
        /// </summary>
        private void BetChanged()
        {
            if (Model.GetBool("BetIsDisplayed"))
            {
                BetFlash.Play();
            }
        }

        /// <summary>
        /// Snaps the displayed balance straight to the real one. WinToBalanceVFX raises this event
        /// when adding a win would push `ViewBalance` past `BalanceValue`.
        /// </summary>
        public void SyncBalance()
        {
            Model.Set("ViewBalance", Model.Get<ulong>("BalanceValue"));
            Model.Refresh("ViewBalance");
        }

        /// <summary>
        /// A win of zero shows no panel at all; any other value is handed to `WinPanel` with its
        /// time and counter multiplier.
        /// </summary>
        public void ShowWinSum(ulong value,float time, float counterMultiplier)
        {
            if (value == 0)
            {
                return;
            }
            WinPanel.ShowTimed(time,value,counterMultiplier);
        }

        public void HideAllTooltips()
        {
            foreach (var tooltip in InputTooltips)
            {
                tooltip.SetActive(false);
            }
        }

        public void ShowStartInputTooltip()
        {
            // Hiding every tooltip first guarantees only the start tooltip remains active.
            HideAllTooltips();
            InputTooltips[0].SetActive(true);
        }

        /// <summary>
        /// `arrayID` indexes `InputTooltips` directly; the values bound in BindOnStart are 1 to 4.
        /// </summary>
        public void ShowTooltip(int arrayID)
        {
            HideAllTooltips();
            InputTooltips[arrayID].SetActive(true);
        }
        
        /// <summary>
        /// `ExitTooltip` is not part of `InputTooltips`, so HideAllTooltips leaves it alone. The
        /// object is activated before StartHold so the hold begins on a visible tooltip.
        /// </summary>
        public void ShowExitingTooltip()
        {
            HideAllTooltips();
            ExitTooltip.gameObject.SetActive(true);
            ExitTooltip.StartHold();
        }
        
        /// <summary>
        /// The hold is stopped before the object is deactivated, so it cannot keep running on a
        /// hidden tooltip.
        /// </summary>
        public void HideExitingTooltip()
        {
            ExitTooltip.StopHold();
            ExitTooltip.gameObject.SetActive(false);
        }

        public void ShowError(string errorMessage)
        {
            // The incoming message is passed as an argument to the translated
            // `app.errors.something` text rather than shown raw.
            ErrorHandler.Show(org.RvnTools.Core.Translation.Text.Get("app.errors.something", errorMessage));
        }
        
        public void ShowCantLeaveToLobbyTooltip()
        {
            // A timed message with duration 2, unlike ShowError, which uses the untimed Show.
            ErrorHandler.ShowTimed(2,org.RvnTools.Core.Translation.Text.Get("app.errors.midgameexit"));  
        }
        
        public void ShowInsufficientBalanceTooltip()
        {
            ErrorHandler.NegativeBalance();
        }
    }
}
