/*
 * At start, adds a single torque to the Rigidbody, with angularVelocity given in local axes.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public Vector3 angularVelocity;

	void Start ()
    {
        GetComponent<Rigidbody>().AddTorque(GetComponent<Rigidbody>().transform.TransformDirection( angularVelocity ));
    }
}
