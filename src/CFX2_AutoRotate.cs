/*
 * Spins this object every frame by speed degrees per second; by default that is 40 around the Y
 * axis.
 */
using UnityEngine;

public class CFX2_AutoRotate : MonoBehaviour
{
	private void Update()
	{
		base.transform.Rotate(this.speed * Time.deltaTime);
	}

	public Vector3 speed = new Vector3(0f, 40f, 0f);
}
