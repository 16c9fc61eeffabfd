// Stand-in for the backend: the minimal API with every call the app makes. Every answer
// is HTTP 200 with a JSON body; failures carry a Result outside 100-199 and a Message. Seed file: --seed <path>,
// or ALNETOR_SEED, else seed.json beside the server.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Alnetor.Server
{
    public static class BackendServer
    {
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var backend = new Backend(builder.Configuration["seed"] ?? builder.Configuration["ALNETOR_SEED"]
                                      ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            var app = builder.Build();

            JsonObject WithUser(HttpRequest request, Func<SeedUser, JsonObject> call)
            {
                var user = backend.UserOf(request.Headers["x-access-token"]);
                return user == null ? Backend.Reply(401, "Your session is not valid. Please log in again.") : call(user);
            }

            app.MapGet("MisInformation/getMisList/v2", () => backend.MisList());
            app.MapPost("Authentication/login/v2", async (HttpRequest r) =>
                await Body<LoginRequest>(r) is { } login ? backend.Login(login, false) : BadBody());
            app.MapPost("Authentication/UnlinkedTrainerLogin/v2", async (HttpRequest r) =>
                await Body<LoginRequest>(r) is { } login ? backend.Login(login, true) : BadBody());
            app.MapGet("LegacyAppDictionaries/getDictionaries/v2", (HttpRequest r) => WithUser(r, u => backend.Dictionaries()));
            app.MapGet("LegacyTrainers/getTrainers/v2", (HttpRequest r) => WithUser(r, backend.Trainers));
            app.MapGet("LegacyScreens/getScreenDefinition/v2", (HttpRequest r) => WithUser(r, backend.Screens));
            app.MapPost("LegacyGroups/SaveGroup/v2", async (HttpRequest r) =>
            {
                var group = await Body<Group>(r);
                return WithUser(r, u => group == null ? BadBody() : backend.SaveGroup(u, group));
            });
            app.MapPost("LegacyDataSet/SaveDataSet/v2", async (HttpRequest r) =>
            {
                var cycle = await Body<Cycle>(r);
                return WithUser(r, u => cycle == null ? BadBody() : backend.SaveDataSet(u, cycle));
            });
            app.MapGet("LegacyGroups/getGroupData/v2", (HttpRequest r, int? offSet, int? rowCount) =>
                WithUser(r, u => backend.Groups(u, offSet ?? 0, rowCount ?? int.MaxValue)));
            app.MapGet("versioning", (HttpRequest r) => backend.Version(r.Query["appVersion"]));
            app.MapGet("versioning/v2/versioning", (HttpRequest r) => backend.Version(r.Query["appVersion"]));
            app.MapFallback(() => Backend.Reply(404, "Unknown call."));
            return app;
        }

        private static JsonObject BadBody() => Backend.Reply(400, "The request body could not be read.");

        private static async Task<T> Body<T>(HttpRequest request) where T : class
        {
            try
            {
                return await JsonSerializer.DeserializeAsync<T>(request.Body, Backend.Json);
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
