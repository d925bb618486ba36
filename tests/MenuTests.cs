using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
	[Fact]
	public void PlayStartsPlay()
	{
		Game.Launch();
		Assert.StartsWith("refused", Game.Run("click Continue"));
		Game.Run("click Play");
		Assert.Contains("game STATE_PLAY | player STATE_IDLE at (20.0, 0.0, 0.0)", Game.Run("50 d"));
		Assert.False(GameManager.itself.start_screen.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}
}
