/*
 * Scales the AudioSource pitch once at start by a random factor within plus or minus randomPercent
 * percent.
 */
using UnityEngine;
namespace EpicToonFX
{
    public class ETFXPitchRandomizer : MonoBehaviour
    {
        public float randomPercent = 5f;
        //Start of script
        void Start()
        {
            GetComponent<AudioSource>().pitch *= 1 + Random.Range(-randomPercent / 100, randomPercent / 100);
        }
    } 
}
