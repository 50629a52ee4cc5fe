using Xunit;

public class ScoreTests {
    [Fact]
    public void TotalScoreAddsDistanceAndHousesLessMissesAndWasteNeverBelowZero() {
        var scores = new ScoresData { distance = 120, houses = 3, housesMissed = 2, giftsWasted = 4 };
        Assert.Equal(120 + 30 - 10 - 4, scores.GetTotalScores());
        Assert.Equal(0, new ScoresData { distance = 50, housesMissed = 10, giftsWasted = 1 }.GetTotalScores());
    }
}
