/*
 * Animates the claw that hangs a house block, swings it, drops it and plays out the block's fate.
 * On AwaitingBet it resets its flags and creates a block, using the gold roof near the tower top.
 * It hangs the block from one of two wires, lowers the claw and starts an endless swing. On
 * TowerDrop it detaches the block and squashes the wire, then StartDrop raises the claw and picks
 * a drop animation from the swing angle. The win result (OnLastBlockWinChanged) can come before or
 * after the drop. The `winReceived`, `dropped` and `swingDrop` flags pick between a fully
 * determined drop and a provisional drop that WinStateReceived completes.
 */
using System;
using org.RvnTools.Core;
using org.RvnTools.Core.Path;
using UnityEngine;

namespace SolreTec.Tower
{
    public class Claw : Binder
    {
        [NonSerialized] private RectTransform m_tr;
        /// <summary>
        /// Looked up on first use and cached.
        /// </summary>
        public RectTransform rectTransform => m_tr ? m_tr : m_tr = GetComponent<RectTransform>();


        /// <summary>
        /// Anchored positions used by ClawUp and ClawDown.
        /// </summary>
        public Vector2 UpPos;
        public Vector2 DownPos;

        /// <summary>
        /// Blocks with a roof hang from `RoofWireObj`; the unused wire is hidden by zero scale.
        /// </summary>
        [Space(5)] public Transform WireObj;
        public Transform RoofWireObj;

        [Space(5)] 
        public HouseBlock Block;
        /// <summary>
        /// Tracks the current swing direction and is set at the start of each half-swing.
        /// </summary>
        [Space(5)] public bool ToRight = false;

        [Space(5)] public AnimationCurve StraightFallCurve;
        [Space(5)] public AnimationCurve SlightSlipX;
        public AnimationCurve SlightSlipY;

        [Space(5)] public AnimationCurve SwingWinX;
        public AnimationCurve SwingWinY;

        [Space(5)] public float SwingTime = 3;
        public float AngleMax = 45;

        private CPath UpDownPath;
        private CPath HideWirePath;
        private bool Win;
        /// <summary>
        /// Set when the result arrives and cleared in OnBetAwait; together with `dropped` it
        /// decides which side finishes the drop.
        /// </summary>
        private bool winReceived;
        private bool dropped;
        /// <summary>
        /// Marks a provisional drop that swung out while still moving outward, so a later loss
        /// becomes a fall instead of a slide.
        /// </summary>
        private bool swingDrop;

        protected override void BindOnStart()
        {
            AutoBind("RestartGame", OnRestart);
            AutoBind("TakeMoney", OnTake);
            AutoBind("TowerDrop", OnDrop);
            AutoBind("AwaitingBet", OnBetAwait);
            AutoBind<bool>("OnLastBlockWinChanged", WinStateReceived);
        }

        /// <summary>
        /// Destroys the block still hanging or in flight, if any.
        /// </summary>
        private void OnRestart()
        {
            if (Block != null)
            {
                Destroy(Block.gameObject);
            }
        }
        
        private void OnTake()
        {
            ClawUp();
        }

        /// <summary>
        /// If the block has not dropped yet, the result is only stored and StartDrop will use
        /// DropDeterministic. After a provisional drop, the ending is appended. While the block is
        /// still in the air, a swing drop that lost falls and everything else slides. Once it has
        /// landed, a win stops its path and finishes, and a loss crumbles the tower. `Block` is
        /// then cleared.
        /// </summary>
        private void WinStateReceived(bool win)
        {
            Win = win;
            winReceived = true;

            if (!dropped) return;
            
            if (!Model.GetBool("LastBlockLanded"))
            {
                if (swingDrop && !win)
                {
                    Block.AddFallToPath();
                }
                else
                {
                    Block.AddSlideToPath(win);
                }
            }
            else
            {
                if (win)
                {
                   Block.Path?.StopPath();
                   Block.AddWinFinish();
                }
                else
                {
                    var logic = Model.Get<GameLogic>("GameLogicInstance");
                    logic.CrumbleTower();
                }
            }

            Block = null;
        }

