/*
 * A toy that casts a ray each frame, up to 50 units along its forward axis from the emitter, and
 * moves the light to the hit point, lifted 0.001 along the surface normal.
 */
using UnityEngine;

namespace FenleRel.PetBehaviourPrototype
{
    public class LaserPointer : ToyBase
    {
        [SerializeField] private Light         _laserLight;
        [SerializeField] private Transform     _laserLightEmitter;



        private void Awake ()
        {

        }


        private void Update ()
        {
            Vector3 fwd = transform.TransformDirection(Vector3.forward);
            RaycastHit hit;

            // With nothing hit within 50 units, the light stays where it was last placed.
            if (Physics.Raycast(_laserLightEmitter.position, fwd, out hit, 50f))
            {
                _laserLight.transform.position = hit.point + (hit.normal * 0.001f);
                Debug.DrawRay(_laserLightEmitter.position, fwd, Color.red);
            }
        }

    }
}
