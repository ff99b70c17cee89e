// Stand-in for the game's server: a small local web server that answers the game's boot file and
// its api/... requests (login, profile sync, friends, followers, likes, social links, mailboxes,
// repair help, leaderboards, Xmas gifts) from what clients posted to it (see Store.cs). Purchase
// receipts are not verified, but when a test's own call (POST /test/receipts/verified) set them so.
// The save is kept as the client packed it and is not read.
//
// Usage: Server [--urls http://127.0.0.1:PORT | --port PORT | PORT] [--data FOLDER]
// Port 0 (the default) picks a free port. The first line on stdout is the base URL it listens on;
// one line per request goes to stderr.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace MyGymServer
{
    public class Reply
    {
        public int Code = 200;
        public object Json;
        public string Text;
        public bool Changed;

        public static Reply Ok(object json = null, bool changed = false) { return new Reply { Json = json, Changed = changed }; }
        public static Reply Status(int code, bool changed = false) { return new Reply { Code = code, Changed = changed }; }
    }

    public class Call
    {
        public HttpContext Ctx;
        public JsonElement Body;
        /// <summary>Fields of a form-encoded body (the social status request sends one).</summary>
        public Dictionary<string, Microsoft.Extensions.Primitives.StringValues> Form;

        public string this[string name] { get { return (string)Ctx.Request.RouteValues[name]; } }

        /// <summary>A field of the JSON body, any case; null when absent.</summary>
        public JsonElement? Field(string name)
        {
            if (Body.ValueKind != JsonValueKind.Object) return null;
            foreach (var p in Body.EnumerateObject())
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) && p.Value.ValueKind != JsonValueKind.Null) return p.Value;
            return null;
        }

        public string Str(string name) { var f = Field(name); return f == null ? null : f.Value.ValueKind == JsonValueKind.String ? f.Value.GetString() : f.Value.ToString(); }
        public bool Bool(string name) { var f = Field(name); return f != null && (f.Value.ValueKind == JsonValueKind.True || f.Value.ValueKind == JsonValueKind.String && f.Value.GetString().Equals("true", StringComparison.OrdinalIgnoreCase)); }
        public int Int(string name) { var f = Field(name); int v; return f != null && f.Value.ValueKind == JsonValueKind.Number && f.Value.TryGetInt32(out v) ? v : 0; }

        public DateTime Date(string name)
        {
            var f = Field(name);
            DateTime d;
            if (f == null || f.Value.ValueKind != JsonValueKind.String || !f.Value.TryGetDateTime(out d)) return DateTime.MinValue;
            return d.Kind == DateTimeKind.Local ? d.ToUniversalTime() : DateTime.SpecifyKind(d, DateTimeKind.Utc);
        }

        public List<string> Strings(string name)
        {
            var f = Field(name);
            if (f == null || f.Value.ValueKind != JsonValueKind.Array) return new List<string>();
            return f.Value.EnumerateArray().Where(e => e.ValueKind == JsonValueKind.String).Select(e => e.GetString()).ToList();
        }
    }

    public static class Program
    {
        const int LeaderboardPage = 20;
        const int Suggestions = 10;
        const int SuggestionsSeconds = 60;

        static readonly JsonSerializerOptions Out = new JsonSerializerOptions { PropertyNamingPolicy = null };
        static Store store;
        /// <summary>Whether receipts are verified: false but when a test set it (/test/receipts/...).</summary>
        static bool receiptsVerified;

        public static async Task Main(string[] args)
        {
            string urls = null, data = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--urls" && i + 1 < args.Length) urls = args[++i];
                else if (args[i] == "--port" && i + 1 < args.Length) urls = "http://127.0.0.1:" + args[++i];
                else if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i].All(char.IsDigit)) urls = "http://127.0.0.1:" + args[i];
                else { Console.Error.WriteLine("Usage: Server [--urls http://127.0.0.1:PORT | --port PORT | PORT] [--data FOLDER]"); Environment.Exit(2); }
            }
            store = new Store(data);

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = new string[0] });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(urls ?? "http://127.0.0.1:0");
            var app = builder.Build();

            // The client joins "server/" and "/api/...", so doubled slashes are folded first.
            app.Use(async (ctx, next) =>
            {
                var path = ctx.Request.Path.Value ?? "/";
                while (path.Contains("//")) path = path.Replace("//", "/");
                ctx.Request.Path = path;
                await next();
                Console.Error.WriteLine(ctx.Request.Method + " " + path + " -> " + ctx.Response.StatusCode);
            });
            app.UseRouting();
            Routes(app);

            await app.StartAsync();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Console.WriteLine(address.TrimEnd('/'));
            Console.Out.Flush();
            await app.WaitForShutdownAsync();
        }

        static void Map(IEndpointRouteBuilder app, string method, string pattern, Func<Call, Reply> handler)
        {
            app.MapMethods(pattern, new[] { method }, async ctx =>
            {
                var call = new Call { Ctx = ctx };
                string text;
                using (var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8)) text = await reader.ReadToEndAsync();
                call.Body = ParseBody(text);
                if (ctx.Request.HasFormContentType) call.Form = QueryHelpers.ParseQuery(text);

                Reply reply;
                lock (store.Lock)
                {
                    reply = handler(call);
                    if (reply.Changed) store.Persist();
                }

                ctx.Response.StatusCode = reply.Code;
                if (reply.Json != null)
                {
                    ctx.Response.ContentType = "application/json; charset=utf-8";
                    await ctx.Response.WriteAsync(JsonSerializer.Serialize(reply.Json, Out));
                }
                else if (reply.Text != null)
                {
                    ctx.Response.ContentType = "text/plain; charset=utf-8";
                    await ctx.Response.WriteAsync(reply.Text);
                }
            });
        }

        /// <summary>The body as JSON; a body that is not JSON (a receipt) becomes a JSON string.</summary>
        static JsonElement ParseBody(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return default(JsonElement);
            try { return JsonDocument.Parse(text).RootElement; }
            catch (JsonException) { return JsonSerializer.SerializeToElement(text); }
        }

        static void Routes(IEndpointRouteBuilder app)
        {
            Func<Call, Reply> boot = c => Reply.Ok(new Dictionary<string, object>
            {
                ["message"] = "",
                ["maintenance"] = false,
                ["force_update_to"] = "0.0.0",
                ["versions"] = new Dictionary<string, object> { ["android"] = new { minimal = "0.0.0", required = "0.0.0" } },
                ["servers"] = new Dictionary<string, string> { ["default"] = c.Ctx.Request.Scheme + "://" + c.Ctx.Request.Host },
            });
            Map(app, "GET", "/data/mygym-boot.json", boot);
            Map(app, "GET", "/data/mygym-debug-boot.json", boot);

            // --- client and profile ---
            Map(app, "POST", "/api/login/{cid}", c =>
            {
                var cid = c["cid"];
                var p = store.ByClient(cid);
                bool created = p == null;
                if (created) p = store.NewProfile(cid);
                else if (c.Bool("switch") || p.ActiveCid == null) p.ActiveCid = cid;
                return new Reply
                {
                    Code = created ? 201 : 200,
                    Changed = true,
                    Json = new Dictionary<string, object>
                    {
                        ["level"] = 0, ["experience"] = 0, // held in the packed save, which the server does not read
                        ["profile_id"] = p.Id,
                        ["last_cid"] = p.LastCid ?? "",
                        ["active_cid"] = p.ActiveCid ?? "",
                        ["profile_saved"] = p.ProfileSaved,
                        ["link_saved"] = p.LinkSaved,
                    }
                };
            });
            Map(app, "GET", "/api/profile/{cid}", c =>
            {
                var p = store.ByClient(c["cid"]);
                if (p == null || string.IsNullOrEmpty(p.Save)) return Reply.Status(404);
                return Reply.Ok(new { save = p.Save, client_time = p.ClientTime, profile_saved = p.ProfileSaved });
            });
            Map(app, "POST", "/api/profile/{cid}", c =>
            {
                var cid = c["cid"];
                var p = store.ByClient(cid);
                if (p == null) return Reply.Status(404);
                if (p.ActiveCid != null && p.ActiveCid != cid) return Reply.Status(409); // another device plays this profile
                var save = c.Str("save");
                if (string.IsNullOrEmpty(save)) return Reply.Status(400);
                p.Save = save;
                p.ClientTime = c.Date("client_time");
                p.ProfileSaved = DateTime.UtcNow;
                p.LastCid = cid;
                return Reply.Ok(new { profile_saved = p.ProfileSaved }, true);
            });
            Map(app, "GET", "/api/profile/friend/{pid}", c =>
            {
                var q = store.ByProfile(c["pid"]);
                if (q == null || string.IsNullOrEmpty(q.Save)) return Reply.Status(404);
                return new Reply { Text = q.Save }; // already Base64, as the client reads it
            });
            Map(app, "POST", "/api/profile/revoke/{cid}", c =>
            {
                var p = store.ByClient(c["cid"]);
                if (p == null) return Reply.Status(404);
                p.ConsentRevoked = true;
                foreach (var l in p.Networks.Values) { l.Name = null; l.Email = null; }
                return Reply.Ok(null, true);
            });
            Map(app, "POST", "/api/profile/delete/{cid}", c =>
            {
                var p = store.ByClient(c["cid"]);
                if (p == null) return Reply.Status(404);
                store.Delete(p);
                return Reply.Ok(null, true);
            });
            // A receipt is not verified (204) unless a test's own call set receipts verified.
            Map(app, "POST", "/api/verify/{cid}", c => Reply.Status(receiptsVerified && store.ByClient(c["cid"]) != null && c.Body.ValueKind != JsonValueKind.Undefined ? 200 : 204));
            // Test-only (the game never sends it): POST /test/receipts/verified or /refused.
            Map(app, "POST", "/test/receipts/{answer}", c => { receiptsVerified = c["answer"] == "verified"; return Reply.Ok(); });
            Map(app, "POST", "/api/admin/getcid", c =>
            {
                var p = store.ByProfile(c.Str("pid"));
                if (p == null) return Reply.Status(404);
                var cid = Guid.NewGuid().ToString();
                store.State.Clients[cid] = p.Id;
                return Reply.Ok(new { cid }, true);
            });

            // --- friends, followers, likes ---
            Map(app, "GET", "/api/friends/{cid}", c =>
            {
                var p = store.ByClient(c["cid"]);
                if (p == null) return Reply.Status(404);
                return Reply.Ok(new Dictionary<string, object>
                {
                    ["friends"] = store.FriendsOf(p).Select(q => FriendInfo(p, q)).ToList(),
                    ["networks"] = p.Networks.Select(n => NetworkInfo(n.Key, n.Value)).ToList(),
                });
            });
            Map(app, "POST", "/api/friends/{cid}", c =>
            {
                var p = store.ByClient(c["cid"]);
                var net = c.Str("Network");
                if (p == null) return Reply.Status(404);
                if (net == null) return Reply.Status(400);
                p.SocialFriends[net] = c.Strings("FriendIds");
                return Reply.Ok(null, true);
            });
            // Older form: links the social id and sends the friends in one call.
            Map(app, "POST", "/api/friends/{cid}/{net}", c =>
            {
                var cid = c["cid"];
                var net = c["net"];
                var p = store.ByClient(cid);
                var id = c.Str("id");
                if (p == null) return Reply.Status(404);
                if (string.IsNullOrEmpty(id)) return Reply.Status(400);
                NetLink mine;
                if (p.Networks.TryGetValue(net, out mine) && mine.Id != id) return Reply.Status(403);
                var link = new NetLink { Id = id, Name = c.Str("name"), Email = c.Str("email") };
                var friends = c.Strings("friends");
                var other = store.LinkedTo(net, id);
                if (other != null && other != p)
                {
                    store.State.Pending[cid] = new PendingLink { Network = net, Link = link, Friends = friends };
                    return new Reply { Code = 201, Changed = true, Json = new { conflicted_profile = other.Save ?? "" } };
                }
                store.Link(p, net, link);
                p.SocialFriends[net] = friends;
                return Reply.Ok(null, true);
            });
            // Settles the conflict of the call above: take the linked profile, or keep this one.
            Map(app, "POST", "/api/link/{cid}/{action}/{net}", c =>
            {
                var cid = c["cid"];
                var p = store.ByClient(cid);
                PendingLink pending;
                if (p == null || !store.State.Pending.TryGetValue(cid, out pending) || pending.Network != c["net"]) return Reply.Status(404);
                store.State.Pending.Remove(cid);
                var other = store.LinkedTo(pending.Network, pending.Link.Id);
                if (c["action"] == "restore" && other != null)
                    store.MoveClient(cid, other);
                else
                {
                    store.Link(p, pending.Network, pending.Link);
                    p.SocialFriends[pending.Network] = pending.Friends;
                }
                return Reply.Ok(null, true);
            });
            Map(app, "GET", "/api/followers/find/{cid}", c =>
            {
                var p = store.ByClient(c["cid"]);
                if (p == null) return Reply.Status(404);
                var known = new HashSet<Profile>(store.FriendsOf(p));
                // Players with a social profile: the client tells players apart by their network id.
                var found = store.State.Profiles.Values
                    .Where(q => q != p && !known.Contains(q) && !q.ConsentRevoked && !string.IsNullOrEmpty(q.Save) && q.Networks.Count > 0)
                    .OrderByDescending(q => q.ProfileSaved).Take(Suggestions)
                    .Select(q => FriendInfo(p, q)).ToList();
                return Reply.Ok(new Dictionary<string, object>
                {
                    ["suggestions"] = found,
                    ["expires_in"] = DateTime.UtcNow.AddSeconds(SuggestionsSeconds),
                    ["seconds_till_expire"] = SuggestionsSeconds,
                });
            });
            Map(app, "POST", "/api/followers/follow/{cid}/{pid}", c =>
            {
                var p = store.ByClient(c["cid"]);
                var q = store.ByProfile(c["pid"]);
                if (p == null || q == null) return Reply.Status(404);
                if (p == q) return Reply.Status(409);
                p.Followees.Add(q.Id);
                return Reply.Ok(null, true);
            });
            Map(app, "POST", "/api/followers/unfollow/{cid}/{pid}", c =>
            {
                var p = store.ByClient(c["cid"]);
                if (p == null) return Reply.Status(404);
                return p.Followees.Remove(c["pid"]) ? Reply.Ok(null, true) : Reply.Status(404);
            });
            Map(app, "GET", "/api/likes/{cid}/{pid}", c =>
            {
                var p = store.ByClient(c["cid"]);
                var q = store.ByProfile(c["pid"]);
                if (p == null || q == null) return Reply.Status(404);
                return Reply.Ok(new { likes = q.Likers.Count, liked = q.Likers.Contains(p.Id) });
            });
            // A second like takes the first back (the client sends one when its like changed).
            Map(app, "POST", "/api/like/{cid}/{pid}", c =>
            {
                var p = store.ByClient(c["cid"]);
                var q = store.ByProfile(c["pid"]);
                if (p == null || q == null) return Reply.Status(404);
                if (!q.Likers.Remove(p.Id)) q.Likers.Add(p.Id);
                return Reply.Ok(new { likes = q.Likers.Count, liked = q.Likers.Contains(p.Id) }, true);
            });

            // --- social network links ---
            Map(app, "GET", "/api/social/{cid}/{net}/{id}", c =>
            {
                var p = store.ByClient(c["cid"]);
                if (p == null) return Reply.Status(404);
                var owner = store.LinkedTo(c["net"], c["id"]);
                Microsoft.Extensions.Primitives.StringValues flag;
                if (c.Form == null || !c.Form.TryGetValue("detailed", out flag)) flag = c.Ctx.Request.Query["detailed"];
                var detailed = string.Equals(flag, "true", StringComparison.OrdinalIgnoreCase);
                return Reply.Ok(new { IsLinked = owner != null, Id = owner?.Id, RawSave = detailed ? owner?.Save : null });
            });
            Map(app, "POST", "/api/social/link/{cid}/{net}/{id}", c =>
            {
                var p = store.ByClient(c["cid"]);
                if (p == null) return Reply.Status(404);
                var owner = store.LinkedTo(c["net"], c["id"]);
                if (owner != null && owner != p) return Reply.Status(409); // relink or restore decide
                store.Link(p, c["net"], new NetLink { Id = c["id"], Name = p.ConsentRevoked ? null : c.Str("Name") });
                return Reply.Ok(null, true);
            });
            Map(app, "POST", "/api/social/relink/{cid}/{net}/{id}", c =>
            {
                var p = store.ByClient(c["cid"]);
                if (p == null) return Reply.Status(404);
                var owner = store.LinkedTo(c["net"], c["id"]);
                NetLink old = null;
                if (owner != null) owner.Networks.TryGetValue(c["net"], out old);
                store.Link(p, c["net"], new NetLink { Id = c["id"], Name = old?.Name, Email = old?.Email });
                return Reply.Ok(null, true);
            });
            Map(app, "POST", "/api/social/restore/{cid}/{net}/{id}", c =>
            {
                var cid = c["cid"];
                var owner = store.LinkedTo(c["net"], c["id"]);
                if (store.ByClient(cid) == null || owner == null) return Reply.Status(404);
                store.MoveClient(cid, owner);
                return Reply.Ok(null, true);
            });

            // --- mailboxes and repair help ---
            Map(app, "GET", "/api/mailbox/{cid}", c =>
            {
                var p = store.ByClient(c["cid"]);
                return p == null ? Reply.Status(404) : Reply.Ok(Messages(p.Mailbox, c.Date("date")));
            });
            Map(app, "GET", "/api/mailbox/public/{pid}", c =>
            {
                var q = store.ByProfile(c["pid"]);
                return q == null ? Reply.Status(404) : Reply.Ok(Messages(q.PublicMailbox, c.Date("date")));
            });
            Map(app, "POST", "/api/mailbox/{cid}/{mail}/remove", c =>
            {
                var p = store.ByClient(c["cid"]);
                if (p == null) return Reply.Status(404);
                int n = p.Mailbox.RemoveAll(m => m.Id == c["mail"]) + p.PublicMailbox.RemoveAll(m => m.Id == c["mail"]);
                return n > 0 ? Reply.Ok(null, true) : Reply.Status(404);
            });
            // The owner's request for help is shown to the visitors of the gym.
            Map(app, "POST", "/api/help/{cid}/request/equip/{eid:int}", c =>
            {
                var p = store.ByClient(c["cid"]);
                if (p == null) return Reply.Status(404);
                int eid = int.Parse(c["eid"]);
                p.PublicMailbox.RemoveAll(m => IsBroken(m, eid));
                var mail = Store.NewMail("EquipmentBroken");
                mail.Body["equipment_id"] = eid;
                p.PublicMailbox.Add(mail);
                return Reply.Ok(null, true);
            });
            Map(app, "POST", "/api/help/{cid}/{pid}/provide/equip/{eid:int}", c =>
            {
                var p = store.ByClient(c["cid"]);
                var owner = store.ByProfile(c["pid"]);
                int eid = int.Parse(c["eid"]);
                if (p == null || owner == null || p == owner || owner.PublicMailbox.RemoveAll(m => IsBroken(m, eid)) == 0)
                    return Reply.Status(404);
                var mail = Store.NewMail("EquipmentFixed");
                mail.Body["equipment_id"] = eid;
                mail.Body["profile_id"] = p.Id;
                var net = Store.SocialFriendship(owner, p) ?? p.Networks.Keys.FirstOrDefault();
                if (net != null)
                {
                    mail.Body["helper_name"] = p.Networks[net].Name;
                    mail.Body["helper_social_id"] = p.Networks[net].Id;
                    mail.Body["helper_network"] = net;
                }
                owner.Mailbox.Add(mail);
                return Reply.Ok(null, true);
            });

            // --- leaderboards ---
            Map(app, "GET", "/api/leaderboard/{type}/{cid}", c =>
            {
                var p = store.ByClient(c["cid"]);
                if (p == null) return Reply.Status(404);
                if (p.Networks.Count == 0) return Reply.Status(416); // no social profile
                var friends = new HashSet<Profile>(store.FriendsOf(p));
                // Scores come from the packed save, which the server does not read: all stand at
                // zero and the older profile ranks first.
                var board = store.State.Profiles.Values
                    .Where(q => q.Networks.Count > 0 && !q.ConsentRevoked || q == p)
                    .Where(q => !c.Bool("friendsOnly") || q == p || friends.Contains(q))
                    .OrderBy(q => q.Created).ToList();
                int first = Math.Max(1, c.Int("startIndex"));
                var records = board.Skip(first - 1).Take(LeaderboardPage).Select(q => Record(p, q, board.IndexOf(q) + 1)).ToList();
                return Reply.Ok(new Dictionary<string, object>
                {
                    ["records"] = records,
                    ["myRecord"] = Record(p, p, board.IndexOf(p) + 1),
                    ["hasMoreRecords"] = board.Count > first - 1 + LeaderboardPage,
                });
            });

            // --- Xmas gifts: one a day to each friend ---
            Map(app, "GET", "/api/xmas/cangivegift/{cid}/{pid}", c =>
            {
                var p = store.ByClient(c["cid"]);
                var q = store.ByProfile(c["pid"]);
                if (p == null || q == null) return Reply.Status(404);
                return Reply.Ok(new { status = GivenToday(p, q) ? "AlreadyGivenToday" : "CanGive" });
            });
            Map(app, "GET", "/api/xmas/givegift/{cid}/{pid}", c =>
            {
                var p = store.ByClient(c["cid"]);
                var q = store.ByProfile(c["pid"]);
                if (p == null || q == null || p == q) return Reply.Status(404);
                if (GivenToday(p, q)) return Reply.Status(409);
                p.GiftsGiven[q.Id] = DateTime.UtcNow.Date;
                var mail = Store.NewMail("ChristmasGift");
                mail.Body["sender"] = p.Id;
                var net = Store.SocialFriendship(q, p) ?? p.Networks.Keys.FirstOrDefault();
                mail.Body["sender_has_network"] = net != null;
                if (net != null)
                {
                    mail.Body["sender_name"] = p.Networks[net].Name;
                    mail.Body["sender_id"] = p.Networks[net].Id;
                    mail.Body["sender_network"] = net;
                }
                q.Mailbox.Add(mail);
                return Reply.Ok(null, true);
            });
        }

        static bool IsBroken(Mail m, int eid)
        {
            return (string)m.Body["type"] == "EquipmentBroken" && (int)m.Body["equipment_id"] == eid;
        }

        static bool GivenToday(Profile p, Profile q)
        {
            DateTime day;
            return p.GiftsGiven.TryGetValue(q.Id, out day) && day == DateTime.UtcNow.Date;
        }

        /// <summary>The messages dated from the given time on.</summary>
        static object Messages(List<Mail> box, DateTime from)
        {
            return new { messages = box.Where(m => m.Date >= from).OrderBy(m => m.Date).Select(m => m.Body).ToList() };
        }

        /// <summary>q as a FriendInfo seen by p; keys without a value are left out.</summary>
        static Dictionary<string, object> FriendInfo(Profile p, Profile q)
        {
            var d = new Dictionary<string, object>
            {
                ["profile_id"] = q.Id,
                ["level"] = 0, // held in the packed save
                ["is_friend"] = Store.SocialFriendship(p, q) != null,
                ["is_followee"] = p.Followees.Contains(q.Id),
                ["need_help"] = Store.NeedsHelp(q),
            };
            var net = Store.SocialFriendship(p, q) ?? q.Networks.Keys.FirstOrDefault();
            if (net != null)
            {
                d["title_network"] = net;
                d["id_network"] = q.Networks[net].Id;
                if (q.Networks[net].Name != null) d["name"] = q.Networks[net].Name;
            }
            return d;
        }

        static Dictionary<string, object> NetworkInfo(string net, NetLink l)
        {
            var d = new Dictionary<string, object> { ["title_network"] = net, ["id_network"] = l.Id };
            if (l.Name != null) d["name"] = l.Name;
            if (l.Email != null) d["email"] = l.Email;
            return d;
        }

        static Dictionary<string, object> Record(Profile p, Profile q, int place)
        {
            var d = new Dictionary<string, object>
            {
                ["index"] = place,
                ["isFriend"] = p != q && Store.SocialFriendship(p, q) != null,
                ["isFollowee"] = p.Followees.Contains(q.Id),
                ["name"] = null,
                ["profileId"] = q.Id,
                ["score"] = 0,
                ["level"] = 0,
            };
            var net = q.Networks.Keys.FirstOrDefault();
            if (net != null)
            {
                d["name"] = q.Networks[net].Name;
                d["network"] = net;
                d["networkId"] = q.Networks[net].Id;
            }
            return d;
        }
    }
}
