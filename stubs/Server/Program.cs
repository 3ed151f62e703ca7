// Stand-in for the product's server (not to be had): answers the player's /api/project/... calls, the sign-in and the Creator's calls from a data folder.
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
// The Creator's calls (paths <server>/api/creator/<controller>/<call>, the strings starts/Creator gives the web controllers; every one but
// /api/creator/metadata needs the bearer token that /token gives, and reaches only the signed-in user's projects and image targets):
//   projects/<projectId>/project.json      the Creator's Project record (Id, Name, Description, Type, Owner, Category, Keywords, Published,
//                                          Locked, IsPasswordProtected, ProjectPassword, DeveloperToken, CreatorVersion, NodeCount, and
//                                          FileKey: the key in the token-free link to projectdata.json; PublishedViewer: the MD5 of the
//                                          viewer JSON last published, so publishstatus tells a project saved since then: 2).
//   projects/<projectId>/projectdata.json  the editor's FullProjectData (save's projectData); viewer.json its projectdataviewer.
//                                          Publish copies viewer.json to items/<projectId>viewer.obj (the viewer.obj item in items.json) and
//                                          writes searchitem.json with "published": true; unpublish takes the viewer.obj item away again and
//                                          sets "published": false. A new project gets a Guid id and an empty items.json.
//   projects/<projectId>/library.json      ProjectMedia {"Dirs":[{DirId,DirName,ParentId}],"Files":[{FileId,FileName,FileType,FileStatus,ParentId}]};
//                                          an uploaded file's FileId is its itemID in items.json (itemName = FileName), its bytes go to items/
//                                          (a model's as the player's ".wa" item, its bundle: a zip holding the model as "model" and,
//                                          once Reprocess has sent them to files/settings, its animation settings as "settings").
//   projects/<projectId>/backups/<backupId>.json  a ProjectBackup {Id, CreationDate, CreatorVersion, ProjectFile} for every save.
//   projects/<projectId>/screenshots/<index><ext> the settings' banner (1) and screenshots, served at /screenshots/<projectId>/<file>.
//   imagetargets/<targetId>.json + imagetargets/<targetId><ext>   a TargetImage with its Owner and picture File.
//   templates.json                         [{"ProjectToTemplateId":1,"TemplateName":"Demo","projectType":1,"TemplateProjectId":"<projectId>",
//                                          "Tumbnail":"<url>"}]: creating from a template copies that project's content.
//   howdoi.json                            [{"id":55,"title":"...","text":"...","url":"..."}], the How Do I tutorials.
//   metadata.json                          {"serverType":"production","overrideLinksForChina":false} (these when it is missing).
//   log/creator.jsonl, log/invitations.jsonl   one JSON line per analytics call / per copy to another account.
// The sign-in's password can be changed (account/changepassword) while the server runs; it starts as --password again.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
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
var tokens = new ConcurrentDictionary<string, string>(); // bearer token -> user, for the Creator's calls
var gate = new SemaphoreSlim(1); // one request at a time, in the order they came: no request reads a data file that another is writing
var readOptions = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

var builder = WebApplication.CreateBuilder();
builder.Logging.ClearProviders();
builder.WebHost.UseUrls("http://127.0.0.1:" + port);
var app = builder.Build();
app.Use(async (c, next) =>
{
    await gate.WaitAsync();
    try { await next(); }
    finally { gate.Release(); }
    Console.WriteLine($"{c.Request.Method} {c.Request.Path}{c.Request.QueryString} -> {c.Response.StatusCode}");
});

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
    var s = Read(path);
    var result = change(s);
    Write(path, s);
    return result;
}

