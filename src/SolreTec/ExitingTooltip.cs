/*
 * StartHold stops any running hold, then eases Progress from 0 to 1 over HoldTime seconds.
 * StopHold ends the path and zeroes Progress.
 */
using org.RvnTools.Core;
using org.RvnTools.Core.Path;

namespace SolreTec
{
    public class ExitingTooltip : Binder
    {
        public float HoldTime = 2f;
        public float Progress;

        public void StartHold()
        {
            StopHold();
            Path = EasingPath.EasingQuadEaseIn(CPath.Create(), HoldTime, 0, 1, p => Progress = p);
        }

        public void StopHold()
        {
            Path?.StopPath();
            Progress = 0;
        }
    }
}
