/*
 * Ends the round as lost, and kills the held object, when this collider enters a trigger tagged
 * Fire. It wins the round when the trigger is tagged WinningCollision.
 */
using UnityEngine;

public class FireBehavior : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D collider)
	{
		if (collider.tag == "Fire")
		{
			ObjectBehaviour.GetInstance().Die();
			GameManagerBehaviour.GetInstance().GameOver();
			return;
		}
		if (collider.tag == "WinningCollision")
		{
			GameManagerBehaviour.GetInstance().Win();
		}
	}
}
