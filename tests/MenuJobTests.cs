/*
 * Checks the menus end to end: each test starts from the fresh game that GameTest sets up, drives
 * the scene with host commands such as click, key, tilt, type, frames and show, and then asserts
 * on components, PlayerPrefs keys, the captured log and the labels that show prints. Several tests
 * seed PlayerPrefs or change a component between Program.Start and the first frames, so the menus
 * read the changed value when they build themselves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The jobs of the menus, driven through the host's scene and commands.</summary>
public class MenuJobTests : GameTest
{
	[Fact]
	public void StartShowsTheSplashThenGeneratesTheSelectedLevel()
	{
		// Program.Start is called directly rather than through StartGame, so the splash is still
		// up and the close button can be pressed.
		Program.Start(null);
		Play("frames 10", "click SplashCloseButton", "frames 60");
		Assert.Equal(0f, Find<SplashScreenGUI>().GetComponent<CanvasGroup>().alpha);

		var generator = Find<LevelGenerator>();
		Assert.Equal("Level_mountains", generator.name);
		// Each checkpoint becomes 'X' when clickable and 'O' otherwise, and the sequence must
		// repeat _Rythm; with a rhythm of length 3, checkpoint 4 is compared with entry 4 % 3 = 1.
		var checkpoints = generator.CheckpointHolder.Cast<Transform>().Select(t => t.GetComponent<Checkpoints>().Clickable ? 'X' : 'O').ToArray();
		Assert.True(checkpoints.Length > 10);
		Assert.Equal(Enumerable.Range(0, checkpoints.Length).Select(i => generator._Rythm[i % generator._Rythm.Length]), checkpoints);
		Assert.NotEmpty(generator.CoinHolder.Cast<Transform>());
		Assert.NotEmpty(generator.ObstacleHolder.Cast<Transform>());
		Assert.Equal(3, Host.SceneObjects.Count(go => go.GetComponent<CoinSpawner>() != null));
		Assert.NotNull(Find<LandingDetector>());
		Assert.Contains("Startcliff position", Log);
	}

	[Fact]
	public void PickingAnOwnedAnimalSetsTheAvatarAndShowsThePreGameScreen()
	{
		StartGame();
		Assert.Contains("button Representation_fox", Play("show"));
		Play("click Representation_fox");
		Assert.Equal("fox", Avatar.GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal(5f, Avatar.GetComponent<Rigidbody2D>().gravityScale);
		// The slingshot power is expected to be negative.
		Assert.Equal(-440f, Avatar.GetComponent<StartSlingshot>().SlingshotPower);
		Assert.Equal("fox", PlayerPrefs.GetString("LastAvatar"));
		Assert.False(Find<AnimalSelectorGUI>().GetComponent<Canvas>().enabled);
		var screen = Play("show");
		Assert.Contains("[PreGameCanvas]", screen);
		Assert.Contains("[ScoreUI]", screen);
	}

	[Fact]
	public void TwoFreeAnimalsEachGetARow()
	{
		Program.Start(null);
		((PlayableAnimalList.Animal[])Get(Find<PlayableAnimalList>(), "_Animals"))[1].Price = 0;
		Play("frames 180");
		Assert.Contains("button Representation_owl", Play("show"));
	}

	[Fact]
	public void BuyingAnAnimalCostsItsPriceAndTooFewCoinsBuyNothing()
	{
		PlayerPrefs.SetInt("Coins", 20);
		StartGame();
		Play("click Representation_rabbit");
		// 20 coins less the rabbit's price leave 5, so the rabbit costs 15.
		Assert.Equal(5, Find<CoinOwner>().Coins);
		Assert.Equal("fox,rabbit", PlayerPrefs.GetString("OwnedAnimals"));
		Assert.Contains("CoinText: 5", Play("show"));

		Play("click Representation_tiger");
		// With only 5 coins the tiger click buys nothing: the saved coins stay at 5 and the
		// selector stays open.
		Assert.Equal(5, PlayerPrefs.GetInt("Coins"));
		Assert.False(Find<AnimalOwner>().IsAnimalOwned("tiger"));
		Assert.True(Find<AnimalSelectorGUI>().GetComponent<Canvas>().enabled);
	}

	[Fact]
	public void ALevelIsBoughtThenSelectedAndAnUnavailableOneDoesNothing()
	{
		PlayerPrefs.SetInt("Coins", 30);
		StartGame();
		Play("click Representation_space", "frames 60");
		// The space level can't be bought, so the coins are untouched and no level is selected.
		Assert.Equal(30, Find<CoinOwner>().Coins);
		Assert.Equal(string.Empty, PlayerPrefs.GetString("SelectedLevel"));

		Play("click Representation_desert");
		// 30 coins less the desert's price leave 5, so the first click only buys the level; the
		// second click selects it.
		Assert.Equal(5, Find<CoinOwner>().Coins);
		Assert.Equal("mountains,desert", PlayerPrefs.GetString("OwnedLevels"));
		var before = Find<LevelGenerator>();
		Play("click Representation_desert", "frames 60");
		Assert.Equal("desert", PlayerPrefs.GetString("SelectedLevel"));
		// Compared with == rather than Assert.Null so that the Unity-style equality for destroyed
		// objects applies; Assert.Null only checks the reference.
		Assert.True(before == null);
		Assert.Equal("Level_desert", Find<LevelGenerator>().name);
	}

	[Fact]
	public void SettingsAreSavedCreditsOpenAndCloseAndCloseReturnsToTheSelector()
	{
		StartGame();
		Play("click SettingsButton", "click SoundButton", "click TutorialButton");
		// One press of the sound button mutes: Mute is saved as 1 and the global volume drops to
		// 0.
		Assert.Equal(1, PlayerPrefs.GetInt("Mute"));
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal(1, PlayerPrefs.GetInt("Experience"));
		Assert.False(Named("Tutorial").activeSelf);

		Play("click CreditsButton", "tilt 1", "frames 30");
		var bubble = Named("BubbleCode").GetComponent<Rigidbody2D>();
		// Tilting right for 30 frames in the credits must push the bubble's body to the right.
		Assert.True(bubble.velocity.x > 0);
		Play("key Escape");
		Assert.False(Named("Credits").activeSelf);

		Play("click CloseSettingsButton");
		Assert.False(Named("Settings").activeSelf);
		Assert.True(Find<AnimalSelectorGUI>().GetComponent<Canvas>().enabled);
	}

	[Fact]
	public void TheBackKeyClosesSettingsAndTheSelectorThenAsksToQuit()
	{
		StartGame();
		Play("click SettingsButton", "key Escape");
		Assert.False(Named("Settings").activeSelf);
		Assert.True(Find<AnimalSelectorGUI>().GetComponent<Canvas>().enabled);
		// A frame runs after each Escape, since a key pressed twice before a frame lands in the
		// same set of pressed keys and would count once.
		Play("frames 1", "key Escape", "frames 1");
		Assert.False(Find<AnimalSelectorGUI>().GetComponent<Canvas>().enabled);
		Play("key Escape", "frames 1");
		// The third Escape brings the splash back fully opaque; the fourth opens the quit dialog.
		Assert.Equal(1f, Find<SplashScreenGUI>().GetComponent<CanvasGroup>().alpha);
		Play("key Escape", "frames 1");
		Assert.Contains("[QuitDialog]", Play("show"));
		Play("click NoButton");
		Assert.DoesNotContain("[QuitDialog]", Play("show"));
		Play("key Escape", "frames 1", "click YesButton");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void TheBackKeyAfterARoundRestarts()
	{
		StartGame();
		SelectAndLaunch();
		Land();
		var avatar = Avatar;
		// 40 frames give the reload time to happen: the old avatar is destroyed and the new one
		// has not jumped yet.
		Play("key Escape", "frames 40");
		Assert.True(avatar == null);
		Assert.False(Avatar.Jumped);
	}

	[Fact]
	public void RestartingReloadsTheSceneAndTheSelectorPersists()
	{
		StartGame();
		SelectAndLaunch();
		Land();
		var selector = Find<AnimalSelectorGUI>();
		var avatar = Avatar;
		Play("click RestartButton", "frames 30");
		Assert.True(avatar == null);
		Assert.False(Avatar.Jumped);
		// The selector is the same instance after the reload and exists only once, so it is kept
		// rather than rebuilt.
		Assert.Same(selector, Find<AnimalSelectorGUI>());
		Assert.Single(Host.SceneObjects, go => go.GetComponent<AnimalSelectorGUI>() != null);
		Assert.True(selector.GetComponent<Canvas>().enabled);
		var cloak = (Image)Get(selector, "_LoadCloak");
		// The load cloak starts fully opaque after the restart and must fade below 0.6 alpha
		// within 90 frames.
		Assert.Equal(1f, cloak.color.a);
		Play("frames 90");
		Assert.True(cloak.color.a < 0.6f);
	}

	[Fact]
	public void AnalyticsStartASessionAndLogEventsAndScreens()
	{
		StartGame();
		Play("click CloseButton");
		Assert.Contains("[GA] session started", Log);
		// The GA stub joins category, action and label with " / ", leaving out a null label and a
		// zero value, which gives this three-part text.
		Assert.Contains("[GA] event AnimalSelector / ButtonPress / CloseAnimalSelector", Log);
		Assert.Contains("[GA] screen PreGame", Log);
		// The tracking line joins the action and label with " - ", unlike the GA line.
		Assert.Contains("[Tracking] event AnimalSelector / ButtonPress - CloseAnimalSelector", Log);
	}

	[Fact]
	public void TheDebugOverlayShowsTheTiltAndSetsTheControlForce()
	{
		StartGame();
		// After a tilt of 0.5 and one frame, the overlay must print the tilt.
		Assert.Contains("Acc: 0.5", Play("tilt 0.5", "frames 1", "show"));
		// The typed text fills the overlay's text field, and the button click applies it as the
		// avatar's control force.
		Play("type gui 42", "click UpdateControl");
		Assert.Equal(42f, Avatar.ControlForce);
	}

	[Fact]
	public void TheGradientShadesVerticesFromBottomToTop()
	{
		StartGame();
		var gradient = Find<Gradient>();
		var vertices = new List<UIVertex> { new UIVertex { position = new Vector3(0, 10) }, new UIVertex { position = new Vector3(0, 20) }, new UIVertex { position = new Vector3(5, 15) } };
		gradient.ModifyVertices(vertices);
		// Vertices at y 10, 20 and 15 give red 0 at the bottom and 255 at the top, and the one
		// halfway between gives 127, half of 255 rounded down.
		Assert.Equal(new[] { 0, 255, 127 }, vertices.Select(v => (int)v.color.r));
	}
}
