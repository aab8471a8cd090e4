/*
 * Animates a motorbike during a race: spins both wheels in proportion to the car's speed and tilts
 * the body back into a wheelie near top speed on a straight, easing it level otherwise.
 */
using UnityEngine;

public class Harley : MonoBehaviour
{
    public bool rotateWheel = true;
    public float WheelRotationParam = 2f;
    public Transform wheelA;
    public Transform wheelB;

    public Transform totalBody;
    public float maxPinna = 50f;
    public Car car;

    private float maxSpeedForPinna;
    private float currentRotationForPinna;

	void Awake()
    {
        // Destroy only takes effect after the current frame, so the rest of Awake still runs and
        // Update keeps its own check.
        if(!SceneSingleton<RaceManager>.IsInstanced())
        {
            Destroy(this);
        }
		maxSpeedForPinna = car.maxSpeed * 0.9f;
	}

	void Update()
    {
        if(!SceneSingleton<RaceManager>.IsInstanced()) return;

        if(rotateWheel)
        {
            wheelA.RotateAround(wheelA.position, wheelA.right, WheelRotationParam * car.currentSpeed * Time.deltaTime);
            wheelB.RotateAround(wheelB.position, wheelB.right, WheelRotationParam * car.currentSpeed * Time.deltaTime);
        }

        currentRotationForPinna = (Vector3.Angle(totalBody.up, Vector3.up));

		// Tilts back at 50 degrees per second only above 90% of max speed with a CurrentAngle of
		// zero, stopping once the body is maxPinna degrees from vertical.
		if (car.currentSpeed > maxSpeedForPinna && car.CurrentAngle == 0f && currentRotationForPinna < maxPinna) {
			totalBody.RotateAround (totalBody.position, totalBody.right, -50f * Time.deltaTime);
		} else {
			totalBody.localRotation = Quaternion.Lerp(totalBody.localRotation, Quaternion.Euler(Vector3.zero), 10f * Time.deltaTime);
        }
    }
}
