/*
 * Animates a tooltip button's scale from player input events bound at start: a press of its own
 * code eases it toward 0.9, a release eases it back to 1, and the running tween is stopped first.
 */
using org.RvnTools.Core;
using org.RvnTools.Core.Path;
using SolreTec.Common.Device;
using UnityEngine;

namespace SolreTec
{
    public class PlayerInputToolTipButton : Binder
    {
        public ECustomInputCode Type;

        protected override void BindOnStart()
        {
            AutoBind<ECustomInputCode, EButtonMode>("OnPlayerInputEvent", OnPlayerInput);
        }

        protected override void OnDisable() 
        {
            base.OnDisable();
            // Stops any running tween and resets the scale, so a re-enabled button never starts
            // shrunk.
            Path?.StopPath();
            transform.localScale = Vector3.one;
        }

        private void OnPlayerInput(ECustomInputCode input, EButtonMode mode)
        {
            // A double-button press releases this button when it is bound to another code.
            if (input == ECustomInputCode.DoubleButton && mode == EButtonMode.Down && Type != input)
            {
                BtnUp();
                return;
            }
            
            if (input != Type || mode == EButtonMode.None) return;
            Path?.StopPath();
            switch (mode)
            {
                case EButtonMode.Up:
                    BtnUp();    
                    break;
                case EButtonMode.Down:
                    BtnDown();
                    break;
                // Any mode other than Up or Down is treated as a release.
                default: 
                    BtnUp();
                    break;
            }
        }

        private void BtnDown()
        {
            // Starts from the current x scale, so an interrupted tween continues without a jump;
            // the callback keeps all three axes equal.
            Path = EasingPath.EasingCubicEaseOut(CPath.Create(), 0.08f, transform.localScale.x, 0.9f, s =>
            {
                transform.localScale = new Vector3(s, s, s);
            });
        }
        
        private void BtnUp()
        {
            Path = EasingPath.EasingCubicEaseIn(CPath.Create(), 0.08f, transform.localScale.x, 1f, s =>
            {
                transform.localScale = new Vector3(s, s, s);
            });
        }
    }
}
