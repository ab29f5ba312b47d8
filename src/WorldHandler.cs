/*
 * Runs the round: it starts a Spawner wave every maxWaveSpawnerInterval seconds and whistles
 * before each wave. It shows score and remaining deaths in two pairs of text boxes and loads the
 * GameOver scene once maxDeaths reaches zero. CharacterMovement changes score and maxDeaths
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class WorldHandler : MonoBehaviour {

	public int maxDeaths = 10;
	public int scoreThreshold = 5;
	public int score;
	public Text DeathBox;
	public Text ScoreBox;

	public Text DeathBox2;
	public Text ScoreBox2;

	private List<bool> alreadyLeveled;

	public float maxWaveSpawnerInterval = 10.0f;
	public float timeWhistleBeforeSpawn = 3.0f;

	private float currentWaveSpawnerInterval;
	private float currentWaveWhistleInterval;
	private Spawner spawner;
	private Data data;
	private AudioSource aud;

	// Use this for initialization
	void Start () {
		alreadyLeveled = new List<bool> ();
		// Starting at zero makes the first wave spawn on the first frame. The whistle countdown
		// also starts at zero, so the whistle plays on that frame too.
		currentWaveSpawnerInterval = 0;
		spawner = FindObjectOfType<Spawner> ();
		data = FindObjectOfType<Data> ();
		aud = GetComponent<AudioSource> ();
	}
	
	// Update is called once per frame
	void Update () {
		// The whistle plays once, timeWhistleBeforeSpawn seconds before a wave; the countdown then
		// waits for the next wave to set it again.
		if (currentWaveWhistleInterval <= timeWhistleBeforeSpawn) {
			aud.Play ();
			currentWaveWhistleInterval = float.PositiveInfinity;
		} else {
			currentWaveWhistleInterval -= Time.deltaTime;
		}
		if (currentWaveSpawnerInterval <= 0) {
			currentWaveSpawnerInterval = maxWaveSpawnerInterval;
			// With the defaults the whistle countdown goes from 10 to 3, so it plays 7 s after a
			// wave and 3 s before the next one.
			currentWaveWhistleInterval = maxWaveSpawnerInterval;
			spawner.Spawn();
		} else {
			currentWaveSpawnerInterval -= Time.deltaTime;
		}
		DeathBox.text = maxDeaths.ToString ();
		ScoreBox.text = score.ToString ();

		DeathBox2.text = maxDeaths.ToString ();
		ScoreBox2.text = score.ToString ();

		int level = (Mathf.RoundToInt (score / scoreThreshold));

		// maxDeaths goes down once for each character that dies from stalling.
		if (maxDeaths <= 0) {
			SceneManager.LoadScene ("GameOver");
		}
	}
}
