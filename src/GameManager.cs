/*
 * Runs a snake game from one manager object. Awake copies inspector references into static fields,
 * so the static FoodAdd helpers only work after it has run. Start loads the bot names, shows scene
 * 0 and restores the saved nickname. StartGame clears the old round, spawns the player snake, 300
 * food items and seven bots, then switches to scene 1. In scene 1, LateUpdate eases the camera
 * after the player's head and finger-move or finger-stationary events turn the head toward the
 * touch point. GameOver shows scene 2, posts the score and calls the interstitial method.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System;
using PathologicalGames; // SpawnPool


public class GameManager : MonoBehaviour
{
    public FBAudience fbaudience;
    public GoogleAnalyticsV3 GAv3;

    /// <summary>
    /// Inspector slot for the trail prefab; Awake publishes it as the static SnakeTrailPrefab.
    /// </summary>
    public GameObject _SnakeTrailPrefab;
    public static GameObject SnakeTrailPrefab;
    /// <summary>
    /// Number of randomly placed food items that each StartGame spawns in one call.
    /// </summary>
    public static int MaxFoodCount = 300;
    public GameObject FoodPrefab;
    public static GameObject FoodPrefab_s;
    public GameObject FoodCont;
    public static GameObject FoodCont_s;
    public Snake SnakePrefab;
    public Snake Snake00;
    public Transform GameCont;
    public Canvas GameCanvas;
    /// <summary>
    /// Inspector palette, exposed as ColorArray; FoodAdd indexes it for every food color, so an
    /// empty array makes food spawning throw.
    /// </summary>
    public Color[] colorArray;
    public InputField Scene00InputField;
    public Text GameOverScoreText;
    public static Color[] ColorArray;
    /// <summary>
    /// Canvas x scale, read once in Awake; a later change of the canvas scale is not picked up.
    /// </summary>
    public static float CanvasScale;

    /// <summary>
    /// FoodAdd raises this by the number of items it spawns, and StartGame sets it to zero right
    /// before the refill.
    /// </summary>
    public static int FoodCount = 0;

    public static GameManager Instance;

    private void Awake()
    {
        Instance = this;

        ColorArray = colorArray;
        // -1 is Unity's SleepTimeout.NeverSleep, so the device screen stays on.
        Screen.sleepTimeout = -1;

        CanvasScale = GameCanvas.transform.localScale.x;
        FoodPrefab_s = FoodPrefab;
        FoodCont_s = FoodCont;
        SnakeTrailPrefab = _SnakeTrailPrefab;
    }

    /// <summary>
    /// Bot names split from the "NickName" text resource in Start; AddBot and AddBots index it, so
    /// Start must have run before either is called.
    /// </summary>
    List<string> NicknameList;
    void Start()
    {
        // Split keeps empty entries and spaces, so a trailing comma in the resource produces an
        // empty nickname.
        NicknameList = Resources.Load<TextAsset>("NickName").text.Split(',').ToList();

        Application.targetFrameRate = 120;

        // Scenes as used here: 0 at launch, 1 during play, 2 after game over.
        chooseScene(0);

        // The field is only overwritten when an earlier StartGame saved a non-empty name.
        if (PlayerPrefs.GetString("nickname", string.Empty) != string.Empty) Scene00InputField.text = PlayerPrefs.GetString("nickname");

        GAv3.StartSession();
    }

    /// <summary>
    /// LateUpdate runs after every Update of the frame, so the head position read here already
    /// includes this frame's Update-time movement.
    /// </summary>
    void LateUpdate()
    {
        if (selected_scene_index == 1)
        {
            // The lerp factor deltaTime*1.3 closes about 2% of the gap per frame at 60 fps. Z
            // backs away as energy grows: energy 500 gives -15-8.5 = -23.5, and from about 1059
            // energy the clamp holds z at -33.
            Camera.main.transform.position = new Vector3(Mathf.Lerp(Camera.main.transform.position.x, Snake00.Head.transform.position.x, Time.deltaTime * 1.3f),
                Mathf.Lerp(Camera.main.transform.position.y, Snake00.Head.transform.position.y, Time.deltaTime * 1.3f),
                -15 - Mathf.Clamp(Snake00.energy * 0.017f, 0, 18)
            );
        }


    }

    void StartGame()
    {
        // The previous round is cleared by tag, so StartGame doubles as restart. Destroy is
        // deferred to the end of the frame, so the old objects briefly coexist with the new ones.
        GameObject.FindGameObjectsWithTag("Food").ToList().ForEach(food => { Destroy(food); });

        GameObject.FindGameObjectsWithTag("Snake").ToList().ForEach(snake => { Destroy(snake); });

        // Saving first lets Start restore the name on the next launch, and the player snake reads
        // it back below.
        PlayerPrefs.SetString("nickname", Scene00InputField.text);
        Snake00 = Instantiate(SnakePrefab);
        Snake00.transform.SetParent(GameCont.transform);
        Snake00.transform.localScale = new Vector3(1, 1, 1);
        // The player snake gets 0 as CreatBody's first argument and sits at the origin, while
        // AddBots passes a random 100–999.
        Snake00.CreatBody(0, new Vector2(0, 0));
        Snake00.nickname = PlayerPrefs.GetString("nickname");

        // Resetting before the refill leaves FoodCount at exactly MaxFoodCount after it.
        FoodCount = 0;
        FoodAdd(MaxFoodCount);

        // All old snakes were destroyed above, so every round starts with exactly seven bots.
        AddBots(7);

        // Scene 1 switches on camera follow and touch steering.
        chooseScene(1);
    }

    // 다수 스네이크 찍어내기
    public void AddBots(int count)
    {
        // A count of 0 or less spawns nothing.
        for (int i = 0; i < count; i++)
        {
            Snake SnakeNext = Instantiate(SnakePrefab);
            SnakeNext.transform.SetParent(GameCont.transform);
            SnakeNext.transform.localScale = new Vector3(1, 1, 1);
            // Integer Random.Range excludes its maximum, so the first argument is 100..999 and x
            // and y are -2000..1999, the same area food uses.
            SnakeNext.CreatBody(UnityEngine.Random.Range(100, 1000), new Vector3(UnityEngine.Random.Range(-2000, 2000), UnityEngine.Random.Range(-2000, 2000), 0));
            SnakeNext.isBot = true;
            // Names are drawn with replacement, so bots can share a name; an empty NicknameList
            // throws here.
            SnakeNext.nickname = NicknameList[UnityEngine.Random.Range(0, NicknameList.Count)];
        }
    }

    /// <summary>
    /// Same as one AddBots pass, except CreatBody gets 0 as its first argument, like the player
    /// snake.
    /// </summary>
    public void AddBot()
    {
        Snake SnakeNext = Instantiate(SnakePrefab);
        SnakeNext.transform.SetParent(GameCont.transform);
        SnakeNext.transform.localScale = new Vector3(1, 1, 1);
        SnakeNext.CreatBody(0, new Vector3(UnityEngine.Random.Range(-2000, 2000), UnityEngine.Random.Range(-2000, 2000), 0));
        SnakeNext.isBot = true;
        SnakeNext.nickname = NicknameList[UnityEngine.Random.Range(0, NicknameList.Count)];
    }


    //처음 게임 구동 시, 한 프레임에 맵을 꽉 채우기
    public static void FoodAdd(int count = 1)
    {
        // A count of 0 or less spawns nothing, but FoodCount still adds count below, so a negative
        // count lowers it.
        for (int i = 0; i < count; i++)
        {
            GameObject go = Instantiate(FoodPrefab_s);
            go.transform.SetParent(FoodCont_s.transform);
            go.transform.localScale = new Vector3(1, 1, 1);
            // The position is local to FoodCont, uniform over -2000..1999 on x and y, with z at 0.
            go.transform.localPosition = new Vector3(UnityEngine.Random.Range(-2000, 2000), UnityEngine.Random.Range(-2000, 2000), 0);
            // The prefab's first child must carry a UI Image; its color is chosen uniformly from
            // ColorArray.
            go.transform.GetChild(0).GetComponent<Image>().color = ColorArray[UnityEngine.Random.Range(0, ColorArray.Length)];
            
        }

        FoodCount += count;
    }

    //뱀이나 바이러스 부스러진 좌표에 넘겨 찍어내기
    public static void FoodAdd(Vector3 position)
    {

        GameObject go = Instantiate(FoodPrefab_s);
        go.transform.SetParent(FoodCont_s.transform);
        go.transform.localScale = new Vector3(1, 1, 1);
        // The position is applied as localPosition, so callers must give coordinates in FoodCont's
        // space, not world space.
        go.transform.localPosition = position;
        go.transform.GetChild(0).GetComponent<Image>().color = ColorArray[UnityEngine.Random.Range(0, ColorArray.Length)];

        FoodCount++;

    }

    /// <summary>
    /// The scene switch comes before the two external calls, so the score screen is already up even
    /// if one of them throws.
    /// </summary>
    public void GameOver(int gameoverScore)
    {
        GameOverScoreText.text = gameoverScore.ToString();
        chooseScene(2);

        GPGS.Instance.ScorePost(gameoverScore);
        fbaudience.InterstitialLoadShow();
    }



    /// <summary>
    /// Buttons are routed by their GameObject name, so a renamed button does nothing here, and
    /// unknown names are ignored.
    /// </summary>
    public void ButtonClick(GameObject g)
    {
        switch (g.name)
        {
            case "Button_00_StartGame": StartGame(); break;
            // Retry reuses StartGame, which clears the old round itself.
            case "Button_00_TryAgain": StartGame(); break;
            case "Button_00_Leaderboard": GPGS.Instance.ShowLeaderboard(); break;
        }
    }


    /// <summary>
    /// Each subscription has a matching removal in OnDisable, so a disabled manager gets no static
    /// gesture callbacks. Only the move and stationary handlers below do any work.
    /// </summary>
    void OnEnable()
    {
        // Register all the finger gesture events
        FingerGestures.OnFingerDown += FingerGestures_OnFingerDown;
        FingerGestures.OnFingerStationaryBegin += FingerGestures_OnFingerStationaryBegin;
        FingerGestures.OnFingerStationary += FingerGestures_OnFingerStationary;
        FingerGestures.OnFingerStationaryEnd += FingerGestures_OnFingerStationaryEnd;
        FingerGestures.OnFingerMoveBegin += FingerGestures_OnFingerMoveBegin;
        FingerGestures.OnFingerMove += FingerGestures_OnFingerMove;
        FingerGestures.OnFingerMoveEnd += FingerGestures_OnFingerMoveEnd;
        FingerGestures.OnFingerUp += FingerGestures_OnFingerUp;
        FingerGestures.OnFingerLongPress += FingerGestures_OnFingerLongPress;
        FingerGestures.OnFingerTap += FingerGestures_OnFingerTap;
        FingerGestures.OnFingerSwipe += FingerGestures_OnFingerSwipe;
        FingerGestures.OnFingerDragBegin += FingerGestures_OnFingerDragBegin;
        FingerGestures.OnFingerDragMove += FingerGestures_OnFingerDragMove;
        FingerGestures.OnFingerDragEnd += FingerGestures_OnFingerDragEnd;
        FingerGestures.OnLongPress += FingerGestures_OnLongPress;
        FingerGestures.OnTap += FingerGestures_OnTap;
        FingerGestures.OnSwipe += FingerGestures_OnSwipe;
        FingerGestures.OnDragBegin += FingerGestures_OnDragBegin;
        FingerGestures.OnDragMove += FingerGestures_OnDragMove;
        FingerGestures.OnDragEnd += FingerGestures_OnDragEnd;
        FingerGestures.OnPinchBegin += FingerGestures_OnPinchBegin;
        FingerGestures.OnPinchMove += FingerGestures_OnPinchMove;
        FingerGestures.OnPinchEnd += FingerGestures_OnPinchEnd;
        FingerGestures.OnRotationBegin += FingerGestures_OnRotationBegin;
        FingerGestures.OnRotationMove += FingerGestures_OnRotationMove;
        FingerGestures.OnRotationEnd += FingerGestures_OnRotationEnd;
        FingerGestures.OnTwoFingerLongPress += FingerGestures_OnTwoFingerLongPress;
        FingerGestures.OnTwoFingerTap += FingerGestures_OnTwoFingerTap;
        FingerGestures.OnTwoFingerSwipe += FingerGestures_OnTwoFingerSwipe;
        FingerGestures.OnTwoFingerDragBegin += FingerGestures_OnTwoFingerDragBegin;
        FingerGestures.OnTwoFingerDragMove += FingerGestures_OnTwoFingerDragMove;
        FingerGestures.OnTwoFingerDragEnd += FingerGestures_OnTwoFingerDragEnd;
    }

    void OnDisable()
    {
        FingerGestures.OnFingerDown -= FingerGestures_OnFingerDown;
        FingerGestures.OnFingerStationaryBegin -= FingerGestures_OnFingerStationaryBegin;
        FingerGestures.OnFingerStationary -= FingerGestures_OnFingerStationary;
        FingerGestures.OnFingerStationaryEnd -= FingerGestures_OnFingerStationaryEnd;
        FingerGestures.OnFingerMoveBegin -= FingerGestures_OnFingerMoveBegin;
        FingerGestures.OnFingerMove -= FingerGestures_OnFingerMove;
        FingerGestures.OnFingerMoveEnd -= FingerGestures_OnFingerMoveEnd;
        FingerGestures.OnFingerUp -= FingerGestures_OnFingerUp;
        FingerGestures.OnFingerLongPress -= FingerGestures_OnFingerLongPress;
        FingerGestures.OnFingerTap -= FingerGestures_OnFingerTap;
        FingerGestures.OnFingerSwipe -= FingerGestures_OnFingerSwipe;
        FingerGestures.OnFingerDragBegin -= FingerGestures_OnFingerDragBegin;
        FingerGestures.OnFingerDragMove -= FingerGestures_OnFingerDragMove;
        FingerGestures.OnFingerDragEnd -= FingerGestures_OnFingerDragEnd;
        FingerGestures.OnLongPress -= FingerGestures_OnLongPress;
        FingerGestures.OnTap -= FingerGestures_OnTap;
        FingerGestures.OnSwipe -= FingerGestures_OnSwipe;
        FingerGestures.OnDragBegin -= FingerGestures_OnDragBegin;
        FingerGestures.OnDragMove -= FingerGestures_OnDragMove;
        FingerGestures.OnDragEnd -= FingerGestures_OnDragEnd;
        FingerGestures.OnPinchBegin -= FingerGestures_OnPinchBegin;
        FingerGestures.OnPinchMove -= FingerGestures_OnPinchMove;
        FingerGestures.OnPinchEnd -= FingerGestures_OnPinchEnd;
        FingerGestures.OnRotationBegin -= FingerGestures_OnRotationBegin;
        FingerGestures.OnRotationMove -= FingerGestures_OnRotationMove;
        FingerGestures.OnRotationEnd -= FingerGestures_OnRotationEnd;
        FingerGestures.OnTwoFingerLongPress -= FingerGestures_OnTwoFingerLongPress;
        FingerGestures.OnTwoFingerTap -= FingerGestures_OnTwoFingerTap;
        FingerGestures.OnTwoFingerSwipe -= FingerGestures_OnTwoFingerSwipe;
        FingerGestures.OnTwoFingerDragBegin -= FingerGestures_OnTwoFingerDragBegin;
        FingerGestures.OnTwoFingerDragMove -= FingerGestures_OnTwoFingerDragMove;
        FingerGestures.OnTwoFingerDragEnd -= FingerGestures_OnTwoFingerDragEnd;
    }

    void FingerGestures_OnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
    }

    void FingerGestures_OnFingerMoveBegin(int fingerIndex, Vector2 fingerPos)
    {
    }

    /// <summary>
    /// While a finger moves in scene 1, the head turns toward the touch point projected onto the z
    /// = 0 plane.
    /// </summary>
    void FingerGestures_OnFingerMove(int fingerIndex, Vector2 fingerPos)
    {
        if (selected_scene_index == 1) { 
            // Forward is the direction from the head to the finger in the xy plane and up is -z,
            // so the resulting rotation stays about the z axis.
            var toFinger = Quaternion.LookRotation
            (
                GetWorldPos(fingerPos) - Snake00.Head.transform.position,
                new Vector3(0f, 0f, -1f)
            );
            // Slerp with deltaTime*5 turns the head only about 8% of the way per event at 60 fps,
            // so it curves toward the finger instead of snapping.
            Snake00.Head.transform.rotation = Quaternion.Slerp(Snake00.Head.transform.rotation, toFinger, Time.deltaTime * 5);
        }
    }

    void FingerGestures_OnFingerMoveEnd(int fingerIndex, Vector2 fingerPos)
    {
    }

    void FingerGestures_OnFingerStationaryBegin(int fingerIndex, Vector2 fingerPos)
    {
    }

    void FingerGestures_OnFingerStationary(int fingerIndex, Vector2 fingerPos, float elapsedTime)
    {
        // Same steering as in the move handler, so a finger held still keeps turning the head
        // toward it.
        if (selected_scene_index == 1)
        {
            var toFinger = Quaternion.LookRotation
            (
                GetWorldPos(fingerPos) - Snake00.Head.transform.position,
                new Vector3(0f, 0f, -1f)
            );
            Snake00.Head.transform.rotation = Quaternion.Slerp(Snake00.Head.transform.rotation, toFinger, Time.deltaTime * 5);
        }
    }

    void FingerGestures_OnFingerStationaryEnd(int fingerIndex, Vector2 fingerPos, float elapsedTime)
    {
    }

    void FingerGestures_OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
    }

    void FingerGestures_OnFingerLongPress(int fingerIndex, Vector2 fingerPos)
    {
    }

    void FingerGestures_OnFingerTap(int fingerIndex, Vector2 fingerPos, int tapCount)
    {
    }

    void FingerGestures_OnFingerSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
    {
    }

    void FingerGestures_OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
    {
    }

    void FingerGestures_OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
    {
    }

    void FingerGestures_OnFingerDragEnd(int fingerIndex, Vector2 fingerPos)
    {
    }

    void FingerGestures_OnLongPress(Vector2 fingerPos)
    {
    }

    void FingerGestures_OnTap(Vector2 fingerPos, int tapCount)
    {
    }

    void FingerGestures_OnSwipe(Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
    {
    }

    void FingerGestures_OnDragBegin(Vector2 fingerPos, Vector2 startPos)
    {
    }

    void FingerGestures_OnDragMove(Vector2 fingerPos, Vector2 delta)
    {
    }

    void FingerGestures_OnDragEnd(Vector2 fingerPos)
    {
    }

    void FingerGestures_OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
    {
    }

    void FingerGestures_OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
    {
    }

    void FingerGestures_OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2)
    {
    }

    void FingerGestures_OnRotationBegin(Vector2 fingerPos1, Vector2 fingerPos2)
    {
    }

    void FingerGestures_OnRotationMove(Vector2 fingerPos1, Vector2 fingerPos2, float rotationAngleDelta)
    {
    }

    void FingerGestures_OnRotationEnd(Vector2 fingerPos1, Vector2 fingerPos2, float totalRotationAngle)
    {
    }

    void FingerGestures_OnTwoFingerLongPress(Vector2 fingerPos)
    {
    }

    void FingerGestures_OnTwoFingerTap(Vector2 fingerPos, int tapCount)
    {
    }

    void FingerGestures_OnTwoFingerSwipe(Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
    {
    }

    void FingerGestures_OnTwoFingerDragBegin(Vector2 fingerPos, Vector2 startPos)
    {
    }

    void FingerGestures_OnTwoFingerDragMove(Vector2 fingerPos, Vector2 delta)
    {
    }

    void FingerGestures_OnTwoFingerDragEnd(Vector2 fingerPos)
    {
    }

    /// <summary>
    /// Static and shared; LateUpdate and the steering handlers only act while it equals 1.
    /// </summary>
    public static int selected_scene_index = 0;
    /// <summary>
    /// Indexed by the scene numbers passed to chooseScene.
    /// </summary>
    public GameObject[] scene_array;
    /// <summary>
    /// Activates scene and hides every other scene; a non-negative overlayScene stays active as
    /// well as an overlay. Both indices must be inside scene_array, and each switch logs a screen
    /// view.
    /// </summary>
    public void chooseScene(int scene, int overlayScene = -1)
    {
        selected_scene_index = scene;

        for (int i = 0; i < scene_array.Length; i++)
        {
            // The others are switched off first and the target is enabled afterwards, so it never
            // ends up disabled even if it was already active.
            if (selected_scene_index != i) scene_array[i].SetActive(false);
        }
        scene_array[selected_scene_index].SetActive(true);
        // The overlay is turned back on after the loop has switched it off.
        if (overlayScene != -1) scene_array[overlayScene].SetActive(true);

        GAv3.LogScreen("scene_" + selected_scene_index);
    }

    public void tagDelete(string t)
    {
        // Unity throws if t is not a tag defined in the project.
        GameObject[] remove = GameObject.FindGameObjectsWithTag(t);
        foreach (GameObject go in remove)
        {
            Destroy(go);
        }
    }

    public static Vector3 GetWorldPos(Vector2 screenPos)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        // Distance along the ray to the z = 0 plane. For example, origin z -15 and direction z 0.5
        // give d = 30, a point at z 0. A ray parallel to the plane (direction z 0) gives an
        // infinite d.
        float d = -ray.origin.z / ray.direction.z;
        return ray.GetPoint(d);
    }

    public static GameObject PickObject(Vector2 screenPos)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        RaycastHit hit;

        // 3D colliders are tested first at unlimited distance; the 2D test only runs when that
        // misses.
        if (Physics.Raycast(ray, out hit))
        {
            return hit.collider.gameObject;
        } else
        {
            // Layers 8, 9 and 10, mask value 256+512+1024 = 1792; the 2D test is limited to 1000
            // units, and null is returned if nothing is hit.
            int mask = 1 << 8 | 1 << 9 | 1 << 10;
            RaycastHit2D hit2D = Physics2D.GetRayIntersection(ray, 1000f, mask);
            if (hit2D) return hit2D.collider.gameObject;
        }

        return null;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Called on both pause and resume; pauseStatus is not checked, so the session is stopped
        // in both cases.
        GAv3.StopSession();
    }
    

}
