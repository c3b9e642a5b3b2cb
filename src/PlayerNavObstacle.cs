/*
 * Each frame, moves this object under the headset at a fixed local height of 0.75 in its parent's
 * space.
 */
using UnityEngine;

public class PlayerNavObstacle : MonoBehaviour
{
	void Update()
	{
		var hmdPosition = VRPlayer.instance.hmdTransform.position;
		var localHMDPosition = transform.parent.InverseTransformPoint( hmdPosition );

		localHMDPosition.y = 0.75f;
		transform.localPosition = localHMDPosition;
	}
}
