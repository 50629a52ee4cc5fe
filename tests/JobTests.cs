/*
 * Runs each of the game's jobs end to end. Every test begins with a launch, through Game.Launch or
 * Run.Play, then alternates commands sent with Game.Do and waits with Game.Wait. It reads the
 * outcome from scene objects, UI text and the player's private fields through Run's reflection
 * helpers. Counters kept on PlayGamesPlatform.Instance and in PlayerPrefs are read in the same
 * test, right after the steps that set them.
 */
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// One test a job of shared/DESIGN.md, through the example's scenes.
public class JobTests {
    [Fact]
    public void MenuSignInEnablesTheButtonsThatShowTheUIsAndPlayLoadsTheGame() {
        // With sign-in accepted, the Leaderboard button is expected to be interactable, and the
        // two UIs are checked only by the text they print to the console, captured by Run.Printed.
        Game.Launch(1);
        Assert.True(GameObject.Find("Leaderboard").GetComponent<Button>().interactable);
        Assert.Contains("Leaderboards:", Run.Printed(() => Game.Do("leaderboard")));
        Assert.Contains("Achievements:", Run.Printed(() => Game.Do("achievements")));
        Game.Do("play");
        Assert.NotNull(Game.Player());
    }

    [Fact]
    public void RunnerRunsWithTheCameraAheadAndSpeedsUpPastEachThreshold() {
        var player = Run.Play(godMode: true);
        var sky = GameObject.Find("Sky").transform;
        Game.Wait(2);
        // After 2 seconds at the starting speed the distance text is expected to read 7 or 8
        // units.
        Assert.InRange(int.Parse(player.distance.text), 7, 8);
        // The camera's x is expected to be 5 units ahead of the player, compared to 2 decimal
        // places.
        Assert.Equal(player.transform.position.x + 5, Camera.main.transform.position.x, 2);
        Assert.True(sky.position.x < 0);
        // Each pair is a distance threshold and the speed expected once it is passed: 75 gives
        // 4.4, 165 gives 4.8 and 273 gives 5.2, so 0.4 per threshold, with the jump distance 0.5
        // below the speed each time.
        foreach (var (distance, speed) in new[] { (75, 4.4f), (165, 4.8f), (273, 5.2f) }) {
            // Steps one frame at a time until the distance passes the threshold; the 5000-frame
            // cap stops a runner that never gets there, so the test fails at the next assert
            // instead of looping forever.
            for (int frame = 0; frame < 5000 && int.Parse(player.distance.text) <= distance; frame++) Game.Wait(Engine.dt);
            Assert.Equal(speed, player.movementSpeed, 3);
            Assert.Equal(speed - 0.5f, player.jumpDistance, 3);
        }
        // After the third threshold the difficulty is expected to be 0.3.
        Assert.Equal(0.3f, player.GetDifficulty(), 3);
    }

    [Fact]
    public void JumpLiftsTheRunnerWhoLandsAndStepsWithPooledEffects() {
        var player = Run.Play(godMode: true);
        Game.Do("jump");
        // 0.4 seconds after the jump the runner should be above height 3, and after another 0.6
        // seconds it should be back on the ground.
        Game.Wait(0.4f);
        Assert.True(player.transform.position.y > 3);
        Game.Wait(0.6f);
        Assert.True(Run.Get<bool>(player, "_grounded"));
        Game.Wait(3);
        // Three seconds of running are expected to use 3 step effects in all, counting both those
        // waiting in the pool and those active in the scene, so later steps reuse pooled effects.
        Assert.Equal(3, Run.Get<Stack<GameObject>>(player, "_stepFXPool").Count + Engine.Active().Count(o => o.name == "StepFX"));
    }

    [Fact]
    public void RunningIntoAToyAddsItsAmountWithAPooledEffect() {
        var player = Run.Play(godMode: true);
        // The effect of a toy picked at the start is back in the pool.
        Game.Wait(1.1f);
        int toys = int.Parse(player.toysCollected.text);
        // The third collectable prefab, placed 0.7 ahead at the running height, is expected to be
        // switched off when picked and to be worth 3 toys.
        var toy = Run.Place(Run.Ground.collectablePrefabs[2], 0.7f, 1.6f);
        Game.Wait(0.1f);
        Assert.False(toy.activeSelf);
        Assert.Equal(toys + 3, int.Parse(player.toysCollected.text));
        // One pick effect in all, pooled or active, shows that the effect from the toy picked at
        // the start was reused.
        Assert.Equal(1, Run.Get<Stack<GameObject>>(player, "_picksPool").Count + Engine.Active().Count(o => o.name == "PickFX"));
    }

