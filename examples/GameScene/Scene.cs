/*
 * Creates the objects and links that the game's components expect to find in a scene, and drives
 * the stub engine. Build empties the scene and Model first. It then makes the UI tree, the tower
 * with its claw and block prefabs, and the scrolling background, and returns them in one Scene so
 * the examples can read their state. Prefabs hang under an inactive root, so they get no Start or
 * Update, while each prefab itself stays active so that its copies start active. Frames moves the
 * stub clock forward, and Send raises a Model event by name with its arguments.
 */
using org.RvnTools.Core;
using org.RvnTools.Tools.Anims.AnimCore;
using SolreTec.Common.Device;
using SolreTec.Tower;
using UnityEngine;

namespace SolreTec.Examples
{
    // Builds in code what the game's scene file holds, and plays the engine's frames.
    public class Scene
    {
        public PlayerMainUI UI;
        public PlayerInputToolTipButton[] Buttons = new PlayerInputToolTipButton[5];
        public WinToBalanceVFX ToBalance;
        public GameLogic Logic;
        public Claw Claw;
        public BGObjectsLayerT Background;

        public static Scene Build()
        {
            // LoadEmptyScene marks every earlier object destroyed and drops it from Host's list,
            // so objects from a previous Build get no more frames.
            Host.LoadEmptyScene();
            Model.Clear();
            var scene = new Scene();
            var prefabs = new GameObject("Prefabs");
            // Anything under this inactive root is out of the active hierarchy, so Host.RunFrame
            // gives the block and cloud prefabs no Start or Update.
            prefabs.SetActive(false);

            var ui = scene.UI = Add<PlayerMainUI>("PlayerMainUI", null);
            ui.ViewBalanceText = Add<CurrencyDataBindAnimatedPro>("Balance", ui.transform, new Vector2(-800, 450));
            ui.ClickFlash = Add<AxAnim>("ClickFlash", ui.transform);
            ui.BetFlash = Add<AxAnim>("BetFlash", ui.transform);
            ui.ErrorHandler = Add<LobbyErrorGeneric>("Error", ui.transform, active: false);
            ui.WinPanel = Add<WinPanelAnimations>("WinPanel", ui.transform, active: false);
            ui.KFPanel = Add<KFPanelAnimations>("KFPanel", ui.transform, active: false);
            ui.ExitTooltip = Add<ExitingTooltip>("ExitTooltip", ui.transform, active: false);
            ui.InputTooltips = new GameObject[5];
            for (var i = 0; i < 5; i++)
            {
                // Each button sits under its own inactive tooltip, so the button gets no frames
                // until that tooltip object is activated.
                ui.InputTooltips[i] = Add<Transform>("Tooltip" + i, ui.transform, active: false).gameObject;
                scene.Buttons[i] = Add<PlayerInputToolTipButton>("Button", ui.InputTooltips[i].transform);
                scene.Buttons[i].Type = i == 0 ? ECustomInputCode.LeftButton : ECustomInputCode.RightButton;
            }
            var toBalance = scene.ToBalance = ui.WinPanel.WinToBalanceVFX = Add<WinToBalanceVFX>("WinToBalanceVFX", ui.transform);
            toBalance.Coins = toBalance.gameObject.AddComponent<ParticleSystem>();
            toBalance.Blow = toBalance.gameObject.AddComponent<ParticleSystem>();
            toBalance.WinTr = ui.WinPanel.transform;
            toBalance.BalanceTr = ui.ViewBalanceText.transform;

            var logic = scene.Logic = Add<GameLogic>("Tower", null);
            // Tower is a root at the origin, so this transform's world position is (0, -400). With
            // FloorHeight 100, GameLogic.GetDirectWinPos on floor 0 gives y = -400 + 0.5 * 100 =
            // -350.
            logic.HousePartsParent = Add<Transform>("HouseParts", logic.transform, new Vector2(0, -400));
            logic.HouseBlocksPref = new[] { Block("House0", prefabs), Block("House1", prefabs) };
            logic.GoldRoofPref = Block("GoldRoof", prefabs);
            logic.GoldRoofPref.RoofObj = Add<Transform>("Roof", logic.GoldRoofPref.transform).gameObject;

            var claw = scene.Claw = Add<Claw>("Claw", logic.transform, new Vector2(0, 600));
            claw.UpPos = new Vector2(0, 600);
            claw.DownPos = new Vector2(0, 400);
            claw.WireObj = Add<Transform>("Wire", claw.transform, new Vector2(0, -50));
            claw.RoofWireObj = Add<Transform>("RoofWire", claw.transform, new Vector2(0, -50));
            // One curve object serves four fields. The stub evaluates it in straight lines, so
            // every t maps to itself, for example 0.3 to 0.3.
            claw.StraightFallCurve = claw.SlightSlipX = claw.SlightSlipY = claw.SwingWinY = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            // Evaluated in straight lines, t = 0.25 gives 0.4 (halfway from 0 to 0.8) and t = 0.75
            // gives 0.9.
            claw.SwingWinX = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 0.8f), new Keyframe(1, 1));

