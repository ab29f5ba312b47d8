/*
 * Drives one character each frame: it wanders or follows a barrier's heading, is marked as dying
 * when it stalls, and can be dragged with the mouse onto a Container. The drop sets the score and
 * flags the character for destruction. The component sits on a child, and it moves, places and
 * destroys the parent object. Barriers call SetMovement and set movable, and WorldHandler supplies
 * the score and the death counter.
 */
using UnityEngine;

public class CharacterMovement : MonoBehaviour {

	private enum KillType { Positive, Negative, Neutral, Death };

	public float moveSpeed = 5f;
	public float maxDeathTimer = 5f;
	public float maxLastMoveTimer = 1f;
	public float minMoveDistance = 1f;

	private float currentDeathTimer;
	private float tChange;
	private float randomX;
	private float randomY;
	private float moveDifference;
	private Vector3 lastPosition;
	private float currentLastMoveTimer;
	public bool dying;
	private bool isSelected;
	public bool destroy = false;
	private bool death = false;
	private Vector3 startPosition;
	private BoxCollider2D charCollider;
	private CharacterInfo charInfo;
	private Vector3 offset;
	private WorldHandler world;
	public bool invincible = false;
	public bool movable;
	private BarrierController.MovementDirection movementDirection;
	private Animator anim;
	private float pickupTime;
	private AudioSource aud;

	public AudioSource aud2;
	public bool playSplat = false;

	/// <summary>
	/// The heading starts as UP until a barrier changes it; the stall check measures movement from
	/// the parent's starting position.
	/// </summary>
	void Start() {
		currentDeathTimer = maxDeathTimer;
		currentLastMoveTimer = maxLastMoveTimer;
		lastPosition = transform.parent.position;
		charCollider = gameObject.GetComponent<BoxCollider2D>();
		charInfo = gameObject.GetComponent<CharacterInfo>();
		world = FindObjectOfType<WorldHandler> ();
		movementDirection = BarrierController.MovementDirection.UP;
		anim = gameObject.GetComponent<Animator> ();
		aud = gameObject.GetComponent<AudioSource>();
	}
			
	void Update() {

		if (Input.GetKeyDown(KeyCode.Escape)) { 
			Application.Quit(); 
		}

		if (playSplat) {
			playSplat = false;
			aud.Play ();
		}
		
		// Kills that came from a drop only set destroy; a stall death also sets death, so only
		// those take one from WorldHandler.maxDeaths.
		if (destroy) {
			if (death) {
				world.maxDeaths--;
			}
			Destroy (transform.parent.gameObject);
		}

		if (!isSelected) {
			// Stall check: every maxLastMoveTimer seconds, the parent is compared with
			// lastPosition. Moving less than minMoveDistance starts a maxDeathTimer countdown, and
			// getting that far away before it ends clears dying. With the defaults, a character
			// still after 1 s gets 5 s to move 1 unit.
			if (dying && !invincible) {
				if (currentDeathTimer <= 0) {
					KillMe(KillType.Death);
				} else {
					currentDeathTimer -= Time.deltaTime;
					if (Mathf.Abs(Vector3.Distance(lastPosition, transform.parent.position)) >= minMoveDistance) {
						dying = false;
						currentLastMoveTimer = maxLastMoveTimer;
						lastPosition = transform.parent.position;
					}
				}
			} else {
				if (currentLastMoveTimer <= 0) {
					currentLastMoveTimer = maxLastMoveTimer;
					if (Mathf.Abs (Vector3.Distance (lastPosition, transform.parent.position)) < minMoveDistance) {
						dying = true;
						currentDeathTimer = maxDeathTimer;
					} else {
						lastPosition = transform.parent.position;
					}
				} else {
					currentLastMoveTimer -= Time.deltaTime;
				}
			}
			// A new random vector, each axis in -2..2, is drawn every 0.5 to 1.5 s; it is used for
			// DEFAULT wandering and for the tilt below.
			if (Time.time >= tChange) {
				randomX = UnityEngine.Random.Range (-2.0f, 2.0f); // random number between -2 and 2
				randomY = UnityEngine.Random.Range (-2.0f, 2.0f); // random number between -2 and 2
				tChange = Time.time + UnityEngine.Random.Range (0.5f, 1.5f); // random number between 0.5 and 1.5
			}
			Vector3 direction;
			switch(movementDirection) {
			case BarrierController.MovementDirection.RIGHT:
				direction = new Vector3 (2.0f, 0, 0);
				break;
			case BarrierController.MovementDirection.LEFT:
				direction = new Vector3 (-2.0f, 0, 0);
				break;
			case BarrierController.MovementDirection.UP:
				direction = new Vector3 (0, 2.0f, 0);
				break;
			case BarrierController.MovementDirection.DOWN:
				direction = new Vector3 (0, -2.0f, 0);
				break;
			case BarrierController.MovementDirection.DEFAULT:
			default:
				direction = new Vector3 (randomX, randomY, 0.0f);
				break;
			}
			// The tilt comes from randomX even when a barrier fixes the heading; atan2 with x in
			// -2..2 against 2 keeps it within about ±45°.
			float angle = Mathf.Atan2 (randomX, 2.0f) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
			// Fixed headings are 2 units per axis, so at moveSpeed 5 the parent moves 10 units per
			// second.
			transform.parent.Translate(direction * moveSpeed * Time.deltaTime);
		} else {
			// While the character is held it stops moving and its stall timers pause; the animator
			// gets the time since pickup.
			pickupTime += Time.deltaTime;
			anim.SetFloat ("Time", pickupTime);
		}
	}

