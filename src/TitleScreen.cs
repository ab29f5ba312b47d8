/*
 * Loads the main scene on request, and Escape or QuitGame closes the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScreen : MonoBehaviour {

	public void LoadGame() {
		SceneManager.LoadScene ("main");
	}

	void Update() {
		if (Input.GetKeyDown (KeyCode.Escape)) { 
			QuitGame ();
		}
	}

	public void QuitGame() {
		Application.Quit ();
	}
}
