// The start: does the Unity engine's part for the game's scripts. It builds the menu (scene 0) and
// the game (scene 1) in code as the scene files would, runs the frame loop, turns typed commands
// into touches and button presses, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Builds both scenes, drives the frames and maps console commands onto the game's scripts. Launch
/// must run before Do, Wait or Player, because it resets the engine and registers the scene
/// builders that scene loads call.
/// </summary>
public static class Game {
    // Obstacles meet the deer; gifts and the deer don't meet the player.
    const int ObstacleLayer = 8, GiftLayer = 9, DeerLayer = 10, PlayerLayer = 11;
    /// <summary>
    /// Each ground tile's collider spans TileWidth from its tile's x, so the two tiles at 0 and 30
    /// cover x 0 to 60 at the start. GroundShift's offset is set to this plus 10, that is 40.
    /// </summary>
    const float TileWidth = 30;
    // Seconds of the run animation from one step to the next.
    const float Stride = 0.4f;
    /// <summary>
    /// Seconds of run animation since the last Player.Step, scaled by the Animator's speed. It
    /// carries over between Wait calls, and Launch sets it back to zero.
    /// </summary>
    static float strideTime;

    public static void Main(string[] args) {
        // With no argument the seed is the tick count, so runs differ. A numeric argument repeats
        // a seed, and a non-number makes int.Parse throw.
        Launch(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
        Console.WriteLine(Show() + "\n");
        // Reads until standard input ends, when ReadLine returns null, and prints each reply
        // followed by a blank line.
        for (string line; (line = Console.ReadLine()) != null;) Console.WriteLine(Do(line.Trim()) + "\n");
    }

    // Starts the app afresh and shows the menu.
    public static void Launch(int seed) {
        // Clearing the engine first drops every object of an earlier launch, so Launch can be
        // called again. PlayerPrefs are emptied and Random is reseeded on each launch.
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Random.InitState(seed);
        strideTime = 0;
        Physics2D.IgnoreLayerCollision(GiftLayer, PlayerLayer);
        // The deer also ignores layer 0, where the ground tiles, toys, houses and pooled segments
        // sit. Among the layers used here, only obstacles touch it.
        foreach (int layer in new[] { 0, GiftLayer, DeerLayer, PlayerLayer }) Physics2D.IgnoreLayerCollision(DeerLayer, layer);
        Engine.Scenes = new Action[] { BuildMenu, BuildGame };
        // LoadScene only queues scene 0. The one frame waited next builds the menu and runs its
        // scripts' Awake and Start, so the first Show sees it.
        SceneManager.LoadScene(0);
        Wait(Engine.dt);
    }

    public static string Do(string command) {
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var player = Player();
        var manager = GameObject.Find("GameManager")?.GetComponent<GameManager>();
        // Player and manager are looked up before the command runs. An empty line gives a null
        // first word and falls to the default help text, as does wait without exactly one number.
        switch (words.FirstOrDefault()) {
            case "play": GameObject.Find("StartGame")?.GetComponent<StartGame>().LaunchGame(); break;
            // A touch lasts one frame, since each frame ends by clearing Input.touches. x is a
            // fraction of the screen width, so 0.75 lands in the right half and 0.25 in the left.
            case "jump": Touch(0.75f); break;
            case "throw": Touch(0.25f); break;
            // Seconds become whole frames, for example wait 1 runs 50 frames of 0.02 s. The screen
            // is shown directly, without the extra frame that other commands add.
            case "wait" when words.Length == 2 && float.TryParse(words[1], out float seconds):
                Wait(seconds);
                return Show();
            case "restart": if (player) player.Restart(); break;
            // The menu's buttons, while they are interactable, else the Player's.
            case "leaderboard":
                if (player) player.ShowLeaderBoardUI();
                else if (Interactable("Leaderboard")) manager.ShowLeaderBoardUI();
                break;
            case "achievements":
                if (player) player.ShowAchievementsUI();
                else if (Interactable("Achievements")) manager.ShowAchievementsdUI();
                break;
            default: return "commands: play, jump, throw, wait S, restart, leaderboard, achievements";
        }
        // One frame lets the touch or call just made take effect before the screen is read.
        Wait(Engine.dt);
        return Show();
    }

    // Runs the frames; the run animation's event calls Player.Step every stride.
    public static void Wait(float seconds) {
        // The frame count is rounded, for example 0.5 s is 25 frames. Zero or negative seconds run
        // none.
        for (int frame = Mathf.RoundToInt(seconds / Engine.dt); frame > 0; frame--) {
            Engine.Step(Engine.dt);
            var player = Player();
            if (!player) continue;
            // At Animator speed 1 a Step comes every 20 frames (0.4 / 0.02), and at speed 2 every
            // 10. At most one Step happens per frame, and subtracting Stride keeps the leftover
            // for the next stride.
            strideTime += Engine.dt * player.GetComponent<Animator>().speed;
            if (strideTime < Stride) continue;
            strideTime -= Stride;
            player.Step();
        }
    }

    /// <summary>
    /// Takes the first active object tagged Player, so it is null on the menu or while the Player
    /// object is inactive.
    /// </summary>
    public static Player Player() => GameObject.FindWithTag("Player")?.GetComponent<Player>();

    static void Touch(float x) =>
        Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(x * Screen.width, 300) } };

    /// <summary>
    /// Gives false when the button is missing or inactive, because the null-conditional yields null
    /// and null == true is false.
    /// </summary>
    static bool Interactable(string button) => GameObject.Find(button)?.GetComponent<Button>().interactable == true;

    // Texts, bars and buttons on screen, then the nearest obstacle, toy and house ahead.
    static string Show() {
        // Objects come in the engine's list order. One object may add up to three lines if it has
        // a Text, an Image and a Button.
        var screen = new List<string>();
        foreach (var obj in Engine.Active()) {
            if (obj.GetComponent<Text>() is Text text) screen.Add($"{obj.name}: {text.text}");
            if (obj.GetComponent<Image>() is Image bar) screen.Add($"{obj.name}: {bar.fillAmount * 100:0}%");
            if (obj.GetComponent<Button>() is Button button) screen.Add($"[{obj.name}{(button.interactable ? "" : " (off)")}]");
        }
        var player = Player();
        // The Ahead line is added only while a Player exists.
        if (player) screen.Add("Ahead: " + string.Join(", ",
            Ahead(player, "obstacle", o => o.tag == "Obstacle"),
            Ahead(player, "toy", o => o.tag == "Collectible"),
            Ahead(player, "house", o => o.GetComponent<HouseScript>() != null)));
        return string.Join("\n", screen);
    }

    /// <summary>
    /// Gives the smallest positive x distance from the Player to a matching active object, measured
    /// by transform position rather than collider edges. With the Player at 1.8 and obstacles at 10
    /// and 25, it returns obstacle +8.2. Objects at or behind the Player are dropped, and
    /// DefaultIfEmpty turns an empty set into 0, which reads as no obstacle.
    /// </summary>
    static string Ahead(Player player, string what, Func<GameObject, bool> kind) {
        float x = player.transform.position.x;
        var next = Engine.Active().Where(kind).Select(o => o.transform.position.x - x).Where(d => d > 0).DefaultIfEmpty().Min();
        return next > 0 ? $"{what} +{next:0.0}" : $"no {what}";
    }

    public static void BuildMenu() {
        // The Play button gets no click handler here; the play command calls StartGame.LaunchGame
        // instead.
        Make("Play", 0, 0).AddComponent<Button>();
        var manager = Make("GameManager", 0, 0).AddComponent<GameManager>();
        var buttons = new[] { Make("Leaderboard", 0, 0).AddComponent<Button>(), Make("Achievements", 0, 0).AddComponent<Button>() };
        // GameManager's private buttons field gets the two buttons by reflection. If no instance
        // field of that name exists, GetField returns null and this line throws.
        typeof(GameManager).GetField("buttons", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, buttons);
        Make("StartGame", 0, 0).AddComponent<StartGame>();
    }

    public static void BuildGame() {
        // Prefabs.
        var present = Make("Present", 0, 0, tag: "Present", layer: GiftLayer);
        present.AddComponent<Gift>();
        present.AddComponent<Rigidbody2D>();
        // The present's box is solid, so it lands on the solid ground tiles, while it only
        // triggers on obstacles, toys and houses.
        Box(present, 0.4f, 0.4f, false);
        var hitFX = Make("HitFX", 0, 0);
        hitFX.AddComponent<DestroyAfterTime>().time = 0.5f;
        var deer = Make("ComboDeer", 0, 0, layer: DeerLayer);
        deer.AddComponent<ComboDeer>().CrackSounds = Clips();
        deer.AddComponent<AudioSource>();
        // Kinematic keeps gravity off the deer, yet it still counts as a body, so its overlaps
        // with obstacles, which have no body, are checked.
        deer.AddComponent<Rigidbody2D>().isKinematic = true;
        Box(deer, 1.2f, 1.2f);
        // Five obstacle widths from 0.5 to 1.3 in steps of 0.2, toys worth 1, 2 and 3, and houses
        // 2, 2.5 and 3 wide.
        var obstacles = Enumerable.Range(0, 5).Select(i => Obstacle(0.5f + 0.2f * i)).ToArray();
        var toys = Enumerable.Range(1, 3).Select(Toy).ToArray();
        var houses = Enumerable.Range(0, 3).Select(i => House(hitFX, 2 + 0.5f * i)).ToArray();
        foreach (var prefab in new[] { present, hitFX, deer }) Engine.Prefab(prefab);

        var ui = Make("Canvas", 0, 0).transform;
        // The Player starts 0.01 above its resting height. The ground top is at 1 and half its 1.2
        // box is 0.6, so after a few frames of fall it is set onto y 1.6.
        var p = Make("Player", 1.8f, 1.61f, tag: "Player", layer: PlayerLayer);
        // First, as HouseScript takes the Player's first script.
        var player = p.AddComponent<Player>();
        p.AddComponent<Animator>();
        // Gravity that makes a jump's flight carry jumpDistance at movementSpeed.
        p.AddComponent<Rigidbody2D>().gravityScale = 2 * player.jumpForce.y * player.movementSpeed / (-Physics2D.gravity.y * player.jumpDistance);
        Box(p, 0.8f, 1.2f, false);
        p.AddComponent<AudioSource>();
        player.snow = Make("Snow", 0, 0, p.transform).transform;
        player.presentSpawnPoint = Make("PresentSpawnPoint", 0.3f, 0.8f, p.transform).transform;
        player.stepPoint = Make("StepPoint", 0, -0.6f, p.transform).transform;
        player.Present = present;
        player.PickFX = Engine.Prefab(Make("PickFX", 0, 0));
        player.StepFX = Engine.Prefab(Make("StepFX", 0, 0));
        player.comboDeer = deer;
        // One clip array is shared by all five sound lists.
        player.stepSounds = player.pickUpSounds = player.giftDropSounds = player.giftSounds = player.giftThrowSounds = Clips();

        var camera = Make("Main Camera", 6.8f, 0, tag: "MainCamera");
        camera.AddComponent<Camera>();
        var follow = camera.AddComponent<CameraController>();
        follow.Player = p.transform;
        follow.playerShift = 5;
        var parallax = camera.AddComponent<BackgroundParallax>();
        // Sky, Hills and Trees sit at heights 4, 3 and 2 and get scales 0.2, 0.5 and 0.8 by their
        // position in the arrays.
        parallax.Backgrounds = new[] { "Sky", "Hills", "Trees" }.Select((name, i) => Make(name, 0, 4 - i).transform).ToArray();
        parallax.ParallaxScales = new[] { 0.2f, 0.5f, 0.8f };

        // Two tiles sit at x 0 and 30. Each tile's spawners and ice rink are its children, so
        // their positions move with the tile.
        for (int i = 0; i < 2; i++) {
            var tile = Make("Ground", i * TileWidth, 0, tag: "Ground");
            // The offset shifts the 30 by 2 box right by half its width, so it spans x to x+30.
            // Centred on y 0 with height 2, its top is at 1.
            Box(tile, TileWidth, 2, false).offset = new Vector2(TileWidth / 2, 0);
            var ground = tile.AddComponent<GroundShift>();
            ground.offset = TileWidth + 10;
            ground.obstacleSpawner = Make("ObstacleSpawner", 0, 1.4f, tile.transform);
            ground.obstaclePrefabs = obstacles;
            ground.collectableSpawner = Make("CollectableSpawner", 0, 1.6f, tile.transform);
            ground.collectablePrefabs = toys;
            ground.groundToy = toys[0];
            ground.houseSpawner = Make("HouseSpawner", 0, 2.5f, tile.transform);
            ground.housePrefabs = houses;
            ground.iceRink = Make("IceRink", 5, 1, tile.transform).transform;
            ground._player = player;
        }
        // Two segments leapfrog: entering one re-rolls its items and moves the other ahead.
        var pools = new[] { 15f, -5f }.Select(Pool).ToArray();
        pools[0].otherPref = pools[1].gameObject;
        pools[1].otherPref = pools[0].gameObject;

        var decor = Make("Shift", 8, 1.2f).AddComponent<Shift>();
        decor.maxDistance = 15;
        decor.width = 40;
        decor.decorations = new[] { Make("Presents", 0, 0, decor.transform), Make("ToyDecoration", 1, 0, decor.transform) };

        var tutorial = Make("Tutorial", 0, 0).AddComponent<Tutorial>();
        // Both hints start hidden.
        tutorial.rightButtonHelp = Hidden(Label("Hint", "tap the right half to jump", ui).gameObject);
        tutorial.leftButtonHelp = Hidden(Label("Hint", "tap the left half to throw a gift", ui).gameObject);

        player.distance = Label("Distance", "0", ui);
        player.toysCollected = Label("Toys", "0", ui);
        Label("HouseCombo_txt", "x0", ui).fontSize = 30;
        player.comboProgressBar = Make("Combo bar", 0, 0, ui).AddComponent<Image>();
        var window = Make("Game over window", 0, 0, ui);
        // Each call adds another Text named Game over under the window, so the five results share
        // one name and show as five Game over lines.
        Text Result() => Label("Game over", "", window.transform);
        player.totalScoresText = Result();
        player.distanceText = Result();
        player.housesText = Result();
        player.housesMissedText = Result();
        player.giftsWastedText = Result();
        // The Restart button gets no handler; the restart command calls Player.Restart directly.
        Make("Restart", 0, 0, window.transform).AddComponent<Button>();
        player.gameOverWindow = window;
        player.helpPanel = Hidden(Label("Help", "tap the right half to jump, the left half to throw a gift into a house", ui).gameObject);
    }

    /// <summary>
    /// Obstacles are trigger boxes 0.8 high on the obstacle layer. Each is returned as the prefab's
    /// Transform for the spawners' arrays.
    /// </summary>
    static Transform Obstacle(float width) {
        var obstacle = Make("Obstacle", 0, 0, tag: "Obstacle", layer: ObstacleLayer);
        Box(obstacle, width, 0.8f);
        return Engine.Prefab(obstacle).transform;
    }

    /// <summary>
    /// Toys stay on layer 0, so the deer ignores them but the Player can meet them.
    /// </summary>
    static Transform Toy(int amount) {
        var toy = Make("Toy", 0, 0, tag: "Collectible");
        toy.AddComponent<Collectable>().amount = amount;
        Box(toy, 0.5f, 0.5f);
        return Engine.Prefab(toy).transform;
    }

    /// <summary>
    /// Every house shares the one hitFX prefab and starts with its lights child hidden.
    /// presentsToGive is 10 for each width.
    /// </summary>
    static Transform House(GameObject hitFX, float width) {
        var house = Make("House", 0, 0);
        var script = house.AddComponent<HouseScript>();
        script.lights = Hidden(Make("Lights", 0, 0, house.transform));
        script.hitFX = hitFX;
        script.presentsToGive = 10;
        Box(house, width, 3);
        return Engine.Prefab(house).transform;
    }

    // Its pieces are scenery above the running line, so they never crowd the tiles' items.
    static GroundPooling Pool(float x) {
        var segment = Make("GroundPooling", x, 0);
        Box(segment, 1, 6);
        var pool = segment.AddComponent<GroundPooling>();
        pool.shift = 40;
        // Pooled pieces start hidden at height 4, between 10 and 14 to the right of the segment.
        pool.obstacle = Hidden(Make("Pooled obstacle", 10, 4, segment.transform));
        pool.collectable = Hidden(Make("Pooled toy", 14, 4, segment.transform));
        pool.house = Hidden(Make("Pooled house", 12, 4, segment.transform));
        return pool;
    }

    /// <summary>
    /// The parent is set before the position, so x and y are local to the parent. Objects default
    /// to tag Untagged and layer 0.
    /// </summary>
    static GameObject Make(string name, float x, float y, Transform parent = null, string tag = "Untagged", int layer = 0) {
        var obj = new GameObject(name) { tag = tag, layer = layer };
        obj.transform.SetParent(parent);
        obj.transform.localPosition = new Vector2(x, y);
        return obj;
    }

    /// <summary>
    /// Boxes are triggers unless told otherwise. The collider is returned so a caller can set its
    /// offset.
    /// </summary>
    static BoxCollider2D Box(GameObject obj, float width, float height, bool trigger = true) {
        var box = obj.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    static Text Label(string name, string text, Transform parent) {
        var label = Make(name, 0, 0, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Returns the same object for chaining. An inactive object and its children drop out of Find,
    /// FindWithTag, the screen listing and physics.
    /// </summary>
    static GameObject Hidden(GameObject obj) {
        obj.SetActive(false);
        return obj;
    }

    // Blank clips stand in for the sounds.
    static AudioClip[] Clips() => new[] { new AudioClip() };
}
