using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the example's scenes as the start does.
static class Run {
    // Launches the app and presses Play.
    public static Player Play(bool godMode = false, int gamesWithoutAds = 0) {
        Game.Launch(1);
        PlayerPrefs.SetInt("gamesWithoutAds", gamesWithoutAds);
        Game.Do("play");
        Game.Player().godMode = godMode;
        return Game.Player();
    }

    public static GroundShift Ground => GameObject.FindWithTag("Ground").GetComponent<GroundShift>();

    public static ScoresData Scores(Player player) => Get<ScoresData>(player, "scores");

    public static T Get<T>(object obj, string field) => (T)Field(obj, field).GetValue(obj);

    public static void Set(object obj, string field, object value) => Field(obj, field).SetValue(obj, value);

    static FieldInfo Field(object obj, string name) => obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);

    // A copy of a level prefab dx ahead of the player.
    public static GameObject Place(Transform prefab, float dx, float y) =>
        ((Transform)Object.Instantiate(prefab, new Vector2(Game.Player().transform.position.x + dx, y), Quaternion.identity)).gameObject;

    public static GameObject Hit(Player player) {
        var house = Place(Ground.housePrefabs[0], 0.5f, 2.5f);
        Throw(player, 0.1f);
        return house;
    }

    // A house 7 behind, above the gifts on the ground.
    public static void Miss() {
        Place(Ground.housePrefabs[0], -7, 6);
        Game.Wait(0.1f);
    }

    public static void Throw(Player player, float wait) {
        Set(player, "_toysCollected", 1);
        Game.Do("throw");
        Game.Wait(wait);
    }

    // Runs into an obstacle and waits for the game over window.
    public static void Trip(Player player, float wait = 3.2f) {
        player.godMode = false;
        Place(Ground.obstaclePrefabs[0], 0.8f, 1.4f);
        Game.Wait(wait);
    }

    public static string Printed(Action action) {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        action();
        Console.SetOut(console);
        return output.ToString();
    }
}
