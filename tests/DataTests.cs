// The player data jobs on the shipped databases, through DataCenter and the game's data classes,
// and a game script run by the frame loop.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class DataTests : GameTest
{
    /// <summary>
    /// A DataCenter signed in as user "1", read from the shipped databases.
    /// </summary>
    private static DataCenter Guest()
    {
        DataCenter dc = Spawn<DataCenter>();
        dc.InitUserData("1");
        return dc;
    }

    [Fact]
    public void GuestProfileIsReadFromTheShippedDatabase()
    {
        DataCenter dc = Guest();
        Assert.True(File.Exists(Path.Combine(DataDir, "profile.db")));
        Assert.True(File.Exists(Path.Combine(DataDir, "buildin.db")));
        Assert.Equal("1", dc.CurrentProfile.userid);
        Assert.True(dc.CurrentProfile.maxHeart > 0);
    }

    [Fact]
    public void CoinsAndDiamondsAreSavedAndReadBack()
    {
        Guest().CurrentProfile.SaveCoinCount(1234);
        // A negative diamond count is read back as 0.
        DataCenter.Instance.CurrentProfile.SaveDiamondCount(-5);
        Profile again = Profile.CreateUserProfile("1");
        Assert.Equal(1234, again.goldCount);
        Assert.Equal(0, again.diamondCount);
    }

    [Fact]
    public void LevelStarsAreStoredAndImproved()
    {
        Guest();
        // Inserted for user "1" and read back under key 3; the raised star count must hold in a
        // later read made with a different second argument.
        new Stars(3, 1, 10, "1").InsertToDatabase();
        Stars stored = Stars.ReadStarsDictionary("1", 3)[3];
        stored.star = 3;
        stored.UpdateToDatabase();
        Dictionary<int, Stars> read = Stars.ReadStarsDictionary("1", 1);
        Assert.Equal(3, read[3].star);
        Assert.Equal(10, read[3].xp);
    }

    [Fact]
    public void StarsMadeWithoutAUserAreImprovedForTheCurrentOne()
    {
        Guest();
        // The Stars object is made without a user, yet its update must be found under user "1".
        Stars stars = new Stars(2, 1, 10);
        stars.InsertToDatabase();
        stars.xp = 40;
        stars.UpdateToDatabase();
        Assert.Equal(40, Stars.ReadStarsDictionary("1", 2)[2].xp);
    }

    [Fact]
    public void PowerUpCountIsSaved()
    {
        Guest();
        List<UserDaoju> items = DaojuManager.ReadUserDaojuCount(DaojuManager.ReadDaojuInfoList().Count);
        // Saved twice: the second count, 6, is the one read back.
        items[2].count = 4;
        items[2].SaveToDatabase();
        items[2].count = 6;
        items[2].SaveToDatabase();
        Assert.Equal(6, DaojuManager.ReadUserDaojuCount(items.Count)[2].count);
    }
}
