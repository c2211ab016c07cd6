/*
 * Counts Counter from 0 up to value over CountTime / counterMultiplier seconds and waits out the
 * rest of time. It then hides the panel and plays the coin effect with value. With CountTime 1,
 * multiplier 2 and time 2, counting takes 0.5 s and the wait 1.5 s. When counting takes longer
 * than time, the wait is 0.
 */
using System;
using org.RvnTools.Core;
using org.RvnTools.Core.Path;

namespace SolreTec
{
    public class WinPanelAnimations : Binder
    {
        public WinToBalanceVFX WinToBalanceVFX;
        public float CountTime = 1f;
        public ulong Counter;

        public void ShowTimed(float time, ulong value, float counterMultiplier)
        {
            Path?.StopPath();
            gameObject.SetActive(true);
            var countTime = CountTime / counterMultiplier;
            Path = CPath.Create()
                .EasingCubicEaseOut(countTime, 0, 1, t => Counter = (ulong)(value * (double)t))
                .Wait(Math.Max(0, time - countTime))
                .Action(() =>
                {
                    gameObject.SetActive(false);
                    WinToBalanceVFX.Play(value);
                });
        }
    }
}
