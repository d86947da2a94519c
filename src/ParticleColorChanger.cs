/*
 * Colours a start or end marker particle system once on wake, based on the selected track's
 * direction, then plays it.
 */
#pragma warning disable 0108
using UnityEngine;


public class ParticleColorChanger : MonoBehaviour {

	public ParticleType particleType = ParticleType.StartRace;

	public Color startRaceColor;
	public Color endRaceColor;

	public enum ParticleType {
		StartRace,
		EndRace
	};

	// Use this for initialization
	void Awake () {
		ParticleSystem particle = GetComponent<ParticleSystem> ();
		// On an inverse-direction track the colours swap, so the start marker shows the end
		// colour.
		if (PersistentData.Instance.tracks [PersistentData.Instance.selectedTrack].inverseDirection) {
			if (particleType == ParticleType.StartRace) {
				particle.startColor = endRaceColor;
			}else{
				particle.startColor = startRaceColor;
			}
		} else {
			if (particleType == ParticleType.StartRace) {
				particle.startColor = startRaceColor;
			}else{
				particle.startColor = endRaceColor;
			}
		}
		particle.Play ();
	}
}
