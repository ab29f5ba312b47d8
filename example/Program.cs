// Does the Unity host's part for the game in src/, and no more: it builds the scenes in code with the
// values Unity's scene files would hold (those files are not here), runs the stand-in's frames, feeds
// the mouse and keyboard from typed commands, prints the screen as text, and plays the part of the
// death animation, which is art that isn't here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Main reads lines and Command turns each into input or a button press, usually followed by one
/// Frame, which steps Engine and then plays the end of the death animation. Start may run again at
/// any time; it re-registers the scene builders and rebuilds the title.
/// </summary>
public static class Host {
	/// <summary>The current scene's on-screen buttons, wired as Unity's buttons would be.</summary>
	public static readonly Dictionary<string, Action> buttons = new();

	public static void Main(string[] args) {
		// Application.Quit raises this event, so a quit prints quit and ends the process at once,
		// in the middle of that frame.
		Application.quitting += () => {
			Console.WriteLine("quit");
			Environment.Exit(0);
		};
		// A number argument fixes the seed, so the same commands replay the same run; int.Parse
		// throws on anything that is not an integer.
		Start(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
		for (string line; (line = Console.ReadLine()) != null;) Command(line);
	}

	/// <summary>Seeds Random and loads the first scene of the build settings.</summary>
	public static void Start(int seed) {
		// Makes float.TryParse in Command and the 0.0 format in show use a dot on any machine.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		UnityEngine.Random.InitState(seed);
		// Engine.Load calls the builder stored here under the scene's name; assigning rather than
		// adding lets a second Start overwrite it.
		SceneManager.buildSettings["Title"] = () => {
			var screen = New("Title Screen").AddComponent<TitleScreen>();
			Menu("Title", screen.LoadGame, screen.QuitGame);
		};
		SceneManager.buildSettings["main"] = BuildMain;
		SceneManager.buildSettings["GameOver"] = () => {
			var screen = New("Game Over Screen").AddComponent<GameOverScreen>();
			Menu("GameOver", screen.LoadGame, screen.QuitGame);
		};
		Input.mouseHeld = false;
		// Builds the title at once, unlike SceneManager.LoadScene, which waits for the end of a
		// frame.
		Engine.Load("Title");
	}

	static void Scene(string name) {
		Console.WriteLine("scene " + name);
		buttons.Clear();
	}

	static void Menu(string scene, Action play, Action quit) {
		Scene(scene);
		buttons["Play"] = play;
		buttons["Quit"] = quit;
	}

	static GameObject New(string name, float x = 0, float y = 0, float z = 0, Transform parent = null) {
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, y, z);
		return go;
	}

	static Text Label(string name, Transform canvas) => New(name, 0, 0, 0, canvas).AddComponent<Text>();

	/// <summary>
	/// Boxes sit at z 1 so that a citizen at z 0 under the mouse wins, because Engine.Frame takes
	/// the collider with the smallest z.
	/// </summary>
	static BoxCollider2D Box(string name, float x, float y, float width, float height, bool trigger) {
		var box = New(name, x, y, 1).AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = trigger;
		return box;
	}

	/// <summary>
	/// A trigger 6 wide centred on x 0: Way In at y -5 with height 3 spans -6.5 to -3.5, and
	/// Processing spans -2 to 2.
	/// </summary>
	static void Zone(string name, float y, float height, BarrierController.MovementDirection direction, bool processing, bool setDefaultOnExit) {
		var zone = Box(name, 0, y, 6, height, true).gameObject.AddComponent<BarrierController>();
		zone.movementDirection = direction;
		zone.isProcessing = processing;
		zone.setDefaultOnExit = setDefaultOnExit;
	}

	/// <summary>
	/// AddComponent runs Awake before the fields below are set, while Start waits for the first
	/// frame, when everything here is wired.
	/// </summary>
	static void BuildMain() {
		Scene("main");
		New("Main Camera", 0, 0, -10).AddComponent<Camera>();
		var world = New("World").AddComponent<WorldHandler>();
		world.gameObject.AddComponent<AudioSource>();
		var hud = New("HUD").AddComponent<Canvas>().transform;
		world.DeathBox = Label("Deaths", hud);
		world.ScoreBox = Label("Score", hud);
		world.DeathBox2 = Label("Deaths 2", hud);
		world.ScoreBox2 = Label("Score 2", hud);

		var data = New("Data").AddComponent<Data>();
		data.femaleNames = new[] { "Ada", "Grace", "Marie", "Rosalind" };
		data.maleNames = new[] { "Alan", "Isaac", "Nikola", "Louis" };
		data.engineerTraits = new[] { "Builds bridges", "Fixes engines", "Draws blueprints", "Wires circuits" };
		data.doctorTraits = new[] { "Heals the sick", "Knows anatomy", "Stitches wounds", "Prescribes medicine" };
		data.teacherTraits = new[] { "Explains patiently", "Marks homework", "Reads to children", "Runs a classroom" };
		data.negativeTraits = new[] { "Steals wallets", "Starts fights", "Lies to everyone", "Breaks windows" };
		data.neutralTraits = new[] { "Likes tea", "Walks the dog", "Hums tunes", "Collects stamps" };

		var spawner = New("Spawner").AddComponent<Spawner>();
		spawner.spawnPoint = New("Spawn Point", 0, -6).transform;
		spawner.animators = new[] { new RuntimeAnimatorController(), new RuntimeAnimatorController() };
		spawner.character = Citizen();

		// One solid 2 by 2 box per container type along y 5, at x = -6 + 3 × its enum value, so
		// value 3 lands at x 3.
		foreach (var type in Enum.GetValues<Container.ContainerType>())
			Box(type.ToString(), -6 + 3 * (int)type, 5, 2, 2, false).gameObject.AddComponent<Container>().containerType = type;
		// Up from the spawn point, then over a gap into the processing zone, where citizens wander.
		Zone("Way In", -5, 3, BarrierController.MovementDirection.UP, false, false);
		Zone("Processing", 0, 4, BarrierController.MovementDirection.DEFAULT, true, true);
	}

