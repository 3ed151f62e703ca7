// Stand-in for the product's server (not to be had): answers the player's /api/project/... calls and the sign-in from a data folder.
//
// Start:  dotnet run --project stubs/Server -- --port 5080 --data <folder> --user <name> --password <pw>     (listens on 127.0.0.1 only)
//
// Storage layout under <data> (a project folder made by hand is served as it is):
//   projects/<projectId>/searchitem.json   the project's GalvoVo.SearchItem: {"projectId":"p1","projectName":"Demo","projectType":"1",
//                                          "creatorVersion":"1.0","published":true,"trackableId":"t1","categoryName":"Art",
//                                          "latitude":45.0,"longitude":25.0,"viewCount":0,"likeCount":0,"keywords":"demo test"}.
//                                          projectId defaults to the folder name. Extra fields: "keywords" (searched, served back) and
//                                          "likedBy" (device ids, kept by likeunlike; served only as "like" for the asking device).
//                                          addview and likeunlike update viewCount / likeCount in this file. Searches list only "published": true.
//   projects/<projectId>/items.json        the project's items (AssetManager.ProjectItem fields, plus the Creator's "itemName"):
//                                          {"items":[{"itemID":"p1","itemType":"viewer.obj"},
//                                                    {"itemID":"img1","itemType":".png","itemName":"logo.png","version":"1","additionalData":""}]}
//                                          Served by getprojectdatainfoplayer with "link" (back to this server) and "length" filled in,
//                                          and "checksum" (MD5 hex of the bytes) and "version" (= checksum) when they are empty.
//   projects/<projectId>/items/<itemID><itemType>   the item's bytes, named as the player caches them: items/p1viewer.obj (the viewer JSON,
//                                          the item whose itemType is "viewer.obj"), items/img1.png. Served at /files/<projectId>/<itemID><itemType>.
//   promotedcategories.json                {"items":[{"id":"c1","name":"Art","order":1,"methodName":"getart","projectType":1}]}: a
//                                          category's methodName is the path after /api/promotedcategory/ (with its own query, if any);
//                                          that call lists the published projects whose categoryName is the category's name, by rank.
//   log/sessions.jsonl, log/scans.jsonl    one JSON line per setsessionstarted / setsessionstopped / addscanlogbytargetid call.
//   log/analytics.jsonl                    one JSON line per /AnalyticsAPI/SetEntitiEvent call (projectId, deviceId, sessionId, eventName).
// Kept for the Creator's calls (to be added in the same folders, without changing the above; their paths are the strings the start
// examples give the web controllers, so /api/project/getprojectdata stays the player's):
//   projects/<projectId>/project.json      the Creator's Project record (Id, Name, Description, Type, Owner, Category, Keywords, Published,
//                                          Locked, IsPasswordProtected, ProjectPassword, DeveloperToken, CreatorVersion, NodeCount).
//   projects/<projectId>/projectdata.json  the editor's FullProjectData (saveProject's projectData); viewer.json its projectdataviewer.
//                                          Publish copies viewer.json to items/<projectId>viewer.obj (new version in items.json) and writes
//                                          searchitem.json with "published": true; unpublish sets "published": false.
//   projects/<projectId>/library.json      ProjectMedia {"Dirs":[{DirId,DirName,ParentId}],"Files":[{FileId,FileName,FileType,FileStatus,ParentId}]};
//                                          an uploaded file's FileId is its itemID in items.json (itemName = FileName), its bytes go to items/.
//   projects/<projectId>/backups/<backupId>.json (ProjectBackup), projects/<projectId>/screenshots/<index><ext>,
//   imagetargets/<targetId>.json + imagetargets/<targetId><ext> (TargetImage with its owner), templates.json.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;

