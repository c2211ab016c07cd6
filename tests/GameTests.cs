/*
 * Checks the main UI's reactions to the game's events and inputs. Each test sends named events and
 * Model values to a freshly built scene, advances time with Frames, and asserts on transforms,
 * active objects and texts. Two checks at different times bracket a duration: for example, checks
 * at 0.6 and 1.1 seconds place an end between them.
 */
using System.Linq;
using org.RvnTools.Core;
using SolreTec;
using SolreTec.Common.Device;
using SolreTec.Examples;
using UnityEngine;
using Xunit;
using static SolreTec.Examples.Scene;

// The engine stand-in and the Model are static: the game's tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from the example's scene, built anew on an empty scene and Model, and started.
public abstract class SceneTest
{
    protected readonly Scene scene;
    protected PlayerMainUI UI => scene.UI;

    protected SceneTest()
    {
        // Seeding UnityEngine.Random makes the scene's random choices repeat from run to run, so
        // counts such as the background's spawns stay stable.
        UnityEngine.Random.InitState(1);
        scene = Build();
        // Binder components bind their handlers in Start, which runs on their first frame, so
        // events sent before this frame would find no handlers.
        Frames(0.1f);
    }

    protected static void Input(ECustomInputCode input, EButtonMode mode) => Send("OnPlayerInputEvent", input, mode);
}

public class MainUITests : SceneTest
{
    [Fact]
    public void ToolTipButtonEasesOnItsOwnButtonAndIsReleasedByDoubleButtonOrHiding()
    {
        Send("UI_ShowStartTooltip");
        Frames(0.1f);
        var button = scene.Buttons[0].transform;
        Input(ECustomInputCode.LeftButton, EButtonMode.Down);
        Frames(0.2f);
        // Easing steps set exactly their target once their time is spent, which lets this exact
        // float comparison pass.
        Assert.Equal(0.9f, button.localScale.x);
        Input(ECustomInputCode.LeftButton, EButtonMode.Up);
        Frames(0.2f);
        Assert.Equal(1f, button.localScale.x);

        Input(ECustomInputCode.LeftButton, EButtonMode.Down);
        // With the left button still down, a right press must not release the button; only the
        // double button below does.
        Input(ECustomInputCode.RightButton, EButtonMode.Down);
        Frames(0.2f);
        Assert.Equal(0.9f, button.localScale.x);
        Input(ECustomInputCode.DoubleButton, EButtonMode.Down);
        Frames(0.2f);
        Assert.Equal(1f, button.localScale.x);

        Input(ECustomInputCode.LeftButton, EButtonMode.Down);
        Frames(0.04f);
        // Hiding the tooltips 0.04 seconds into a press must restore the full scale at once, with
        // no further frame.
        Send("UI_HideAllTooltips");
        Assert.Equal(Vector3.one, button.localScale);
    }

    [Fact]
    public void SyncBalanceShowsTheBalanceEvenWhenUnchanged()
    {
        Model.Set("BalanceValue", 1000UL);
        Send("SyncBalance");
        Assert.Equal(1000UL, Model.Get<ulong>("ViewBalance"));
        Assert.Equal("1000", UI.ViewBalanceText.Text);
        // Model.Set ignores a value equal to the stored one, so after the text is blanked only a
        // fresh announcement of ViewBalance by the sync can restore "1000".
        UI.ViewBalanceText.Text = "";
        Send("SyncBalance");
        Assert.Equal("1000", UI.ViewBalanceText.Text);
    }

    [Fact]
    public void WinSumAndKFPanelShowForTheirTime()
    {
        Send("UI_ShowWinSum", 0UL, 1f, 1f);
        Assert.False(UI.WinPanel.gameObject.activeSelf);
        Send("UI_ShowWinSum", 500UL, 1f, 1f);
        Send("UI_ShowKFPanel", 250UL, 0.5f);
        Assert.True(UI.WinPanel.gameObject.activeSelf);
        Assert.Equal(250UL, UI.KFPanel.Value);
        // The KF panel closes between 0.5 and 0.6 seconds while the win panel stays; after 1.1
        // seconds in all, the counter has reached the full 500 and the panel is gone.
        Frames(0.6f);
        Assert.False(UI.KFPanel.gameObject.activeSelf);
        Assert.True(UI.WinPanel.gameObject.activeSelf);
        Frames(0.5f);
        Assert.Equal(500UL, UI.WinPanel.Counter);
        Assert.False(UI.WinPanel.gameObject.activeSelf);
    }

