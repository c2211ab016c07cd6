/*
 * Show stops any pending hide, so a plain Show stays up. ShowTimed hides the panel after the given
 * seconds. NegativeBalance shows a translated text looked up by key.
 */
using org.RvnTools.Core;
using org.RvnTools.Core.Path;

namespace SolreTec
{
    public class LobbyErrorGeneric : Binder
    {
        public string Message;

        public void Show(string message)
        {
            Path?.StopPath();
            Message = message;
            gameObject.SetActive(true);
        }

        public void ShowTimed(float seconds, string message)
        {
            Show(message);
            Path = CPath.Create().Wait(seconds).Action(() => gameObject.SetActive(false));
        }

        public void NegativeBalance()
        {
            Show(org.RvnTools.Core.Translation.Text.Get("app.errors.negativebalance"));
        }
    }
}
