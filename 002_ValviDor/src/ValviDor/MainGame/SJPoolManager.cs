/*
 * Lazily created singleton over three PathologicalGames spawn pools, for large, out and small card
 * prefabs. The constructor creates the pools and their prefab pools. Large cards are also cached
 * by UpCard id, so each card id maps to one spawned object until RemoveLCard(UpCard) drops the
 * mapping. Destory despawns every pool, clears the cache and nulls the instance, so the next
 * Instance access runs the constructor again.
 */
using UnityEngine;
using System.Collections.Generic;

using ValviDor.Model;
using PathologicalGames;

namespace ValviDor.MainGame
{
    public class SJPoolManager
    {
        private SpawnPool l_card_pool;
        private SpawnPool s_card_pool;
        private SpawnPool out_card_pool;


        /// <summary>
        /// Maps an UpCard id to its spawned large card. Entries are added by GetLCard and removed
        /// by RemoveLCard(UpCard) or ClearLCardPool.
        /// </summary>
        private Dictionary<int, GameObject> dic;

        private static SJPoolManager _instance = null;

        public SJPoolManager()
        {
            // Init runs before dic is assigned, which works because Init never touches dic.
            Init();
            dic = new Dictionary<int, GameObject>();
        }

        public static SJPoolManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SJPoolManager();
                }

                return _instance;
            }
        }

        private void Init()
        {
            l_card_pool = PathologicalGames.PoolManager.Pools.Create("L_Card");
            out_card_pool = PathologicalGames.PoolManager.Pools.Create("Out_Card");
            s_card_pool = PathologicalGames.PoolManager.Pools.Create("S_Card");

            InitLCardPool();
            InitOutCardPool();
            InitSmallCardPool();


            Logger.Log("+++++SJPoolManager Init()++++++");
        }

        public void Destory()
        {
            try
            {
                // Any exception from the clearing steps is caught and logged instead of
                // propagating.
                ClearLCardPool();
                ClearOutCardPool();
                ClearSCardPool();
                l_card_pool = null; ;
                s_card_pool = null;
                out_card_pool = null;
                _instance = null;
            }
            catch
            {
                Logger.Log("PoolManager.Pools.DestroyAll() Exception.");
            }
        }

        private void InitLCardPool()
        {
            string path = "Prefabs/Game/L_Card";
            GameObject prefab = Resources.Load(path) as GameObject;
            PrefabPool preLabPool = new PrefabPool(prefab.transform);
            // Five large cards are preloaded, spread across frames. At most 33 instances exist;
            // with limitFIFO, a spawn past the limit reuses the oldest instance.
            preLabPool.preloadAmount = 5;
            preLabPool.preloadTime = true;
            preLabPool.preloadFrames = 3;

            preLabPool.limitAmount = 33;
            preLabPool.limitFIFO = true;
            preLabPool.limitInstances = true;

            l_card_pool.CreatePrefabPool(preLabPool);
        }

        private void InitOutCardPool()
        {
            string path = "Prefabs/Game/Out_Card";
            GameObject prefab = Resources.Load(path) as GameObject;
            PrefabPool preLabPool = new PrefabPool(prefab.transform);
            out_card_pool.CreatePrefabPool(preLabPool);
        }

        public void InitSmallCardPool()
        {
            string path = "Prefabs/Game/S_Card";
            GameObject prefab = Resources.Load(path) as GameObject;
            PrefabPool preLabPool = new PrefabPool(prefab.transform);
            s_card_pool.CreatePrefabPool(preLabPool);
        }

        /// <summary>
        /// Returns the cached object for card.id, spawning and caching one only on the first
        /// request for that id.
        /// </summary>
        public GameObject GetLCard(UpCard card)
        {
            GameObject go = null;
            if (dic.TryGetValue(card.id, out go))
            {
                return go;
            }
            else
            {
                go = l_card_pool.Spawn("L_Card").gameObject;
                dic.Add(card.id, go);
            }
            return go;
        }

        /// <summary>
        /// Despawns the object but keeps its id mapping. RemoveLCard(UpCard) drops the mapping so
        /// GetLCard spawns a new object for that id.
        /// </summary>
        public void RemoveLCard(GameObject go)
        {
            l_card_pool.Despawn(go.transform);
        }

        public int GetLCardCount()
        {
            return l_card_pool.Count;
        }

        /// <summary>
        /// Only drops the id mapping; the object stays spawned.
        /// </summary>
        public void RemoveLCard(UpCard card)
        {
            GameObject targetCard;
            if (dic.TryGetValue(card.id, out targetCard))
            {
                dic.Remove(card.id);
            }
        }

        public GameObject GetOutCard()
        {
            return out_card_pool.Spawn("Out_Card").gameObject;
        }

        public void RemoveOutCard(GameObject go)
        {
            out_card_pool.Despawn(go.transform);
        }

        public int GetOutCardCount()
        {
            return out_card_pool.Count;
        }

        public GameObject GetSmallCard()
        {
            return s_card_pool.Spawn("S_Card").gameObject;
        }

        public void ClearLCardPool()
        {
            if (l_card_pool != null)
            {
                l_card_pool.DespawnAll();
            }
            // The cache is cleared even when the pool is null.
            dic.Clear();
        }

        public void ClearSCardPool()
        {
            if (s_card_pool != null)
            {
                s_card_pool.DespawnAll();
            }
        }

        public void ClearOutCardPool()
        {
            if (out_card_pool != null)
            {
                out_card_pool.DespawnAll();
            }
        }
    }
}
