/*
 * Reuses copies of one prefab. GetItem hands back the first inactive item; when none is free, it
 * instantiates a copy under the pool and keeps it. The item is then activated. ResetPool
 * deactivates every item so all of them can be handed out again, and items are never removed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolreTec.Common.UnityHelper
{
    public class ObjectPool<T> : MonoBehaviour where T : Component
    {
        public T Prefab;

        private readonly List<T> items = new List<T>();

        public T GetItem()
        {
            var item = items.Find(i => !i.gameObject.activeSelf);
            if (item == null)
            {
                item = Instantiate(Prefab);
                item.transform.SetParent(transform, false);
                items.Add(item);
            }

            item.gameObject.SetActive(true);
            return item;
        }

        public void ResetPool()
        {
            foreach (var item in items)
            {
                item.gameObject.SetActive(false);
            }
        }
    }
}
