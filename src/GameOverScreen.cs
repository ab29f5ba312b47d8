/*
 * Reloads the main scene from a UI callback and quits on Escape or QuitGame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverScreen : MonoBehaviour {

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
