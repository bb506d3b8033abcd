// Stand-in for the classifier web service that BrataVan talks to (the real one is not reachable
// here). It serves only the routes the add-in calls and keeps users, tokens, materials, services
// and projects in memory; nothing is written to disk.
//
//   dotnet ClassifierBackend.dll --urls http://127.0.0.1:5080 [--data classifier.json]
//
// The data file is {"materials": [...], "services": [...]}; each entry is a JSON object (_id, Code,
// DescriptionUA, DescriptionEN, Unit, Price, Currency, ParentElementId, ...) stored as it is, so
// every field passes through. An entry without _id gets one. An entry without ParentElementId is a
// main category. Every route except register and login needs "Authorization: Bearer <token>".
using System.Security.Cryptography;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();

var gate = new object();
var users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
var tokens = new Dictionary<string, User>();
var projects = new List<JsonObject>();
var lists = new Dictionary<string, List<JsonObject>> { ["material"] = new(), ["service"] = new() };

var dataPath = app.Configuration["data"];
if (!string.IsNullOrEmpty(dataPath))
{
    var data = JsonNode.Parse(File.ReadAllText(dataPath));
    foreach (var (kind, key) in new[] { ("material", "materials"), ("service", "services") })
    {
        foreach (var node in data?[key]?.AsArray() ?? new JsonArray())
        {
            var entry = node!.DeepClone().AsObject();
            if (Text(entry, "_id") == "")
                entry["_id"] = NewId();
            lists[kind].Add(entry);
        }
    }
}

object SignIn(User user)
{
    var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
    tokens[token] = user;
    return new { token, user = new { name = user.Name, email = user.Email, role = user.Role } };
}

app.MapPost("/api/v1/auth/register", (JsonObject body) =>
{
    var email = Text(body, "email");
    var password = Text(body, "password");
    if (email == "" || password == "")
        return Results.BadRequest(new { status = "fail", message = "email and password are required" });
    lock (gate)
    {
        if (users.ContainsKey(email))
            return Results.Conflict(new { status = "fail", message = "User with this email already exists" });
        var user = users[email] = new User(Text(body, "name"), email, "user", password);
        return Results.Ok(SignIn(user));
    }
});

app.MapPost("/api/v1/auth/login", (JsonObject body) =>
{
    lock (gate)
    {
        if (!users.TryGetValue(Text(body, "email"), out var user) || user.Password != Text(body, "password"))
            return Results.Unauthorized();
        return Results.Ok(SignIn(user));
    }
});

var api = app.MapGroup("/api/v1").AddEndpointFilter(async (context, next) =>
{
    var header = context.HttpContext.Request.Headers.Authorization.ToString();
    var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header.Substring(7).Trim() : "";
    lock (gate)
    {
        if (!tokens.ContainsKey(token))
            return Results.Unauthorized();
    }
    return await next(context);
});

api.MapGet("/auth/me", (HttpRequest request) =>
{
    lock (gate)
    {
        var user = tokens[request.Headers.Authorization.ToString().Substring(7).Trim()];
        return Results.Ok(new { status = "success", user = new { name = user.Name, email = user.Email, role = user.Role } });
    }
});

api.MapPost("/projects", (JsonObject body) =>
{
    body["_id"] = NewId();
    lock (gate)
        projects.Add(body);
    return Results.Ok(new { status = "success", data = body.DeepClone() });
});

foreach (var (kind, list) in lists)
{
    var group = api.MapGroup("/" + kind);

    IResult Reply(Func<JsonObject, bool> match)
    {
        lock (gate)
            return Results.Ok(new { status = "success", data = list.Where(match).Select(e => e.DeepClone()).ToList() });
    }

    group.MapGet("", () => Reply(e => true));
    group.MapGet("/main", () => Reply(e => Text(e, "ParentElementId") == ""));
    group.MapGet("/parent/{id}", (string id) => Reply(e => Text(e, "ParentElementId") == id));

    // By code: the first word of the text is a prefix of the code ("4521 steel" finds 45210000-2).
    group.MapGet("/search/code", (string text) =>
    {
        var prefix = text.Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? "";
        return Reply(e => prefix != "" && Text(e, "Code").StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
    });

    // By description: every word of the text occurs in the Ukrainian or the English description.
    group.MapGet("/search/description", (string text) =>
    {
        var words = text.ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        return Reply(e => words.Length > 0
            && words.All((Text(e, "DescriptionUA") + " " + Text(e, "DescriptionEN")).ToLowerInvariant().Contains));
    });

    group.MapPost("", (JsonObject body) =>
    {
        body.Remove("Children");
        body["_id"] = NewId();
        lock (gate)
            list.Add(body);
        return Reply(e => e == body);
    });

    // Update changes the fields sent and keeps the others.
    group.MapPut("/{id}", (string id, JsonObject body) =>
    {
        lock (gate)
        {
            var entry = list.FirstOrDefault(e => Text(e, "_id") == id);
            if (entry == null)
                return Results.NotFound(new { status = "fail", message = "not found" });
            foreach (var (name, value) in body.ToList())
            {
                if (name != "_id" && name != "Children")
                    entry[name] = value?.DeepClone();
            }
        }
        return Reply(e => Text(e, "_id") == id);
    });

    group.MapDelete("/{id}", (string id) =>
    {
        lock (gate)
        {
            if (list.RemoveAll(e => Text(e, "_id") == id) == 0)
                return Results.NotFound(new { status = "fail", message = "not found" });
        }
        return Results.Ok(new { status = "success" });
    });
}

app.Run();

static string Text(JsonObject entry, string name) => entry[name]?.ToString() ?? "";

static string NewId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant();

record User(string Name, string Email, string Role, string Password);
