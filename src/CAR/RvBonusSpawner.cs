using System.Collections;
using System.Linq;
using UnityEngine;

namespace CAR
{
    /// <summary>
    /// Each time no bonus is out, one of the bonuses appears after the delay at a spawn spot of an
    /// active lane.
    /// </summary>
    public class RvBonusSpawner : MonoBehaviour
    {
        [SerializeField] private StationsManager _stationsManager;
        [SerializeField] private RvBonus[] _bonusPrefabs;
        [SerializeField] private float _spawnDelay;

        private RvBonus _bonus;

        private IEnumerator Start()
        {
            while (true)
            {
                yield return new WaitUntil(() => _bonus == null);
                yield return new WaitForSeconds(_spawnDelay);

                Transform[] spots = _stationsManager.GetStations().SelectMany(station => station.GetLanes(onlyActiveLanes: true))
                    .SelectMany(lane => lane.RvBonusSpawnSpots).ToArray();
                if (spots.Length == 0) continue;

                _bonus = Instantiate(_bonusPrefabs[Random.Range(0, _bonusPrefabs.Length)], transform);
                _bonus.transform.position = spots[Random.Range(0, spots.Length)].position;
            }
        }
    }
}