        public void OnBetAwait()
        {
            Model.Set("LastBlockLanded",false);
            winReceived = false;
            dropped = false;
            swingDrop = false;
            var logic = Model.Get<GameLogic>("GameLogicInstance");

            // Example: with `TowerFloorSize` 10, floor 8 gives 10 ≥ 10 and the gold roof, while
            // floor 7 gives 9 and a random house.
            if (Model.GetInt("CurrentFloor") + 2 >= Model.GetInt("TowerFloorSize"))
            {
                Block = Instantiate(logic.GoldRoofPref);
            }
            else
            {
                var randomHouse = UnityEngine.Random.Range(0, logic.HouseBlocksPref.Length);
                Block = Instantiate(logic.HouseBlocksPref[randomHouse]);
            }

            if (Block.RoofObj)
            {
                Block.transform.SetParent(RoofWireObj);
                WireObj.localScale = Vector3.zero;
                RoofWireObj.localScale = Vector3.one;
            }
            else
            {
                Block.transform.SetParent(WireObj);
                WireObj.localScale = Vector3.one;
                RoofWireObj.localScale = Vector3.zero;
            }

            // The fresh instance is placed at its wire anchor with unit scale and no rotation.
            Block.rectTransform.anchoredPosition = Block.WireAnchoredPos;
            Block.rectTransform.localScale = Vector3.one;
            Block.rectTransform.localRotation = Quaternion.identity;
            
            ClawDown();
            // Only the swing path is replaced here; the descent runs on `UpDownPath`, so it keeps
            // going.
            Path?.StopPath();
            
            // The integer range gives 0 or 1, so the start direction is a coin toss. Each
            // half-swing takes `SwingTime`/2; with 3, that is 1.5 per side.
            if (UnityEngine.Random.Range(0,2) == 1)
            {
                Path = CPath.CreateLoop()
                    .Action(()=>ToRight = true)
                    .EasingCubicEaseInOut(SwingTime*0.5f,0,1,Swing)
                    .Action(()=>ToRight = false)
                    .EasingCubicEaseInOut(SwingTime*0.5f,1,0,Swing);
            }
            else
            {
                Path = CPath.CreateLoop()
                    .Action(()=>ToRight = false)
                    .EasingCubicEaseInOut(SwingTime*0.5f,1,0,Swing)
                    .Action(()=>ToRight = true)
                    .EasingCubicEaseInOut(SwingTime*0.5f,0,1,Swing);
            }
        }

        /// <summary>
        /// `t` from 0 to 1 maps to −`AngleMax` to `AngleMax`; with 45, t = 0.5 is upright. The
        /// wires are turned 70% back toward upright, so a 45° claw gives about 13.5° wires.
        /// </summary>
        public void Swing(float t)
        {
            transform.rotation = Quaternion.Euler(0, 0, Mathf.Lerp(-AngleMax, AngleMax, t));

            var rotation = Quaternion.Lerp(transform.rotation, Quaternion.identity, 0.7f);
            WireObj.rotation = rotation;
            RoofWireObj.rotation = rotation;
        }

        public void OnDrop()
        {
            Path?.StopPath();
            var logic = Model.Get<GameLogic>("GameLogicInstance");
            // `worldPositionStays` true keeps the block where it is on screen as it moves to the
            // tower parent.
            Block.transform.SetParent(logic.HousePartsParent,true);
            
            // The wire's y scale bounces from 1 to 0.6 over 0.16, then after a 0.04 wait StartDrop
            // runs.
            Path = CPath.Create()
                .EasingBounceEaseOut(0.16f, 1, 0.6f, scaleY =>
                {
                    var scaleVector = new Vector3(1, scaleY, 1);
                    if (Block.RoofObj)
                    {
                        RoofWireObj.localScale = scaleVector;
                    }
                    else
                    {
                        WireObj.localScale = scaleVector;
                    }
                }).Wait(0.04f).Action(StartDrop);
        }

        public void StartDrop()
        {
            dropped = true;
            ClawUp();
            // `angle` is the unsigned tilt from vertical. `right` is true when the claw's right
            // axis points upward, that is, for positive Z rotation.
            var angle = Vector2.Angle(Vector2.down, -transform.up);
            var right = Vector2.Dot(Vector2.down, transform.right) < 0;

            if (winReceived)
            {
                DropDeterministic(angle, right);
            }
            else
            {
                DropPreStateReceived(angle, right);
            }
            
        }

        /// <summary>
        /// The bands are at most 12.5°, at most 40°, and steeper. Near-straight drops head for
        /// GetEdgeWinPos on the `ToRight` side. In the middle band, moving in the tilt's direction
        /// swings to the lose position and sets `swingDrop`; otherwise the block slips toward the
        /// opposite side at 0.35. Steeper drops swing to the lose position. WinStateReceived later
        /// appends the ending.
        /// </summary>
        private void DropPreStateReceived(float angle, bool right)
        {
            var endPos = Vector3.zero;
            AnimationCurve xCurve, yCurve;
            
            var logic = Model.Get<GameLogic>("GameLogicInstance");

            if (angle <= 12.5f)
            {
                endPos = logic.GetEdgeWinPos(ToRight);
                xCurve = StraightFallCurve;
                yCurve = StraightFallCurve;

                Block.DropAnimation(endPos, xCurve, yCurve, ToRight,false);
            }
            else if (angle <= 40)
            {
                if (right == ToRight)
                {
                    xCurve = SwingWinX;
                    yCurve = SwingWinY;
                    endPos = logic.GetEdgeLosePos(right);
                    swingDrop = true;
                    Block.DropAnimation(endPos, xCurve, yCurve, right,false);
                }
                else
                {
                    xCurve = SlightSlipX;
                    yCurve = SlightSlipY;
                    endPos = logic.GetEdgeSlipLosePos(!right, 0.35f);
                    Block.DropAnimation(endPos, xCurve, yCurve, !right,true);
                }
            }
            else
            {
                xCurve = SwingWinX;
                yCurve = SwingWinY;
                endPos = logic.GetEdgeLosePos(right);
                swingDrop = true;
                Block.DropAnimation(endPos, xCurve, yCurve, right, false);
            }
        }

