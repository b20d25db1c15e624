/*
 * Checks game rules on freshly created components rather than in a running round: animal ownership
 * and lookup, score and combo bookkeeping, parsing of coin webservice replies, Euclidean rhythm
 * generation and accuracy grading. Private serialized fields are filled through the Set helper,
 * which returns the component so calls can chain. PlayerPrefs carries state from one component to
 * another within the same test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RulesTests : GameTest
{
	[Fact]
	public void AnimalOwnerStartsWithTheFoxAndReadsItsSavedList()
	{
		// A new owner with nothing saved owns only the fox. Unlocking stores names lowercased and
		// comma-joined, and a second owner reads that list back, matching names regardless of
		// case.
		var owner = new GameObject("owner").AddComponent<AnimalOwner>();
		Assert.Equal(new[] { "fox" }, owner.OwnedAnimals);
		owner.UnlockAnimal("Lion");
		Assert.Equal("fox,lion", PlayerPrefs.GetString("OwnedAnimals"));

		var again = new GameObject("owner").AddComponent<AnimalOwner>();
		Assert.True(again.IsAnimalOwned("LION"));
		Assert.False(again.IsAnimalOwned("panda"));
	}

	[Fact]
	public void AnimalsAreFoundByNameInAnyCaseAndAnUnknownNameGivesAnEmptyAnimal()
	{
		// Lookup ignores case. An unknown name returns an animal with an empty name and no image
		// rather than null, and names keep their declared case and order.
		var list = Set(new GameObject("list").AddComponent<PlayableAnimalList>(), "_Animals", new[]
		{
			new PlayableAnimalList.Animal { Name = "Fox", Price = 0 },
			new PlayableAnimalList.Animal { Name = "Panda", Price = 40 },
		});
		Assert.Equal(40, list.GetAnimalByName("panda").Price);
		var unknown = list.GetAnimalByName("dodo");
		Assert.True(string.IsNullOrEmpty(unknown.Name));
		Assert.Null(unknown.Image);
		Assert.Equal(new[] { "Fox", "Panda" }, list.GetAnimalNames());
	}

	[Fact]
	public void ScoreTrackerAddsPointsShowsThemAndFormatsWithSpaces()
	{
		var text = new GameObject("score", typeof(RectTransform)).AddComponent<Text>();
		var prefab = new GameObject("bonus", typeof(RectTransform));
		Host.MakePrefab(prefab);
		var bonus = prefab.AddComponent<BonusPoint>();
		bonus.BonusText = new GameObject("t", typeof(RectTransform)).AddComponent<Text>();
		bonus.BonusText.transform.SetParent(prefab.transform);
		var tracker = Set(Set(text.gameObject.AddComponent<ScoreTracker>(), "_ScoreText", text), "_BonusPointPrefab", bonus);

		Assert.Equal(1, tracker.CurrentCombo);
		// Each bonus adds its points and spawns a bonus text: the label plus the signed amount for
		// a gain, only the number for a loss. 1234500 - 500 = 1234000, shown as "1 234 000".
		tracker.AddSpecialPoints(1234500, "Smooth :)");
		tracker.AddSpecialPoints(-500, string.Empty);
		Assert.Equal(1234000, tracker.CurrentScore);
		Assert.Equal("1 234 000", text.text);
		var shown = tracker.GetComponentsInChildren<BonusPoint>().Select(b => b.BonusText.text);
		Assert.Equal(new[] { "Smooth :)+1234500", "-500" }, shown);
	}

	[Fact]
	public void ComboChangesAreAnnounced()
	{
		var tracker = new GameObject("score").AddComponent<ScoreTracker>();
		var changes = 0;
		tracker.OnComboChanged += () => changes++;
		// The tracker starts at combo 1, so setting it to 1 must still raise the event: two
		// assignments give two announcements.
		tracker.StarCombo++;
		tracker.CurrentCombo = 1;
		Assert.Equal(2, changes);
	}

	[Fact]
	public void WebserviceResultsAreParsedOrRefused()
	{
		// The status comes before the colon. OK data is comma-separated key=value pairs kept as
		// sent, with no URL decoding and the trailing semicolon left on the last value. An ERROR
		// status throws with its message, and so does a reply with no status or a second colon.
		var data = OtterCoinHandler.ParseWebserviceResult("OK:e_mail=a%40b.c,ottercoin_balance=3;")[0];
		Assert.Equal("a%40b.c", data["e_mail"]);
		Assert.Equal("3;", data["ottercoin_balance"]);
		Assert.Contains("unknown account", Assert.ThrowsAny<System.Exception>(() => OtterCoinHandler.ParseWebserviceResult("ERROR:unknown account")).Message);
		Assert.ThrowsAny<System.Exception>(() => OtterCoinHandler.ParseWebserviceResult("no status"));
		Assert.ThrowsAny<System.Exception>(() => OtterCoinHandler.ParseWebserviceResult("OK:a=1:b=2"));
	}

	[Theory]
	[InlineData(8, 2)]
	[InlineData(16, 4)]
	[InlineData(13, 5)]
	[InlineData(31, 15)]
	[InlineData(8, 5)]
	public void BjorklundSpreadsTheHitsEvenly(int length, int hits)
	{
		// The pattern must have the given length and hit count, gaps between hits (wrapping round)
		// may differ by at most one, and it must be a rotation of the pattern where step i hits
		// when i*hits mod length < hits. For 8,2 that gives XOOOXOOO.
		var rhythm = EuclideanRhytm.Bjorklund(length, hits, "X", "O");
		Assert.Equal(length, rhythm.Length);
		var beats = Enumerable.Range(0, length).Where(i => rhythm[i] == 'X').ToList();
		Assert.Equal(hits, beats.Count);
		var gaps = beats.Select((b, i) => (beats[(i + 1) % hits] - b + length) % length).ToList();
		Assert.True(gaps.Max() - gaps.Min() <= 1, rhythm);
		var euclidean = new string(Enumerable.Range(0, length).Select(i => i * hits % length < hits ? 'X' : 'O').ToArray());
		Assert.Contains(rhythm, euclidean + euclidean);
	}

	[Fact]
	public void BjorklundWithNoHitsIsAllRests()
	{
		// Kept separate because the gap check in the theory takes modulo hits, which cannot be
		// zero.
		Assert.Equal("OOOOOOOO", EuclideanRhytm.Bjorklund(8, 0, "X", "O"));
	}

	[Fact]
	public void AccuracyFollowsTheDistanceCaps()
	{
		// The asserted grades fit caps read as a percentage of the second argument, each an
		// exclusive upper bound. With 5: 0.9 is 18% (PERFECT), 1 is 20% (COOL), 4.9 is 98%
		// (BARELY) and 5 is 100% (MISS).
		Set(new GameObject("accuracy").AddComponent<AccuracyHandler>(), "_AccuracySettings", new[]
		{
			new AccuracyHandler.AccuracySettings { Level = AccuracyHandler.AccuracyLevels.PERFECT, DistanceCap = 20 },
			new AccuracyHandler.AccuracySettings { Level = AccuracyHandler.AccuracyLevels.COOL, DistanceCap = 40 },
			new AccuracyHandler.AccuracySettings { Level = AccuracyHandler.AccuracyLevels.BARELY, DistanceCap = 100 },
		});
		Assert.Equal(AccuracyHandler.AccuracyLevels.PERFECT, AccuracyHandler.GetAccuracyForDistance(0.9f, 5f));
		Assert.Equal(AccuracyHandler.AccuracyLevels.COOL, AccuracyHandler.GetAccuracyForDistance(1f, 5f));
		Assert.Equal(AccuracyHandler.AccuracyLevels.BARELY, AccuracyHandler.GetAccuracyForDistance(4.9f, 5f));
		Assert.Equal(AccuracyHandler.AccuracyLevels.MISS, AccuracyHandler.GetAccuracyForDistance(5f, 5f));
	}
}
