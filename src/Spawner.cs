/*
 * Releases waves of characters when WorldHandler calls Spawn, one every maxSpawnInterval seconds
 * at spawnPoint. Each wave is growth larger than the previous one. Every spawned character gets a
 * random sex, a name, an animator, a type and a set of distinct traits taken from the Data pools.
 */
using UnityEngine;
using System.Collections.Generic;

public class Spawner : MonoBehaviour {

	public GameObject character;
	public Transform spawnPoint;

	private int currentWaveSize;
	private int currentWaveRemaining;
	private float currentSpawnInterval;

	public int growth = 5;
	public float maxSpawnInterval = 0.5f;

	public int percentPositive = 20;
	public int percentNegative = 10;

	private bool spawnOn;

	private Data data;

	public RuntimeAnimatorController[] animators;

	/// <summary>
	/// Wave sizes grow cumulatively: with growth 5 the waves have 5, 10, 15 characters. Because the
	/// interval restarts at its maximum, the first character of a wave appears after one interval.
	/// </summary>
	public void Spawn() {
		spawnOn = true;
		currentSpawnInterval = maxSpawnInterval;
		currentWaveSize += growth;
		currentWaveRemaining = currentWaveSize;
	}

	// Use this for initialization
	void Start () {
		data = FindObjectOfType<Data> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (spawnOn) {
			// spawnOn switches off on the frame after the last character of the wave appears.
			if (currentWaveRemaining <= 0) {
				spawnOn = false;
			} else {
				if (currentSpawnInterval <= 0) {
					GameObject go = Instantiate (character, spawnPoint.position, spawnPoint.rotation) as GameObject;
					currentWaveRemaining--;
					currentSpawnInterval = maxSpawnInterval;
					RandomizeCharacter (go);
				} else {
					currentSpawnInterval -= Time.deltaTime;
				}
			}
		}
	}

	/// <summary>
	/// The prefab's CharacterInfo and Animator sit on children, so they are found with
	/// GetComponentInChildren.
	/// </summary>
	void RandomizeCharacter(GameObject go) {
		CharacterInfo charInfo = go.GetComponentInChildren<CharacterInfo> ();
		// Random.Range with integers excludes its upper bound, so 0 or 1 is cast to MALE or
		// FEMALE.
		charInfo.CharSex = (CharacterInfo.Sex)(UnityEngine.Random.Range (0, 2));
		if (charInfo.CharSex == CharacterInfo.Sex.FEMALE) {
			charInfo.CharName = data.femaleNames [UnityEngine.Random.Range (0, data.femaleNames.Length)];
		} else {
			charInfo.CharName = data.maleNames [UnityEngine.Random.Range (0, data.maleNames.Length)];
		}
		Animator anim = go.GetComponentInChildren<Animator>();
		int index = UnityEngine.Random.Range (0, animators.Length);
		anim.runtimeAnimatorController = animators [index];

		// percent runs from 1 to 100. With the defaults, 1–20 is Positive, 21–30 is Negative and
		// 31–100 is Neutral, which gives 20%, 10% and 70%.
		int percent = UnityEngine.Random.Range (1, 101);
		List<string> charTraits = new List<string> ();
		if (percent <= percentPositive) {
			charInfo.CharType = CharacterInfo.CharacterType.Positve;
			// 1 to 3 chooses Engineer, Doctor or Teacher together with that job's trait pool.
			int typeNum = UnityEngine.Random.Range (1, 4);
			string[] traits = new string[1];
			switch (typeNum) {
			case 1:
				charInfo.CharJobType = CharacterInfo.JobType.Engineer;
				traits = data.engineerTraits;
				break;
			case 2:
				charInfo.CharJobType = CharacterInfo.JobType.Doctor;
				traits = data.doctorTraits;
				break;
			case 3:
				charInfo.CharJobType = CharacterInfo.JobType.Teacher;
				traits = data.teacherTraits;
				break;
			}

			// Indexes are redrawn until unused, so each pool needs at least traitSize entries or
			// this loop cannot finish.
			List<int> nums = new List<int> ();
			for (int i = 0; i < charInfo.traitSize; i++) {
				int num = UnityEngine.Random.Range (0, traits.Length);
				while (nums.Contains(num)) {
					num = UnityEngine.Random.Range (0, traits.Length);
				}
				nums.Add(num);
				charTraits.Add(traits [num]);
			}
		} else if (percent <= percentPositive + percentNegative) {
			charInfo.CharType = CharacterInfo.CharacterType.Negative;
			charInfo.CharJobType = CharacterInfo.JobType.Negative;
			List<int> nums = new List<int> ();
			for (int i = 0; i < charInfo.traitSize; i++) {
				int num = UnityEngine.Random.Range (0, data.negativeTraits.Length);
				while (nums.Contains(num)) {
					num = UnityEngine.Random.Range (0, data.negativeTraits.Length);
				}
				nums.Add(num);
				charTraits.Add(data.negativeTraits [num]);
			}
		} else {
			charInfo.CharType = CharacterInfo.CharacterType.Neutral;
			charInfo.CharJobType = CharacterInfo.JobType.Neutral;
			List<int> nums = new List<int> ();
			for (int i = 0; i < charInfo.traitSize; i++) {
				int num = UnityEngine.Random.Range (0, data.neutralTraits.Length);
				while (nums.Contains(num)) {
					num = UnityEngine.Random.Range (0, data.neutralTraits.Length);
				}
				nums.Add(num);
				charTraits.Add(data.neutralTraits [num]);
			}
		}
		charInfo.SetTraits (charTraits);
	}
}
