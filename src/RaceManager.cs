using UnityEngine;

/// <summary>
/// Runs a race in the track scene. For now only the members its callers use.
/// </summary>
public class RaceManager : MonoBehaviour
{
	public MyPhysicMaterial[] physicMaterials;
	public RaceAudioManager raceAudioManager;
	public PointsManager pointsManager;
	public MobileCarController mobileCarController;
	public CarCameras carCameras;
	public CarDynamics carDynamics;
	public Drivetrain drivetrain;
	public int indexC;
	public bool isSequencePlaying;

	public void EnablePauseMode()
	{
		Time.timeScale = 0f;
		AudioListener.pause = true;
	}

	public void DisablePauseMode()
	{
		Time.timeScale = 1f;
		AudioListener.pause = false;
	}
}
