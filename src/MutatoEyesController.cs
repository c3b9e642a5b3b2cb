/*
 * Turns a creature's two eyes and their insets toward the VR headset each frame, easing with a
 * slerp and keeping each side within a fixed angle of its rest pose. Awake finds the four bones
 * under root and records each eye's rest rotation. Start takes the headset transform and turns
 * watching on. Update then either tracks the headset or, when isWatchingPlayer is false, eases
 * every bone back to rest.
 */
using UnityEngine;

public class MutatoEyesController : MonoBehaviour {
    Transform _leftEye;
    Transform _leftEyeInset;
    Transform _rightEye;
    Transform _rightEyeInset;
    Transform _hmdTransform;

    Quaternion _initialLeftEyeRotation;
    Quaternion _initialRightEyeRotation;

    /// <summary>
    /// Largest angle, in degrees, that any eye or inset may sit from its eye's rest rotation while
    /// tracking.
    /// </summary>
    float _maxAngle = 30;
    /// <summary>
    /// Slerp factor per second: at 60 frames per second each frame closes about 2 × 0.0167 ≈ 3.3%
    /// of the remaining angle, so motion slows as the target nears.
    /// </summary>
    float _rotationSpeed = 2;


    //=====================================================================================

    public bool isWatchingPlayer { get; set; }


    //=====================================================================================

    void Awake()
    {
        _leftEye = transform.Find("root/l_eye");
        _leftEyeInset = transform.Find("root/l_eye_inset");

        _rightEye = transform.Find("root/r_eye");
        _rightEyeInset = transform.Find("root/r_eye_inset");

        // Only the eyes' rest rotations are kept, and each inset is later compared against, and
        // returned to, its eye's rest rotation.
        _initialLeftEyeRotation = _leftEye.localRotation;
        _initialRightEyeRotation = _rightEye.localRotation;
    }
    void Start()
    {
        _hmdTransform = VRPlayer.instance.hmdTransform;
        isWatchingPlayer = true;
    }

    void Update()
    {
        if (isWatchingPlayer)
        {
            // Computings
            var directionToLeftEye = (_hmdTransform.position - _leftEye.position).normalized;
            var directionToRightEye = (_hmdTransform.position - _rightEye.position).normalized;

            // The extra Euler rotation turns the look rotation to suit the eye bone's axes; the
            // two sides differ only in the sign of the last angle.
            var lookRotationLeft = Quaternion.LookRotation(directionToLeftEye) * Quaternion.Euler(0, 90, -90);
            var lookRotationRight = Quaternion.LookRotation(directionToRightEye) * Quaternion.Euler(0, 90, 90);

            // Save current rotation for later
            var currentLeftEyeRotation = _leftEye.localRotation;
            var currentLeftEyeInsetRotation = _leftEyeInset.localRotation;

            var currentRightEyeRotation = _rightEye.localRotation;
            var currentRightEyeInsetRotation = _rightEyeInset.localRotation;

            // Applying target rotations
            _leftEye.rotation = Quaternion.Slerp(_leftEye.rotation, lookRotationLeft,
                                                 Time.deltaTime * _rotationSpeed);
            // Eye and inset share one target, so they move together.
            _leftEyeInset.rotation = Quaternion.Slerp(_leftEyeInset.rotation, lookRotationLeft,
                                                      Time.deltaTime * _rotationSpeed);

            _rightEye.rotation = Quaternion.Slerp(_rightEye.rotation, lookRotationRight,
                                                  Time.deltaTime * _rotationSpeed);
            _rightEyeInset.rotation = Quaternion.Slerp(_rightEyeInset.rotation, lookRotationRight,
                                                       Time.deltaTime * _rotationSpeed);

            // Apply rotation limits
            if (Mathf.Abs(Quaternion.Angle(_leftEye.localRotation, _initialLeftEyeRotation)) > _maxAngle ||
                Mathf.Abs(Quaternion.Angle(_leftEyeInset.localRotation, _initialLeftEyeRotation)) > _maxAngle)
            {
                // Over the limit, the tracking step just applied is discarded by restoring last
                // frame's rotations, and this side eases toward rest instead; tracking resumes on
                // a later frame once a step stays within range.
                _leftEye.localRotation = currentLeftEyeRotation;
                _leftEyeInset.localRotation = currentLeftEyeInsetRotation;

                _leftEye.localRotation = Quaternion.Slerp(_leftEye.localRotation, _initialLeftEyeRotation,
                                                          Time.deltaTime * _rotationSpeed);
                _leftEyeInset.localRotation = Quaternion.Slerp(_leftEyeInset.localRotation, _initialLeftEyeRotation,
                                                               Time.deltaTime * _rotationSpeed);
            }

            // The right side is tested on its own, so one eye can keep tracking while the other
            // eases back.
            if (Mathf.Abs(Quaternion.Angle(_rightEye.localRotation, _initialRightEyeRotation)) > _maxAngle ||
                Mathf.Abs(Quaternion.Angle(_rightEyeInset.localRotation, _initialRightEyeRotation)) > _maxAngle)
            {
                _rightEye.localRotation = currentRightEyeRotation;
                _rightEyeInset.localRotation = currentRightEyeInsetRotation;

                _rightEye.localRotation = Quaternion.Slerp(_rightEye.localRotation, _initialRightEyeRotation,
                                                           Time.deltaTime * _rotationSpeed);
                _rightEyeInset.localRotation = Quaternion.Slerp(_rightEyeInset.localRotation, _initialRightEyeRotation,
                                                                Time.deltaTime * _rotationSpeed);
            }
        }
        else
        {
            // When not watching, every bone eases toward its eye's rest rotation at the same rate.
            _leftEye.localRotation = Quaternion.Slerp(_leftEye.localRotation, _initialLeftEyeRotation,
                                                      Time.deltaTime * _rotationSpeed);
            _leftEyeInset.localRotation = Quaternion.Slerp(_leftEyeInset.localRotation, _initialLeftEyeRotation,
                                                           Time.deltaTime * _rotationSpeed);

            _rightEye.localRotation = Quaternion.Slerp(_rightEye.localRotation, _initialRightEyeRotation,
                                                       Time.deltaTime * _rotationSpeed);
            _rightEyeInset.localRotation = Quaternion.Slerp(_rightEyeInset.localRotation, _initialRightEyeRotation,
                                                            Time.deltaTime * _rotationSpeed);
        }
    }
}
