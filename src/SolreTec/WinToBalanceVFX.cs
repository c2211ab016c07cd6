/*
 * Flies a coin effect from the win display to the balance display over 0.3, then credits the win
 * to `ViewBalance`. Calls made while a flight is still running stop it and fold its amount into
 * `pendingValue`, so one arrival credits the total. If the credit would push `ViewBalance` past
 * `BalanceValue`, it raises SyncBalance instead, and PlayerMainUI then copies the real balance.
 */
using org.RvnTools.Core;
using org.RvnTools.Core.Path;
using UnityEngine;

namespace SolreTec
{
    public class WinToBalanceVFX : Binder
    {
        public ParticleSystem Coins;
        public ParticleSystem Blow;

        [Space(5)]
        public Transform WinTr;
        public Transform BalanceTr;

        private ulong pendingValue;

        public void Play(ulong addedValue)
        {
            Path?.StopPath();
            // Example: Play(50) and then Play(30) mid-flight leaves pending at 80, and the second
            // flight credits 80. The stopped flight never reaches its own credit.
            pendingValue += addedValue;
            addedValue = pendingValue;
            Blow.Stop();
            Blow.Clear();
            transform.position = WinTr.position;
            var startPos = WinTr.position;
            Coins.Play();
            Path = EasingPath.EasingQuadEaseIn(CPath.Create(),0.3f, 0,1, t =>
            {
                transform.position = Vector3.Lerp(startPos, BalanceTr.position, t);
            }).Action(()=>
            {
                pendingValue = 0;
                transform.position = BalanceTr.position;
                Blow.Play();
                Coins.Stop();

                // Example: view 900, added 80, balance 950: 980 > 950, so the balance is synced to
                // 950 rather than raised.
                if (Model.Get<ulong>("ViewBalance") + addedValue > Model.Get<ulong>("BalanceValue"))
                {
                    Model.EventManager.Invoke("SyncBalance");
                }
                else
                {
                    Model.Set("ViewBalance", Model.Get<ulong>("ViewBalance") + addedValue);
                }
            });
        }
    }
}
