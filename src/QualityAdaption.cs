/*
 * Lowers graphics settings one step at a time while the frame rate stays low. Update feeds each
 * frame's 1/deltaTime into a running mean. The AdaptQuality coroutine wakes every timeIntervall
 * seconds and, in the garage or in game, turns off one feature per wake, in the order post
 * processing, shadows, reflections. It saves the options after each change. The mean is reset
 * after each check, so each decision uses only the last interval's frames. Once nothing is left to
 * turn off, the component disables itself.
 */
using UnityEngine;
using System.Collections;

public class QualityAdaption : MonoBehaviour {
	private int numberOfDataPoints;
	private float currentAverageFps;
	private float oldAverageFps;
	private float averageFps;
	private float deltaFps;
	public float timeIntervall = 2f;
	private int stability;
	private bool lastMovementWasDown;
	private int flickering;
	public float lowerFPSThreshold = 25f;
	private WaitForSeconds waitInterval;
	private string postEffectText = string.Empty;

	void OnEnable(){
		// The wait is cached at enable time, so a later change to timeIntervall only applies after
		// re-enabling.
		waitInterval = new WaitForSeconds(timeIntervall);
		StartCoroutine ("AdaptQuality");
	}

	void Update (){
		if(Time.deltaTime != 0)//on comingsoon splash this becomes infinity
			averageFps = UpdateCumulativeAverageFPS (1f / Time.deltaTime);
	}

	/// <summary>
	/// Incremental mean: after two frames averaging 30, a frame at 60 gives 30 + (60-30)/3 = 40.
	/// </summary>
	float UpdateCumulativeAverageFPS (float newFPS){
		numberOfDataPoints ++;
		currentAverageFps += (newFPS - currentAverageFps) / numberOfDataPoints;
		return currentAverageFps;
	}

	IEnumerator AdaptQuality (){
		// autoQuality is checked again after each wait, so turning it off ends the coroutine without
		// lowering anything more.
		while (PersistentData.Instance.autoQuality){
			yield return waitInterval;
			if (!PersistentData.Instance.autoQuality)
				break;
			if(oldAverageFps != 0)
				deltaFps = averageFps - oldAverageFps;
			oldAverageFps = averageFps;
			// A zero average means no frame has been measured yet, so no step is taken.
			if(averageFps < lowerFPSThreshold && averageFps != 0)
			{
				if(PersistentData.Instance.isGarageVisible || PersistentData.Instance.inGame) {
					if(PersistentData.Instance.graphicEnanchements && PersistentData.Instance.sleekRenderPostProcess != null){
						PersistentData.Instance.graphicEnanchements = false;
						postEffectText = "sleekRenderPostProcess";
						stability--;
						OptionsManager.Instance.UpdateVisuals();
						OptionsManager.Instance.SaveOptionsToPlayerPrefsObscured();
						if(Debug.isDebugBuild)
						Debug.Log ("Reducing Quality Level, now " + postEffectText + " is disabled");
					} else if(PersistentData.Instance.shadows){
						PersistentData.Instance.shadows = false;
						stability--;
						OptionsManager.Instance.UpdateVisuals();
						OptionsManager.Instance.SaveOptionsToPlayerPrefsObscured();
						if(Debug.isDebugBuild)
						Debug.Log ("Reducing Quality Level, now soft shadows is disabled");
					} else if(PersistentData.Instance.reflections) {
						PersistentData.Instance.reflections = false;
						stability--;
                        OptionsManager.Instance.UpdateCar();
                        OptionsManager.Instance.SaveOptionsToPlayerPrefsObscured();
                        if (Debug.isDebugBuild)
							Debug.Log ("Reducing Quality Level, now reflections are disabled");
					} else {
						if(Debug.isDebugBuild)
							Debug.Log ("Nothing else to do, stopping");
						// Both stopping the coroutine and disabling the component end adaptation
						// until it is enabled again.
						StopCoroutine ("AdaptQuality");
						this.enabled = false;
					}
				} else {
					if(!PersistentData.Instance.graphicEnanchements && !PersistentData.Instance.shadows && !PersistentData.Instance.reflections) {
						if(Debug.isDebugBuild)
							Debug.Log ("Nothing else to do, stopping");
						StopCoroutine ("AdaptQuality");
						this.enabled = false;
					}
				}

			} else if(!PersistentData.Instance.graphicEnanchements && !PersistentData.Instance.shadows && !PersistentData.Instance.reflections) {
				if(Debug.isDebugBuild)
					Debug.Log ("Nothing else to do, stopping");
				StopCoroutine ("AdaptQuality");
				this.enabled = false;
			}
			numberOfDataPoints = 0;
			currentAverageFps = 0;
		}
	}
}    
