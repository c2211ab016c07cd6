/*
 * Spawns decorative background objects as the model value `BGHeight` rises. RestartGame calls
 * ResetPool, which records the enabled spawn sides, resets every pool, picks the first spawn
 * height and turns spawning on. A loop then runs CheckForSpawn every 0.2. Each time `BGHeight`
 * passes `nextSpawnHeight`, one object is taken from a random pool and placed on a random enabled
 * edge of `TargetParent`. It gets random drift, rotation and distance, and optionally a scale.
 * Spawning latches off once `BGHeight` reaches `StopSpawnHeight` and restarts only on the next
 * reset.
 */
using System;
using System.Collections.Generic;
using org.RvnTools.Core;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SolreTec.Tower {
    public class BGObjectsLayerT : Binder
    {
        [Serializable]
        public struct RandomData
        {
            public float RotationSpeedMin;
            public float RotationSpeedMax;

            [Space(5)]
            public Vector2 SelfSpeedMin;
            public Vector2 SelfSpeedMax;
            
            [Space(5)]
            public float DistanceMin;
            public float DistanceMax;
            
            [Space(5)]
            public bool ModifyScale;
        }
    
        [Serializable]
        public struct SpawnSide
        {
            public bool Top;
            public bool Right;
            public bool Left;
            public bool Bottom;
        }
        
        public RectTransform TargetParent;
        
        [Space(5)]
        public BGScrollObjectPoolT[] Pools;
        
        public SpawnSide SpawnSides;   
        
        [Space(5)]
        public float StartSpawnHeight;
        public float StopSpawnHeight;
        
        [Space(5)]
        public float ObjectDistanceY;

        [Space(5)] 
        public RandomData Rand;
       

        /// <summary>
        /// Jitter applied to both the first spawn height and each spacing step. With
        /// `StartSpawnHeight` 500 and jitter 100, the first spawn falls anywhere between 400 and
        /// 600.
        /// </summary>
        public float ObjectYDistanceRandom = 100;

        private RectTransform rt;
        
        /// <summary>
        /// False until ResetPool runs, so the loop spawns nothing before the first RestartGame.
        /// </summary>
        private bool canSpawn = false;
        private float nextSpawnHeight;
        
        /// <summary>
        /// Holds side codes 0 = left, 1 = top, 2 = right, 3 = bottom; GetSpawnPos switches on these
        /// codes.
        /// </summary>
        private List<byte> sides = new List<byte>(4);
        [HideInInspector] public float MaxDistance;

        protected override void BindOnStart()
        {
            AutoBind("RestartGame",ResetPool);
            AddLoop(CheckForSpawn,0.2f);
        }

        public void ResetPool()
        {
            // `rt` must be assigned before GetMaxDistanceForObjects, which reads its corners.
            rt = GetComponent<RectTransform>();
            
            MaxDistance = GetMaxDistanceForObjects();
            
            nextSpawnHeight = StartSpawnHeight + UnityEngine.Random.Range(-ObjectYDistanceRandom, ObjectYDistanceRandom);

            // Cleared so a restart does not add the same sides twice.
            sides.Clear();
            
            if (SpawnSides.Left)
            {
                sides.Add(0);
            }

            if (SpawnSides.Top)
            {
                sides.Add(1);
            }

            if (SpawnSides.Right)
            {
                sides.Add(2);
            }

            if (SpawnSides.Bottom)
            {
                sides.Add(3);
            }
            

            foreach (var pool in Pools)
            {
                pool.ResetPool();
            }
            
            canSpawn = true;
        }


        /// <summary>
        /// The stop check runs before the `canSpawn` test, so reaching `StopSpawnHeight` turns
        /// spawning off for good until the next reset.
        /// </summary>
        public void CheckForSpawn()
        {
            if (Model.GetFloat("BGHeight") >= StopSpawnHeight)
            {
                canSpawn = false;
            }
            
            if (!canSpawn) return;
            
            // At most one spawn per tick: if the height jumps past several thresholds, the missed
            // spawns catch up one tick at a time. Example: next 600, spacing 300, height 650 gives
            // a spawn and a new next of 900 ± jitter.
            if (Model.GetFloat("BGHeight") >= nextSpawnHeight)
            {
                Spawn();
                nextSpawnHeight += ObjectDistanceY + Random.Range(-ObjectYDistanceRandom, ObjectYDistanceRandom);
            }
        }

        
        public BGScrollObjectT GetItem()
        {
            // The integer Random.Range excludes its maximum, so each pool is equally likely. The
            // object gets a back-reference to this layer.
            var obj = Pools[Random.Range(0, Pools.Length)].GetItem();
            obj.Layer = this;
            return obj;
        }

        public void Spawn()
        {
            var obj = GetItem();
            obj.transform.localPosition = GetSpawnPos();

            var rotationSpeed = Random.Range(Rand.RotationSpeedMin, Rand.RotationSpeedMax);
            var distanceMult = Random.Range(Rand.DistanceMin,Rand.DistanceMax);
            
            // Only the magnitude of the x speed is kept. Objects spawned at positive local x get
            // it negated, so they drift toward smaller x.
            var move = Mathf.Abs(Random.Range(Rand.SelfSpeedMin.x, Rand.SelfSpeedMax.x));

            if (obj.transform.localPosition.x > 0)
            {
                move *= -1;
            }
            
            obj.SelfSpeed = new Vector2(move, Random.Range(Rand.SelfSpeedMin.y, Rand.SelfSpeedMax.y));
            obj.RotationSpeed = rotationSpeed;
            obj.DistanceMultiplier = distanceMult;
            
            if (Rand.ModifyScale)
            {
                // Lerp clamps its t. With `DistanceMax` 2 and a multiplier of 1, t is 0.5 and the
                // scale is 0.75; the maximum multiplier gives scale 1.
                obj.SetScale(Mathf.Lerp(0.5f, 1,distanceMult / Rand.DistanceMax));
            }
        }

        /// <summary>
        /// Picks a random enabled side and a random point along it. At least one side flag must be
        /// set, because the side is indexed out of `sides`.
        /// </summary>
        private Vector3 GetSpawnPos()
        {
            var corners = new Vector3[4]; 
            // GetLocalCorners fills bottom-left, top-left, top-right and bottom-right, in that
            // order.
            TargetParent.GetLocalCorners(corners);
            
            var side = sides[Random.Range(0, sides.Count)];
            Vector3 pos;
            
            switch (side)
            {
                // The left and right edges start at `TargetParent`'s y position rather than at the
                // bottom corners.
                case 0: pos = Vector3.Lerp(new Vector3(corners[0].x,TargetParent.position.y), corners[1], Random.Range(0, 1f));
                    break;
                case 1: pos = Vector3.Lerp(corners[1], corners[2], Random.Range(0, 1f));
                    break;
                case 2: pos = Vector3.Lerp(corners[2], new Vector3(corners[3].x,TargetParent.position.y), Random.Range(0, 1f));
                    break;
                case 3: pos = Vector3.Lerp(corners[3], corners[0], Random.Range(0, 1f));
                    break;
                // Only reached for a code outside 0 to 3; it falls back to the top edge.
                default: pos = Vector3.Lerp(corners[1], corners[2], Random.Range(0, 1f));
                    break;
            }

            return pos;
        }

        /// <summary>
        /// Distance from `TargetParent`'s world position to this layer's bottom-left world corner.
        /// </summary>
        private float GetMaxDistanceForObjects()
        {
            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            
            return Vector3.Distance(TargetParent.position, corners[0]);
        }
    }
}
