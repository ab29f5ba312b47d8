using UnityEngine;

/// <summary>
/// Empty component with no effect.
/// </summary>
public class MouseHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
