using DG.Tweening;
using Invector.CharacterController;

using UnityEngine;
using System.Collections;

public class SmoothFollow : MonoBehaviour
{
    // The target we are following
    public Transform target;
    public float angle;
    public bool shakeNow,canShake;

    // The distance in the x-z plane to the target
    public float distance = 10.0f;
    // the height we want the camera to be above the target
    public float height = 5.0f;
    public float heightDamping = 2.0f;
    public float rotationDamping = 3.0f;
    public float viewAngle = 24f;
    float shakeAmount = 0.00150f, shakeTime = 0.5f;

    public float sensitivity = 2.0f;

    void Start()
    {
    }

    void Update()
    {
    }

    void LateUpdate()
    {
        // Early out if we don't have a target
        if (!target)
            return;

        // angle shifts the follow bearing around the target's yaw; 0 keeps the camera straight
        // behind it.
        float wantedRotationAngle = target.eulerAngles.y + angle;

        float wantedHeight = target.position.y + height;

        float currentRotationAngle = transform.eulerAngles.y;
        float currentHeight = transform.position.y;

        // Damp the rotation around the y-axis
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);

        // Damp the height
        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

        // Convert the angle into a rotation
        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

        // Set the position of the camera on the x-z plane to:
        // distance meters behind the target
        transform.position = target.position;
        transform.position -= currentRotation * Vector3.forward * distance;

        // Set the height of the camera
        transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);

        // Always look at the target
        transform.LookAt(target);

        // Overrides the pitch from LookAt with a fixed viewAngle while keeping the yaw, so the
        // target may sit off-centre vertically.
        transform.localEulerAngles = new Vector3(x: viewAngle, y: transform.localEulerAngles.y, z:transform.localEulerAngles.z);

        if (canShake)
        {
            CameraShake();
        }
    }

    /// <summary>
    /// This cycles with a 0.5 s wait, then 0.5 s of nudging upward by shakeAmount each frame, then
    /// resets. The nudges add up over the burst and are overwritten on the next LateUpdate.
    /// </summary>
    void CameraShake()
    {
        if (shakeNow)
        {
            transform.localPosition += Vector3.up * shakeAmount;
        }

        shakeTime -= Time.deltaTime;

        if (shakeTime <= 0)
        {
            shakeNow = true;
            if (shakeTime <= -0.5f)
            {
                shakeNow = false;
                shakeTime = 0.5f;
            }
        }
    }
    IEnumerator WaitForPlayerActivation()
    {
        yield return new WaitForSeconds(0.6f);
        rotationDamping = 0;
    }

}
