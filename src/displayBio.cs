/*
 * Shows a character's name and first three traits on a canvas under the same parent. The canvas
 * appears while the mouse is over the character or while it is being dragged, and is hidden
 * otherwise.
 */
using UnityEngine;
using UnityEngine.UI;	

public class displayBio : MonoBehaviour {
	//vars
	public string myString;
	//private vars
	private Text textName;
	private Text textBox1;
	private Text textBox2;
	private Text textBox3;
	//public vars
	public Text[] myText;
	public Image myImage;
	public bool displayInfo = false;

	//private vars
	private CharacterMovement charMovement;
	private CharacterInfo charInfo;
	private Canvas canvas;

	// Use this for initialization
	void Start () {
		charMovement = GetComponent<CharacterMovement> ();
		charInfo = GetComponent<CharacterInfo> ();
		// The canvas and text boxes are siblings under the parent object, so they are looked up
		// from transform.parent.
		canvas = transform.parent.GetComponentInChildren<Canvas>();
		canvas.enabled = false;
		this.myText = transform.parent.GetComponentsInChildren<Text>();
		// Text boxes are matched by their object names; one whose name is not listed is never
		// filled.
		foreach (Text t in myText)
		{
			switch (t.name)
			{
			case "Bio Name":
				this.textName =  t;
				break;
			case "Bio Text 1":
				this.textBox1 = t;
				break;
			case "Bio Text 2":
				this.textBox2 = t;
				break;
			case "Bio Text 3":
				this.textBox3 = t;
				break;
			}
		}
		this.myImage = transform.parent.GetComponentInChildren<Image>();
	}
	
	// Update is called once per frame
	void Update () {
		ShowText();
	}
	//these are listening triggers..if the mouse is over a collider then this occurs
	void OnMouseOver() {
		this.displayInfo = true;
	}
	void OnMouseExit(){
		this.displayInfo = false;
	}
	private void ShowText() {
		// Refreshed every frame while shown. GetTrait(0) to GetTrait(2) need at least three
		// traits, which the default traitSize of 3 provides.
		if (displayInfo || charMovement.IsSelected) {
			this.textName.text = charInfo.CharName;
			this.textBox1.text = charInfo.GetTrait(0);
			this.textBox2.text = charInfo.GetTrait(1);
			this.textBox3.text = charInfo.GetTrait(2);
			canvas.enabled = true;
		} else {
			canvas.enabled = false;
		}
	}
}
