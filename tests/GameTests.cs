/*
 * Plays the game through Host as a player would: each test builds a fresh scene, types commands
 * and checks the scene's objects or the printed lines. StartRound enters a name and starts a
 * round; KeepBots thins out the bots; Output captures what a call writes to the console. The tests
 * share static state: Host.Manager, GameManager's statics, the Engine's scene and the PlayerPrefs
 * file on disk. That is why the assembly attribute turns off parallel runs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// No frame runs here, so the round's new snakes have not moved yet when a test takes over.
    /// </summary>
    static GameManager StartRound()
    {
        Host.Build();
        Host.Command("name Tester");
        Host.Command("click Button_00_StartGame");
        return Host.Manager;
    }

    /// <summary>
    /// Both finders skip inactive objects, so the prefabs under the switched-off holder are never
    /// counted.
    /// </summary>
    static Snake[] Snakes() => GameObject.FindObjectsOfType<Snake>();
    static GameObject[] Food() => GameObject.FindGameObjectsWithTag("Food");
    /// <summary>
    /// Column 0 holds scores and column 1 holds rank and name.
    /// </summary>
    static Text Row(Transform table, int column, int row) => table.GetChild(column).GetChild(row).GetComponent<Text>();

    // Leaves the player and the first `keep` bots from the next frame on.
    static void KeepBots(int keep)
    {
        // Destroy only queues the bots, so they leave at the start of the next Engine.Frame.
        foreach (Snake bot in Snakes().Where(s => s.isBot).Skip(keep)) UnityEngine.Object.Destroy(bot.gameObject);
    }

    static string Output(Func<string> run)
    {
        var w = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(w);
        // The finally restores the real console even if run throws. The returned screen text is
        // captured too.
        try { w.WriteLine(run()); } finally { Console.SetOut(console); }
        return w.ToString();
    }

    [Fact]
    public void Launch_ShowsNameScreenWithSavedNickname()
    {
        // With no saved file, the nickname starts empty.
        File.Delete(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));
        Assert.Contains("analytics: session started", Output(() => { Host.Build(); return ""; }));
        Assert.Equal("screen 0: name \"\"", Host.Command("wait 1"));
        Assert.Equal("unknown command: fly", Host.Command("fly"));
        Assert.Equal("no such button on this screen", Host.Command("click Button_00_TryAgain"));

        // The nickname saved now must appear in the field after a fresh Build.
        PlayerPrefs.SetString("nickname", "Saved");
        GameManager gm = Host.Build();
        Assert.Equal(new[] { true, false, false }, gm.scene_array.Select(s => s.activeSelf));
        Assert.Equal("Saved", gm.Scene00InputField.text);
    }

    [Fact]
    public void StartGame_SpawnsRound_AndTryAgainClearsTheOld()
    {
        GameManager gm = StartRound();
        string[] names = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "NickName.txt")).Split(',');
        Assert.Equal(1, GameManager.selected_scene_index);
        Assert.Equal("Tester", PlayerPrefs.GetString("nickname"));
        Assert.Equal("Tester", gm.Snake00.nickname);
        Assert.Equal(8, Snakes().Length);
        Assert.All(Snakes().Where(s => s.isBot), s => Assert.Contains(s.nickname, names));
        Assert.Equal(300, Food().Length);

        GameObject oldFood = Food()[0];
        Snake oldPlayer = gm.Snake00;
        // Ends the round directly. The "wait 1" after Try Again flushes the destroyed old snakes
        // and food.
        gm.GameOver(10);
        Host.Command("click Button_00_TryAgain");
        Host.Command("wait 1");
        Assert.Equal(1, GameManager.selected_scene_index);
        Assert.DoesNotContain(oldPlayer, Snakes());
        Assert.DoesNotContain(oldFood, Food());
        Assert.Equal(8, Snakes().Length);
        Assert.Equal(300, Food().Length);
    }

    [Fact]
    public void HeldFinger_TurnsThePlayerOnlyWhilePlaying_AndTheBodyTrails()
    {
        GameManager gm = StartRound();
        KeepBots(0);
        Transform head = gm.Snake00.Head.transform;
        // The head faces +y. The point (1080, 960) lies right of the screen centre (540, 960), so
        // holding it 60 frames should turn the head toward +x.
        head.rotation = Quaternion.LookRotation(new Vector3(0, 1, 0), new Vector3(0f, 0f, -1f));
        Vector3 from = head.position;
        Host.Command("touch 1080 960 60");
        Assert.True(head.forward.x > 0.9f);
        Assert.True(head.position.x > from.x + 1);
        Transform body = gm.Snake00.transform;
        // Child 0 is the head; each body segment trails the one before by the 20-unit spacing.
        Assert.InRange(Vector3.Distance(body.GetChild(1).localPosition, head.localPosition), 19.9f, 20.1f);
        Assert.InRange(Vector3.Distance(body.GetChild(2).localPosition, body.GetChild(1).localPosition), 19.9f, 20.1f);

        // Leaving the play screen must stop touches from steering.
        gm.chooseScene(0);
        Vector3 forward = head.forward;
        Host.Command("touch 0 960 30");
        Assert.Equal(forward, head.forward);
    }

    [Fact]
    public void Camera_FollowsTheHeadAndPullsBackWithEnergy()
    {
        GameManager gm = StartRound();
        KeepBots(0);
        gm.Snake00.energy = 500;
        Host.Command("wait 60");
        Vector3 cam = Camera.main.transform.position, head = gm.Snake00.Head.transform.position;
        Assert.InRange(cam.z, -23.6f, -23.49f);
        // The camera's x,y must sit nearer the head than the origin is, so it has followed.
        Assert.True(Vector3.Distance(new Vector3(cam.x, cam.y), head) < head.magnitude - 1);

        gm.Snake00.energy = 5000;
        Host.Command("wait 1");
        Assert.Equal(-33f, Camera.main.transform.position.z);
    }

    [Fact]
    public void Table_RanksSnakesByEnergy_AndBlanksEmptyRows()
    {
        GameManager gm = StartRound();
        Transform table = GameObject.FindObjectsOfType<Scene_01_ScoreCont>()[0].transform;
        // A 300 by 400 column split into eight rows gives 300 by 50 cells.
        Assert.Equal(new Vector2(300, 50), table.GetChild(0).GetComponent<GridLayoutGroup>().cellSize);

        Snakes()[1].energy = 2000;
        // Switching away and back makes the table redraw.
        gm.chooseScene(0);
        gm.chooseScene(1);
        Snake[] sorted = Snakes().OrderByDescending(s => s.energy).ToArray();
        Assert.Equal(2000, sorted[0].energy);
        for (int i = 0; i < 8; i++)
        {
            Assert.Equal("     " + (i + 1) + ". " + sorted[i].nickname, Row(table, 1, i).text);
            // The score is energy times 7 plus 10, so energy 2000 shows "14010     ", and the row
            // colour is the snake's with alpha lowered by 0.4.
            Assert.Equal(sorted[i].energy * 7 + 10 + "     ", Row(table, 0, i).text);
            Assert.Equal(sorted[i].SelectColor - new Color(0, 0, 0, 0.4f), Row(table, 0, i).color);
        }

        KeepBots(0);
        Host.Command("wait 125");
        Assert.Equal("     1. Tester", Row(table, 1, 0).text);
        Assert.Equal("", Row(table, 1, 1).text);
        Assert.Equal("", Row(table, 0, 7).text);
    }

    [Fact]
    public void PickObject_FindsFoodUnderThePoint_AndTagDeleteRemovesIt()
    {
        GameManager gm = Host.Build();
        Vector2 center = new Vector2(540, 960);
        Assert.Null(GameManager.PickObject(center));
        Assert.Equal(new Vector3(0, 0, 0), GameManager.GetWorldPos(center));

        // Centre point: the ray from the camera at z -15 hits the origin. At x 600 it reaches z 0
        // about 0.54 units aside, beyond the food's 0.1 radius, so it misses.
        GameManager.FoodAdd(new Vector3(0, 0, 0));
        Assert.Same(Food().Single(), GameManager.PickObject(center));
        Assert.Null(GameManager.PickObject(new Vector2(600, 960)));

        // The deletion is queued; the frame after it flushes it.
        gm.tagDelete("Food");
        Host.Command("wait 1");
        Assert.Empty(Food());
    }

    // Off the map, where no food lies.
    static Vector3 away = new Vector3(5000, 5000, 0);

    [Fact]
    public void Eating_GrowsTheSnake_AndRefillsTheMap()
    {
        GameManager gm = StartRound();
        KeepBots(0);
        Snake player = gm.Snake00;
        // Eating one food raises energy 9 to 10, so Grow wants 5 + 10/10 = 6 segments, 7 children
        // with the head.
        player.energy = 9;
        player.Head.transform.localPosition = away;
        Transform food = gm.FoodCont.transform.GetChild(0);
        food.localPosition = away;
        Host.Command("wait 1");
        Assert.Equal(10, player.energy);
        Assert.Equal(1 + 6, player.transform.childCount);
        Assert.DoesNotContain(food.gameObject, Food());
        Assert.Equal(300, Food().Length);
        Assert.Equal(300, GameManager.FoodCount);
    }

    [Fact]
    public void Bot_TurnsTowardTheNearestFood()
    {
        StartRound();
        KeepBots(1);
        Transform head = Snakes().First(s => s.isBot).Head.transform;
        head.localPosition = away;
        // The bot faces +x with food 1000 units above it. Each frame's Slerp moves 1/12 of the
        // way, so 60 frames turn it almost fully.
        head.rotation = Quaternion.LookRotation(new Vector3(1, 0, 0), new Vector3(0f, 0f, -1f));
        GameManager.FoodAdd(away + new Vector3(0, 1000, 0));
        Host.Command("wait 60");
        Assert.True(head.forward.y > 0.9f);
    }

    [Fact]
    public void PlayerHittingABot_EndsTheRoundWithTheScore()
    {
        GameManager gm = StartRound();
        KeepBots(1);
        Transform bot = Snakes().First(s => s.isBot).transform;
        // Energy 20 gives a score of 20 × 7 + 10 = 150. The player's head is put on the bot's last
        // segment, so the player dies.
        gm.Snake00.energy = 20;
        bot.GetChild(bot.childCount - 1).localPosition = away;
        gm.Snake00.Head.transform.localPosition = away;
        string shown = Output(() => Host.Command("wait 1"));
        Assert.Contains("screen 2: score 150", shown);
        Assert.Contains("ad: interstitial shown", shown);
        Assert.Matches("leaderboard: .*150", Output(() => Host.Command("click Button_00_Leaderboard")));
    }

    [Fact]
    public void BotDeath_LeavesItsSegmentsAsFood_AndANewBot()
    {
        StartRound();
        KeepBots(2);
        Snake[] bots = Snakes().Where(s => s.isBot).ToArray();
        Vector3 spawn = bots[0].transform.GetChild(1).localPosition;
        // bots[0] hits bots[1]'s tail. No segment has moved yet, since the head advances only 5
        // units a frame and the spacing is 20, so every segment turns to food at spawn. A new bot
        // keeps three snakes.
        bots[1].transform.GetChild(bots[1].transform.childCount - 1).localPosition = bots[0].Head.transform.localPosition;
        Host.Command("wait 1");
        Assert.DoesNotContain(bots[0], Snakes());
        Assert.Equal(3, Snakes().Length);
        Assert.Equal(bots[0].transform.childCount - 1, Food().Count(f => f.transform.localPosition.Equals(spawn)));
    }

    [Fact]
    public void PauseAndResume_StopTheAnalyticsSession()
    {
        Host.Build();
        // The test expects both pause and resume to report a stopped session.
        Assert.Contains("analytics: session stopped", Output(() => Host.Command("pause")));
        Assert.Contains("analytics: session stopped", Output(() => Host.Command("resume")));
    }
}