var opt = new Dictionary<string, string>();
for (int i = 0; i + 1 < args.Length; i += 2) opt[args[i].TrimStart('-')] = args[i + 1];
if (!opt.ContainsKey("data") || !opt.ContainsKey("user") || !opt.ContainsKey("password"))
{
    Console.Error.WriteLine("usage: Server --port 5080 --data <folder> --user <name> --password <pw>");
    return 1;
}
string port = opt.GetValueOrDefault("port", "5080"), user = opt["user"], password = opt["password"];
string data = Path.GetFullPath(opt["data"]), projects = Path.Combine(data, "projects");
var tokens = new ConcurrentDictionary<string, string>(); // bearer token -> user, for the Creator's calls (to come)
var gate = new object();
var readOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls("http://127.0.0.1:" + port);
var app = builder.Build();
app.Use(async (c, next) => { await next(); Console.WriteLine($"{c.Request.Method} {c.Request.Path}{c.Request.QueryString} -> {c.Response.StatusCode}"); });

bool Safe(string name) => !string.IsNullOrEmpty(name) && name == Path.GetFileName(name) && name != "." && name != "..";
string Q(HttpRequest r, string key) => r.Query[key].ToString();
JsonObject Read(string path) => JsonNode.Parse(File.ReadAllText(path), null, readOptions).AsObject();
void Write(string path, JsonNode node) => File.WriteAllText(path, node.ToJsonString(new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
IResult Json(JsonNode node) => Results.Text(node.ToJsonString(), "application/json");
string ItemFile(JsonNode item) => item["itemID"] + "" + item["itemType"];
double Km(double lat1, double lng1, double lat2, double lng2)
{
    double r = Math.PI / 180, a = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((lng2 - lng1) * r / 2), 2);
    return 6371 * 2 * Math.Asin(Math.Sqrt(a));
}

JsonObject SearchItem(string id, string deviceId)
{
    string path = Path.Combine(projects, id, "searchitem.json");
    if (!Safe(id) || !File.Exists(path)) return null;
    var s = Read(path);
    s["projectId"] ??= id;
    var likedBy = s["likedBy"] as JsonArray;
    s.Remove("likedBy");
    s["like"] = likedBy != null && likedBy.Any(d => (string)d == deviceId);
    return s;
}

JsonArray Items(string id)
{
    string path = Path.Combine(projects, id, "items.json");
    return Safe(id) && File.Exists(path) ? Read(path)["items"]?.AsArray() ?? new JsonArray() : null;
}

// Published projects of the asked project type, with their distance from lat/lng when these are given.
List<JsonObject> Published(HttpRequest r)
{
    string type = Q(r, "projecttype");
    bool hasPos = double.TryParse(Q(r, "lat"), NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                & double.TryParse(Q(r, "lng"), NumberStyles.Float, CultureInfo.InvariantCulture, out double lng);
    var list = new List<JsonObject>();
    foreach (string dir in Directory.Exists(projects) ? Directory.GetDirectories(projects) : Array.Empty<string>())
    {
        var s = SearchItem(Path.GetFileName(dir), Q(r, "deviceId"));
        if (s == null || (bool?)s["published"] != true) continue;
        if (type != "" && type != "10" && s["projectType"]?.ToString() != type) continue;
        if (hasPos) s["distance"] = Km(lat, lng, (double?)s["latitude"] ?? 0, (double?)s["longitude"] ?? 0);
        list.Add(s);
    }
    return list;
}

IResult SearchResults(IEnumerable<JsonObject> items, HttpRequest r)
{
    int lim = int.TryParse(Q(r, "lim"), out int l) && l > 0 ? l : int.MaxValue;
    return Json(new JsonObject { ["items"] = new JsonArray(items.Take(lim).ToArray<JsonNode>()) });
}

IResult ChangeSearchItem(string id, Func<JsonObject, IResult> change)
{
    string path = Path.Combine(projects, id, "searchitem.json");
    if (!Safe(id) || !File.Exists(path)) return Results.NotFound();
    lock (gate)
    {
        var s = Read(path);
        var result = change(s);
        Write(path, s);
        return result;
    }
}

IResult Log(string file, HttpRequest r, string evt)
{
    var line = new JsonObject { ["event"] = evt, ["time"] = DateTime.UtcNow.ToString("o") };
    foreach (var kv in r.Query) line[kv.Key] = kv.Value.ToString();
    lock (gate)
    {
        Directory.CreateDirectory(Path.Combine(data, "log"));
        File.AppendAllText(Path.Combine(data, "log", file), line.ToJsonString() + "\n");
    }
    return Results.Ok();
}

List<JsonObject> Categories()
{
    string path = Path.Combine(data, "promotedcategories.json");
    return File.Exists(path) ? (Read(path)["items"]?.AsArray() ?? new JsonArray()).OfType<JsonObject>().ToList() : new List<JsonObject>();
}

// Sign-in (what CommunicationManager.Login posts: grant_type=password, username, password); errors as LoginWindow.OnLoginFailed reads them.
app.MapPost("/token", async (HttpRequest r) =>
{
    var f = r.HasFormContentType ? await r.ReadFormAsync() : FormCollection.Empty;
    if (f["grant_type"] != "password") return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
    if (!string.Equals(f["username"], user, StringComparison.OrdinalIgnoreCase) || f["password"] != password)
        return Results.Json(new { error = "invalid_grant", error_description = "The user name or password is incorrect." }, statusCode: 400);
    string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant();
    tokens[token] = user;
    return Results.Json(new { access_token = token, token_type = "bearer", expires_in = 86399, userName = user });
});

// EngineTestUnit.DoOpenDebugProject, ProjectExporter: the project's SearchItem (read as GalvoVo.ProjectInfo).
app.MapGet("/api/project/getsearchitem", (HttpRequest r) =>
{
    var s = SearchItem(Q(r, "projectId"), Q(r, "deviceId"));
    return s == null ? Results.NotFound() : Json(s);
});

// AssetManager.RequestProjectData -> OnGetProjectDataRequestFinished, ProjectExporter: {"items":[ProjectItem...]}.
app.MapGet("/api/project/getprojectdatainfoplayer", (HttpRequest r) =>
{
    string id = Q(r, "id");
    var items = Items(id);
    if (items == null) return SearchItem(id, "") == null ? Results.NotFound() : Json(new JsonObject { ["id"] = id, ["items"] = new JsonArray() });
    foreach (var item in items.OfType<JsonObject>())
    {
        string file = ItemFile(item), path = Path.Combine(projects, id, "items", file);
        item["link"] = $"{r.Scheme}://{r.Host}/files/{Uri.EscapeDataString(id)}/{Uri.EscapeDataString(file)}";
        if (!Safe(file) || !File.Exists(path)) continue;
        item["length"] = (int)new FileInfo(path).Length;
        if (string.IsNullOrEmpty((string)item["checksum"])) item["checksum"] = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(path))).ToLowerInvariant();
        if (string.IsNullOrEmpty((string)item["version"])) item["version"] = (string)item["checksum"];
    }
    return Json(new JsonObject { ["id"] = id, ["items"] = items.DeepClone() });
});

