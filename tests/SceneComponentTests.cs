using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class SceneComponentTests : GameRun
{
	readonly ITestOutputHelper o;
	public SceneComponentTests(ITestOutputHelper o) { this.o = o; }

	[Fact]
	public void Probe()
	{
		Start();
		var d = PersistentData.Instance;
		o.WriteLine($"ge={d.graphicEnanchements} sh={d.shadows} re={d.reflections} aq={d.autoQuality} garage={d.isGarageVisible} inGame={d.inGame} sleek={(d.sleekRenderPostProcess!=null)}");
		o.WriteLine("QA: " + Object.FindObjectsOfType<QualityAdaption>().Length + " lights " + Object.FindObjectsOfType<Light>().Length + " cv " + (d.currentVehicle != null));
	}
}
