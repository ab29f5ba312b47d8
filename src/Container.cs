/*
 * Marks a drop target with the kind that CharacterMovement scores against.
 */
using UnityEngine;

public class Container : MonoBehaviour {

	public enum ContainerType { Engineer, Doctor, Teacher, Jail, LaborForce };

	public ContainerType containerType;
}
