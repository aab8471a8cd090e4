/*
 * Makes a hovercraft's graphics bob on a sine wave and bank while drifting, easing back upright
 * otherwise.
 */
using UnityEngine;

public class HoverCraft : MonoBehaviour {
    public Transform graphics;
    public Car car;
    public float floatingSpeed = 3f;
    public float floatingDelta = 0.7f;
    private Vector3 localPosition;
    private float startY;
    private Vector3 rotationAxis = new Vector3(0f, 0f, -1f);
    private float currentRotationAngle;


    void Awake()
    {
        localPosition = graphics.localPosition;
        startY = localPosition.y;
    }

	void Update () 
    {
        // Offset swings ±floatingDelta around the start height; with floatingSpeed 3 one cycle
        // takes about 2.1 s (2π/3).
        localPosition.y = startY + floatingDelta * Mathf.Sin(floatingSpeed * Time.time);
        graphics.localPosition = localPosition;

        currentRotationAngle = (Vector3.Angle(graphics.up, Vector3.up));

        // Each frame adds a roll of twice LastDriftAngle until the tilt reaches 50 degrees from
        // up.
        if(car != null && car.LastDriftAngle != 0f && currentRotationAngle < 50f) {
            graphics.Rotate(rotationAxis, 2 * car.LastDriftAngle);
        } else if(currentRotationAngle > 0f) {
            graphics.localRotation = Quaternion.Lerp(graphics.localRotation, Quaternion.Euler(Vector3.zero), 10f * Time.deltaTime);
        }
	}
}
