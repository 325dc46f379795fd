/*
 * Checks that a scene load asked for while another is pending is refused with a logged error, and
 * that one asked for after it has finished is accepted and runs to its end.
 */
using UnityEngine;
using Xunit;

public class SceneManagerTests : GameTest
{
	[Fact]
	public void A_load_requested_while_another_runs_is_refused_and_the_next_one_is_accepted()
	{
		SceneManager.LoadScene("LoadingScene");
		SceneManager.LoadScene("Pasture");
		Assert.Null(SceneManager.LoadSceneAsync("Pasture"));
		Assert.True(Logged(LogType.Error, "\"Pasture\" can't be loaded"));

		// After one step only the first request has taken effect: the scene is LoadingScene and
		// nothing is still loading.
		StandIn.Step(StandIn.DefaultFrame);
		Assert.Equal("LoadingScene", SceneManager.currentSceneName);
		Assert.False(SceneManager.isLoadingScene);

		AsyncOperation load = SceneManager.LoadSceneAsync("Pasture");
		Assert.NotNull(load);
		StandIn.Run(0.5f);
		Assert.True(load.isDone);
		Assert.Equal("Pasture", SceneManager.currentSceneName);
		Assert.False(SceneManager.isLoadingScene);
	}
}
