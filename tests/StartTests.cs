/*
 * Starts the game and checks that it lands in scene 1 with a single PersistentData holding a
 * "Drifter_" player name, then reloads the scene and restarts to check that the instance and the
 * name persist.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameRun
{
	[Fact]
	public void GameStartsIntoTheMenuAndKeepsThePlayer()
	{
		Start();
		Assert.Equal(1, Application.loadedLevel);
		PersistentData data = PersistentData.Instance;
		Assert.NotNull(data);
		string name = data.playerName;
		Assert.StartsWith("Drifter_", name);

		SceneManager.LoadScene(1);
		Engine.Frames(5);
		Assert.Same(data, PersistentData.Instance);
		Assert.Single(Object.FindObjectsOfType<PersistentData>());

		Restart();
		Assert.Equal(name, PersistentData.Instance.playerName);
	}
}