    [Fact]
    public void ThrowSpendsAToyOnAGiftThatGoesAfterFiveSeconds() {
        var player = Run.Play(godMode: true);
        // Two toys before the throw leave "1" on the counter.
        Run.Set(player, "_toysCollected", 2);
        Game.Do("throw");
        var gift = GameObject.FindWithTag("Present");
        Assert.Equal("1", player.toysCollected.text);
        Game.Wait(5);
        // A destroyed gift converts to false, so this checks that the gift is gone 5 seconds after
        // the throw.
        Assert.False(gift);
    }

    [Fact]
    public void GiftInAHouseLightsAndScoresItAndAFullComboBarSendsTheDeer() {
        var player = Run.Play(godMode: true);
        var house = Run.Hit(player);
        var combo = GameObject.Find("HouseCombo_txt");
        Assert.True(house.GetComponent<HouseScript>().lights.activeSelf);
        Assert.Equal("x1", combo.GetComponent<Text>().text);
        // The first hit fills the combo bar by 10 × 1.012 / 50 = 0.2024, checked to 4 decimal
        // places.
        Assert.Equal(10 * 1.012f / 50, player.comboProgressBar.fillAmount, 4);
        // Four more hits make five in a row; at five the combo text is expected at scale 1.5 and
        // the bar is expected to be empty.
        for (int hit = 2; hit <= 5; hit++) Run.Hit(player);
        Assert.Equal(5, Run.Scores(player).houses);
        Assert.Equal(1.5f, combo.transform.localScale.x, 3);
        Assert.Equal(0, player.comboProgressBar.fillAmount);
        var deer = GameObject.Find("ComboDeer");
        // An obstacle 3 ahead is expected to be switched off within 3 seconds, and the deer is
        // expected to be running more than 2 units ahead of the player.
        var obstacle = Run.Place(Run.Ground.obstaclePrefabs[0], 3, 1.4f);
        Game.Wait(3);
        Assert.False(obstacle.activeSelf);
        Assert.True(deer.transform.position.x > player.transform.position.x + 2);
    }

    [Fact]
    public void MissedHousesEndTheComboGiftsOnTheGroundAreWastedAndTwentyFiveMissesEndTheRun() {
        var player = Run.Play(godMode: true);
        Run.Hit(player);
        Run.Miss();
        // A single miss removes the combo text and counts one missed house.
        Assert.Null(GameObject.Find("HouseCombo_txt"));
        Assert.Equal(1, Run.Scores(player).housesMissed);
        // A one-second wait lets the gift fall to the ground, where it counts as wasted.
        Run.Throw(player, 1);
        Assert.Equal(1, Run.Scores(player).giftsWasted);
        // A new combo's text starts from its first size.
        Run.Hit(player);
        Assert.Equal(31, GameObject.Find("HouseCombo_txt").GetComponent<Text>().fontSize);
        // Misses 2 through 24 make 24 in all without ending the run; the 25th ends it and stops
        // the camera following.
        for (int miss = 2; miss < 25; miss++) Run.Miss();
        Assert.False(Run.Get<bool>(player, "_isGameOver"));
        Run.Miss();
        Assert.True(Run.Get<bool>(player, "_isGameOver"));
        Assert.False(Camera.main.GetComponent<CameraController>().IsFollowing);
        // The run keeps going, but a later miss ends it no second time.
        Run.Miss();
        // The houses-total achievement holds 2, the two houses hit in this run.
        Assert.Equal(2, PlayGamesPlatform.Instance.achievements["ACHIEVEMENT_ID_HOUSES_TOTAL"]);
    }

    [Fact]
    public void ObstacleEndsTheRunPostsTheScoreAndOpensTheWindowAfterThreeSeconds() {
        var player = Run.Play();
        // The run counts from 120 units back.
        player.spawnPosition = new Vector2(-120, 0);
        // The wait is only 0.1 seconds after the crash, so the score and achievement must be
        // posted while the window is still closed.
        Run.Trip(player, 0.1f);
        var scores = Run.Scores(player);
        Assert.Equal(scores.GetTotalScores(), PlayGamesPlatform.Instance.scores["LEADERBOARD_ID"]);
        // With the run counted from 120 units back, the distance achievement is expected to be
        // 100.
        Assert.Equal(100, PlayGamesPlatform.Instance.achievements["ACHIEVEMENT_ID_DISTANCE"]);
        Assert.False(player.gameOverWindow.activeSelf);
        Game.Wait(3);
        Assert.True(player.gameOverWindow.activeSelf);
        Assert.Equal("Distance: " + scores.distance, player.distanceText.text);
    }

