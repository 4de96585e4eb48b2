// The start: builds the game's scene in code, as Unity's scene would hold it, and plays it from
// typed commands, one a line. Nothing is drawn; each command prints what the screen shows.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Set by each Build and read by Command and Show. Because it is static, a second Build replaces
/// it, and the tests reach the game through it.
/// </summary>
public static class Host
{
    public static GameManager Manager;

    /// <summary>
    /// Every object gets a RectTransform. A parentless object is switched off at once, so scripts
    /// added to it or to its children get no Awake or OnEnable until it is switched on.
    /// </summary>
    static GameObject Make(string name, GameObject parent, params Type[] types)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent == null) go.SetActive(false);
        else go.transform.SetParent(parent.transform);
        foreach (Type t in types) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Adds one 300 by 400 column of eight Text rows to the score table. The call order in Build
    /// makes Score child 0 and RankName child 1, which Show and the tests rely on.
    /// </summary>
    static void Column(GameObject table, string name)
    {
        var column = Make(name, table, typeof(GridLayoutGroup), typeof(GridLayoutGroupSize));
        ((RectTransform)column.transform).sizeDelta = new Vector2(300, 400);
        for (int i = 0; i < 8; i++) Make("Row" + i, column, typeof(Text));
    }

    /// <summary>
    /// The collider lets Physics2D.GetRayIntersection pick the object by layer. The Image has to be
    /// the first child because Snake colours GetChild(0).
    /// </summary>
    static GameObject Prefab(string name, GameObject holder, int layer)
    {
        var go = Make(name, holder, typeof(CircleCollider2D));
        go.layer = layer;
        go.GetComponent<CircleCollider2D>().radius = 10;
        Make("Image", go, typeof(Image));
        return go;
    }

    // Builds a fresh scene and runs its first frame.
    public static GameManager Build()
    {
        // Clears the previous scene, so Build can run again, as the tests do.
        Engine.NewScene();
        var cam = Make("Main Camera", null, typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.localPosition = new Vector3(0, 0, -15);

        var canvas = Make("GameCanvas", null, typeof(Canvas));
        // Objects under the canvas keep map units, but their world positions shrink a hundredfold.
        // A collider of radius 10 on such an object is 0.1 world units in the ray test.
        canvas.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        var foodCont = Make("FoodCont", canvas);
        var gameCont = Make("GameCont", canvas);
        // The array order is the screen number: Command and Show index it with
        // GameManager.selected_scene_index.
        var screens = new[] { Make("Scene_00", canvas), Make("Scene_01", canvas), Make("Scene_02", canvas) };
        var input = Make("InputField", screens[0], typeof(InputField));
        Make("Button_00_StartGame", screens[0]);
        Make("Button_00_Leaderboard", screens[0]);
        var table = Make("Scene_01_ScoreCont", screens[1], typeof(Scene_01_ScoreCont));
        Column(table, "Score");
        Column(table, "RankName");
        var scoreText = Make("GameOverScoreText", screens[2], typeof(Text));
        Make("Button_00_TryAgain", screens[2]);
        Make("Button_00_Leaderboard", screens[2]);

        // The holder is never switched on, so the prefabs run no scripts and no Find call sees
        // them. Instantiate's clones still come out active, because each prefab's own activeSelf
        // is true.
        var holder = Make("Prefabs", null);
        var food = Prefab("Food", holder, 8);
        food.tag = "Food";
        var trail = Prefab("SnakeTrail", holder, 9);
        var snake = Make("Snake", holder, typeof(Snake));
        snake.tag = "Snake";

        // Its root stays off while the fields below are set, so the scripts' Awake and OnEnable
        // find every field filled.
        var gm = Make("GameManager", null, typeof(GameManager), typeof(GoogleAnalyticsV3), typeof(FBAudience));
        Manager = gm.GetComponent<GameManager>();
        Manager.fbaudience = gm.GetComponent<FBAudience>();
        Manager.GAv3 = gm.GetComponent<GoogleAnalyticsV3>();
        Manager._SnakeTrailPrefab = trail;
        Manager.FoodPrefab = food;
        Manager.FoodCont = foodCont;
        Manager.SnakePrefab = snake.GetComponent<Snake>();
        Manager.GameCont = gameCont.transform;
        Manager.GameCanvas = canvas.GetComponent<Canvas>();
        Manager.colorArray = new[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 0), new Color(1, 0, 1) };
        Manager.Scene00InputField = input.GetComponent<InputField>();
        Manager.GameOverScoreText = scoreText.GetComponent<Text>();
        Manager.scene_array = screens;

        // The GameManager object is switched on last, so the camera and canvas are already active,
        // and can be found by tag or type, when its scripts wake.
        cam.SetActive(true);
        canvas.SetActive(true);
        gm.SetActive(true);
        // One frame sends Start and then the first Update to every active script.
        Engine.Frame(1 / 60f);
        return Manager;
    }

    // Carries out one typed command and returns what the screen then shows.
    public static string Command(string line)
    {
        // Runs of spaces are dropped, and w[0] is the command word.
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        GameObject screen = Manager.scene_array[GameManager.selected_scene_index];
        switch (w.FirstOrDefault())
        {
            // Keeps everything after the five characters "name ", inner spaces included: "name Ann
            // Lee" sets "Ann Lee", and a bare "name" clears the field.
            case "name": Manager.Scene00InputField.text = line.Trim().Length > 4 ? line.Trim().Substring(5) : ""; break;
            case "click":
                // Only direct children of the current screen whose names start with Button count.
                // The two Button_00_Leaderboard objects on screens 0 and 2 are told apart by the
                // screen. With no second word, nothing matches.
                var button = Enumerable.Range(0, screen.transform.childCount).Select(i => screen.transform.GetChild(i).gameObject).FirstOrDefault(g => w.Length > 1 && g.name == w[1] && g.name.StartsWith("Button"));
                if (button == null) return "no such button on this screen";
                Manager.ButtonClick(button);
                break;
            case "touch":
                // "touch X Y N" holds a finger at X,Y for N frames: the first call reports a move,
                // and later calls at the same point report it held still. Missing or non-numeric
                // arguments throw and are caught in Main.
                for (int i = 0; i < int.Parse(w[3]); i++)
                {
                    FingerGestures.Touch(new Vector2(float.Parse(w[1]), float.Parse(w[2])));
                    Engine.Frame(1 / 60f);
                }
                break;
            case "wait":
                for (int i = 0; i < int.Parse(w[1]); i++) Engine.Frame(1 / 60f);
                break;
            // Pause and resume send OnApplicationPause at once, without running a frame.
            case "pause": Engine.Pause(true); break;
            case "resume": Engine.Pause(false); break;
            // Unknown words return before Show, so no screen is printed.
            default: return "unknown command: " + line;
        }
        return Show();
    }

    static string Show()
    {
        // Screen 0 shows the typed name and screen 2 the score. Screen 1 shows the eight table
        // rows as name then score, followed by the player's energy and the head and camera
        // positions.
        int n = GameManager.selected_scene_index;
        string s = "screen " + n;
        if (n == 0) s += ": name \"" + Manager.Scene00InputField.text + "\"";
        if (n == 2) s += ": score " + Manager.GameOverScoreText.text;
        if (n != 1) return s;
        // Screen 1 is on here, so its table is active and found; FindObjectsOfType skips inactive
        // objects.
        Transform table = GameObject.FindObjectsOfType<Scene_01_ScoreCont>()[0].transform;
        for (int i = 0; i < 8; i++)
            s += "\n" + table.GetChild(1).GetChild(i).GetComponent<Text>().text + " " + table.GetChild(0).GetChild(i).GetComponent<Text>().text;
        Snake player = Manager.Snake00;
        return s + "\nenergy " + player.energy + ", head " + player.Head.transform.position + ", camera " + Camera.main.transform.position;
    }

    public static void Main()
    {
        Build();
        Console.WriteLine(Show());
        string line;
        // Reads until end of input, skipping blank lines.
        while ((line = Console.ReadLine()) != null)
        {
            // Only parsing and missing-argument errors are reported, and play goes on; any other
            // exception ends the program.
            try
            {
                if (line.Trim().Length > 0) Console.WriteLine(Command(line));
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("bad arguments: " + line);
            }
        }
    }
}
