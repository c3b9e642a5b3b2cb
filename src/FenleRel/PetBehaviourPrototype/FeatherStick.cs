/*
 * A toy variant that holds an attached pet at the attack target, turned by an extra -90 degrees
 * about the target's own X axis.
 */
using UnityEngine;

namespace FenleRel.PetBehaviourPrototype
{
    public class FeatherStick : ToyBase
    {
        private Quaternion _rotationOffset = Quaternion.Euler(new Vector3(-90f, 0f, 0f));

        protected override void PositionAttachedPet ()
        {
            _attachedPet.transform.position = _attackTarget.position;
            _attachedPet.transform.rotation = _attackTarget.rotation * _rotationOffset;
        }
    }
}