        /// <summary>
        /// Same angle bands, but the outcome is known, so the ending is appended at once. Example:
        /// a win at 30° with `right` true and `ToRight` false slips toward the left-side win
        /// position and adds a winning slide.
        /// </summary>
        private void DropDeterministic(float angle, bool right)
        {
            var endPos = Vector3.zero;
            AnimationCurve xCurve, yCurve;
            
            var logic = Model.Get<GameLogic>("GameLogicInstance");
            
            if (Win)
            {
                if (angle <= 12.5f)
                {
                    endPos = logic.GetDirectWinPos(Block.transform.position.x);
                    xCurve = StraightFallCurve;
                    yCurve = StraightFallCurve;
                    
                    Block.DropAnimation(endPos, xCurve, yCurve, right, false);
                    Block.AddWinFinish();
                }
                else if (angle <= 40)
                {
                    if (right == ToRight)
                    {
                        xCurve = SwingWinX;
                        yCurve = SwingWinY;
                        endPos = logic.GetEdgeWinPos(right);

                        Block.DropAnimation(endPos, xCurve, yCurve, right,false);
                        Block.AddWinFinish();
                    }
                    else
                    {
                        xCurve = SlightSlipX;
                        yCurve = SlightSlipY;
                        endPos = logic.GetEdgeWinPos(!right);

                        Block.DropAnimation(endPos, xCurve, yCurve, !right, true);
                        Block.AddSlideToPath(true);
                    }
                }
                else
                {
                    xCurve = SwingWinX;
                    yCurve = SwingWinY;
                    endPos = logic.GetEdgeWinPos(right);
                    
                    Block.DropAnimation(endPos, xCurve, yCurve, right,false);
                    Block.AddWinFinish();
                }
                
                // Clearing `Block` detaches the claw from the dropped block before the next one is
                // created.
                Block = null;
                return;
            }
            
            // A loss with a near-straight drop still slips off, with 0.6 rather than the 0.5 of
            // the middle band.
            if (angle <= 12.5f)
            {
                endPos = logic.GetEdgeSlipLosePos(ToRight, 0.6f);
                xCurve = SlightSlipX;
                yCurve = SlightSlipY;

                Block.DropAnimation(endPos, xCurve, yCurve, ToRight, true);
                Block.AddSlideToPath(false);
            }
            else if (angle <= 40)
            {
                if (right == ToRight)
                {
                    xCurve = SwingWinX;
                    yCurve = SwingWinY;
                    endPos = logic.GetEdgeLosePos(right);
                    
                    Block.DropAnimation(endPos, xCurve, yCurve, right, false);
                    Block.AddFallToPath();
                }
                else
                {
                    xCurve = SlightSlipX;
                    yCurve = SlightSlipY;
                    endPos = logic.GetEdgeSlipLosePos(!right, 0.5f);
                    
                    Block.DropAnimation(endPos, xCurve, yCurve, !right, true);
                    Block.AddSlideToPath(false);
                }
            }
            else 
            {
                xCurve = SwingWinX;
                yCurve = SwingWinY;
                endPos = logic.GetEdgeLosePos(right);
                
                Block.DropAnimation(endPos, xCurve, yCurve, right, false);
                Block.AddFallToPath();
            }
            
            Block = null;
        }

        /// <summary>
        /// Stops any running up or down move so the two never fight, and does nothing if the claw
        /// is already up. `startPos` is captured once, so the lerp runs from a fixed origin. The
        /// rise takes 0.2 against the 0.3 descent.
        /// </summary>
        private void ClawUp()
        {
            UpDownPath?.StopPath();
            if (rectTransform.anchoredPosition != UpPos)
            {
                var startPos = rectTransform.anchoredPosition;
                UpDownPath = CreateNewPath().EasingCircEaseIn(0.2f, 0, 1,
                    t => { rectTransform.anchoredPosition = Vector3.Lerp(startPos, UpPos, t); });
            }
        }
        
        private void ClawDown()
        {
            UpDownPath?.StopPath();
            if (rectTransform.anchoredPosition != DownPos)
            {
                var startPos = rectTransform.anchoredPosition;
                UpDownPath = CreateNewPath().EasingCircEaseOut(0.3f, 0, 1,
                    t => { rectTransform.anchoredPosition= Vector3.Lerp(startPos, DownPos, t); });
            }
        }
    }
}
