/*
 * Keeps the tower's shared state in Model. On start it publishes itself and the floor count, and
 * RestartGame destroys every placed block and zeroes CurrentFloor and BGHeight. HouseBlock reads
 * this instance from Model to get its landing spots and calls AddFloor after a win. All spots are
 * measured from HousePartsParent, one floor per FloorHeight.
 */
using org.RvnTools.Core;
using UnityEngine;

namespace SolreTec.Tower
{
    public class GameLogic : Binder
    {
        public HouseBlock GoldRoofPref;
        public HouseBlock[] HouseBlocksPref;
        public Transform HousePartsParent;

        [Space(5)]
        public int TowerFloorSize = 10;
        public float FloorHeight = 100;
        public float TowerHalfWidth = 100;

        protected override void BindOnStart()
        {
            Model.Set("GameLogicInstance", this);
            Model.Set("TowerFloorSize", TowerFloorSize);
            Model.Set("CurrentFloor", 0);
            AutoBind("RestartGame", OnRestart);
        }

        private void OnRestart()
        {
            // Walks from the last child down, so the loop still holds where Destroy removes a
            // child at once, as the stub's Destroy does.
            for (var i = HousePartsParent.childCount - 1; i >= 0; i--)
            {
                Destroy(HousePartsParent.GetChild(i).gameObject);
            }
            Model.Set("CurrentFloor", 0);
            Model.Set("BGHeight", 0f);
        }

        public Vector3 GetDirectWinPos(float x)
        {
            // The spot lies half a floor above the current floor line. With the parent at y =
            // -400, CurrentFloor 2 and FloorHeight 100, y = -400 + 2.5 * 100 = -150.
            return new Vector3(x, HousePartsParent.position.y + (Model.GetInt("CurrentFloor") + 0.5f) * FloorHeight);
        }

        public Vector3 GetEdgeWinPos(bool right)
        {
            return GetDirectWinPos(HousePartsParent.position.x + (right ? TowerHalfWidth : -TowerHalfWidth));
        }

        public Vector3 GetEdgeLosePos(bool right)
        {
            // A loss lands a full width out from the centre, twice as far as a win at the edge;
            // GetEdgeSlipLosePos moves between the two by t.
            return GetDirectWinPos(HousePartsParent.position.x + (right ? 2 * TowerHalfWidth : -2 * TowerHalfWidth));
        }

        public Vector3 GetEdgeSlipLosePos(bool right, float t)
        {
            return Vector3.Lerp(GetEdgeWinPos(right), GetEdgeLosePos(right), t);
        }

        public void CrumbleTower()
        {
            for (var i = 0; i < HousePartsParent.childCount; i++)
            {
                // Children without a HouseBlock are skipped.
                HousePartsParent.GetChild(i).GetComponent<HouseBlock>()?.AddFallToPath();
            }
        }

        public void AddFloor()
        {
            // Two wins after a restart give CurrentFloor 2 and BGHeight 200 with FloorHeight 100.
            Model.Set("CurrentFloor", Model.GetInt("CurrentFloor") + 1);
            Model.Set("BGHeight", Model.GetFloat("BGHeight") + FloorHeight);
        }
    }
}