// The items' links -> OnProjectItemBinaryDownloaded: the item's bytes.
app.MapGet("/files/{projectId}/{file}", (string projectId, string file) =>
{
    string path = Path.Combine(projects, projectId, "items", file);
    return Safe(projectId) && Safe(file) && File.Exists(path) ? Results.File(path, "application/octet-stream") : Results.NotFound();
});

// AssetManager.RequestProjectEngineFile -> OnProjectSerializedFileDownloaded: the viewer JSON (the "viewer.obj" item) as text.
app.MapGet("/api/project/getprojectdata", (HttpRequest r) =>
{
    string id = Q(r, "id");
    var viewer = Items(id)?.FirstOrDefault(i => ((string)i["itemType"] ?? "").ToLowerInvariant() == "viewer.obj");
    string path = viewer == null ? null : Path.Combine(projects, id, "items", ItemFile(viewer));
    return path != null && Safe(ItemFile(viewer)) && File.Exists(path) ? Results.Text(File.ReadAllText(path), "application/json") : Results.NotFound();
});

// Session, view, like and scan counters (AssetManager.StartSession / StopSessionCoroutine / SendView / ToggleLikeStatusForProject / SendScan).
app.MapGet("/api/project/setsessionstarted", (HttpRequest r) => Log("sessions.jsonl", r, "started"));
app.MapGet("/api/project/setsessionstopped", (HttpRequest r) => Log("sessions.jsonl", r, "stopped"));
app.MapGet("/api/project/addscanlogbytargetid", (HttpRequest r) => Log("scans.jsonl", r, "scan"));
// AnalyticsManager.SetEntitiEvent (PlayerPrefs "ANALYTICS_URL" points it here): one line per event in log/analytics.jsonl.
app.MapGet("/AnalyticsAPI/SetEntitiEvent", (HttpRequest r) => Log("analytics.jsonl", r, "entitievent"));
app.MapGet("/api/project/addview", (HttpRequest r) => ChangeSearchItem(Q(r, "entitiid"), s =>
{
    s["viewCount"] = ((long?)s["viewCount"] ?? 0) + 1;
    return Results.Ok();
}));
app.MapGet("/api/project/likeunlike", (HttpRequest r) => ChangeSearchItem(Q(r, "entitiid"), s =>
{
    string device = Q(r, "deviceId");
    if (s["likedBy"] is not JsonArray likedBy) s["likedBy"] = likedBy = new JsonArray();
    var mine = likedBy.FirstOrDefault(d => (string)d == device);
    bool like = mine == null;
    if (like) likedBy.Add(device); else likedBy.Remove(mine);
    s["likeCount"] = ((int?)s["likeCount"] ?? 0) + (like ? 1 : -1);
    return Results.Text(like ? "true" : "false");
}));

