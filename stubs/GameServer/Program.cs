// Stand-in for Fall of Cutie's four web services (highscores, OtterCoin accounts, social check,
// press access), which can't be had here: a plain in-memory server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

var gate = new object();
var scores = new Dictionary<(string Player, string Animal), int>();
var accounts = new Dictionary<string, Account>();
var socialDevices = new HashSet<string>();

static async Task<IFormCollection> ReadForm(HttpRequest request) =>
    request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;

static int ToInt(string s) => int.TryParse(s, out var n) ? n : 0;

app.MapPost("/focweb/foc_highscore.php", async (HttpRequest request) =>
{
    var form = await ReadForm(request);
    string service = form["Service"];
    lock (gate)
    {
        if (service == "SubmitScore")
        {
            var key = ((string)form["PlayerName"] ?? "", (string)form["AnimalName"] ?? "");
            int score = ToInt(form["PlayerScore"]);
            if (!scores.TryGetValue(key, out var old) || score > old)
                scores[key] = score;
            return Results.Text("OK");
        }
        if (service == "GetHighscores")
        {
            string animal = form["AnimalName"];
            var page = scores
                .Where(e => string.IsNullOrEmpty(animal) || e.Key.Animal == animal)
                .OrderByDescending(e => e.Value).ThenBy(e => e.Key.Player, StringComparer.Ordinal)
                .Skip(ToInt(form["PageOffset"])).Take(ToInt(form["PlayerPerPage"]))
                .ToList();
            if (page.Count == 0)
                return Results.Text("no data");
            var sb = new StringBuilder("OK!");
            foreach (var e in page)
                sb.Append($"{e.Key.Player},{e.Value},{e.Key.Animal};");
            return Results.Text(sb.ToString());
        }
        return Results.Text("ERROR:unknown service");
    }
});

app.MapPost("/coinsystem/coinsystem.php", async (HttpRequest request) =>
{
    var form = await ReadForm(request);
    string email = form["EMail"], hash = form["PasswordHash"], service = form["Service"];
    email ??= "";
    lock (gate)
    {
        if (service == "REGISTER")
        {
            if (accounts.ContainsKey(email))
                return Results.Text("ERROR:account exists");
            accounts[email] = new Account { PasswordHash = hash ?? "" };
            return Results.Text("OK:registered=1");
        }
        if (service != "ACCOUNT_INFO" && service != "ADD_COIN")
            return Results.Text("ERROR:unknown service");
        if (!accounts.TryGetValue(email, out var account))
            return Results.Text("ERROR:unknown account");
        if (account.PasswordHash != (hash ?? ""))
            return Results.Text("ERROR:wrong password");
        if (service == "ADD_COIN")
        {
            account.Coins += ToInt(form["CoinAddition"]);
            return Results.Text($"OK:ottercoin_balance={account.Coins};");
        }
        return Results.Text($"OK:e_mail={email.Replace("@", "%40")},ottercoin_balance={account.Coins};");
    }
});

app.MapGet("/focweb/Social.php", (HttpRequest request) =>
{
    string device = request.Query["DeviceUID"];
    if (!string.IsNullOrEmpty(device))
        lock (gate)
            socialDevices.Add(device);
    return Results.Content("<html><body><p>Thanks for liking, +1-ing and following Fall of Cutie!</p></body></html>", "text/html");
});

app.MapPost("/focweb/Social.php", async (HttpRequest request) =>
{
    var form = await ReadForm(request);
    string action = form["CheckSocialAction"], device = form["DeviceUID"];
    bool done;
    lock (gate)
        done = !string.IsNullOrEmpty(device) && socialDevices.Contains(device);
    return Results.Text($"{action}:{(done ? 1 : 0)}");
});

app.MapPost("/praccess/praccess.php", () => Results.Text("false"));

app.Lifetime.ApplicationStarted.Register(() =>
    Console.WriteLine("GameServer listening on " + string.Join(", ", app.Urls)));
app.Run();

class Account
{
    public string PasswordHash;
    public int Coins;
}
