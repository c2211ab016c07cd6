/*
 * Pools background scroll objects through the generic object pool.
 */
using org.RvnTools.Core;
using SolreTec.Common.UnityHelper;
using UnityEngine;

namespace SolreTec.Tower 
{
    public class BGScrollObjectPoolT : ObjectPool<BGScrollObjectT>
    {
    }
}
