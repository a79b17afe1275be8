/*
 * Reads the gyroscope attitude every frame while the static GyroEnabled flag is set, and stores a
 * scaled tilt offset in a static field that any script can read.
 */
using UnityEngine;

public class EffectsManager : MonoBehaviour
{
    public static EffectsManager INSTANCE;

    public static bool GyroEnabled = true;
    public static Vector2 OffsetGyro;

    public float OffsetMult = 100f;
    float   _lerpGoal;

    void Start()
    {
        if (INSTANCE != null)
        {
            Destroy(gameObject);
            return;
        }

        INSTANCE = this;

        GyroEnabled = true;
        Input.gyro.enabled = true;
    }

    void Update()
    {
        if (GyroEnabled)
        {
            _lerpGoal = Mathf.Lerp(_lerpGoal, 1f, 0.05f);
            Quaternion attitude = Input.gyro.attitude;
            OffsetGyro = (new Vector2(
                (-attitude.y * attitude.w + attitude.x * attitude.z), 
                (attitude.x * attitude.w + attitude.y * attitude.z)));
            // Scales both axes by OffsetMult, so a raw component of 0.02 becomes 2 at the default
            // of 100.
            OffsetGyro.Scale(new Vector2(OffsetMult, OffsetMult));
        }        
    }
}