// Searches -> SearchResults {"items":[SearchItem...]} over the published projects.
app.MapGet("/api/project/searchbykeyword", (HttpRequest r) =>
{
    var words = Q(r, "keywords").ToLowerInvariant().Split(new[] { ' ', ',', ';', '+' }, StringSplitOptions.RemoveEmptyEntries);
    var found = Published(r).Where(s =>
    {
        string text = string.Join(" ", new[] { "projectName", "projectDescription", "categoryName", "companyName", "keywords" }.Select(k => s[k]?.ToString())).ToLowerInvariant();
        s["matchRating"] = words.Count(w => text.Contains(w));
        return (int)s["matchRating"] > 0;
    }).ToList();
    return SearchResults(found.OrderByDescending(s => (int)s["matchRating"]).ThenBy(s => (double?)s["distance"] ?? 0), r);
});
app.MapGet("/api/project/searchbylocation", (HttpRequest r) =>
{
    double rad = double.TryParse(Q(r, "rad"), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
    var found = Published(r).Where(s => rad <= 0 || s["distance"] == null || (double)s["distance"] <= rad);
    return SearchResults(found.OrderBy(s => (double?)s["distance"] ?? 0), r);
});
app.MapGet("/api/project/searchbytargetid", (HttpRequest r) =>
{
    string target = Q(r, "id");
    bool Has(JsonObject s, string key) => (s[key] as JsonArray)?.Any(t => (string)t == target) == true;
    return SearchResults(Published(r).Where(s => (string)s["trackableId"] == target || Has(s, "triggers") || Has(s, "targetImages")), r);
});

// Promoted categories -> PromotedCategories {"items":[PromotedCategoryItem...]}; a category's list -> SearchResults.
app.MapGet("/api/promotedcategory/getpromotedcategories", (HttpRequest r) =>
{
    string type = Q(r, "projecttype");
    var found = Categories().Where(c => type == "" || type == "10" || c["projectType"]?.ToString() is var t && (t == type || t == "10"));
    return Json(new JsonObject { ["items"] = new JsonArray(found.OrderBy(c => (int?)c["order"] ?? 0).Select(c => c.DeepClone()).ToArray()) });
});
app.MapGet("/api/promotedcategory/{method}", (string method, HttpRequest r) =>
{
    var category = Categories().FirstOrDefault(c =>
    {
        var parts = (c["methodName"]?.ToString() ?? "").Split('?', 2);
        return parts[0].Equals(method, StringComparison.OrdinalIgnoreCase)
            && (parts.Length < 2 || QueryHelpers.ParseQuery(parts[1]).All(kv => r.Query[kv.Key] == kv.Value));
    });
    if (category == null) return Results.NotFound();
    string name = category["name"]?.ToString();
    return SearchResults(Published(r).Where(s => string.Equals(s["categoryName"]?.ToString(), name, StringComparison.OrdinalIgnoreCase))
        .OrderByDescending(s => (double?)s["rank"] ?? 0), r);
});

Console.WriteLine($"Server stand-in on http://127.0.0.1:{port}/ with data in {data}");
app.Run();
return 0;
