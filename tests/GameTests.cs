/*
 * Drives the example's Host from xUnit facts: each starts it with seed 1, advances simulated time
 * through host commands or direct frames, and checks objects found through
 * Object.FindObjectsOfType. Helpers wrap the commands, run frames until a condition holds, with a
 * cap, and capture the printed screen. Quits are counted through Application.quitting, since Main,
 * whose handler exits the process, never runs here. Many facts change a field on the citizen
 * prefab or the spawner before the first spawn, so every later citizen carries it.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Bin = Container.ContainerType;
using Job = CharacterInfo.JobType;
using Kind = CharacterInfo.CharacterType;
using Object = UnityEngine.Object;

// Plays the example's scenes through the stand-in's frames. The stand-in keeps its state in statics,
// so the tests stay in one class and run one after another.
public class GameTests {
	/// <summary>
	/// Counts quits across all facts, so each fact compares against the count it started with.
	/// </summary>
	static int quits;

	static GameTests() => Application.quitting += () => quits++;

	/// <summary>Starts the program and presses Play on the title screen.</summary>
	static void Play() {
		Host.Start(1);
		Host.Command("button Play");
	}

	/// <summary>
	/// Invariant formatting writes a dot, matching the host's parsing.
	/// </summary>
	static void Wait(float seconds) => Host.Command(FormattableString.Invariant($"wait {seconds}"));

	static void Mouse(float x, float y) => Host.Command(FormattableString.Invariant($"mouse {x} {y}"));

	/// <summary>
	/// Checks before each frame, so it runs none if the condition already holds; it fails after
	/// 2000 frames, which is 40 simulated seconds.
	/// </summary>
	static void Until(Func<bool> done) {
		for (int frames = 0; !done(); frames++) {
			Assert.True(frames < 2000);
			Host.Frame();
		}
	}

	static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

	static CharacterMovement[] Citizens() => Object.FindObjectsOfType<CharacterMovement>();

	/// <summary>
	/// Instantiate copies public fields from this prefab, so a change here reaches every citizen
	/// spawned afterwards.
	/// </summary>
	static CharacterMovement Prefab() => Find<Spawner>().character.GetComponentInChildren<CharacterMovement>();

	static Vector3 At(CharacterMovement citizen) => citizen.transform.position;

	static CharacterMovement First() {
		Until(() => Citizens().Length > 0);
		return Citizens()[0];
	}

	/// <summary>Presses the mouse on a citizen in the processing zone; returns the one picked up.</summary>
	static CharacterMovement PickUp() {
		// Waits for a movable citizen and presses on its position; Single then asserts that
		// exactly one citizen is selected.
		Until(() => Citizens().Any(c => c.movable));
		var at = At(Citizens().First(c => c.movable));
		Mouse(at.x, at.y);
		Host.Command("down");
		return Citizens().Single(c => c.IsSelected);
	}

	static void DropAt(float x, float y) {
		Mouse(x, y);
		Host.Command("up");
	}

	/// <summary>
	/// Redirects Console.Out around show and restores it, returning what show printed.
	/// </summary>
	static string Show() {
		var console = Console.Out;
		var screen = new StringWriter();
		Console.SetOut(screen);
		Host.Command("show");
		Console.SetOut(console);
		return screen.ToString();
	}

	/// <summary>
	/// The four bio lines as show prints them, in the form name: text.
	/// </summary>
	static string[] Bio(CharacterMovement citizen) {
		var info = citizen.GetComponent<CharacterInfo>();
		return new[] { "Bio Name: " + info.CharName, "Bio Text 1: " + info.traits[0], "Bio Text 2: " + info.traits[1], "Bio Text 3: " + info.traits[2] };
	}

	[Fact]
	public void TitlePlayLoadsTheGameAndEscapeQuits() {
		Host.Start(1);
		Assert.Null(Find<WorldHandler>());
		Host.Command("button Play");
		Assert.NotNull(Find<WorldHandler>());
		// The second Start goes back to the title, where Escape is expected to quit once.
		Host.Start(1);
		int before = quits;
		Host.Command("key Escape");
		Assert.Equal(before + 1, quits);
	}

	[Fact]
	public void GameOverPlayLoadsTheGameAgainAndQuitQuits() {
		Play();
		// With no deaths allowed, a single frame (wait 0.02) is expected to end the game and load
		// Game Over.
		Find<WorldHandler>().maxDeaths = 0;
		Wait(0.02f);
		Host.Command("button Play");
		Assert.NotNull(Find<WorldHandler>());
		Find<WorldHandler>().maxDeaths = 0;
		Wait(0.02f);
		int before = quits;
		Host.Command("button Quit");
		Assert.Equal(before + 1, quits);
	}

	[Fact]
	public void WavesComeEveryTenSecondsLargerByGrowthWithTheWhistleBefore() {
		Play();
		Prefab().invincible = true;
		var whistle = Find<WorldHandler>().GetComponent<AudioSource>();
		// The waits add up to 0.4, 0.8, 1.3, 6.5, 7.5, 8.5 and 16.5 simulated seconds at the
		// checks below.
		Wait(0.4f);
		Assert.Empty(Citizens());
		whistle.Stop();
		Wait(0.4f);
		Assert.Single(Citizens());
		Wait(0.5f);
		Assert.Equal(2, Citizens().Length);
		Wait(5.2f);
		Assert.Equal(5, Citizens().Length);
		Assert.False(whistle.isPlaying);
		Wait(1);
		Assert.True(whistle.isPlaying);
		Wait(1);
		Assert.True(whistle.time > 1);
		Wait(8);
		Assert.Equal(15, Citizens().Length);
	}

	[Fact]
	public void CitizensGetANameOfTheirSexAndThreeTraitsOfTheirJobOrKind() {
		Play();
		var spawner = Find<Spawner>();
		spawner.growth = 10;
		spawner.percentPositive = 60;
		spawner.percentNegative = 20;
		// 5.8 seconds is 290 frames; with growth 10, ten citizens are expected by then.
		Wait(5.8f);
		var data = Find<Data>();
		var infos = Object.FindObjectsOfType<CharacterInfo>();
		Assert.Equal(10, infos.Length);
		foreach (var info in infos) {
			Assert.Contains(info.CharName, info.CharSex == CharacterInfo.Sex.FEMALE ? data.femaleNames : data.maleNames);
			var pool = info.CharJobType switch {
				Job.Engineer => data.engineerTraits,
				Job.Doctor => data.doctorTraits,
				Job.Teacher => data.teacherTraits,
				Job.Negative => data.negativeTraits,
				_ => data.neutralTraits,
			};
			// A distinct count of 3 in the pool means three different traits, all taken from that
			// job's or kind's pool.
			Assert.Equal(3, info.traits.Distinct().Count(pool.Contains));
		}
	}

	[Fact]
	public void ZonesSetTheHeadingAndOnlyAProcessingZoneAllowsPickup() {
		Play();
		Prefab().invincible = true;
		Object.FindObjectsOfType<BarrierController>().Single(z => z.isProcessing).movementDirection = BarrierController.MovementDirection.UP;
		var citizen = First();
		// Out of the way in, whose heading stays: straight up, and not yet to be picked up.
		Until(() => At(citizen).y > -2.9f);
		// Boxes meet while their centres are nearer than half their summed sizes. The 1 by 1
		// citizen therefore leaves Way In (top -3.5) once y passes -3, and it is inside Processing
		// (-2 to 2) from -2.5 to 2.5. So -2.9 is in the gap, and 2.3 is still inside.
		Assert.Equal(0, At(citizen).x);
		Assert.False(citizen.movable);
		Until(() => citizen.movable);
		Until(() => At(citizen).y > 2.3f);
		Assert.Equal(0, At(citizen).x);
		// Out of the processing zone, which sends it wandering.
		Wait(0.5f);
		Assert.NotEqual(0, At(citizen).x);
	}

	[Fact]
	public void SortingScoresOnABinAndOtherwiseTheCitizenGoesBack() {
		Play();
		Prefab().invincible = true;
		var walking = First();
		Mouse(At(walking).x, At(walking).y);
		Host.Command("down");
		Assert.False(walking.IsSelected);
		Host.Command("up");

		var citizen = PickUp();
		var start = At(citizen);
		// (-10, 0) is off every collider, so the citizen is expected back within 0.1 of where it
		// was picked up.
		DropAt(-10, 0);
		Assert.False(citizen.IsSelected);
		Assert.True(Vector3.Distance(start, At(citizen)) < 0.1f);

		citizen = PickUp();
		// (3, 5) is the bin of enum value 3, by -6 + 3 × value.
		DropAt(3, 5);
		Assert.NotEqual(0, Find<WorldHandler>().score);
		Wait(0.1f);
		Assert.DoesNotContain(citizen, Citizens());
	}

	[Fact]
	public void HoveringShowsTheBioWhichStaysWhileDragged() {
		Play();
		var citizen = First();
		Assert.DoesNotContain("Bio", Show());
		Mouse(At(citizen).x, At(citizen).y);
		Assert.All(Bio(citizen), line => Assert.Contains(line, Show()));
		Mouse(-10, 0);
		Assert.DoesNotContain("Bio", Show());

		citizen = PickUp();
		Mouse(-10, 0);
		Assert.All(Bio(citizen), line => Assert.Contains(line, Show()));
	}

	[Fact]
	public void AnIdleCitizenDiesAndTakesOneFromTheDeathsLeft() {
		Play();
		Prefab().moveSpeed = 0;
		var citizen = First();
		// Counting from the first spawn: not dying at 0.9 s, dying by 1.1 s, still present at 5.8
		// s and gone by 6.2 s.
		Wait(0.9f);
		Assert.False(citizen.dying);
		Wait(0.2f);
		Assert.True(citizen.dying);
		Wait(4.7f);
		Assert.Contains(citizen, Citizens());
		Wait(0.4f);
		Assert.DoesNotContain(citizen, Citizens());
		// After one death, the count shown is expected to read 9.
		Assert.Contains("Deaths: 9", Show());
		Find<WorldHandler>().maxDeaths = 1;
		Wait(1);
		Assert.NotNull(Find<GameOverScreen>());
	}

	[Fact]
	public void EscapeDuringAGameQuits() {
		Play();
		First();
		int before = quits;
		Host.Command("key Escape");
		Assert.True(quits > before);
	}

	[Fact]
	public void TheDropScoresByKindJobAndBin() {
		Play();
		Prefab().invincible = true;
		var world = Find<WorldHandler>();
		foreach (var (kind, job, bin, points) in new[] {
			(Kind.Positve, Job.Engineer, Bin.Engineer, 2), (Kind.Positve, Job.Engineer, Bin.Doctor, 0),
			(Kind.Positve, Job.Doctor, Bin.Doctor, 2), (Kind.Positve, Job.Doctor, Bin.Teacher, 0),
			(Kind.Positve, Job.Teacher, Bin.Teacher, 2), (Kind.Positve, Job.Teacher, Bin.Engineer, 0),
			(Kind.Positve, Job.Doctor, Bin.LaborForce, 0), (Kind.Positve, Job.Teacher, Bin.Jail, -3),
			(Kind.Neutral, Job.Neutral, Bin.Jail, -3), (Kind.Neutral, Job.Neutral, Bin.Teacher, 0),
			(Kind.Negative, Job.Negative, Bin.Jail, 1), (Kind.Negative, Job.Negative, Bin.LaborForce, -1),
			(Kind.Negative, Job.Negative, Bin.Doctor, -2) }) {
			var citizen = PickUp();
			var info = citizen.GetComponent<CharacterInfo>();
			info.CharType = kind;
			info.CharJobType = job;
			int before = world.score;
			DropAt(-6 + 3 * (int)bin, 5);
			Assert.Equal(points, world.score - before);
			// Two frames, expected to be enough for the sorted citizen to be gone.
			Wait(0.04f);
			Assert.DoesNotContain(citizen, Citizens());
		}
	}

	[Fact]
	public void MovingFarEnoughWhileDyingCancelsIt() {
		Play();
		Prefab().moveSpeed = 0;
		var citizen = First();
		Until(() => citizen.dying);
		// Up the way in at two units a second: minMoveDistance within the countdown.
		citizen.moveSpeed = 1;
		Wait(1.2f);
		Assert.False(citizen.dying);
		Wait(4);
		Assert.Contains(citizen, Citizens());
	}

	[Fact]
	public void PercentagesSplitCitizensIntoKinds() {
		foreach (var (positive, negative, kinds) in new[] {
			(100, 0, new[] { Kind.Positve }), (50, 50, new[] { Kind.Positve, Kind.Negative }), (0, 0, new[] { Kind.Neutral }) }) {
			Play();
			Find<Spawner>().percentPositive = positive;
			Find<Spawner>().percentNegative = negative;
			Wait(3);
			var infos = Object.FindObjectsOfType<CharacterInfo>();
			// Order sorts the kinds by enum value, so each expected array lists them in that
			// order.
			Assert.Equal(kinds, infos.Select(info => info.CharType).Distinct().Order());
			// Positive citizens have a job; the others have their kind in its place.
			Assert.All(infos, info => Assert.Equal(info.CharType, info.CharJobType switch {
				Job.Neutral => Kind.Neutral,
				Job.Negative => Kind.Negative,
				_ => Kind.Positve,
			}));
		}
	}
}
