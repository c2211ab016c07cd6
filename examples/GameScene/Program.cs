/*
 * Seeds the random numbers from the first argument (7 when there is none) and builds the scene. It
 * then walks a fixed script. Each step sets Model values, sends a named event as the server or a
 * button would, runs frames so that Start and Update happen and timed effects move on, and prints
 * one line read back from the components. All steps share one scene and one Model, so the balance,
 * the floors and the claw's place carry from each step into the next. A Print shows a timed effect
 * only after enough Frames have run since its Send.
 */
using System;
using System.Linq;
using org.RvnTools.Core;
using SolreTec.Common.Device;
using SolreTec.Examples;
using UnityEngine;
using static SolreTec.Examples.Scene;

// Plays Unity's part for the game's components: builds the scene, runs frames and sends what the server and the buttons send.
UnityEngine.Random.InitState(args.Length > 0 ? int.Parse(args[0]) : 7);
var scene = Build();
var ui = scene.UI;
// Host.RunFrame sends Start to new active behaviours, so this short run gives each of them its
// Start before any event is sent.
Frames(0.1f);

void Print(string step, string shown) => Console.WriteLine($"{step,-28} {shown}");
string Tooltips() => string.Join(" ", ui.InputTooltips.Select(t => t.activeSelf ? "on" : "-"));
// Counts only the active children of each pool, so objects that a pool keeps hidden are not
// counted.
string Tower() => $"CurrentFloor={Model.GetInt("CurrentFloor")} BGHeight={Model.GetFloat("BGHeight")} blocks={scene.Logic.HousePartsParent.childCount} " +
                  $"background objects={scene.Background.Pools.Sum(p => Enumerable.Range(0, p.transform.childCount).Count(i => p.transform.GetChild(i).gameObject.activeSelf))}";
// The angle is taken between straight down and the claw's own down axis, so 0.0 means the claw
// hangs straight.
string Claw() => $"claw at {scene.Claw.rectTransform.anchoredPosition}, angle {Vector2.Angle(Vector2.down, -scene.Claw.transform.up):F1}, block {scene.Claw.Block?.name ?? "none"}";

Model.Set("BalanceValue", 1000UL);
Send("SyncBalance");
Print("balance synced", $"ViewBalance={Model.Get<ulong>("ViewBalance")} text={ui.ViewBalanceText.Text}");

Send("UI_ShowStartTooltip");
Print("start tooltip", Tooltips());
Send("UI_MidGameTooltipTower");
Print("mid-game tooltip (Tower)", Tooltips());
Frames(0.1f);

Send("OnPlayerInputEvent", ECustomInputCode.RightButton, EButtonMode.Down);
Frames(0.2f);
Print("button down", $"scale {scene.Buttons[4].transform.localScale.x:F2}");
Send("OnPlayerInputEvent", ECustomInputCode.RightButton, EButtonMode.Up);
Frames(0.2f);
Print("button up", $"scale {scene.Buttons[4].transform.localScale.x:F2}, click flash playing={ui.ClickFlash.IsPlaying}");

Send("RestartGame");
Send("AwaitingBet");
Frames(1.3f);
Print("round 1: AwaitingBet", Claw());
Send("TowerDrop");
// Set after TowerDrop is sent but before any frame runs, so anything that reads it during the
// following frames already sees true.
Model.Set("LastBlockWin", true);
Frames(2);
Print("round 1: drop, win", Tower());

Send("TakeMoney");
Frames(0.5f);
Print("TakeMoney", Claw());

Send("AwaitingBet");
Frames(0.8f);
Send("TowerDrop");
Frames(1);
Print("round 2: drop, landed", $"LastBlockLanded={Model.GetBool("LastBlockLanded")} {Tower()}");
// Set only after the block has landed and one second of frames has run, so the lose result arrives
// late in the fall.
Model.Set("LastBlockWin", false);
Frames(1.5f);
Print("round 2: lose, crumbled", Tower());
Send("RestartGame");
Frames(0.5f);
Print("RestartGame", Tower());

Model.Set("BalanceValue", 1500UL);
Send("UI_ShowWinSum", 500UL, 2f, 1f);
Frames(0.5f);
Print("win sum", $"panel shown={ui.WinPanel.gameObject.activeSelf} counter={ui.WinPanel.Counter}");
Frames(1.7f);
Print("win sum: coins fly", $"panel shown={ui.WinPanel.gameObject.activeSelf} coins={scene.ToBalance.Coins.isPlaying} at {scene.ToBalance.transform.position}");
Frames(0.5f);
Print("win sum: at the balance", $"ViewBalance={Model.Get<ulong>("ViewBalance")} text={ui.ViewBalanceText.Text}");

Send("UI_ShowKFPanel", 250UL, 1f);
Print("KF panel", $"shown={ui.KFPanel.gameObject.activeSelf} value={ui.KFPanel.Value}");
Frames(1.2f);
Print("KF panel after 1.2 s", $"shown={ui.KFPanel.gameObject.activeSelf}");

Send("UI_ShowErrorMessage", "connection lost");
Print("error message", ui.ErrorHandler.Message);
Send("UI_CantLeaveToLobby");
Print("can't leave to lobby", ui.ErrorHandler.Message);
Frames(2.1f);
Print("after 2 s", $"error shown={ui.ErrorHandler.gameObject.activeSelf}");
Send("UI_InsufficientBalance");
Print("insufficient balance", ui.ErrorHandler.Message);

Model.Set("CanLeaveToLobby", true);
Send("OnPlayerInputEvent", ECustomInputCode.DoubleButton, EButtonMode.Down);
Frames(1);
Print("hold to exit", $"shown={ui.ExitTooltip.gameObject.activeSelf} progress={ui.ExitTooltip.Progress:F2}");
Send("OnPlayerInputEvent", ECustomInputCode.DoubleButton, EButtonMode.Up);
Print("released", $"shown={ui.ExitTooltip.gameObject.activeSelf} progress={ui.ExitTooltip.Progress:F2}");
