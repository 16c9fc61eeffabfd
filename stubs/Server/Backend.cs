// Stand-in for the backend: its seed data, logins and access tokens, and the groups, cycles and data sets
// each user uploads (kept in memory for the run, with the old-to-new id map of every uploaded record).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Alnetor.Server
{
    public class Backend
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web);

        private readonly object _lock = new object();
        private readonly JsonObject _seed;
        private readonly List<SeedUser> _users;
        private readonly Dictionary<string, SeedUser> _tokens = new Dictionary<string, SeedUser>();
        private readonly Dictionary<int, List<Group>> _groups = new Dictionary<int, List<Group>>();
        // (user id, entity type, negative id the app sent) -> server id
        private readonly Dictionary<(int, string, int), int> _idMap = new Dictionary<(int, string, int), int>();
        private int _lastId, _lastGroupNo = 1000, _lastFieldLinkId = 1000000;

        public Backend(string seedPath)
        {
            _seed = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
            _users = _seed["users"].Deserialize<List<SeedUser>>(Json);
        }

        /// <summary>The envelope every answer has: Result (100 = success), Message, FailureLevel, then the payload.</summary>
        public static JsonObject Reply(int result, string message, object payload = null)
        {
            var reply = payload == null ? new JsonObject() : JsonSerializer.SerializeToNode(payload, Json).AsObject();
            reply["Result"] = result;
            reply["Message"] = message;
            reply["FailureLevel"] = 0;
            return reply;
        }

        public static string OfflineHash(string username, int misId, string password) =>
            Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes($"{username.ToLower()}#{misId}{password.ToLower()}")));

        public JsonObject MisList() => Reply(100, "", new { misList = _seed["misList"] });

        public JsonObject Dictionaries() => Reply(100, "", _seed["dictionaries"]);

        public JsonObject Trainers(SeedUser user) => Reply(100, "", new { trainers = ProjectTrainers(user) });

        public JsonObject Screens(SeedUser user) => Reply(100, "", Project(user)["screens"] ?? new JsonObject());

        public JsonObject Version(string appVersion)
        {
            var versioning = _seed["versioning"];
            var entry = versioning["versions"]?[appVersion ?? ""] ?? versioning["default"];
            return Reply(100, "", new
            {
                errors = (object)null,
                content = new { appVersion = (string)versioning["latestVersion"], flag = (int)entry["flag"], message = (string)entry["message"] }
            });
        }

        /// <summary>Both logins; the trainer login also picks the trainer profile or hands back the user's profiles.</summary>
        public JsonObject Login(LoginRequest request, bool trainerLogin)
        {
            var user = _users.FirstOrDefault(u => string.Equals(u.Username, request.Username, StringComparison.OrdinalIgnoreCase)
                                                  && u.MisId == request.MisId);
            if (user == null || user.Password != request.Password)
                return Reply(401, "Invalid username, password or information system.");

            int trainerId = request.TrainerId;
            if (trainerLogin)
            {
                // the app takes a user without a trainer (id < 0) as a login that did not succeed, and shows the message
                if (user.TrainerIds.Count == 0)
                    return Reply(100, "No trainer profile is linked to this account. Please contact your supervisor.",
                        new { user = UserJson(user, -1), trainers = new object[0] });
                if (trainerId > 0 && !user.TrainerIds.Contains(trainerId))
                    return Reply(403, "This trainer profile is not linked to this account.");
                if (trainerId <= 0 && user.TrainerIds.Count > 1)
                    return Reply(100, "Choose a trainer profile.", new
                    {
                        user = UserJson(user, 0),
                        trainers = ProjectTrainers(user).Where(t => user.TrainerIds.Contains((int)t["id"]))
                    });
            }
            if (trainerId <= 0)
                trainerId = user.TrainerIds.Count == 1 ? user.TrainerIds[0] : 0;

            var token = Guid.NewGuid().ToString("N");
            lock (_lock) _tokens[token] = user;
            return Reply(100, "", new { user = UserJson(user, trainerId), token, trainers = new object[0] });
        }

        public SeedUser UserOf(string token)
        {
            lock (_lock) return token != null && _tokens.TryGetValue(token, out var user) ? user : null;
        }

        public JsonObject SaveGroup(SeedUser user, Group group)
        {
            lock (_lock)
            {
                var groups = GroupsOf(user);
                int oldId = group.Id;
                var existing = groups.FirstOrDefault(g => g.Id == ServerId(user, "group", oldId));
                if (oldId > 0 && existing == null)
                    return Reply(404, $"Group {oldId} is not known to the server.");
                if (!group.IsDeleted && groups.Any(g => g != existing && !g.IsDeleted
                        && string.Equals(g.GroupName?.Trim(), group.GroupName?.Trim(), StringComparison.OrdinalIgnoreCase)))
                    return Reply(409, $"A group named '{group.GroupName}' already exists.");

                group.DateFirstTrained = Iso(group.DateFirstTrained);
                if (existing == null)
                {
                    group.Id = ++_lastId;
                    group.GroupNo = ++_lastGroupNo;
                    Map(user, "group", oldId, group.Id);
                    groups.Add(group);
                }
                else
                {
                    group.Id = existing.Id;
                    group.GroupNo = existing.GroupNo;
                    group.Cycles = existing.Cycles;
                    groups[groups.IndexOf(existing)] = group;
                }
                return Reply(100, "", new
                {
                    groupNo = group.GroupNo.ToString(),
                    uploadResults = new[] { new UploadResult { OldId = oldId, NewId = group.Id, EntityType = "group" } }
                });
            }
        }

        /// <summary>One cycle and its data sets. Answers with the cycle's ids and those of its first data set only,
        /// which is all the app can take; the other data sets are kept and come back with the download.</summary>
        public JsonObject SaveDataSet(SeedUser user, Cycle cycle)
        {
            lock (_lock)
            {
                var groups = GroupsOf(user);
                var group = groups.FirstOrDefault(g => g.Id == ServerId(user, "group", cycle.GroupId));
                if (group == null)
                    return Reply(404, $"The group of cycle {cycle.Id} is not known to the server.");
                int oldId = cycle.Id;
                var existing = groups.SelectMany(g => g.Cycles).FirstOrDefault(c => c.Id == ServerId(user, "cycle", oldId));
                if (oldId > 0 && existing == null)
                    return Reply(404, $"Cycle {oldId} is not known to the server.");
                var sent = cycle.GroupData ?? new List<DataSet>();
                var unknown = sent.FirstOrDefault(d => d.Id > 0 && existing?.GroupData.Any(e => e.Id == d.Id) != true);
                if (unknown != null)
                    return Reply(404, $"Data set {unknown.Id} is not known to the server.");

                cycle.Id = existing?.Id ?? ++_lastId;
                cycle.GroupId = group.Id;
                cycle.SystemStatus = cycle.IsDeleted ? 1 : 2;
                cycle.DateSavingsStarted = Iso(cycle.DateSavingsStarted);
                cycle.GroupData = existing?.GroupData ?? new List<DataSet>();
                if (existing == null)
                    Map(user, "cycle", oldId, cycle.Id);
                else
                    groups.First(g => g.Cycles.Contains(existing)).Cycles.Remove(existing);
                group.Cycles.Add(cycle);

                var results = new List<UploadResult> { new UploadResult { OldId = oldId, NewId = cycle.Id, EntityType = "cycle" } };
                foreach (var dataSet in sent)
                {
                    int oldDataSetId = dataSet.Id;
                    var previous = cycle.GroupData.FirstOrDefault(d => d.Id == ServerId(user, "group-data", oldDataSetId));
                    dataSet.Id = previous?.Id ?? ++_lastId;
                    dataSet.CycleId = cycle.Id;
                    dataSet.CollectionDate = Iso(dataSet.CollectionDate);
                    foreach (var field in (dataSet.UdfData ?? new List<Field>()).Concat(dataSet.NdfData ?? new List<Field>())
                                 .Concat(dataSet.SdfData ?? new List<Field>()))
                        field.GroupDataId = dataSet.Id;
                    foreach (var sdf in dataSet.SdfData ?? new List<Field>())
                        sdf.GroupDataDataFieldId = previous?.SdfData?.FirstOrDefault(p => p.Id == sdf.Id)?.GroupDataDataFieldId ?? ++_lastFieldLinkId;
                    if (previous == null)
                    {
                        Map(user, "group-data", oldDataSetId, dataSet.Id);
                        cycle.GroupData.Add(dataSet);
                    }
                    else
                        cycle.GroupData[cycle.GroupData.IndexOf(previous)] = dataSet;
                    if (dataSet == sent[0])
                        results.Add(new UploadResult { OldId = oldDataSetId, NewId = dataSet.Id, EntityType = "group-data" });
                }
                return Reply(100, "", new { uploadResults = results });
            }
        }

        public JsonObject Groups(SeedUser user, int offSet, int rowCount)
        {
            JsonObject reply;
            lock (_lock) reply = Reply(100, "", new { groups = GroupsOf(user).Skip(offSet).Take(rowCount).ToList() });
            // The upload carries a multiple-choice Sdf answer as its option texts ("Crops, Crafts"); the app stores and reads
            // the option ids ("8,10"), so the download hands those back.
            var options = (Project(user)["screens"]?["sdfModel"]?["CategoryList"]?.AsArray() ?? new JsonArray())
                .SelectMany(category => category["sdfList"].AsArray()).Where(field => (string)field["type"] == "select")
                .ToDictionary(field => (int)field["id"], field => field["OptionList"].AsArray());
            foreach (var sdf in reply["groups"].AsArray().SelectMany(g => g["cycles"].AsArray()).SelectMany(c => c["groupData"].AsArray())
                         .SelectMany(d => d["sdfData"]?.AsArray() ?? new JsonArray()))
                if (options.TryGetValue((int)sdf["id"], out var optionList) && (string)sdf["value"] is { Length: > 0 } texts)
                    sdf["value"] = string.Join(",", texts.Split(',').Select(text => optionList
                        .FirstOrDefault(option => (string)option["Value"] == text.Trim())?["id"]?.ToString() ?? text.Trim()));
            return reply;
        }

        private JsonObject Project(SeedUser user) =>
            _seed["projects"].AsArray().Select(p => p.AsObject()).FirstOrDefault(p => (int)p["id"] == user.ProjectId) ?? new JsonObject();

        private IEnumerable<JsonNode> ProjectTrainers(SeedUser user) => Project(user)["trainers"]?.AsArray() ?? new JsonArray();

        private static object UserJson(SeedUser user, int trainerId) => new
        {
            id = user.Id,
            username = user.Username,
            offlinePasswordHash = OfflineHash(user.Username, user.MisId, user.Password),
            misId = user.MisId,
            language = user.Language,
            showGoogleMap = user.ShowGoogleMap,
            showHoverText = user.ShowHoverText,
            levelId = user.LevelId,
            trainerId,
            isTrainerFromRemote = false,
            projectId = user.ProjectId,
            misUserCreatedAt = user.MisUserCreatedAt
        };

        private List<Group> GroupsOf(SeedUser user) =>
            _groups.TryGetValue(user.Id, out var groups) ? groups : _groups[user.Id] = new List<Group>();

        // Positive ids are server ids; negative ones are the app's ids for new records, known once uploaded.
        private int ServerId(SeedUser user, string entity, int id) =>
            id > 0 ? id : _idMap.TryGetValue((user.Id, entity, id), out var serverId) ? serverId : 0;

        private void Map(SeedUser user, string entity, int oldId, int newId)
        {
            if (oldId < 0) _idMap[(user.Id, entity, oldId)] = newId;
        }

        // The app sends "yyyy-MM-dd HH:mm:ssZ"; it is handed back as ISO 8601.
        private static string Iso(string date) =>
            date != null && date.Length > 10 && date[10] == ' ' ? date.Substring(0, 10) + "T" + date.Substring(11) : date;
    }
}
