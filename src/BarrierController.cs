/*
 * Steers characters that pass through this trigger: on entry it sets their heading and whether
 * they can be picked up, and on exit it can put them back to random wandering.
 */
using UnityEngine;

public class BarrierController : MonoBehaviour {

	public enum MovementDirection { RIGHT, LEFT, UP, DOWN, DEFAULT };

	public MovementDirection movementDirection;

	public bool isProcessing = false;
	public bool setDefaultOnExit = true;

	void OnTriggerEnter2D(Collider2D collision) {
		collision.gameObject.GetComponent<CharacterMovement>().SetMovement(movementDirection);
		// Characters are grabbable only inside a barrier whose isProcessing is set; any other
		// barrier locks them out.
		if (isProcessing) {
			collision.gameObject.GetComponent<CharacterMovement>().movable = true;
		} else {
			collision.gameObject.GetComponent<CharacterMovement>().movable = false;
		}
	}

	void OnTriggerExit2D(Collider2D collision) {
		if (setDefaultOnExit) {
			collision.gameObject.GetComponent<CharacterMovement>().SetMovement(MovementDirection.DEFAULT);
		}
	}
}
