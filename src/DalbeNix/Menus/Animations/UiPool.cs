/*
 * Pools UI collect objects by their UiCollectData. GetPool makes a pool on first use,
 * PrewarmCollect fills it in advance, and Clear destroys the pooled objects and then forgets every
 * pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalbeNix.Menus.Animations
{
	/// <summary>
	/// Idle collect objects, one pool per UiCollectData, copied from its prefab.
	/// </summary>
	public class UiPool
	{
		private readonly Dictionary<UiCollectData, Pool> _pools = new Dictionary<UiCollectData, Pool>();

		public void Clear()
		{
			foreach (var pool in _pools.Values)
				pool.Clear();
			_pools.Clear();
		}

		/// <summary>
		/// True once a pool exists for this data, whether PrewarmCollect or GetPool made it.
		/// </summary>
		public bool CollectWasPrewarmed(UiCollectData collectData, out Pool pool) => _pools.TryGetValue(collectData, out pool);

		public void PrewarmCollect(UiCollectData collectData)
		{
			var pool = GetPool(collectData);
			// Each copy is created inactive; for example, a PrewarmObjectsCount of 5 adds five.
			for (int i = 0; i < collectData.PrewarmObjectsCount; i++)
				pool.ReplaceAtEnd(pool.Duplicate());
		}

		public Pool GetPool(UiCollectData collectData)
		{
			if (!CollectWasPrewarmed(collectData, out var pool))
				_pools[collectData] = pool = new Pool(collectData);
			return pool;
		}

		public class Pool
		{
			private readonly UiCollectData _collectData;
			private readonly List<GameObject> _objects = new List<GameObject>();

			public Pool(UiCollectData collectData) => _collectData = collectData;

			/// <summary>
			/// The idle objects; a new copy of the prefab is added when none is left.
			/// </summary>
			public List<GameObject> GetIdleObjects()
			{
				if (_objects.Count == 0)
					ReplaceAtEnd(Duplicate());
				// The live list is returned, so a caller that removes or adds objects changes the
				// pool itself.
				return _objects;
			}

			public void ReplaceAtEnd(GameObject go) => _objects.Add(go);

			/// <summary>
			/// The copy is not added to the pool; callers add it through ReplaceAtEnd.
			/// </summary>
			public GameObject Duplicate()
			{
				var go = Object.Instantiate(_collectData.Prefab);
				go.SetActive(false);
				return go;
			}

			public void Clear()
			{
				foreach (var go in _objects)
					Object.Destroy(go);
			}
		}
	}
}
