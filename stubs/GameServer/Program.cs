// Stands in for the game's server, which is not rebuilt here: a plain stand-in that answers every call of
// ServerWrapper. The .php calls take and give JSON shaped as src/ServerModel.cs shapes it (the "sign"
// header is not checked); asset/ serves version.txt and the stage bundles that the build packs from
// AssetBundles/ (see GameServer.csproj). Players' data is kept in memory while the program runs.
// Start: dotnet run --project stubs/GameServer -- --urls http://127.0.0.1:PORT
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;

GameServer.Create(args).Run();

public static class GameServer
{
    // ProfileModel.StatusType: None (a new user: the client starts its own profile), UpdateServer (the
    // client's copy was stored), UpdateClient (the stored copy is newer: the client takes it).
    private const int None = 0, UpdateServer = 1, UpdateClient = 2;

    public static WebApplication Create(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.IncludeFields = true);
        WebApplication app = builder.Build();

        // By user id; every handler works under the one lock.
        Dictionary<string, Profile> profiles = new Dictionary<string, Profile>();
        Dictionary<string, Dictionary<int, Star>> stars = new Dictionary<string, Dictionary<int, Star>>();
        Dictionary<string, Dictionary<int, Achievement>> achievements = new Dictionary<string, Dictionary<int, Achievement>>();
        object gate = new object();

        // A client with no profile of its own sends maxHeart 0; the client takes the stored copy when it
        // has none, or when the stored one is further on (level, then xp). Otherwise the client's is kept.
        app.MapPost("/getuserprofile.php", (Profile sent) =>
        {
            lock (gate)
            {
                Profile stored = profiles.GetValueOrDefault(sent.userid);
                if (stored != null && stored.maxHeart > 0 && (sent.maxHeart == 0 || stored.currentLevelNumber > sent.currentLevelNumber
                    || (stored.currentLevelNumber == sent.currentLevelNumber && stored.xp > sent.xp)))
                {
                    stored.status = UpdateClient;
                    return stored;
                }
                Store(profiles, sent);
                sent.status = sent.maxHeart == 0 ? None : UpdateServer;
                return sent;
            }
        });

        app.MapPost("/updateuserprofile.php", (Profile sent) =>
        {
            lock (gate)
            {
                Store(profiles, sent);
                return new Result { status = true };
            }
        });

        // All the user's stars (the client's level that comes with the request is not needed); maxlevel is the
        // highest level among them, and the client then sends its stars above it.
        app.MapPost("/getuserstars.php", (UserId user) =>
        {
            lock (gate)
            {
                Star[] data = stars.GetValueOrDefault(user.userid, new Dictionary<int, Star>()).Values.OrderBy(s => s.level).ToArray();
                return new StarCollection { status = true, maxlevel = data.Length > 0 ? data[data.Length - 1].level : 0, data = data };
            }
        });

        // A level keeps its best star and xp.
        app.MapPost("/setuserstars.php", (StarCollection sc) =>
        {
            lock (gate)
            {
                foreach (Star s in sc.data ?? new Star[0])
                {
                    Dictionary<int, Star> mine = Mine(stars, s.userid);
                    Star old = mine.GetValueOrDefault(s.level);
                    mine[s.level] = old == null ? s : new Star { userid = s.userid, level = s.level, star = Math.Max(old.star, s.star), xp = Math.Max(old.xp, s.xp) };
                }
                return new Result { status = true };
            }
        });

        // Merges the client's achievements (score and grade only rise) and gives back all of the user's.
        app.MapPost("/synchroachievement.php", (AchievementCollection ac) =>
        {
            lock (gate)
            {
                Dictionary<int, Achievement> mine = Mine(achievements, ac.userid);
                foreach (Achievement a in ac.data ?? new Achievement[0])
                {
                    Achievement old = mine.GetValueOrDefault(a.id) ?? new Achievement { userid = ac.userid, id = a.id };
                    mine[a.id] = new Achievement { userid = ac.userid, id = a.id, score = Math.Max(old.score, a.score), grade = Math.Max(old.grade, a.grade) };
                }
                return new AchievementCollection { userid = ac.userid, status = true, data = mine.Values.OrderBy(a => a.id).ToArray() };
            }
        });

        // The stored profiles of the asked users that the server knows.
        app.MapPost("/getusersscore.php", (UserIds ids) =>
        {
            lock (gate)
            {
                return new { data = (ids.data ?? new string[0]).Where(profiles.ContainsKey).Select(id => profiles[id]).ToArray() };
            }
        });

        app.MapPost("/timestamp.php", () => new { status = true, time = DateTimeOffset.UtcNow.ToUnixTimeSeconds() });

        // TipsUIManagerLeaderboard.LeaderboardType: 4 level, 5 stars, 6 xp, 7 achievements; the page runs
        // from limitstart up to (not including) limitend of the ranking.
        app.MapPost("/getleaderboard.php", (LeaderboardRequest lm) =>
        {
            Func<Profile, int> score = (lm.type % 4) switch
            {
                0 => p => p.currentLevelNumber,
                1 => p => p.stars,
                2 => p => p.xp,
                _ => p => p.achievements,
            };
            lock (gate)
            {
                return new
                {
                    status = true,
                    data = profiles.Values.OrderByDescending(score).ThenBy(p => p.userid, StringComparer.Ordinal)
                        .Skip(lm.limitstart).Take(lm.limitend - lm.limitstart)
                        .Select(p => new { p.userid, p.name, p.picurl, score = score(p).ToString() }).ToArray(),
                };
            }
        });

        app.UseStaticFiles(new StaticFileOptions
        {
            FileProvider = new PhysicalFileProvider(Path.Combine(AppContext.BaseDirectory, "asset")),
            RequestPath = "/asset",
            ServeUnknownFileTypes = true,
        });
        return app;
    }

    // The client leaves name and picture out of a profile update, so the stored ones are kept then.
    private static void Store(Dictionary<string, Profile> profiles, Profile sent)
    {
        Profile stored = profiles.GetValueOrDefault(sent.userid);
        if (stored != null && string.IsNullOrEmpty(sent.name)) sent.name = stored.name;
        if (stored != null && string.IsNullOrEmpty(sent.picurl)) sent.picurl = stored.picurl;
        profiles[sent.userid] = sent;
    }

    private static Dictionary<int, T> Mine<T>(Dictionary<string, Dictionary<int, T>> byUser, string userid)
    {
        if (!byUser.ContainsKey(userid)) byUser[userid] = new Dictionary<int, T>();
        return byUser[userid];
    }

    public class Profile
    {
        public int status;
        public string userid;
        public int maxHeart, currentHeart, goldCount, diamondCount, currentLevelNumber, xp, stars, achievements;
        public string name, picurl;
        public int fish;
    }

    public class UserId
    {
        public string userid;
        public int level;
    }

    public class UserIds
    {
        public string[] data;
    }

    public class Star
    {
        public string userid;
        public int level, star, xp;
    }

    public class StarCollection
    {
        public bool status;
        public int maxlevel;
        public Star[] data;
    }

    public class Achievement
    {
        public string userid;
        public int id, score, grade;
    }

    public class AchievementCollection
    {
        public string userid;
        public bool status;
        public Achievement[] data;
    }

    public class LeaderboardRequest
    {
        public string userid;
        public int type, limitstart, limitend;
    }

    public class Result
    {
        public bool status;
    }
}
