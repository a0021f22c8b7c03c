/*
 * Plays a scripted round through Play and checks, via QuestController's achievement counters, how
 * three differently made shakes are counted.
 */
using Xunit;

public class BuildTests
{
    [Fact]
    public void ShakesServedInARoundCountByTheirColourSetInAnyOrder()
    {
        Play.Start();
        // Three shakes are served a second apart, and the long final wait gives the game time to
        // credit them.
        Play.Lines("GameControl.PlayButton", "wait 1", "serve shake 2 0", "wait 1", "serve shake 0 2 3", "wait 1", "serve shake 0", "wait 70");

        Assert.Equal(1, Achievement(QuestController.Objective.Orange));
        Assert.Equal(1, Achievement(QuestController.Objective.WhiteOrange));
        Assert.Equal(1, Achievement(QuestController.Objective.Red));
        Assert.Equal(3, Achievement(QuestController.Objective.Smoothie));
    }

    static int Achievement(QuestController.Objective objective)
    {
        return QuestController.achievements.Find(a => a.objective == objective).progression.content;
    }
}
