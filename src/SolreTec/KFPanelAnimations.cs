/*
 * Shows Value and hides the panel after time seconds. Each call stops the previous timer, so only
 * the newest one hides the panel.
 */
using org.RvnTools.Core;
using org.RvnTools.Core.Path;

namespace SolreTec
{
    public class KFPanelAnimations : Binder
    {
        public ulong Value;

        public void ShowTimed(float time, ulong value)
        {
            Path?.StopPath();
            Value = value;
            gameObject.SetActive(true);
            Path = CPath.Create().Wait(time).Action(() => gameObject.SetActive(false));
        }
    }
}
