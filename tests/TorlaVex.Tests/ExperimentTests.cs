/*
 * These tests run Experiment.InitializeExperiments on a fresh simulated machine and read
 * TrailCount, the free-trial count, for each role in the roles file. They are in the "Sdk"
 * collection, so they never run alongside other tests that change the shared store folder and
 * roles file.
 */
namespace TorlaVex.Tests;

[Collection("Sdk")]
public class ExperimentTests
{
    private static int RunExperiments()
    {
        var experiment = new Experiment.Experiment();
        experiment.InitializeExperiments();
        return experiment.TrailCount;
    }

    [Theory]
    [InlineData("A", 3)]
    [InlineData("B", 3)]
    [InlineData("E", 3)]
    [InlineData("D", 0)]
    [InlineData("F", 1)]
    [InlineData("C", 1)]
    public void FirstRunSetsTheFreeTrialCountByRole(string role, int expected)
    {
        Sdk.NewMachine(role);

        Assert.Equal(expected, RunExperiments());
    }

    [Fact]
    public void LaterStartKeepsTheCount()
    {
        Sdk.NewMachine("A");
        Sdk.InstalledDaysAgo(1);
        // A stored count with an install date one day back is a later start, so the role's
        // first-run count is not applied.
        Sdk.Store.Set("FreeTrial", 2);

        Assert.Equal(2, RunExperiments());
    }

    [Theory]
    [InlineData(2, null, 1)]
    [InlineData(2, 1, 1)]
    [InlineData(3, null, 0)]
    public void RoleCAddsOneACalendarDayWithinThreeDaysOfInstall(int installedDaysAgo, int? grantedDaysAgo, int added)
    {
        Sdk.NewMachine("C");
        Sdk.InstalledDaysAgo(installedDaysAgo);
        Sdk.Store.Set("FreeTrial", 2);
        if (grantedDaysAgo.HasValue)
            Sdk.Store.Set("CouponFreeTrial", DateTime.Now.AddDays(-grantedDaysAgo.Value));

        Assert.Equal(2 + added, RunExperiments());
        // The second run must give the same count, so the extra day is added at most once per
        // calendar day.
        Assert.Equal(2 + added, RunExperiments());
    }
}
