/*
 * Checks the single rules and branches beneath the jobs: god mode, throws without toys, mid-air
 * jumps, the ad conditions, a refused sign-in, the choice of obstacles by difficulty and the floor
 * on the score. Tests that change static flags on Advertisement or PlayGamesPlatform put them back
 * in a finally block, because every later test shares that state.
 */
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// The rules and branches that the jobs rest on.
public class RuleTests {
    [Fact]
    public void GodModeRunsThroughObstacles() {
        var player = Run.Play(godMode: true);
        // An obstacle 0.8 ahead would end the run without god mode; here, a second later the run
        // goes on and has covered at least 4 units.
        Run.Place(Run.Ground.obstaclePrefabs[0], 0.8f, 1.4f);
        Game.Wait(1);
        Assert.False(Run.Get<bool>(player, "_isGameOver"));
        Assert.True(int.Parse(player.distance.text) >= 4);
    }

    [Fact]
    public void AThrowWithoutToysAndAJumpInTheAirDoNothing() {
        var player = Run.Play(godMode: true);
        Run.Set(player, "_toysCollected", 0);
        Game.Do("throw");
        Assert.Null(GameObject.FindWithTag("Present"));
        Assert.Equal(0, Run.Get<int>(player, "_toysCollected"));
        // The second jump, 0.2 seconds into the first, must not add lift: the vertical speed a
        // frame later has to be lower than before it.
        Game.Do("jump");
        Game.Wait(0.2f);
        var body = player.GetComponent<Rigidbody2D>();
        float rising = body.velocity.y;
        Game.Do("jump");
        Game.Wait(Engine.dt);
        Assert.True(body.velocity.y < rising);
    }

    [Fact]
    public void AdNeedsReadinessAndARunPastThreeHundredAndOnlyAFinishedAdResetsTheCount() {
        // Each case gives ad readiness, ad result, run distance, whether the restart reloads, and
        // the expected count. An ad that is not ready, or a run of only 250 units, gives no ad, a
        // reload and a count up from 4 to 5. A skipped ad keeps the same player and leaves the
        // count at 4.
        var cases = new[] { (false, ShowResult.Finished, 301, true, 5), (true, ShowResult.Finished, 250, true, 5), (true, ShowResult.Skipped, 301, false, 4) };
        foreach (var (ready, result, distance, reloads, count) in cases) {
            Advertisement.ready = ready;
            Advertisement.result = result;
            try {
                var player = Run.Play(gamesWithoutAds: 4);
                player.spawnPosition = new Vector2(-distance, 0);
                Run.Trip(player);
                Game.Do("restart");
                Assert.Equal(reloads, player != Game.Player());
                Assert.Equal(count, PlayerPrefs.GetInt("gamesWithoutAds"));
            } finally {
                Advertisement.ready = true;
                Advertisement.result = ShowResult.Finished;
            }
        }
    }

    [Fact]
    public void RefusedSignInLeavesTheMenuButtonsOffButPlayStillWorks() {
        // The flag is cleared right after the launch, so only the sign-in at launch is refused.
        PlayGamesPlatform.signInRefused = true;
        try {
            Game.Launch(1);
        } finally {
            PlayGamesPlatform.signInRefused = false;
        }
        Assert.False(GameObject.Find("Achievements").GetComponent<Button>().interactable);
        Assert.DoesNotContain("Leaderboards", Run.Printed(() => Game.Do("leaderboard")));
        Game.Do("play");
        Assert.NotNull(Game.Player());
    }

    [Fact]
    public void ObstaclesComeFromFurtherUpTheListAsDifficultyRises() {
        var player = Run.Play(godMode: true);
        var tile = Run.Ground;
        // Gives the widths of the obstacles the tile has laid out, read from its private list; the
        // width tells which prefab an obstacle came from.
        IEnumerable<float> Widths() => Run.Get<List<Transform>>(tile, "_instantiated").Where(i => i.tag == "Obstacle").Select(i => i.GetComponent<BoxCollider2D>().size.x);
        // Prefabs 0 and 1 at difficulty 0, 3 and 4 at difficulty 1.
        Assert.All(Widths(), width => Assert.True(width < 0.8f));
        Run.Set(player, "_difficulty", 1f);
        // Nine seconds give the ground time to lay out new obstacles at the raised difficulty.
        Game.Wait(9);
        Assert.NotEmpty(Widths());
        Assert.All(Widths(), width => Assert.True(width > 1));
    }

    /// <summary>
    /// 50 − 10 × 5 − 1 = −1, which the total is expected to raise to 0.
    /// </summary>
    [Fact]
    public void ScoreNeverDropsBelowZero() =>
        Assert.Equal(0, new ScoresData { distance = 50, housesMissed = 10, giftsWasted = 1 }.GetTotalScores());
}
