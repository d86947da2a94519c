// The track scenes (build index = a track's levelIndex - 1). Placeholder until the race part is built.
public static class TrackScene
{
	public static void Register() { }
}
