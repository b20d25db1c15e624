/*
 * Drives the game's network features end to end against a local HTTP server process that the tests
 * launch once and share. The lazy Server value starts it, and each test's constructor routes the
 * game's HttpClient traffic to it through the default proxy. Tests seed data by posting straight
 * to the server, then play through UI commands and read back screen text, the log and saved
 * preferences. Some tests point the proxy at an unused port to make the server unreachable and
 * then restore it, so where the proxy is assigned within a test matters.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The online jobs, with the GameServer stand-in started by the tests on a free loopback port and the game pointed at it as by http_proxy.</summary>
public class OnlineJobTests : GameTest
{
	/// <summary>
	/// Started at most once per test process, on the first access to Value. Later tests reuse the
	/// same URL and server state, so scores seeded by one test stay visible to the others.
	/// </summary>
	static readonly Lazy<string> Server = new Lazy<string>(() =>
	{
		var url = "http://127.0.0.1:" + FreePort();
		// Finds the server build by replacing the tests/bin part of the test output path with
		// stubs/GameServer/bin, so both projects need the same output folder layout below bin.
		var dll = AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("stubs", "GameServer", "bin")) + "GameServer.dll";
		var server = Process.Start(new ProcessStartInfo("dotnet", dll + " --urls " + url) { RedirectStandardOutput = true });
		// Kills the child process when the test host exits, so the server does not outlive the run
		// and keep holding its port.
		AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
		// Blocks until the server reports that it is listening, so no test request races its
		// startup.
		while (!server.StandardOutput.ReadLine().StartsWith("GameServer listening")) { }
		return url;
	});

	/// <summary>
	/// Binds to port 0 so the OS picks a free ephemeral port, reads the number and releases the
	/// port. Nothing reserves the port afterwards. It is used both to start the server and, with
	/// nothing listening on it, as an unreachable proxy address.
	/// </summary>
	static int FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		var port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts with the proxy pointed at
	/// the shared server, even when an earlier test left it on a dead port.
	/// </summary>
	public OnlineJobTests() { HttpClient.DefaultProxy = new WebProxy(Server.Value); }

	static string Rows()
	{
		// Flattens the leaderboard: each row's texts are joined by commas and rows by semicolons.
		// A row showing 3, a name and 100 becomes "3,name,100".
		return string.Join(";", Named("LeaderboardHolder").transform.Cast<Transform>().Select(row => string.Join(",", row.GetComponentsInChildren<Text>().Select(t => t.text))));
	}

	[Fact]
	public void TheSocialAnimalIsOwnedOnceTheServerConfirmsThePageVisit()
	{
		StartGame();
		// Clicking the owl's card triggers a page-visit check. The three frames give the reply
		// time to arrive, after which the owl is owned and the check result appears in the log.
		Play("click Representation_owl", "frames 3");
		Assert.True(Find<AnimalOwner>().IsAnimalOwned("owl"));
		Assert.Contains("Result of check for FacebookLike was 1", Log);
	}

	[Fact]
	public async System.Threading.Tasks.Task HighscoresAreListedFilteredAutocompletedAndSubmitted()
	{
		// Seeds three scores through the server's SubmitScore form so the list contents are known
		// before the game reads them. Two of them share the panda, so the animal filter has
		// something to drop.
		using (var client = new HttpClient())
			foreach (var (name, score, animal) in new[] { ("Alice", 900000, "panda"), ("Bob", 400, "fox"), ("Carl", 100, "panda") })
				await client.PostAsync(Server.Value + "/focweb/foc_highscore.php", new FormUrlEncodedContent(new[] { KeyValuePair("Service", "SubmitScore"), KeyValuePair("PlayerName", name), KeyValuePair("PlayerScore", score.ToString()), KeyValuePair("AnimalName", animal) }));
		StartGame();
		SelectAndLaunch();
		Land(tap: true);
		var final = Named("FinalScore").GetComponent<Text>().text;
		Play("click HighscoreButton", "frames 3");
		// Rows are ranked by descending score, and scores use a space as the thousands separator,
		// so 900000 shows as "900 000".
		Assert.Equal("1,Alice,900 000;2,Bob,400;3,Carl,100", Rows());

		// The 40 frames let the filter panel open before the generated filter button at index 4 is
		// clicked. Only the two panda scores remain, ranked 1 and 2.
		Play("click SelectFilterButton", "frames 40", "click AnimalFilterButton(Clone) 4", "frames 3");
		Assert.Equal("1,Alice,900 000;2,Carl,100", Rows());
		Play("click ClearFilterButton", "frames 3");

		Play("type NameInput Al");
		Assert.Equal("Alice", Named("Suggestion").GetComponent<Text>().text);
		Play("click AutoCompleteButton");
		Assert.Equal("Alice", Named("NameInput").GetComponent<InputField>().text);

		// Points the game at a port with no listener so the first submit fails, then restores the
		// proxy before retrying. The typed name must appear in the list with this round's final
		// score.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + FreePort());
		Play("type NameInput Zed", "click SubmitButton", "frames 3");
		HttpClient.DefaultProxy = new WebProxy(Server.Value);
		Play("click SubmitButton", "frames 3");
		Assert.Contains("Zed," + final, Rows());

		// Adds 51 rabbit scores with values 1 to 51, so under the rabbit filter R0, scoring 1,
		// ranks 51st. A next page holding only that row means a page holds 50 rows.
		using (var client = new HttpClient())
			for (var i = 0; i <= 50; i++)
				await client.PostAsync(Server.Value + "/focweb/foc_highscore.php", new FormUrlEncodedContent(new[] { KeyValuePair("Service", "SubmitScore"), KeyValuePair("PlayerName", "R" + i), KeyValuePair("PlayerScore", (i + 1).ToString()), KeyValuePair("AnimalName", "rabbit") }));
		Play("click SelectFilterButton", "frames 40", "click AnimalFilterButton(Clone) 3", "frames 3", "click NextPageButton", "frames 3");
		Assert.Equal("51,R0,1", Rows());
	}

	[Fact]
	public void WithTheServerDownTheHighscoreListSaysNoInternetConnection()
	{
		// Set before StartGame so that even the game's first highscore request goes to a dead
		// port.
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + FreePort());
		StartGame();
		Play("click SettingsButton", "click HighscoresButton", "frames 2");
		Assert.Contains("NoUsersText: No internet connection.", Play("show"));
	}

	[Fact]
	public void TheFacebookPostCarriesTheScoreAndACancelledLoginShowsNoConnection()
	{
		StartGame();
		SelectAndLaunch();
		Land();
		// With CancelLogin set, the button must show the no-connection text. Once it is cleared,
		// the next click must post.
		FB.CancelLogin = true;
		Assert.Contains("NoConnectionText: No internet connection.", Play("click FacebookButton", "show"));
		FB.CancelLogin = false;
		Play("click FacebookButton");
		// The post text is matched against the final score with its spaces removed, so "1 234" is
		// expected as 1234. The logged image path names the animal that was played.
		Assert.Contains("I got " + Named("FinalScore").GetComponent<Text>().text.Replace(" ", string.Empty) + " score with the fox.", Log);
		Assert.Contains("facebook_images/face_fox.png", Log);
	}

	[Fact]
	public void AnOtterCoinAccountIsRegisteredRememberedAndGetsThePendingCoin()
	{
		// A temporary prefs file starting at 50 coins is used by both game starts, so the second
		// start can check what the first one saved.
		var prefs = Path.GetTempFileName();
		File.WriteAllText(prefs, "Coins=50");
		StartGame(prefs);
		Play("click SettingsButton", "click OtterCoinButton", "frames 3");
		// No account exists yet, so the coin window's lookup logs the server's unknown-account
		// error.
		Assert.Contains("Webservice Error: unknown account", Log);
		// The steps after closing the windows earn one coin. With no account, it is kept as
		// pending in PlayerPrefs.
		Play("click CloseCoinWindowButton", "click CloseSettingsButton", "key Home", "click Representation_panda", "frames 3");
		Assert.Equal(1, PlayerPrefs.GetInt("PendingCoins"));

		Play("click OpenOtterCoinsButton", "click RegisterTab", "type RegisterUsername otter@example.com",
			"type RegisterPassword secret1", "type RegisterConfirmPassword secret2", "click RegisterSubmitButton", "frames 3");
		// The first registration has mismatched passwords. The mismatch must be logged and the
		// account panel must stay hidden.
		Assert.Contains("Password not matching", Log);
		Assert.False(Named("AccountInfo").activeSelf);
		// With matching passwords, the account shows zero coins and the local pending count drops
		// to 0.
		Play("type RegisterConfirmPassword secret1", "click RegisterSubmitButton", "frames 5");
		Assert.True(Play("show").Contains("AccountName: otter@example.com"), Log);
		Assert.Contains("AccountCoins: 0", Play("show"));
		Assert.Equal(0, PlayerPrefs.GetInt("PendingCoins"));

		// After a restart with the same prefs file, the username is prefilled and the balance now
		// includes the coin that was pending.
		Restart();
		StartGame(prefs);
		Assert.Equal("otter@example.com", Named("LoginUserName").GetComponent<InputField>().text);
		Play("click SettingsButton", "click OtterCoinButton", "frames 3");
		Assert.Contains("AccountCoins: 1", Play("show"));
		File.Delete(prefs);
	}

	[Fact]
	public void ThePressWindowRefusesAnyPasswordAndKeepsTheGameOutOfReach()
	{
		// Press mode puts a password window in front of the game. Any password shows the error,
		// clicks on animals find no active button, and the animal selector canvas stays enabled.
		Scene.Press = true;
		StartGame();
		Play("type PassInput letmein", "click SubmitButton", "frames 3");
		Assert.True(Named("ErrorText").activeSelf);
		Assert.Contains("no active button", Play("click Representation_fox", "key Escape"));
		Assert.True(Find<AnimalSelectorGUI>().GetComponent<Canvas>().enabled);
		Assert.Contains("[PressAccess]", Play("show"));
	}

	/// <summary>
	/// Shortens the field pairs passed to FormUrlEncodedContent.
	/// </summary>
	static System.Collections.Generic.KeyValuePair<string, string> KeyValuePair(string key, string value) { return new System.Collections.Generic.KeyValuePair<string, string>(key, value); }
}