	/// <summary>The citizen prefab, kept out of the frame loop.</summary>
	static GameObject Citizen() {
		// Citizen gets the game's components and a default 1 by 1 collider; Bio, one unit above
		// it, is a canvas with four labels.
		var root = New("Person");
		var citizen = New("Citizen", 0, 0, 0, root.transform);
		var movement = citizen.AddComponent<CharacterMovement>();
		movement.moveSpeed = 0.5f;
		movement.minMoveDistance = 2;
		citizen.AddComponent<CharacterInfo>();
		citizen.AddComponent<displayBio>();
		citizen.AddComponent<BoxCollider2D>();
		citizen.AddComponent<Animator>();
		citizen.AddComponent<AudioSource>();
		movement.aud2 = root.AddComponent<AudioSource>();
		var bio = New("Bio", 0, 1, 0, root.transform);
		bio.AddComponent<Canvas>();
		bio.AddComponent<Image>();
		foreach (var name in new[] { "Bio Name", "Bio Text 1", "Bio Text 2", "Bio Text 3" }) Label(name, bio.transform);
		// Removes the whole tree from the live list, so no Start, Update or Find reaches it; its
		// Awake calls already ran while it was built. Copies made by Instantiate are live.
		Engine.Keep(root);
		return root;
	}

	public static void Frame() {
		Engine.Frame(0.02f);
		// The death clip ends by playing the splat and letting the citizen go.
		foreach (var anim in UnityEngine.Object.FindObjectsOfType<Animator>().Where(a => a.GetBool("Death"))) {
			// Each Animator here is on a citizen beside its CharacterMovement; because the flags
			// are set after this frame's Update, they act in the next one.
			var movement = anim.GetComponent<CharacterMovement>();
			movement.playSplat = movement.destroy = true;
		}
	}

	public static void Command(string line) {
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float x = 0, y = 0;
		switch (words.FirstOrDefault()) {
		case "wait" when words.Length == 2 && float.TryParse(words[1], out x):
			// wait 0.4 gives 20 frames; wait 0.005 rounds to none.
			for (int i = (int)MathF.Round(x * 50); i > 0; i--) Frame();
			break;
		case "mouse" when words.Length == 3 && float.TryParse(words[1], out x) && float.TryParse(words[2], out y):
			Input.mousePosition = new Vector3(x, y, 0);
			Frame();
			break;
		case "down" or "up" when words.Length == 1:
			Input.mouseHeld = words[0] == "down";
			Frame();
			break;
		// Engine.Frame resets the key at its end, so GetKeyDown sees it for this frame only.
		case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
			Input.key = key;
			Frame();
			break;
		case "button" when words.Length == 2 && buttons.TryGetValue(words[1], out var press):
			// A scene that the press loads through LoadScene is built at the end of the Frame call
			// below.
			press();
			Frame();
			break;
		case "show" when words.Length == 1:
			// show runs no frame. Colliders print only while enabled, and texts only when
			// non-empty and under an enabled nearest Canvas.
			foreach (var name in buttons.Keys) Console.WriteLine("button " + name);
			foreach (var c in UnityEngine.Object.FindObjectsOfType<BoxCollider2D>().Where(c => c.enabled))
				Console.WriteLine($"{c.name} at ({c.transform.position.x:0.0}, {c.transform.position.y:0.0})");
			foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => !string.IsNullOrEmpty(t.text) && Shown(t.transform)))
				Console.WriteLine($"{t.name}: {t.text}");
			break;
		default:
			Console.WriteLine("unknown: " + line);
			break;
		}
	}

	/// <summary>
	/// The nearest Canvas on the object or above it decides, so Bio Name follows the Bio canvas and
	/// not the HUD.
	/// </summary>
	static bool Shown(Transform t) => t.GetComponent<Canvas>() is Canvas canvas ? canvas.enabled : Shown(t.parent);
}
