/*
 * Moves one tower block along a CPath held in Path. DropAnimation stops whatever runs and starts a
 * drop shaped by two curves, tilts the block when it slips, and sets LastBlockLanded in Model at
 * the end. AddSlideToPath, AddWinFinish and AddFallToPath add steps through NextPath, to the path
 * that is playing or to a new one. A win ends in GameLogic.AddFloor, and a loss ends in a fall and
 * Destroy. Start positions are read inside Action steps, so they are taken when the step runs, not
 * when it is added.
 */
using System;
using org.RvnTools.Core;
using org.RvnTools.Core.Path;
using UnityEngine;

namespace SolreTec.Tower
{
    public class HouseBlock : Binder
    {
        [NonSerialized] private RectTransform m_tr;
        /// <summary>
        /// Cached after the first lookup. The bool test fetches the component again once the cached
        /// one counts as destroyed.
        /// </summary>
        public RectTransform rectTransform => m_tr ? m_tr : m_tr = GetComponent<RectTransform>();

        public GameObject RoofObj;
        public Vector2 WireAnchoredPos;

        [Space(5)] public float DropTime = 0.5f;
        public float SlipAngle = 15;
        public float SlideTime = 0.3f;
        public float FallTime = 0.5f;
        public float FallDistance = 1500;

        public void DropAnimation(Vector3 endPos, AnimationCurve xCurve, AnimationCurve yCurve, bool right, bool slip)
        {
            Path?.StopPath();
            var startPos = transform.position;
            var startRot = transform.rotation;
            // A slip to the right with SlipAngle 15 ends at -15 degrees about z, and a slip to the
            // left ends at +15. Without a slip the block ends upright.
            var endRot = Quaternion.Euler(0, 0, slip ? (right ? -SlipAngle : SlipAngle) : 0);

            Path = CPath.Create().EasingQuadEaseIn(DropTime, 0, 1, t =>
            {
                // x and y follow separate curves over the same eased t, so the drop can bend
                // sideways, while z keeps its start value.
                transform.position = new Vector3(
                    startPos.x + (endPos.x - startPos.x) * xCurve.Evaluate(t),
                    startPos.y + (endPos.y - startPos.y) * yCurve.Evaluate(t),
                    startPos.z);
                transform.rotation = Quaternion.Lerp(startRot, endRot, t);
            }).Action(() => Model.Set("LastBlockLanded", true));
        }

        public void AddFallToPath()
        {
            var from = Vector3.zero;
            // from is read when this step runs, so the fall starts wherever earlier steps left the
            // block and moves it FallDistance (1500) straight down before destroying it.
            NextPath().Action(() => from = transform.position)
                .EasingQuadEaseIn(FallTime, 0, FallDistance, d => transform.position = from + Vector3.down * d)
                .Action(() => Destroy(gameObject));
        }

        public void AddSlideToPath(bool win)
        {
            var logic = Model.Get<GameLogic>("GameLogicInstance");
            Vector3 from = Vector3.zero, to = Vector3.zero;
            var fromRot = Quaternion.identity;

            NextPath().Action(() =>
            {
                // The side is chosen when the slide starts: a block right of the parent's x goes
                // to the right edge.
                var right = transform.position.x > logic.HousePartsParent.position.x;
                from = transform.position;
                to = win ? logic.GetEdgeWinPos(right) : logic.GetEdgeLosePos(right);
                fromRot = transform.rotation;
            }).EasingCubicEaseInOut(SlideTime, 0, 1, t =>
            {
                transform.position = Vector3.Lerp(from, to, t);
                if (win) transform.rotation = Quaternion.Lerp(fromRot, Quaternion.identity, t);
            });

            // Queued after the slide, so a win adds its floor only once the block has reached the
            // edge.
            if (win) AddWinFinish();
            else AddFallToPath();
        }

        public void AddWinFinish()
        {
            NextPath().Action(() =>
            {
                transform.rotation = Quaternion.identity;
                Model.Get<GameLogic>("GameLogicInstance").AddFloor();
            });
        }

        // What the block does now, or a new path when it does nothing.
        private CPath NextPath()
        {
            return Path is { IsPlaying: true } ? Path : Path = CPath.Create();
        }
    }
}
