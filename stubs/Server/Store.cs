// Stand-in for the game's server: what it keeps. Clients (the id each device makes for itself)
// point at profiles; a profile holds the uploaded save, its social links and friends, followees,
// likes, two mailboxes (private, and public for visitors of the gym) and the Xmas gifts sent.
// All is held in memory and, when a folder is given, written there after every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace MyGymServer
{
    public class NetLink
    {
        public string Id;
        public string Name;
        public string Email;
    }

    public class Mail
    {
        public string Id;
        public DateTime Date;
        /// <summary>The message as the client reads it: id, date, type and the type's own fields.</summary>
        public JsonObject Body;
    }

    public class Profile
    {
        public string Id;
        public DateTime Created;
        public string Save;
        public DateTime ClientTime = DateTime.MinValue;
        public DateTime ProfileSaved = DateTime.MinValue;
        public DateTime LinkSaved = DateTime.MinValue;
        public string ActiveCid;
        public string LastCid;
        public bool ConsentRevoked;
        public Dictionary<string, NetLink> Networks = new Dictionary<string, NetLink>();
        public Dictionary<string, List<string>> SocialFriends = new Dictionary<string, List<string>>();
        public HashSet<string> Followees = new HashSet<string>();
        public HashSet<string> Likers = new HashSet<string>();
        public List<Mail> Mailbox = new List<Mail>();
        public List<Mail> PublicMailbox = new List<Mail>();
        /// <summary>Friend's profile id to the UTC day of the last gift sent to them.</summary>
        public Dictionary<string, DateTime> GiftsGiven = new Dictionary<string, DateTime>();
    }

    /// <summary>A social id found linked to another profile when a client sent its friends (old API).</summary>
    public class PendingLink
    {
        public string Network;
        public NetLink Link;
        public List<string> Friends;
    }

    public class State
    {
        public Dictionary<string, string> Clients = new Dictionary<string, string>();
        public Dictionary<string, Profile> Profiles = new Dictionary<string, Profile>();
        public Dictionary<string, PendingLink> Pending = new Dictionary<string, PendingLink>();
    }

    public class Store
    {
        static readonly JsonSerializerOptions FileJson = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        readonly string file;
        public State State { get; private set; } = new State();
        public readonly object Lock = new object();

        public Store(string folder)
        {
            if (string.IsNullOrEmpty(folder)) return;
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "server-state.json");
            if (File.Exists(file))
                State = JsonSerializer.Deserialize<State>(File.ReadAllText(file), FileJson) ?? new State();
        }

        /// <summary>Writes the state to the folder, if one was given (call under the lock).</summary>
        public void Persist()
        {
            if (file == null) return;
            var tmp = file + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(State, FileJson));
            File.Move(tmp, file, true);
        }

        public static string NewId() { return Guid.NewGuid().ToString("N").Substring(0, 24); }

        public Profile ByClient(string cid)
        {
            string pid;
            return cid != null && State.Clients.TryGetValue(cid, out pid) ? ByProfile(pid) : null;
        }

        public Profile ByProfile(string pid)
        {
            Profile p;
            return pid != null && State.Profiles.TryGetValue(pid, out p) ? p : null;
        }

        public Profile NewProfile(string cid)
        {
            var p = new Profile { Id = NewId(), Created = DateTime.UtcNow, ActiveCid = cid };
            State.Profiles[p.Id] = p;
            State.Clients[cid] = p.Id;
            return p;
        }

        /// <summary>The profile whose link on the network has this id.</summary>
        public Profile LinkedTo(string network, string id)
        {
            return State.Profiles.Values.FirstOrDefault(p => p.Networks.TryGetValue(network, out var l) && l.Id == id);
        }

        public void Link(Profile p, string network, NetLink link)
        {
            var other = LinkedTo(network, link.Id);
            if (other != null && other != p) other.Networks.Remove(network);
            p.Networks[network] = link;
            p.LinkSaved = DateTime.UtcNow;
        }

        /// <summary>The client now plays the profile (it becomes the profile's active client).</summary>
        public void MoveClient(string cid, Profile to)
        {
            State.Clients[cid] = to.Id;
            to.ActiveCid = cid;
        }

        public void Delete(Profile p)
        {
            State.Profiles.Remove(p.Id);
            foreach (var cid in State.Clients.Where(c => c.Value == p.Id).Select(c => c.Key).ToList())
            {
                State.Clients.Remove(cid);
                State.Pending.Remove(cid);
            }
            foreach (var q in State.Profiles.Values)
            {
                q.Followees.Remove(p.Id);
                q.Likers.Remove(p.Id);
                q.GiftsGiven.Remove(p.Id);
            }
        }

        /// <summary>The network on which p and q are friends there (either one listed the other), or null.</summary>
        public static string SocialFriendship(Profile p, Profile q)
        {
            foreach (var n in p.Networks)
            {
                NetLink theirs;
                if (!q.Networks.TryGetValue(n.Key, out theirs)) continue;
                List<string> ids;
                if (p.SocialFriends.TryGetValue(n.Key, out ids) && ids.Contains(theirs.Id)) return n.Key;
                if (q.SocialFriends.TryGetValue(n.Key, out ids) && ids.Contains(n.Value.Id)) return n.Key;
            }
            return null;
        }

        /// <summary>Social friends and followees of p.</summary>
        public IEnumerable<Profile> FriendsOf(Profile p)
        {
            return State.Profiles.Values.Where(q => q != p && (p.Followees.Contains(q.Id) || SocialFriendship(p, q) != null));
        }

        public static bool NeedsHelp(Profile p)
        {
            return p.PublicMailbox.Any(m => (string)m.Body["type"] == "EquipmentBroken");
        }

        public static Mail NewMail(string type)
        {
            var m = new Mail { Id = NewId(), Date = DateTime.UtcNow };
            m.Body = new JsonObject { ["id"] = m.Id, ["date"] = m.Date, ["type"] = type };
            return m;
        }
    }
}
