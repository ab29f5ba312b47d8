/*
 * Holds one character's name, sex, type, job and trait strings; Spawner writes them when the
 * character is created, and movement scoring and the bio display read them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterInfo : MonoBehaviour {

	public enum Sex { MALE, FEMALE };

	public enum CharacterType { Positve, Neutral, Negative };

	public enum JobType { Engineer, Doctor, Teacher, Neutral, Negative };

	[SerializeField]
	private string charName;

	/// <summary>
	/// Spawner replaces this list through SetTraits; Awake only ensures it is an empty list rather
	/// than null before that.
	/// </summary>
	public List<string> traits;

	[SerializeField]
	private Sex charSex;

	[SerializeField]
	private CharacterType charType;

	[SerializeField]
	private JobType charJobType;

	/// <summary>
	/// Spawner draws this many distinct traits per character, and displayBio reads indexes 0 to 2.
	/// </summary>
	public int traitSize = 3;

	void Awake() {
		traits = new List<string>();
	}
		
	/// <summary>
	/// Indexes the list directly, so a number at or past the trait count throws.
	/// </summary>
	public string GetTrait(int traitNum) {
		return traits [traitNum];
	}

	public List<string> GetTraits() {
		return traits;
	}

	public void SetTraits(List<string> newTraits) {
		traits = newTraits;
	}

	public CharacterType CharType {
		get {
			return charType;
		}
		set {
			charType = value;
		}
	}

	public JobType CharJobType {
		get {
			return charJobType;
		}
		set {
			charJobType = value;
		}
	}

	public string CharName {
		get {
			return charName;
		}
		set {
			charName = value;
		}
	}

	public Sex CharSex {
		get {
			return charSex;
		}
		set {
			charSex = value;
		}
	}
}