    [Fact]
    public void TooltipsShowOneAtATime()
    {
        // One character per tooltip in order, 1 for shown, so "10000" means only the start tooltip
        // is shown.
        string Shown() => string.Concat(UI.InputTooltips.Select(t => t.activeSelf ? "1" : "0"));
        Send("UI_ShowStartTooltip");
        Assert.Equal("10000", Shown());
        var midGame = new[] { "UI_MidGameTooltipGeneric", "UI_MidGameTooltipFrogger", "UI_MidGameTooltipBalloon", "UI_MidGameTooltipTower" };
        for (var i = 0; i < 4; i++)
        {
            Send(midGame[i]);
            // Mid-game tooltip i sits at index i + 1; for i = 2 the expected string is "000" + "1"
            // + "0" = "00010".
            Assert.Equal(new string('0', i + 1) + "1" + new string('0', 3 - i), Shown());
        }
        Send("UI_HideAllTooltips");
        Assert.Equal("00000", Shown());
    }

    [Fact]
    public void FlashesPlayOnAnyUpAndOnBetChangesWhileTheBetIsDisplayed()
    {
        Input(ECustomInputCode.RightButton, EButtonMode.Down);
        Assert.False(UI.ClickFlash.IsPlaying);
        Input(ECustomInputCode.RightButton, EButtonMode.Up);
        // A CPath starts with IsPlaying true, so a flash started by Play reads as playing before
        // any frame passes.
        Assert.True(UI.ClickFlash.IsPlaying);

        Model.Set("BetValue", 10UL);
        Assert.False(UI.BetFlash.IsPlaying);
        Model.Set("BetIsDisplayed", true);
        Model.Set("BetValue", 20UL);
        Assert.True(UI.BetFlash.IsPlaying);
    }

    [Fact]
    public void HoldToExitOnlyWhileTheLobbyCanBeLeft()
    {
        var exit = UI.ExitTooltip;
        Input(ECustomInputCode.DoubleButton, EButtonMode.Down);
        Assert.False(exit.gameObject.activeSelf);

        Model.Set("CanLeaveToLobby", true);
        Input(ECustomInputCode.DoubleButton, EButtonMode.Down);
        Frames(0.5f);
        Assert.True(exit.gameObject.activeSelf);
        Assert.True(exit.Progress > 0);
        Input(ECustomInputCode.DoubleButton, EButtonMode.Up);
        Assert.False(exit.gameObject.activeSelf);

        Input(ECustomInputCode.DoubleButton, EButtonMode.Down);
        // Losing the right to leave during a hold hides the tooltip and resets its progress to
        // zero.
        Model.Set("CanLeaveToLobby", false);
        Assert.False(exit.gameObject.activeSelf);
        Assert.Equal(0, exit.Progress);
    }

    [Fact]
    public void ErrorsShowTheirTexts()
    {
        var error = UI.ErrorHandler;
        Send("UI_ShowErrorMessage", "timeout");
        Assert.Equal("Something went wrong: timeout", error.Message);
        Send("UI_CantLeaveToLobby");
        Assert.Equal("You can't leave to the lobby in the middle of a game", error.Message);
        Frames(1.9f);
        Assert.True(error.gameObject.activeSelf);
        Frames(0.2f);
        Assert.False(error.gameObject.activeSelf);
        Send("UI_InsufficientBalance");
        Assert.True(error.gameObject.activeSelf);
        Assert.Equal("Insufficient balance", error.Message);
    }

    [Fact]
    public void WinFliesToTheBalanceOrSyncsItWhenItWouldPassIt()
    {
        Model.Set("ViewBalance", 1000UL);
        Model.Set("BalanceValue", 1500UL);
        Send("UI_ShowWinSum", 300UL, 1f, 1f);
        // 1000 + 300 = 1300 stays within the 1500 balance, so the coins fly and the shown balance
        // becomes 1300, with the flyer resting on the balance text's position.
        Frames(1.1f);
        Assert.True(scene.ToBalance.Coins.isPlaying);
        Frames(0.4f);
        Assert.Equal(1300UL, Model.Get<ulong>("ViewBalance"));
        Assert.Equal(scene.ToBalance.BalanceTr.position, scene.ToBalance.transform.position);

        // A further 300 would give 1600, past 1500, so the shown balance is synced to 1500
        // instead.
        scene.ToBalance.Play(300);
        Frames(0.4f);
        Assert.Equal(1500UL, Model.Get<ulong>("ViewBalance"));
    }
}