            var layer = scene.Background = Add<BGObjectsLayerT>("Background", null);
            layer.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            layer.TargetParent = Add<RectTransform>("Container", layer.transform);
            layer.TargetParent.sizeDelta = new Vector2(1920, 1080);
            layer.Pools = new BGScrollObjectPoolT[2];
            for (var i = 0; i < 2; i++)
            {
                layer.Pools[i] = Add<BGScrollObjectPoolT>("Pool" + i, layer.TargetParent);
                layer.Pools[i].Prefab = Add<BGScrollObjectT>("Cloud" + i, prefabs.transform);
                layer.Pools[i].Prefab.InitRect = new Vector2(80, 80);
            }
            layer.SpawnSides = new BGObjectsLayerT.SpawnSide { Left = true, Top = true, Right = true };
            layer.StartSpawnHeight = 50;
            layer.StopSpawnHeight = 2000;
            layer.ObjectDistanceY = 40;
            layer.ObjectYDistanceRandom = 10;
            layer.Rand = new BGObjectsLayerT.RandomData
            {
                RotationSpeedMin = -30, RotationSpeedMax = 30,
                SelfSpeedMin = new Vector2(50, -20), SelfSpeedMax = new Vector2(120, 20),
                DistanceMin = 0.5f, DistanceMax = 1, ModifyScale = true,
            };
            return scene;
        }

        // Runs frames of 1/60 s for that many seconds.
        public static void Frames(float seconds)
        {
            // Runs one frame per 1/60 step while the summed time is below seconds, so one second
            // gives about 60 frames. Float rounding in the sum can add one frame, and zero or a
            // negative value runs none.
            for (var t = 0f; t < seconds; t += 1 / 60f) Host.RunFrame(1 / 60f);
        }

        // What the game's server and the cabinet's buttons send.
        public static void Send(string name, params object[] args) => Model.EventManager.Invoke(name, args);

        private static HouseBlock Block(string name, GameObject prefabs)
        {
            var block = Add<HouseBlock>(name, prefabs.transform);
            block.WireAnchoredPos = new Vector2(0, -60);
            return block;
        }

        /// <summary>
        /// Makes a named object under parent, where null gives a root. SetParent with false keeps
        /// the local values, and the position and active flag are set after it. GetComponent is
        /// tried first because every stub GameObject already carries a RectTransform, so
        /// Add&lt;Transform&gt; and Add&lt;RectTransform&gt; return that one instead of adding a
        /// second.
        /// </summary>
        private static T Add<T>(string name, Transform parent, Vector2 position = default, bool active = true) where T : Component, new()
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.localPosition = position;
            go.SetActive(active);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
    }
}
