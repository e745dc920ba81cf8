/*
 * Fades the attached Light linearly from its starting intensity over life seconds, and destroys
 * the object when the Light is missing or, with killAfterLife set, once intensity reaches zero.
 */
using UnityEngine;
namespace EpicToonFX
{
    public class ETFXLightFade : MonoBehaviour
    {
        [Header("Attributes")]
        public float life = 1.0f;
        public bool killAfterLife = false;
        Light li;
        float initIntensity;
        //Start of script
        void Start()
        {
            li = GetComponent<Light>();
            initIntensity = li.intensity;
        }
        //Update called every frame
        void Update()
        {
            if (li)
            {
                // E.g. a starting intensity of 2 with life 0.5 loses 4 per second.
                li.intensity -= initIntensity * Time.deltaTime / life;
                if (killAfterLife)
                {
                    if (li.intensity <= 0) Destroy(gameObject);
                }
            }
            else
                Destroy(gameObject);
        }
    } 
}