    [Fact]
    public void RestartReloadsAndAnAdPlaysFirstAfterFourAdFreeGamesPastThreeHundred() {
        // Four ad-free games and a run past 300 units: the first restart prints the ad, keeps the
        // same player and resets the count to 0; only the second restart reloads the scene and
        // counts 1.
        var player = Run.Play(gamesWithoutAds: 4);
        player.spawnPosition = new Vector2(-300, 0);
        Run.Trip(player);
        Assert.Contains("Ad shown", Run.Printed(() => Game.Do("restart")));
        Assert.Same(player, Game.Player());
        Assert.Equal(0, PlayerPrefs.GetInt("gamesWithoutAds"));
        Game.Do("restart");
        Assert.NotSame(player, Game.Player());
        Assert.Equal(1, PlayerPrefs.GetInt("gamesWithoutAds"));
    }

    [Fact]
    public void LevelMovesTilesPoolsAndDecorationsAheadAndHitEffectsGo() {
        var player = Run.Play(godMode: true);
        var tile = Run.Ground;
        var pool = GameObject.Find("GroundPooling").GetComponent<GroundPooling>();
        // A copy of a house's hit effect placed by hand, expected to be gone within 0.6 seconds.
        var fx = (GameObject)Object.Instantiate(tile.housePrefabs[0].GetComponent<HouseScript>().hitFX, new Vector2(5, 3), Quaternion.identity);
        Game.Wait(0.6f);
        Assert.False(fx);
        Game.Wait(3.4f);
        // By 4 seconds exactly one of the pool's obstacle and collectable is expected to be
        // active, and otherPref is expected at x 35.
        Assert.NotEqual(pool.obstacle.activeSelf, pool.collectable.activeSelf);
        Assert.Equal(35, pool.otherPref.transform.position.x);
        Game.Wait(5);
        // By 9 seconds the ground tile has moved to x 60 and laid out at least one house, and the
        // Shift object is at x 48.
        Assert.Equal(60, tile.transform.position.x);
        Assert.Contains(Run.Get<List<Transform>>(tile, "_instantiated"), item => item.GetComponent<HouseScript>() != null);
        Assert.Equal(48, GameObject.Find("Shift").transform.position.x);
        // Some rolls lay out a house.
        var roll = typeof(GroundPooling).GetMethod("OnTriggerEnter2D", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        // The private trigger handler is called twelve times by reflection with the player's
        // collider; Select is lazy, so the calls happen only as Assert.Contains walks the
        // sequence.
        var rolls = Enumerable.Range(0, 12).Select(_ => { roll.Invoke(pool, new object[] { player.GetComponent<Collider2D>() }); return pool.house.activeSelf; });
        Assert.Contains(true, rolls);
    }

    [Fact]
    public void HelpShowsOnTheFirstLaunchOnlyAndTheTutorialHintsTakeTurns() {
        var player = Run.Play(godMode: true);
        Assert.True(player.helpPanel.activeSelf);
        var tutorial = GameObject.Find("Tutorial").GetComponent<Tutorial>();
        // Each triple is a wait and the expected states of the right and left hints after it; the
        // waits add up to 0.9, 1.1, 6.1, 21.1 and 26.1 seconds, so the right hint shows at 1.1 and
        // the left at 21.1.
        foreach (var (wait, right, left) in new[] { (0.9f, false, false), (0.2f, true, false), (5, false, false), (15, false, true), (5, false, false) }) {
            Game.Wait(wait);
            Assert.Equal(right, tutorial.rightButtonHelp.activeSelf);
            Assert.Equal(left, tutorial.leftButtonHelp.activeSelf);
        }
        // After the first run, the help panel is expected to stay hidden when the game restarts.
        Run.Trip(player);
        Game.Do("restart");
        Assert.False(Game.Player().helpPanel.activeSelf);
    }

    [Fact]
    public void ScoreIsDistancePlusTenAHouseLessFiveAMissAndOneAWastedGift() {
        var player = Run.Play(godMode: true);
        Run.Hit(player);
        Run.Hit(player);
        Run.Miss();
        Run.Throw(player, 1);
        Run.Trip(player);
        // Two hits at 10 each, one miss at 5 and one wasted gift at 1 give distance + 20 − 5 − 1.
        Assert.Equal("Your score: " + (Run.Scores(player).distance + 20 - 5 - 1), player.totalScoresText.text);
    }
}
