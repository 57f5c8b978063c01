// Stand-in for the App Center release (distribution) API the app's update pages call: GET
// /v0.1/apps/{owner}/{app}/releases/{id} with the header X-API-Token answers the release's details with its
// download_url, and that URL serves the release's package. The releases are the "Releases" of data.json.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TaskFlowServer
{
    /// <summary>A published release of an app: who may read it (its API token) and what it installs.</summary>
    public class Release
    {
        public string Owner { get; set; }
        public string App { get; set; }
        public int Id { get; set; }
        public string ShortVersion { get; set; }
        public int VersionCode { get; set; }
        public string Token { get; set; }
    }

    public static class Releases
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("/v0.1/apps/{owner}/{name}/releases/{id:int}", (HttpRequest request, string owner, string name, int id) =>
            {
                var release = Find(store, owner, name, id);
                if (release == null)
                    return Results.Json(new { code = "NotFound", message = "Release not found" }, statusCode: 404);
                if (request.Headers["X-API-Token"] != release.Token)
                    return Results.Json(new { code = "Unauthorized", message = "Invalid API token" }, statusCode: 401);
                return Results.Json(new Dictionary<string, object>
                {
                    ["id"] = release.Id,
                    ["app_name"] = release.App,
                    ["version"] = release.VersionCode.ToString(),
                    ["short_version"] = release.ShortVersion,
                    ["download_url"] = $"{request.Scheme}://{request.Host}/downloads/{owner}/{name}/{id}.apk",
                });
            });
            // The package itself: the release's identity, as the installer stand-in has nothing to unpack.
            app.MapGet("/downloads/{owner}/{name}/{id:int}.apk", (string owner, string name, int id) =>
            {
                var release = Find(store, owner, name, id);
                return release == null ? Results.NotFound()
                    : Results.Bytes(System.Text.Encoding.UTF8.GetBytes($"{release.App} {release.ShortVersion} ({release.VersionCode})\n"), "application/vnd.android.package-archive");
            });
        }

        static Release Find(Store store, string owner, string name, int id) =>
            store.Releases.FirstOrDefault(r => r.Id == id && r.Owner.Equals(owner, StringComparison.OrdinalIgnoreCase) && r.App.Equals(name, StringComparison.OrdinalIgnoreCase));
    }
}
