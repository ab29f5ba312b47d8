/*
 * Holds the name and trait pools that Spawner draws from when creating characters.
 */
using UnityEngine;

public class Data : MonoBehaviour {

	public string[] femaleNames;

	public string[] maleNames;

	public string[] engineerTraits;

	public string[] doctorTraits;

	public string[] teacherTraits;

	public string[] negativeTraits;

	public string[] neutralTraits;
}