	void OnCollisionEnter2D(Collision2D collision) {
		// Bouncing reverses only the random vector, so a character on a fixed heading keeps its
		// direction after a collision.
		randomX = -randomX;
		randomY = -randomY;
	}

	void KillMe(KillType killType) {
		switch (killType) {
		case KillType.Positive:
			Debug.Log ("Destroyed Positive");
			destroy = true;
			break;
		case KillType.Neutral:
			Debug.Log ("Destroyed Neutral");
			destroy = true;
			break;
		case KillType.Negative:
			Debug.Log ("Destroyed Negative");
			destroy = true;
			break;
		// A stall death does not set destroy here; only the Death animator flag and the death
		// marker change.
		case KillType.Death:
			Debug.Log ("Destroyed Death");
			anim.SetBool ("Death", true);
			death = true;
			break;
		}
	}

	/// <summary>
	/// Setting the property saves the parent's position when selecting and snaps back to it when
	/// deselecting; OnMouseDown and OnMouseUp write the field instead.
	/// </summary>
	public bool IsSelected {
		get {
			return isSelected;
		}
		set {
			isSelected = value;
			if (isSelected) {
				startPosition = transform.parent.position;
			} else {
				transform.parent.position = startPosition;
			}
		}
	}

	void OnMouseDown() {
		// movable is set by a BarrierController, so a character can only be picked up in a
		// processing barrier.
		if (movable) {
			anim.SetBool ("isUp", true);
			aud2.Play ();
			pickupTime = 0;
			isSelected = true;
			startPosition = transform.parent.position;
			// The collider is off while the character is held, so the drop raycast cannot hit the
			// character itself.
			charCollider.enabled = false;
			Vector3 v3 = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			// With z forced to 10 both here and in OnMouseDrag, offset.z is 10 minus the parent's
			// z, so dragging keeps the parent's original z.
			v3.z = 10.0f;
			offset = v3 - transform.parent.position;
		}
	}

	void OnMouseUp() {
		if (isSelected) {
			anim.SetBool ("isUp", false);
			aud2.Stop ();
			// The drop target is whatever collider lies straight below the character's own
			// position.
			RaycastHit2D hit = Physics2D.Raycast (transform.position, -Vector2.up);
			if (hit.collider != null) {
				Container cont = hit.collider.gameObject.GetComponent<Container> ();
				if (cont != null) {
					// Scoring by type: Positive gives −3 for Jail, 0 for LaborForce, +2 for its
					// matching job container and 0 otherwise. Neutral gives −3 for Jail and 0
					// otherwise. Negative gives +1 for Jail, −1 for LaborForce and −2 otherwise.
					// Every container drop destroys the character on the next Update.
					switch (charInfo.CharType) {
					case CharacterInfo.CharacterType.Positve:
						if (cont.containerType == Container.ContainerType.Jail) {
							world.score -= 3;
							KillMe (KillType.Negative);
						} else if (cont.containerType == Container.ContainerType.LaborForce) {
							KillMe (KillType.Neutral);
						} else {
							switch (charInfo.CharJobType) {
							case CharacterInfo.JobType.Engineer:
								if (cont.containerType == Container.ContainerType.Engineer) {
									world.score += 2;
									KillMe (KillType.Positive);
								} else {
									KillMe (KillType.Neutral);
								}
								break;
							case CharacterInfo.JobType.Doctor:
								if (cont.containerType == Container.ContainerType.Doctor) {
									world.score += 2;
									KillMe (KillType.Positive);
								} else {
									KillMe (KillType.Neutral);
								}
								break;
							case CharacterInfo.JobType.Teacher:
								if (cont.containerType == Container.ContainerType.Teacher) {
									world.score += 2;
									KillMe (KillType.Positive);
								} else {
									KillMe (KillType.Neutral);
								}
								break;
							}
						}
						break;
					case CharacterInfo.CharacterType.Neutral:
						if (cont.containerType == Container.ContainerType.Jail) {
							world.score -= 3;
							KillMe (KillType.Negative);
						} else {
							KillMe (KillType.Neutral);
						}
						break;
					case CharacterInfo.CharacterType.Negative:
						if (cont.containerType == Container.ContainerType.Jail) {
							world.score += 1;
							KillMe (KillType.Positive);
						} else if (cont.containerType == Container.ContainerType.LaborForce) {
							world.score -= 1;
							KillMe (KillType.Negative);
						} else {
							world.score -= 2;
							KillMe (KillType.Negative);
						}
						break;
					}
				} else {
					// The character is not over a Container, so it goes back to where it was
					// picked up and becomes clickable again.
					isSelected = false;
					transform.parent.position = startPosition;
					charCollider.enabled = true;
				}
			} else {
				isSelected = false;
				transform.parent.position = startPosition;
				charCollider.enabled = true;
			}
		}
	}

	void OnMouseDrag() {
		if (isSelected) {
			Vector3 v3 = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			v3.z = 10.0f;
			transform.parent.position = v3 - offset;
		}
	}

	public void SetMovement(BarrierController.MovementDirection direction) {
		movementDirection = direction;
	}
}
