/*
 * Plays whole rounds through the shared GameTest helpers: start the game, pick an animal and
 * launch it from the slingshot, then steer or tap frame by frame. After that each test inspects
 * physics bodies, score tracker state, UI text and spawned objects. Each test covers one mechanic
 * of a round, from launch and camera follow through bells, stars, balloons and the parachute to
 * the landing screen. Several tests look up positions the level generator placed at start and
 * steer toward them, and the balloon test searches random seeds until a level contains a balloon.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs of a round, driven through the host's scene and commands.</summary>
public class RoundJobTests : GameTest
{
	[Fact]
	public void TheSlingshotLaunchesTheAvatarAndTheCameraFollows()
	{
		StartGame();
		SelectAndLaunch();
		var body = Avatar.GetComponent<Rigidbody2D>();
		Assert.True(Avatar.Jumped);
		// Right after launch the body must no longer be kinematic, so physics moves it. Twenty
		// frames later it must be rising and above y 10.
		Assert.False(body.isKinematic);
		Assert.True(Find<ScoreTracker>().JumpStarted);
		Play("frames 20");
		Assert.True(body.velocity.y > 0 && body.position.y > 10);
		Play("frames 60");
		// The camera should sit about 10 units below the avatar; the tolerance of 10 allows for
		// follow lag.
		Assert.True(Mathf.Abs(Camera.main.transform.position.y - (Avatar.transform.position.y - 10)) < 10);
	}

	[Fact]
	public void TiltSteersAndASwipeUpOpensTheParachute()
	{
		StartGame();
		SelectAndLaunch();
		// After 60 frames of flight, a tilt of 1 must push the avatar to the right.
		Play("frames 60", "tilt 1", "frames 10");
		Assert.True(Avatar.GetComponent<Rigidbody2D>().velocity.x > 0);
		// An upward drag of 100 pixels at x 360 counts as the swipe. One frame later the parachute
		// is deployed, tied to the avatar's body by a distance joint and drawn with two line
		// renderers.
		Play("touch 360 300", "drag 360 400", "frames 1");
		var parachute = Find<ParachuteCableHandler>();
		Assert.True(Avatar.ParachuteDeployed);
		Assert.Same(Avatar.GetComponent<Rigidbody2D>(), parachute.GetComponent<DistanceJoint2D>().connectedBody);
		Assert.Equal(2, parachute.GetComponentsInChildren<LineRenderer>().Length);
		Play("frames 60");
		// The joint keeps the parachute within 15 units of the avatar; the extra 0.1 is a small
		// margin.
		Assert.True((parachute.transform.position - Avatar.transform.position).magnitude <= 15.1f);
	}

	[Fact]
	public void ATapInsideABellScoresByAccuracyAndAMissResetsTheCombo()
	{
		StartGame();
		SelectAndLaunch();
		var tracker = Find<ScoreTracker>();
		var bells = Find<LevelGenerator>().CheckpointHolder.Cast<Transform>().Select(t => t.GetComponent<Checkpoints>()).ToList();
		// Holds x at 0 and taps until one of the checkpoint bells is checked.
		Steer(() => 0f, () => bells.Any(c => c._Checked), tap: true);
		var hit = bells.Single(c => c._Checked);
		// One hit raises the combo from 1 to 2 and makes exactly one of the first five accuracy
		// counters read 1.
		Assert.Equal(2, tracker.CurrentCombo);
		var counts = Named("AccuracyInfo").GetComponentsInChildren<Text>(true).Select(t => t.text).ToList();
		Assert.Equal(1, counts.Take(5).Count(c => c == "1"));
		// Flying on without tapping lets a bell pass. The combo returns to 1, a miss is counted,
		// and the bell that was hit keeps a full green channel.
		Steer(() => 0f, () => tracker.CurrentCombo == 1);
		Assert.NotEqual("0", Named("MISSCount").GetComponent<Text>().text);
		Assert.True(hit.GetComponent<SpriteRenderer>().color.g == 1f);
	}

	[Fact]
	public void ACollectedStarLightsUpSpawnsCoinsAndCountsAsACoin()
	{
		StartGame();
		// Picks the lowest star and aims the pull against its x offset with a fixed -30 vertical
		// part, scaled to 200 pixels. A star at x 10 gives direction (-10, -30) normalised.
		var star = Host.SceneObjects.Where(go => go.GetComponent<CoinSpawner>() != null).OrderBy(go => go.transform.position.y).First().transform;
		var pull = new Vector2(-star.position.x, -30).normalized * 200;
		// Invariant formatting keeps a point as the decimal separator in any culture.
		Play("click Representation_fox", "frames 5", "touch 360 700", FormattableString.Invariant($"drag {360 + pull.x} {700 + pull.y}"), "release");
		var tracker = Find<ScoreTracker>();
		var coins = Host.SceneObjects.Count(go => go.GetComponent<Coin>() != null);
		// Steers toward the star's x while it exists. Once it is destroyed, Unity compares it
		// equal to null, and steering falls back to 0.
		Steer(() => star != null ? star.position.x : 0f, () => tracker.StarCombo == 1, maxFrames: 120);
		// One star is worth one saved coin and 50 points, lights the first star indicator only and
		// spawns five coin objects.
		Assert.Equal(1, Find<CoinOwner>().Coins);
		Assert.Equal(1, PlayerPrefs.GetInt("Coins"));
		Assert.Equal(50, tracker.CurrentScore);
		Assert.True(Named("StarLit1").activeSelf);
		Assert.False(Named("StarLit2").activeSelf);
		Assert.Equal(coins + 5, Host.SceneObjects.Count(go => go.GetComponent<Coin>() != null));
	}

	[Fact]
	public void HittingABalloonCostsPointsShakesTheCameraAndPopsIt()
	{
		BalloonPop balloon = null;
		// Tries seeds 1, 2 and so on, restarting each time, until the generated level holds a
		// balloon, then keeps the highest balloon.
		for (var seed = 1; balloon == null; seed++)
		{
			Restart();
			UnityEngine.Random.InitState(seed);
			StartGame();
			balloon = Find<LevelGenerator>().ObstacleHolder.GetComponentsInChildren<BalloonPop>().OrderByDescending(b => b.transform.position.y).FirstOrDefault();
		}
		SelectAndLaunch();
		var tracker = Find<ScoreTracker>();
		var x = balloon.transform.position.x;
		var pop = balloon.PopAnim;
		// Holds x at 0 until the first points are scored, then moves under the balloon while
		// tapping until its pop animation shows.
		Steer(() => tracker.CurrentScore == 0 ? 0f : x, () => pop.activeSelf, tap: true);
		// Recovers the score before the hit by subtracting the last bonus text, the penalty. The
		// penalty must be 5% of that score, rounded, so 1000 drops to 950.
		var before = tracker.CurrentScore - int.Parse(Host.SceneObjects.Last(go => go.GetComponent<BonusPoint>() != null).GetComponent<BonusPoint>().BonusText.text);
		Assert.True(before > 0);
		Assert.Equal(before - Mathf.RoundToInt(before * 0.05f), tracker.CurrentScore);
		// Reads the camera's private shake amplitude by reflection; a positive value means shaking
		// started.
		Assert.True((float)Get(Camera.main.GetComponent<CameraController>(), "_ShakeAmplitude") > 0);
		Assert.Equal(Color.red, Avatar.GetComponent<TrailRenderer>().material.GetColor("_Color"));
		Play("frames 40");
		Assert.True(balloon == null);
	}

	[Fact]
	public void LandingShowsThePostGameScreenWithTheFinalScoreAndTheHighscoreMarker()
	{
		StartGame();
		SelectAndLaunch();
		var tracker = Find<ScoreTracker>();
		// The round ends with a first score, so the new-highscore marker shows, the score UI hides
		// and confetti spawns.
		Land(tap: true);
		var screen = Play("show");
		Assert.Contains("FinalScore: " + tracker.GetFormattedScoreString(), screen);
		Assert.Contains("NewHighscore(Clone): New highscore!", screen);
		Assert.Contains(Host.SceneObjects, go => go.GetComponent<BonusPoint>() != null && go.GetComponent<BonusPoint>().BonusText.text.StartsWith("Ouch :("));
		Assert.NotNull(Named("Confetti(Clone)"));
		Assert.False(Named("ScoreUI").activeSelf);
		// With tilt reset, the landed avatar must not move over 60 more frames.
		Play("tilt 0", "frames 30");
		var landed = Avatar.transform.position;
		Play("frames 60");
		Assert.Equal(landed, Avatar.transform.position);
	}

	[Fact]
	public void ALandingThroughATriggerCountsOnceEvenWithoutAPostGameScreen()
	{
		StartGame();
		SelectAndLaunch();
		var landing = Find<LandingDetector>();
		// With the post-game canvas reference removed and the trigger sent twice, the landing must
		// still be flagged and tracked exactly once.
		landing.PostGameCanvasRef = null;
		landing.SendMessage("OnTriggerEnter2D", Avatar.GetComponent<Collider2D>());
		landing.SendMessage("OnTriggerEnter2D", Avatar.GetComponent<Collider2D>());
		Assert.True(landing.PlayerLanded);
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(Log, @"\[Tracking\] event Avatar / Landing"));
	}

	[Fact]
	public void ALandingUnderTheParachuteIsSmooth()
	{
		StartGame();
		SelectAndLaunch();
		// Taps while falling until below y -380, then swipes to open the parachute and drifts with
		// no steering target until landing. The failure message lists every bonus text, the
		// parachute state and the velocity.
		Steer(() => 0f, () => Avatar.transform.position.y < -380, tap: true);
		Play("touch 360 300", "drag 360 400", "release");
		Steer(() => null, () => Find<LandingDetector>().PlayerLanded);
		var texts = string.Join("|", Host.SceneObjects.Where(go => go.GetComponent<BonusPoint>() != null).Select(go => go.GetComponent<BonusPoint>().BonusText.text));
		Assert.True(texts.Contains("Smooth :)"), texts + " " + Avatar.ParachuteDeployed + " " + Avatar.GetComponent<Rigidbody2D>().velocity);
	}
}
