/*
 * Relays trigger enter and exit on this collider to the owning car, flagged as front collider or
 * not.
 */
using UnityEngine;

public class CarExternalObjectCollider : MonoBehaviour
{
    public Car car;

    public bool frontCollider;

    void OnTriggerEnter(Collider other) {
        car.ExternalCollisionDetected(frontCollider, other.gameObject);
    }

    void OnTriggerExit(Collider other) {
        car.ExternalCollisionExit(frontCollider, other.gameObject);
    }
}
