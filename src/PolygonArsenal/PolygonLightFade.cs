/*
 * Fades the Light on this object linearly from its starting intensity towards zero over life
 * seconds, then removes this component. When killAfterLife is set, it also destroys the parent
 * object after the same delay.
 */
using UnityEngine;

namespace PolygonArsenal
{
    [RequireComponent (typeof (Light))]
    public class PolygonLightFade : MonoBehaviour 
    {
        [Header ("Между 0 и жизнью пули")]
        public float life;
        public bool killAfterLife;

        private Light li;
        private float initIntensity;
    
        //====================================================
        // Use this for initialization
        void Start()
        {
            li = GetComponent <Light> ();
            initIntensity = li.intensity;
        
            // Needs a parent transform when killAfterLife is set.
            if (killAfterLife)
                Destroy (transform.parent.gameObject, life);
        
            Destroy (this, life);
        }
        
        
        //====================================================
        // Update is called once per frame
        void Update()
        {
            // Each frame removes that frame's share of the starting intensity. For example,
            // intensity 2 with life 0.5 loses 4 per second and reaches zero after life seconds.
            li.intensity -= initIntensity * (Time.deltaTime / life);
        }
    }
}
