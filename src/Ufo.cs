/*
 * Spins the graphic around its local up axis at speed degrees per second.
 */
using UnityEngine;

public class Ufo : MonoBehaviour
{

    public Transform graphic;
    public float speed = 10f;

	void Start ()
    {
	
	}
	
	void Update ()
    {
        // Multiplying on the right applies the turn in local space.
        graphic.localRotation = graphic.localRotation * Quaternion.Euler(Vector3.up * speed * Time.deltaTime);
	
	}
}
