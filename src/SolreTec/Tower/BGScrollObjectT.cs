/*
 * Drifts and spins a background scroll object each frame and deactivates it once it strays too far
 * from its layer's target parent.
 */
using UnityEngine;

namespace SolreTec.Tower
{
    public class BGScrollObjectT : MonoBehaviour
    {
        public float DistanceMultiplier = 1;
        
        public Vector2 InitRect;
        public BGObjectsLayerT Layer;
        public Vector2 SelfSpeed;
        public float RotationSpeed;

        private void Update()
        {
            // The offset scales with frame time: SelfSpeed (10,0), multiplier 2 and deltaTime 0.02
            // move it 0.4 units right.
            var diff = (Vector3)(DistanceMultiplier * Time.deltaTime * SelfSpeed);
            var rot = Quaternion.Euler(0, 0, transform.eulerAngles.z + RotationSpeed * Time.deltaTime);
            transform.SetLocalPositionAndRotation(transform.localPosition + diff, rot);

            if (IsOutOfContainer())
            {
                gameObject.SetActive(false);
            }
        } 
        
        public void SetScale(float scale)
        {
            var rt = GetComponent<RectTransform>();
            // Sizes relative to InitRect, so repeated calls never compound: (100,50) at 1.5 gives
            // (150,75).
            rt.sizeDelta = InitRect * scale;
        }

        private bool IsOutOfContainer()
        {
            
            var distance = Vector2.Distance(transform.position, Layer.TargetParent.position);
            return distance > Layer.MaxDistance;
        }
    }
}