IResult Log(string file, HttpRequest r, string evt)
{
    var line = new JsonObject { ["event"] = evt, ["time"] = DateTime.UtcNow.ToString("o") };
    foreach (var kv in r.Query) line[kv.Key] = kv.Value.ToString();
    Directory.CreateDirectory(Path.Combine(data, "log"));
    File.AppendAllText(Path.Combine(data, "log", file), line.ToJsonString() + "\n");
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
app.MapGet("/api/project/getprojectdatainfoplayer", (HttpRequest r) => ProjectDataInfo(r, Q(r, "id")));
IResult ProjectDataInfo(HttpRequest r, string id)
{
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
}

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

// ---- The Creator's calls. Paths are the strings starts/Creator gives the web controllers: <server>/api/creator/<controller>/<call>;
// all but the metadata need the bearer token from /token (401 otherwise) and reach only the signed-in user's projects (404 otherwise).
string Base(HttpRequest r) => $"{r.Scheme}://{r.Host}";
string NewId() => Guid.NewGuid().ToString();
string Hash(string text) => Convert.ToHexString(MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
string Bearer(HttpRequest r)
{
    string h = r.Headers.Authorization.ToString();
    return h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && tokens.TryGetValue(h.Substring(7).Trim(), out string u) ? u : null;
}
IResult Message(string text, int status = 400) => Results.Text(JsonSerializer.Serialize(text), "application/json", null, status);
string ProjectFile(string id, string name) => Path.Combine(projects, id, name);
JsonObject ProjectRecord(string id) => Safe(id) && File.Exists(ProjectFile(id, "project.json")) ? Read(ProjectFile(id, "project.json")) : null;
JsonObject Owned(HttpRequest r, string id)
{
    var p = ProjectRecord(id);
    return p != null && string.Equals((string)p["Owner"], Bearer(r), StringComparison.OrdinalIgnoreCase) ? p : null;
}
IEnumerable<string> OwnedIds(HttpRequest r) =>
    (Directory.Exists(projects) ? Directory.GetDirectories(projects) : Array.Empty<string>()).Select(Path.GetFileName).Where(id => Owned(r, id) != null);

// The Project record as ProjectManager reads it; ProjectData is the FullProjectData's JSON or, asLink, a link to it that needs no token.
JsonObject ProjectAnswer(HttpRequest r, string id, bool asLink)
{
    var p = (JsonObject)ProjectRecord(id).DeepClone();
    string data = ProjectFile(id, "projectdata.json");
    p["ProjectData"] = !File.Exists(data) ? "" : asLink ? $"{Base(r)}/creatorfiles/{id}/{p["FileKey"]}/projectdata.json" : File.ReadAllText(data);
    p.Remove("FileKey");
    p.Remove("PublishedViewer");
    return p;
}

JsonObject NewProject(string owner, string name, string description, int type, string creatorVersion)
{
    string id = NewId();
    Directory.CreateDirectory(ProjectFile(id, "items"));
    var p = new JsonObject
    {
        ["Id"] = id, ["Name"] = name, ["Description"] = description ?? "", ["Type"] = type, ["Owner"] = owner, ["Category"] = "", ["Keywords"] = "",
        ["Published"] = false, ["Locked"] = false, ["IsPasswordProtected"] = false, ["DisplayPublishButton"] = true, ["ProjectPassword"] = "",
        ["DeveloperToken"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant(), ["CreatorVersion"] = creatorVersion ?? "",
        ["NodeCount"] = 0, ["FileKey"] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant()
    };
    Write(ProjectFile(id, "project.json"), p);
    Write(ProjectFile(id, "items.json"), new JsonObject { ["items"] = new JsonArray() });
    return p;
}

// A template's or copied project's content: its project data and viewer JSON (their guid becomes the new id), library, items and screenshots.
void CopyContent(string from, string to)
{
    foreach (string name in new[] { "projectdata.json", "viewer.json" })
        if (File.Exists(ProjectFile(from, name)))
        {
            var d = JsonNode.Parse(File.ReadAllText(ProjectFile(from, name)), null, readOptions);
            d["guid"] = to;
            File.WriteAllText(ProjectFile(to, name), d.ToJsonString());
        }
    if (File.Exists(ProjectFile(from, "library.json"))) File.Copy(ProjectFile(from, "library.json"), ProjectFile(to, "library.json"), true);
    var items = new JsonArray((Items(from) ?? new JsonArray()).Where(i => (string)i["itemType"] != "viewer.obj").Select(i => i.DeepClone()).ToArray());
    foreach (var item in items) if (File.Exists(Path.Combine(projects, from, "items", ItemFile(item)))) File.Copy(Path.Combine(projects, from, "items", ItemFile(item)), Path.Combine(projects, to, "items", ItemFile(item)), true);
    Write(ProjectFile(to, "items.json"), new JsonObject { ["items"] = items });
    if (Directory.Exists(ProjectFile(from, "screenshots")))
    {
        Directory.CreateDirectory(ProjectFile(to, "screenshots"));
        foreach (string file in Directory.GetFiles(ProjectFile(from, "screenshots"))) File.Copy(file, Path.Combine(ProjectFile(to, "screenshots"), Path.GetFileName(file)), true);
    }
}

JsonArray Screenshots(HttpRequest r, string id)
{
    string dir = ProjectFile(id, "screenshots");
    var files = Directory.Exists(dir) ? Directory.GetFiles(dir) : Array.Empty<string>();
    int count = files.Select(f => int.TryParse(Path.GetFileNameWithoutExtension(f), out int i) ? i : 0).DefaultIfEmpty(0).Max();
    var list = new JsonArray();
    for (int i = 1; i <= count; i++)
    {
        string file = files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == i.ToString());
        list.Add(file == null ? "" : $"{Base(r)}/screenshots/{id}/{Path.GetFileName(file)}");
    }
    return list;
}

void AddBackup(string id, string projectFile, string creatorVersion)
{
    Directory.CreateDirectory(ProjectFile(id, "backups"));
    string backupId = NewId();
    Write(Path.Combine(ProjectFile(id, "backups"), backupId + ".json"),
        new JsonObject { ["Id"] = backupId, ["CreationDate"] = DateTime.UtcNow.ToString("o"), ["CreatorVersion"] = creatorVersion, ["ProjectFile"] = projectFile });
}

JsonObject Library(string id) => File.Exists(ProjectFile(id, "library.json")) ? Read(ProjectFile(id, "library.json")) : new JsonObject { ["Dirs"] = new JsonArray(), ["Files"] = new JsonArray() };

// The signed-in user's project whose library holds the file (or folder) with this id.
string LibraryOwner(HttpRequest r, string listName, string idName, string id) =>
    OwnedIds(r).FirstOrDefault(p => Library(p)[listName].AsArray().Any(e => (string)e[idName] == id));

string FileType(string ext) => ext switch
{
    ".png" or ".jpg" or ".jpeg" => "Image",
    ".mp4" or ".mov" or ".avi" or ".ogv" => "Video",
    ".wav" or ".mp3" or ".ogg" or ".aiff" or ".ac3" => "Audio",
    ".fbx" or ".obj" or ".dae" or ".stl" => "Model",
    ".csv" => "CSV",
    _ => "Other"
};

JsonObject Target(HttpRequest r, JsonObject t)
{
    var answer = (JsonObject)t.DeepClone();
    answer["ObjectStorageId"] = $"{Base(r)}/imagetargetfiles/{t["File"]}";
    answer.Remove("Owner");
    answer.Remove("File");
    return answer;
}
string TargetPath(string id) => Path.Combine(data, "imagetargets", id + ".json");
JsonObject OwnedTarget(HttpRequest r, string id) =>
    Safe(id) && File.Exists(TargetPath(id)) && Read(TargetPath(id)) is var t && string.Equals((string)t["Owner"], Bearer(r), StringComparison.OrdinalIgnoreCase) ? t : null;
IEnumerable<JsonObject> Targets(HttpRequest r) =>
    (Directory.Exists(Path.Combine(data, "imagetargets")) ? Directory.GetFiles(Path.Combine(data, "imagetargets"), "*.json") : Array.Empty<string>())
        .Select(f => OwnedTarget(r, Path.GetFileNameWithoutExtension(f))).Where(t => t != null);

JsonArray Templates() => File.Exists(Path.Combine(data, "templates.json")) ? JsonNode.Parse(File.ReadAllText(Path.Combine(data, "templates.json")), null, readOptions).AsArray() : new JsonArray();

// CommunicationManager.GetMetaData (before sign-in): <data>/metadata.json, or a production server.
app.MapGet("/api/creator/metadata", () =>
    File.Exists(Path.Combine(data, "metadata.json")) ? Json(Read(Path.Combine(data, "metadata.json"))) : Json(new JsonObject { ["serverType"] = "production", ["overrideLinksForChina"] = false }));
// ProjectExporter: the viewer api serving this region is this server.
app.MapGet("/api/systemmessages/getserver", (HttpRequest r) => Results.Text(Base(r) + "/"));
// Links handed out without the token (the Creator downloads them with a plain WWW): project data, screenshots, image target pictures.
app.MapGet("/creatorfiles/{projectId}/{key}/projectdata.json", (string projectId, string key) =>
    ProjectRecord(projectId) is JsonObject p && (string)p["FileKey"] == key && File.Exists(ProjectFile(projectId, "projectdata.json"))
        ? Results.Text(File.ReadAllText(ProjectFile(projectId, "projectdata.json")), "application/json") : Results.NotFound());
app.MapGet("/screenshots/{projectId}/{file}", (string projectId, string file) =>
    Safe(projectId) && Safe(file) && File.Exists(Path.Combine(projects, projectId, "screenshots", file)) ? Results.File(Path.Combine(projects, projectId, "screenshots", file), "application/octet-stream") : Results.NotFound());
app.MapGet("/imagetargetfiles/{file}", (string file) =>
    Safe(file) && File.Exists(Path.Combine(data, "imagetargets", file)) ? Results.File(Path.Combine(data, "imagetargets", file), "application/octet-stream") : Results.NotFound());

var creator = app.MapGroup("/api/creator");
creator.AddEndpointFilter(async (c, next) => Bearer(c.HttpContext.Request) == null ? Results.Unauthorized() : await next(c));

// ProjectWebController.
creator.MapGet("/project/list", (HttpRequest r) =>
{
    var items = new JsonArray();
    foreach (string id in OwnedIds(r))
    {
        var p = ProjectRecord(id);
        items.Add(new JsonObject
        {
            ["id"] = id, ["name"] = (string)p["Name"], ["description"] = (string)p["Description"], ["category"] = (string)p["Category"],
            ["keywords"] = (string)p["Keywords"], ["token"] = (string)p["DeveloperToken"], ["views"] = (long?)SearchItem(id, "")?["viewCount"] ?? 0,
            ["projectType"] = (int)p["Type"], ["screenShots"] = Screenshots(r, id)
        });
    }
    return Json(new JsonObject { ["items"] = items });
});
creator.MapGet("/project/library", (HttpRequest r) => Owned(r, Q(r, "id")) == null ? Results.NotFound() : Json(Library(Q(r, "id"))));
creator.MapGet("/project/projectdata", (HttpRequest r) => Owned(r, Q(r, "id")) == null ? Results.NotFound() : ProjectDataInfo(r, Q(r, "id")));
creator.MapGet("/project/get", (HttpRequest r) => Owned(r, Q(r, "id")) == null ? Results.NotFound() : Json(ProjectAnswer(r, Q(r, "id"), false)));
creator.MapGet("/project/getwithjsonfile", (HttpRequest r) => Owned(r, Q(r, "id")) == null ? Results.NotFound() : Json(ProjectAnswer(r, Q(r, "id"), true)));
async Task<IResult> Create(HttpRequest r, bool asLink)
{
    var f = await r.ReadFormAsync();
    string templateId = Q(r, "templateId");
    var template = Templates().FirstOrDefault(t => t["ProjectToTemplateId"]?.ToString() == templateId);
    if (templateId != "" && templateId != "0" && (template == null || ProjectRecord((string)template["TemplateProjectId"]) == null)) return Message("No such template.", 404);
    var p = NewProject(Bearer(r), f["name"], f["description"], int.TryParse(f["type"], out int type) ? type : 0, f["creatorVersion"]);
    if (template != null) CopyContent((string)template["TemplateProjectId"], (string)p["Id"]);
    return Json(ProjectAnswer(r, (string)p["Id"], asLink));
}
creator.MapPost("/project/create", (HttpRequest r) => Create(r, false));
creator.MapPost("/project/createwithjsonfile", (HttpRequest r) => Create(r, true));
creator.MapGet("/project/delete", (HttpRequest r) =>
{
    if (Owned(r, Q(r, "id")) == null) return Results.NotFound();
    Directory.Delete(Path.Combine(projects, Q(r, "id")), true);
    return Results.Ok();
});
// Every save is also kept as a backup; projectDataBackup is kept only as a backup.
creator.MapPost("/project/save", async (HttpRequest r) =>
{
    string id = Q(r, "id");
    var p = Owned(r, id);
    if (p == null) return Results.NotFound();
    var f = await r.ReadFormAsync();
    string projectData = f["projectData"], content = string.IsNullOrEmpty(projectData) ? (string)f["projectDataBackup"] : projectData;
    if (string.IsNullOrEmpty(content)) return Message("No project data was sent.");
    if (!string.IsNullOrEmpty(projectData)) File.WriteAllText(ProjectFile(id, "projectdata.json"), projectData);
    if (f.ContainsKey("projectdataviewer")) File.WriteAllText(ProjectFile(id, "viewer.json"), f["projectdataviewer"]);
    p["NodeCount"] = int.TryParse(f["nodecount"], out int nodes) ? nodes : 0;
    p["CreatorVersion"] = (string)f["creatorVersion"];
    Write(ProjectFile(id, "project.json"), p);
    AddBackup(id, content, f["creatorVersion"]);
    return Results.Ok();
});
creator.MapPost("/project/settings", async (HttpRequest r) =>
{
    string id = Q(r, "id");
    var p = Owned(r, id);
    if (p == null) return Results.NotFound();
    var f = await r.ReadFormAsync();
    p["Name"] = (string)f["name"];
    p["Description"] = (string)f["description"];
    p["Category"] = (string)f["category"];
    p["Keywords"] = (string)f["keywords"];
    Write(ProjectFile(id, "project.json"), p);
    if (File.Exists(ProjectFile(id, "searchitem.json")))
        ChangeSearchItem(id, s =>
        {
            s["projectName"] = (string)p["Name"];
            s["projectDescription"] = (string)p["Description"];
            s["categoryName"] = (string)p["Category"];
            s["keywords"] = (string)p["Keywords"];
            return Results.Ok();
        });
    return Results.Ok();
});
creator.MapPost("/project/uploadscreenshot", async (HttpRequest r) =>
{
    var f = await r.ReadFormAsync();
    string id = f["projectId"], ext = Path.GetExtension(f.Files["fileupload"]?.FileName ?? "").ToLowerInvariant();
    if (Owned(r, id) == null) return Results.NotFound();
    if (f.Files["fileupload"] == null || !int.TryParse(f["index"], out int index) || index < 1) return Message("A picture and its index are needed.");
    var bytes = new MemoryStream();
    await f.Files["fileupload"].CopyToAsync(bytes);
    Directory.CreateDirectory(ProjectFile(id, "screenshots"));
    foreach (string old in Directory.GetFiles(ProjectFile(id, "screenshots"), index + ".*")) File.Delete(old);
    File.WriteAllBytes(Path.Combine(ProjectFile(id, "screenshots"), index + ext), bytes.ToArray());
    return Results.Text($"{Base(r)}/screenshots/{id}/{index}{ext}");
});
creator.MapGet("/project/deletescreenshot", (HttpRequest r) =>
{
    string id = Q(r, "id");
    if (Owned(r, id) == null) return Results.NotFound();
    if (Directory.Exists(ProjectFile(id, "screenshots")))
        foreach (string file in Directory.GetFiles(ProjectFile(id, "screenshots"), Q(r, "index") + ".*")) File.Delete(file);
    return Results.Ok();
});
creator.MapGet("/project/backups", (HttpRequest r) =>
{
    string id = Q(r, "id");
    if (Owned(r, id) == null) return Results.NotFound();
    var list = new JsonArray();
    if (Directory.Exists(ProjectFile(id, "backups")))
        foreach (string file in Directory.GetFiles(ProjectFile(id, "backups"), "*.json"))
        {
            var b = Read(file);
            b.Remove("ProjectFile");
            list.Add(b);
        }
    return Json(list);
});
creator.MapGet("/project/backup", (HttpRequest r) =>
{
    string backupId = Q(r, "backupid");
    string owner = OwnedIds(r).FirstOrDefault(id => Safe(backupId) && File.Exists(Path.Combine(ProjectFile(id, "backups"), backupId + ".json")));
    return owner == null ? Results.NotFound() : Json(Read(Path.Combine(ProjectFile(owner, "backups"), backupId + ".json")));
});
// Publish: the saved viewer JSON becomes the player's viewer.obj item and the project's search item is published.
creator.MapGet("/project/publish", (HttpRequest r) =>
{
    string id = Q(r, "id"), password = Q(r, "password");
    var p = Owned(r, id);
    if (p == null) return Results.NotFound();
    bool isPublic = !bool.TryParse(Q(r, "isPublic"), out bool b) || b;
    if (!isPublic && password.Length < 4) return Message("The password must be at least 4 characters long.");
    if (!File.Exists(ProjectFile(id, "viewer.json"))) return Message("Save the project before publishing it.");
    string viewer = File.ReadAllText(ProjectFile(id, "viewer.json"));
    File.WriteAllText(Path.Combine(projects, id, "items", id + "viewer.obj"), viewer);
    var items = new JsonArray((Items(id) ?? new JsonArray()).Where(i => (string)i["itemType"] != "viewer.obj").Select(i => i.DeepClone()).ToArray());
    items.Insert(0, new JsonObject { ["itemID"] = id, ["itemType"] = "viewer.obj", ["itemName"] = "viewer.obj" });
    Write(ProjectFile(id, "items.json"), new JsonObject { ["items"] = items });
    var s = File.Exists(ProjectFile(id, "searchitem.json")) ? Read(ProjectFile(id, "searchitem.json")) : new JsonObject { ["viewCount"] = 0, ["likeCount"] = 0 };
    s["projectId"] = id;
    s["projectName"] = (string)p["Name"];
    s["projectDescription"] = (string)p["Description"];
    s["projectType"] = p["Type"].ToString();
    s["creatorVersion"] = (string)p["CreatorVersion"];
    s["categoryName"] = (string)p["Category"];
    s["keywords"] = (string)p["Keywords"];
    s["published"] = true;
    s["isPasswordProtected"] = !isPublic;
    s["targetImages"] = new JsonArray(Targets(r).Where(t => t["ProjectList"].AsArray().Any(x => (string)x == id)).Select(t => (JsonNode)(string)t["Id"]).ToArray());
    Write(ProjectFile(id, "searchitem.json"), s);
    p["Published"] = true;
    p["IsPasswordProtected"] = !isPublic;
    p["ProjectPassword"] = isPublic ? "" : password;
    p["PublishedViewer"] = Hash(viewer);
    Write(ProjectFile(id, "project.json"), p);
    return Results.Ok();
});
// Unpublish: the player can no longer find or download the project.
creator.MapGet("/project/unpublish", (HttpRequest r) =>
{
    string id = Q(r, "id");
    var p = Owned(r, id);
    if (p == null) return Results.NotFound();
    p["Published"] = false;
    p.Remove("PublishedViewer");
    Write(ProjectFile(id, "project.json"), p);
    Write(ProjectFile(id, "items.json"), new JsonObject { ["items"] = new JsonArray((Items(id) ?? new JsonArray()).Where(i => (string)i["itemType"] != "viewer.obj").Select(i => i.DeepClone()).ToArray()) });
    File.Delete(Path.Combine(projects, id, "items", id + "viewer.obj"));
    if (File.Exists(ProjectFile(id, "searchitem.json"))) ChangeSearchItem(id, s => { s["published"] = false; return Results.Ok(); });
    return Results.Ok();
});
// ProjectManager.ProjectPublishedStatus: 0 unpublished, 1 published, 2 saved since it was published.
creator.MapGet("/project/publishstatus", (HttpRequest r) =>
{
    string id = Q(r, "id");
    var p = Owned(r, id);
    if (p == null) return Results.NotFound();
    bool current = File.Exists(ProjectFile(id, "viewer.json")) && (string)p["PublishedViewer"] == Hash(File.ReadAllText(ProjectFile(id, "viewer.json")));
    return Results.Text((bool?)p["Published"] != true ? "0" : current ? "1" : "2");
});
IResult Copy(HttpRequest r, string id, string owner, string name)
{
    var p = Owned(r, id);
    if (p == null) return Results.NotFound();
    var copy = NewProject(owner, name, (string)p["Description"], (int)p["Type"], (string)p["CreatorVersion"]);
    CopyContent(id, (string)copy["Id"]);
    return Json(ProjectAnswer(r, (string)copy["Id"], false));
}
creator.MapGet("/project/copy", (HttpRequest r) => string.IsNullOrWhiteSpace(Q(r, "newProjectName")) ? Message("The copy needs a name.") : Copy(r, Q(r, "id"), Bearer(r), Q(r, "newProjectName")));
// A copy for another account is kept under that account (the invitation is written to log/invitations.jsonl).
creator.MapGet("/project/copytoaccount", (HttpRequest r) =>
{
    string owner = Q(r, "newOwner");
    if (string.IsNullOrWhiteSpace(owner)) return Message("The copy needs an owner.");
    var result = Copy(r, Q(r, "projectid"), owner, (string)ProjectRecord(Q(r, "projectid"))?["Name"]);
    if (result is IStatusCodeHttpResult { StatusCode: 404 }) return result;
    Log("invitations.jsonl", r, "copy");
    return result;
});

// TemplateWebController: <data>/templates.json, CreateProjectWindow.TemplatesAndType records naming the project copied (TemplateProjectId).
creator.MapGet("/template/all", () => Json(Templates()));

// TutorialWebController: <data>/howdoi.json, HowDoIDatabase.Tutorial records (id, title, text, url).
creator.MapGet("/tutorial/howdoi", () => File.Exists(Path.Combine(data, "howdoi.json")) ? Results.Text(File.ReadAllText(Path.Combine(data, "howdoi.json")), "application/json") : Json(new JsonArray()));

// AccountWebController: the sign-in's password (kept while the server runs); an empty answer means success.
creator.MapPost("/account/changepassword", async (HttpRequest r) =>
{
    var f = await r.ReadFormAsync();
    if (f["OldPassword"] != password) return Message("Incorrect password.");
    if (string.IsNullOrEmpty(f["NewPassword"]) || f["NewPassword"] != f["ConfirmPassword"]) return Message("The new password and confirmation password do not match.");
    password = f["NewPassword"];
    return Results.Ok();
});

// AnalyticsWebController: one JSON line per call in log/creator.jsonl.
creator.MapPost("/analytics/{evt}", async (string evt, HttpRequest r) =>
{
    var line = new JsonObject { ["event"] = evt, ["time"] = DateTime.UtcNow.ToString("o"), ["user"] = Bearer(r) };
    foreach (var kv in await r.ReadFormAsync()) line[kv.Key] = kv.Value.ToString();
    Directory.CreateDirectory(Path.Combine(data, "log"));
    File.AppendAllText(Path.Combine(data, "log", "creator.jsonl"), line.ToJsonString() + "\n");
    return Results.Ok();
});

// ImagesWebController: imagetargets/<targetId>.json (TargetImage with its Owner and picture File) and the picture imagetargets/<targetId><ext>.
creator.MapGet("/imagetarget/list", (HttpRequest r) => Json(new JsonArray(Targets(r).Select(t => (JsonNode)Target(r, t)).ToArray())));
creator.MapPost("/imagetarget/upload", async (HttpRequest r) =>
{
    var f = await r.ReadFormAsync();
    var upload = f.Files["fileupload"];
    if (upload == null) return Message("No picture was sent.");
    string id = NewId(), ext = Path.GetExtension(upload.FileName).ToLowerInvariant();
    Directory.CreateDirectory(Path.Combine(data, "imagetargets"));
    using (var file = File.Create(Path.Combine(data, "imagetargets", id + ext))) await upload.CopyToAsync(file);
    var t = new JsonObject { ["Id"] = id, ["Owner"] = Bearer(r), ["File"] = id + ext, ["ProjectList"] = new JsonArray(), ["Ranking"] = null, ["Status"] = "Success" };
    Write(TargetPath(id), t);
    return Json(Target(r, t));
});
creator.MapGet("/imagetarget/delete", (HttpRequest r) =>
{
    var t = OwnedTarget(r, Q(r, "id"));
    if (t == null) return Results.NotFound();
    File.Delete(Path.Combine(data, "imagetargets", (string)t["File"]));
    File.Delete(TargetPath(Q(r, "id")));
    return Results.Ok();
});
IResult Assign(HttpRequest r, string targetId, string projectId, bool assign)
{
    var t = OwnedTarget(r, targetId);
    if (t == null || Owned(r, projectId) == null) return Results.NotFound();
    var list = t["ProjectList"].AsArray();
    foreach (var x in list.Where(x => (string)x == projectId).ToList()) list.Remove(x);
    if (assign) list.Add(projectId);
    Write(TargetPath(targetId), t);
    return Results.Ok();
}
creator.MapPost("/imagetarget/set", async (HttpRequest r) => Assign(r, Q(r, "id"), (await r.ReadFormAsync())["projectId"], true));
creator.MapGet("/imagetarget/unset", (HttpRequest r) => Assign(r, Q(r, "id"), Q(r, "projectid"), false));

// FilesWebController / DirectoryWebController: the project's library.json (ProjectMedia); a file's FileId is its item's itemID in items.json.
creator.MapPost("/files/upload", async (HttpRequest r) =>
{
    var f = await r.ReadFormAsync();
    string id = f["projectId"];
    var upload = f.Files["fileupload"];
    if (Owned(r, id) == null) return Results.NotFound();
    if (upload == null) return Message("No file was sent.");
    string ext = Path.GetExtension(upload.FileName).ToLowerInvariant(), type = FileType(ext), fileId = NewId();
    if (type == "Other") return Message("Files of type " + ext + " are not supported.");
    string itemType = type == "Model" ? ".wa" : ext, path = Path.Combine(projects, id, "items", fileId + itemType); // models are served as asset bundles
    if (type == "Model") using (var bundle = ZipFile.Open(path, ZipArchiveMode.Create)) using (var model = bundle.CreateEntry("model").Open()) await upload.CopyToAsync(model);
    else using (var file = File.Create(path)) await upload.CopyToAsync(file);
    var items = Items(id) ?? new JsonArray();
    items.Add(new JsonObject { ["itemID"] = fileId, ["itemType"] = itemType, ["itemName"] = upload.FileName, ["additionalData"] = "" });
    Write(ProjectFile(id, "items.json"), new JsonObject { ["items"] = items.DeepClone() });
    var library = Library(id);
    library["Files"].AsArray().Add(new JsonObject { ["FileId"] = fileId, ["FileName"] = upload.FileName, ["FileType"] = type, ["FileStatus"] = "completed", ["ParentId"] = (string)f["parent"] });
    Write(ProjectFile(id, "library.json"), library);
    return Json(new JsonObject { ["FileId"] = fileId, ["FileName"] = upload.FileName, ["FileType"] = type, ["FileStatus"] = "readyToUse", ["ParentId"] = (string)f["parent"] });
});
IResult ChangeLibrary(HttpRequest r, string listName, string idName, string id, Action<string, JsonObject> change)
{
    string project = LibraryOwner(r, listName, idName, id);
    if (project == null) return Results.NotFound();
    var library = Library(project);
    change(project, library);
    Write(ProjectFile(project, "library.json"), library);
    return Results.Ok();
}
void RemoveFile(string project, JsonObject library, string fileId)
{
    foreach (var e in library["Files"].AsArray().Where(e => (string)e["FileId"] == fileId).ToList()) library["Files"].AsArray().Remove(e);
    var items = Items(project) ?? new JsonArray();
    foreach (var item in items.Where(i => (string)i["itemID"] == fileId).ToList())
    {
        if (Safe(ItemFile(item))) File.Delete(Path.Combine(projects, project, "items", ItemFile(item)));
        items.Remove(item);
    }
    Write(ProjectFile(project, "items.json"), new JsonObject { ["items"] = items.DeepClone() });
}
void RemoveDir(string project, JsonObject library, string dirId)
{
    foreach (var child in library["Dirs"].AsArray().Where(e => (string)e["ParentId"] == dirId).Select(e => (string)e["DirId"]).ToList()) RemoveDir(project, library, child);
    foreach (var file in library["Files"].AsArray().Where(e => (string)e["ParentId"] == dirId).Select(e => (string)e["FileId"]).ToList()) RemoveFile(project, library, file);
    foreach (var e in library["Dirs"].AsArray().Where(e => (string)e["DirId"] == dirId).ToList()) library["Dirs"].AsArray().Remove(e);
}
JsonObject Entry(JsonObject library, string listName, string idName, string id) => library[listName].AsArray().OfType<JsonObject>().First(e => (string)e[idName] == id);
creator.MapGet("/files/delete", (HttpRequest r) => ChangeLibrary(r, "Files", "FileId", Q(r, "id"), (p, l) => RemoveFile(p, l, Q(r, "id"))));
creator.MapGet("/files/deletedirectory", (HttpRequest r) => ChangeLibrary(r, "Dirs", "DirId", Q(r, "id"), (p, l) => RemoveDir(p, l, Q(r, "id"))));
creator.MapGet("/files/rename", (HttpRequest r) => ChangeLibrary(r, "Files", "FileId", Q(r, "id"), (p, l) =>
{
    Entry(l, "Files", "FileId", Q(r, "id"))["FileName"] = Q(r, "name");
    var items = Items(p);
    foreach (var item in items.Where(i => (string)i["itemID"] == Q(r, "id"))) item["itemName"] = Q(r, "name");
    Write(ProjectFile(p, "items.json"), new JsonObject { ["items"] = items.DeepClone() });
}));
creator.MapPost("/files/settings", async (HttpRequest r) =>
{
    string settings = (await r.ReadFormAsync())["settings"];
    return ChangeLibrary(r, "Files", "FileId", Q(r, "id"), (p, l) =>
    {
        Entry(l, "Files", "FileId", Q(r, "id"))["Settings"] = settings;
        // baked into the model's bundle, where the Creator reads them back
        using var bundle = ZipFile.Open(Path.Combine(projects, p, "items", Q(r, "id") + ".wa"), ZipArchiveMode.Update);
        bundle.GetEntry("settings")?.Delete();
        using var text = new StreamWriter(bundle.CreateEntry("settings").Open());
        text.Write(settings);
    });
});
creator.MapPost("/directory/create", async (HttpRequest r) =>
{
    var f = await r.ReadFormAsync();
    string id = f["projectId"], parent = f["parentId"];
    if (Owned(r, id) == null) return Results.NotFound();
    var dir = new JsonObject { ["DirId"] = NewId(), ["DirName"] = (string)f["name"], ["ParentId"] = parent ?? "" };
    var library = Library(id);
    if (!string.IsNullOrEmpty(parent) && !library["Dirs"].AsArray().Any(e => (string)e["DirId"] == parent)) return Message("No such parent folder.", 404);
    library["Dirs"].AsArray().Add(dir);
    Write(ProjectFile(id, "library.json"), library);
    return Json(dir);
});
creator.MapGet("/directory/move", (HttpRequest r) => ChangeLibrary(r, "Dirs", "DirId", Q(r, "id"), (p, l) =>
{
    // a folder cannot go into itself or into one of its own folders
    for (string at = Q(r, "parentId"); !string.IsNullOrEmpty(at); at = (string)l["Dirs"].AsArray().FirstOrDefault(e => (string)e["DirId"] == at)?["ParentId"])
        if (at == Q(r, "id")) return;
    Entry(l, "Dirs", "DirId", Q(r, "id"))["ParentId"] = Q(r, "parentId");
}));
creator.MapGet("/directory/rename", (HttpRequest r) => ChangeLibrary(r, "Dirs", "DirId", Q(r, "id"), (p, l) => Entry(l, "Dirs", "DirId", Q(r, "id"))["DirName"] = Q(r, "name")));

Console.WriteLine($"Server stand-in on http://127.0.0.1:{port}/ with data in {data}");
app.Run();
return 0;
