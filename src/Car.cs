using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The driving state of a car, and what touches its front and its rear.
/// </summary>
public class Car : MonoBehaviour {

	public int PrefabId;
	public float maxSpeed = 30f;
	public float currentSpeed;
	public float CurrentAngle;
	public float LastDriftAngle;

	public List<GameObject> frontContacts = new List<GameObject>();
	public List<GameObject> rearContacts = new List<GameObject>();

	public void ExternalCollisionDetected(bool front, GameObject other) {
		D.L(name + ": " + other.name + " touches the " + (front ? "front" : "rear"));
		(front ? frontContacts : rearContacts).Add(other);
	}

	public void ExternalCollisionExit(bool front, GameObject other) {
		D.L(name + ": " + other.name + " leaves the " + (front ? "front" : "rear"));
		(front ? frontContacts : rearContacts).Remove(other);
	}
}
