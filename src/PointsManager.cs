/*
 * Scores drifts for a car each physics step: a drift angle of at least 10° at enough speed earns
 * points from angle, speed, a growing drift-time factor, a combo multiplier and a proximity factor
 * from short side raycasts toward nearby obstacles. Points build up in partialPoints while the
 * combo runs and are banked into oldTotalPoints when the drift has stopped for two seconds, when a
 * collision hits, or when the race ends. Collision callbacks set shared flags (collision,
 * pointsLost, onCollisionStay) that FixedUpdate reads to show "Combo Lost!" and to block proximity
 * scoring. Start must run first, since it creates the corner markers the raycasts start from and
 * the powers-of-two table.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class PointsManager : MonoBehaviour
{
	public TMP_Text totalPointsText;
	public TMP_Text partialPointsText;
	public TMP_Text TMPproximityFactor;
	public TMP_Text TMPproximityFactorDistance;
	public TMP_Text TMPproximityFactorUnit;
	public GameObject offTrack;
	public GameObject proximityFactorRoot; //evidenziarlo quando > 1
	public TMP_Text comboMultiplier;
	public Image radialSlider;
	public GameObject pointsInfoRoot;

	public Transform proximityArrowFront;
	public Transform proximityArrowRear;

	[HideInInspector]
	public ObscuredInt totalPoints = 0;
	private ObscuredInt oldTotalPoints = 0;
	public ObscuredInt driftComboFactor = 1;
	public int proximityFactor = 1;
	
	private CarDynamics carDynamics;
	private Drivetrain drivetrain;
	private WrongDirectionChecker wrongDirectionChecker;

	public float speedFactor;
	public float driftAngleFactor;
	public float driftTimeFactor;
	public float pointsFactor;
	public int partialPoints;
	public int oldPartialPoints;
	public int deltaPoints;
	
	private float lostComboPoints;
	
	public bool isDrifting;
	public bool driftCombo;
	public float driftAngle;
	public float driftTime;

	public float bestDriftAngle;
	public float bestDriftTime;
	public float bestDriftSpeed;
	public float bestProximity;
	public int bestCombo;

	/// <summary>
	/// Combo thresholds read from this table. Index 0 holds 0, index 1 holds 1 and index i ≥ 2
	/// holds 2^i, so the thresholds run 1000, 4000, 8000 and so on.
	/// </summary>
	public int[] powOf2;

	public float driftTimer;
	public float partialTime2;
	public float collisionTimer;
	public float proximityTimer;
	public float maximumDistanceForProximity = 0.5f;

	private bool proximityRear;
	private bool proximityFront;
	private bool onCollisionStay;

	[HideInInspector]public bool calcPoints = true;
	public bool raceEnded = false;
	public bool comboUpdated = false;

	private Transform myTransform;
	private RaycastHit hit;
	private int layerMask;

	public float hitDistance;

	private GameObject boundPositionRearLeft;
	private GameObject boundPositionRearRight;
	private GameObject boundPositionFrontLeft;
	private GameObject boundPositionFrontRight;
	private Vector3 boundPositionRear;
	private Vector3 boundPositionFront;
	private Quaternion quat;

	private Vector3 castDirectionRear;
	private Vector3 castDirectionFront;

	public bool collision;

	private ParticleSystem slowdownParticles;

	public bool pointsCalcEnabled;

	private float proximityDistance;
	private string unit;

	//variables for driftCombo calculation
	public int k;
	public float nom;
	public float denom;
	public float startPoints;

	public bool pointsLost;
		
	void Start()
	{
		if(proximityArrowRear != null)
		{
			proximityArrowRear.gameObject.SetActive(false);
		}

		if(proximityArrowFront != null)
		{
			proximityArrowFront.gameObject.SetActive(false);
		}

		carDynamics = GetComponent<CarDynamics>();
		drivetrain = GetComponent<Drivetrain>();
		
		wrongDirectionChecker = GetComponent<WrongDirectionChecker>();
		slowdownParticles = Camera.main.gameObject.GetComponentInChildren<ParticleSystem>();
		myTransform = transform;
		// Masks out the car's own layer and "Ignore Raycast", so the proximity rays never hit the
		// car itself.
		layerMask = (1 << gameObject.layer) | (1 << LayerMask.NameToLayer("Ignore Raycast"));
		layerMask = ~layerMask;

		if(totalPointsText != null)
		{
			totalPointsText.text = "0";
		}

		// Rotation is zeroed for a moment so the axis-aligned collider bounds line up with the
		// car's local axes, then put back at the end of Start.
		Vector3 originalEulerAngles = myTransform.eulerAngles;
		myTransform.eulerAngles = new Vector3(0, 0, 0);
		Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
		Collider[] colliders = GetComponentsInChildren<Collider>();
		// With one collider the first one is used, otherwise the second.
		if (colliders.Length == 1){
			bounds = GetComponentsInChildren<Collider>()[0].bounds;
		} else {
			bounds = GetComponentsInChildren<Collider>()[1].bounds;
		}

		// A corner at 95% of the extents, in local space. The other corners mirror its x and z,
		// and each marker is raised by half the vertical extent.
		Vector3 boundPosition = myTransform.InverseTransformPoint(bounds.center - bounds.extents * 0.95f);

		// An existing object with the same name is reused and left where it is, and only missing
		// markers are created.
		boundPositionRearLeft = GameObject.Find("boundPositionRearLeft");
		if(boundPositionRearLeft == null)
		{
			boundPositionRearLeft = new GameObject("boundPositionRearLeft"); 
			boundPositionRearLeft.transform.parent = myTransform;
			boundPositionRearLeft.transform.localPosition = new Vector3(boundPosition.x, boundPosition.y  + bounds.extents.y * 0.5f, boundPosition.z);
		}

		boundPositionRearRight = GameObject.Find("boundPositionRearRight");
		if(boundPositionRearRight == null)
		{
			boundPositionRearRight = new GameObject("boundPositionRearRight"); 
			boundPositionRearRight.transform.parent = myTransform;
			boundPositionRearRight.transform.localPosition = new Vector3(-boundPosition.x, boundPosition.y  + bounds.extents.y * 0.5f, boundPosition.z);
		}

		boundPositionFrontLeft = GameObject.Find("boundPositionFrontLeft");
		if(boundPositionFrontLeft == null)
		{
			boundPositionFrontLeft = new GameObject("boundPositionFrontLeft");
			boundPositionFrontLeft.transform.parent = myTransform;
			boundPositionFrontLeft.transform.localPosition = new Vector3(-boundPosition.x, boundPosition.y+ bounds.extents.y * 0.5f, -boundPosition.z);
		}

		boundPositionFrontRight = GameObject.Find("boundPositionFrontRight");
		if(boundPositionFrontRight == null)
		{
			boundPositionFrontRight = new GameObject("boundPositionFrontRight");
			boundPositionFrontRight.transform.parent = myTransform;
			boundPositionFrontRight.transform.localPosition = new Vector3(boundPosition.x, boundPosition.y + bounds.extents.y * 0.5f, -boundPosition.z);
		}

		myTransform.eulerAngles = originalEulerAngles;

		driftAngle = 0f;

		//datasets of powOf2
		powOf2 = new int[30];

		for(int i = 0; i < powOf2.Length; i++)
		{
			if(i == 0)
			{
				powOf2[i] = 0;
			}
			else if(i == 1)
			{
				powOf2[i] = 1;
			}
			else
			{
				powOf2[i] = (int)Mathf.Pow(2, i);
			}
		}
				
	}
	
	/// <summary>
	/// Clamps the exponent to the last table index (29), so large combo factors keep returning the
	/// same threshold.
	/// </summary>
	private int PowOf2(int power)
	{
		power = Mathf.Min(power, powOf2.Length - 1);
		return powOf2[power];
	}

	void FixedUpdate()
	{
		// Hidden every step and shown again only by the off-track case at the end.
		offTrack.SetActive(false);

		driftAngle = Mathf.Abs(carDynamics.carController.driftAngle);
		
		// Angles under 10°, speeds under 5 and a gear with a negative ratio (reverse) all count as
		// no drift.
		if(driftAngle < 10f || drivetrain.velo < 5.0f || drivetrain.gearRatios[drivetrain.gear] < 0f)
		{
			driftAngle = 0f;
		}

		// Scoring runs only when the car is going the right way, is not behind, has at least one
		// wheel on track and scoring is enabled. Otherwise the multipliers are reset.
		if(!wrongDirectionChecker.wrongDirection && !wrongDirectionChecker.isPlayerBehind && !carDynamics.allWheelsOutOfTrack && pointsCalcEnabled){
 
			driftAngleFactor = driftAngle * 0.1f;
			speedFactor = drivetrain.velo * 0.1f;
			// Example: angle 30° and velo 20 give 3 × 2 = 6 points per step, with the proximity,
			// time and combo factors all at 1.
			pointsFactor = driftAngleFactor * speedFactor * proximityFactor * driftTimeFactor * (int)driftComboFactor * (carDynamics.allWheelsOutOfTrack ? 0 : 1);
		
			oldPartialPoints = partialPoints;

			partialPoints += Mathf.RoundToInt(pointsFactor);

			deltaPoints = partialPoints - oldPartialPoints;

			// The shown total is everything banked so far plus the running combo. Banking later
			// copies this value into oldTotalPoints.
			totalPoints = partialPoints + oldTotalPoints;
		
			totalPointsText.text = totalPoints.ToString();

			if(!raceEnded)
			{
				if(proximityFactor > 1)
				{
					proximityFactorRoot.SetActive(true);

					// Metric shows the gap in whole millimetres. Imperial shows it in inches to
					// two decimals, for example 0.3 m → 11.81.
					if(PersistentData.Instance.UnitKmh)
					{
						proximityDistance = Mathf.Round((hitDistance * 1000));
						unit = PersistentData.Instance.lengthUnitmm;
					}
					else
					{
						proximityDistance = RoundTo((hitDistance * 39.37f), 2);
						unit =  PersistentData.Instance.lengthUnitInch;
					}                

					TMPproximityFactor.text = proximityFactor.ToString();
					TMPproximityFactorDistance.text = proximityDistance.ToString();
					TMPproximityFactorUnit.text = unit;
				}
				else
				{
					proximityFactorRoot.SetActive(false);
				}
			
				comboMultiplier.text = driftComboFactor.ToString();

				// lostComboPoints is nonzero only when a collision cut off a running combo, so
				// the message stays up for the two-second collision window.
				if(lostComboPoints != 0 && collision)
				{	
					pointsLost = true;
					partialPointsText.text = "Combo Lost!";
					radialSlider.fillAmount = 0;
				}
				else if(driftCombo)
				{
					pointsInfoRoot.SetActive(true);
					if(partialPoints != 0)
					{
						partialPointsText.text = partialPoints.ToString();
					}
				}
				else
				{
					pointsInfoRoot.SetActive(false);
					partialPointsText.text = string.Empty;
					radialSlider.fillAmount = 0;
				}
			}
			else
			{
				pointsInfoRoot.SetActive(false);
				partialPointsText.text = string.Empty;
				radialSlider.fillAmount = 0;
			}
			

			if(driftAngle != 0f && !raceEnded)
			{
				isDrifting = true;
				driftCombo = true;
				driftTimer = 0;

				// Rises by 0.15 per second of drifting and is never capped. Once drifting ends it
				// falls back toward 1 at 0.375 per second.
				driftTimeFactor += Time.deltaTime * 0.15f;
		
				if(partialPoints > 0)
				{
					// With factor 1 the first threshold is 1000. Passing it sets startPoints to
					// 1000 and the factor to 2. The next step's denominator is 1000 × 4 = 4000, so
					// the slider fills as (p − 1000) / 3000.
					denom = 1000 * PowOf2((int)driftComboFactor);
					
					if(partialPoints > 1000 * PowOf2((int)driftComboFactor))
					{
						startPoints = 1000 * PowOf2((int)driftComboFactor);
						++driftComboFactor;
					}
				
					radialSlider.fillAmount = (partialPoints - startPoints) / (denom - startPoints);
					
					if(bestCombo < driftComboFactor)
					{
						bestCombo = driftComboFactor;
					}
				}
			}
			else
			{
				// Grace period: past 0.5 s the drift ends, past 1 s the combo panel blinks each
				// tenth of a second, and at 2 s the points are banked.
				if(driftTimeFactor > 1)
				{
					driftTimeFactor -= Time.deltaTime * 0.375f;
				}

				driftTimer += Time.deltaTime;
				if(driftTimer > 0.5f)
				{
					isDrifting = false;
				}

				if(driftTimer > 1f && driftCombo && !raceEnded)
				{
					pointsInfoRoot.SetActive(Mathf.Round(driftTimer * 10) % 2 == 0 ? false : true);	
				}

				// Banks the combo and resets every multiplier. After a collision the panel is left
				// visible so "Combo Lost!" stays on screen.
				if(driftTimer >= 2f || pointsLost || raceEnded) 
				{	
					//salva punteggio precedente
					oldTotalPoints = totalPoints;
					partialPoints = 0;
					oldPartialPoints = 0;
					startPoints = 0;
					driftTimer = 0;
					driftComboFactor = 1;
					driftTimeFactor = 1;
					driftCombo = false;
					if(!pointsLost)
					{
						pointsInfoRoot.SetActive(false);
					}
				}
			}


			if(isDrifting && !raceEnded)
			{
				driftTime += Time.deltaTime;
				if(bestDriftTime < driftTime)
				{
					bestDriftTime = driftTime;
				}

				// velo × 3.6 is taken as km/h, the same conversion a metres-per-second value would
				// use.
				if(bestDriftSpeed < drivetrain.velo * 3.6f)
				{
					bestDriftSpeed = drivetrain.velo * 3.6f;
				}

				if(bestDriftAngle < driftAngle)
				{	
					partialTime2 += Time.deltaTime;

					//if the drift angle remains > than actual best drift angle for a settled time, it becomes the new best value, needed to avoid mistakes with corkscrews
					//and for drifts that begin with big angles that we don't need to include because we're interested in the one when the player is in full control
					if(partialTime2 > 0.25f)
					{	
						bestDriftAngle = driftAngle;
						partialTime2 = 0;
					}

				}
				
				
			}
			else
			{
				driftTime = 0f;
			}

			// The collision state and the lost-combo message are cleared 2 s after the impact.
			if(collision)
			{
				collisionTimer += Time.deltaTime;
				if(collisionTimer > 2.0f)
				{
					collision = false;
					pointsLost = false;
					collisionTimer = 0;
					lostComboPoints = 0;
				}
				
			}

			// The proximity factor is worked out again each step and stays 1 unless the checks
			// below raise it.
			hitDistance = 0;
			proximityFactor = 1;
				
			// The rays go out from the side opposite to the sign of the signed drift angle. A zero
			// angle counts as the left side.
			float driftSign = -Mathf.Sign(carDynamics.carController.driftAngle);
			if(driftSign == 0f){driftSign = 1;}

			if(driftSign > 0)
			{
				boundPositionRear = boundPositionRearLeft.transform.position;
				boundPositionFront = boundPositionFrontLeft.transform.position;
				// Turns the car's forward axis by (90 − angle) about its up axis, so the rays
				// sweep outward from the side as the drift angle grows.
				quat = Quaternion.AngleAxis((90 - driftAngle), myTransform.up);
			}
			else
			{
				boundPositionRear = boundPositionRearRight.transform.position;
				boundPositionFront = boundPositionFrontRight.transform.position;
				quat = Quaternion.AngleAxis((driftAngle - 90), myTransform.up);
			}
			
			castDirectionRear = quat * -myTransform.forward;
			castDirectionFront = quat * myTransform.forward;
			
			Debug.DrawRay(boundPositionRear, castDirectionRear * maximumDistanceForProximity);
			Debug.DrawRay(boundPositionFront, castDirectionFront * maximumDistanceForProximity);


			proximityRear = proximityFront = false;

			// The front ray is cast only if the rear one misses, so hit always describes the ray
			// that struck something.
			if(Physics.Raycast(boundPositionRear, castDirectionRear, out hit, maximumDistanceForProximity, layerMask))
			{
				proximityRear = true;
			}
			else if(Physics.Raycast(boundPositionFront, castDirectionFront, out hit, maximumDistanceForProximity, layerMask))
			{
				proximityFront = true;
			}

			if(proximityRear || proximityFront)
			{
				if (!carDynamics.OneWheelOnAir() && !carDynamics.allWheelsOutOfTrack)
				{

					if(proximityRear)
					{
						Debug.DrawLine(boundPositionRear, hit.point, Color.green);
					}
					else
					{
						Debug.DrawLine(boundPositionFront, hit.point, Color.green);
					}

					hitDistance = hit.distance;
				
					// Proximity only counts during a scoring drift with no collision in progress
					// or contact held. It must last 0.25 s before the bonus, particles and arrows
					// start.
					if(driftAngle > 10f && partialPoints != 0 && !collision && !onCollisionStay)
					{
						proximityTimer += Time.deltaTime;
					
						if(proximityTimer > 0.25f)
						{
							if(slowdownParticles != null && PersistentData.Instance.slowMotionEffect)
							{
								slowdownParticles.Play();
							}

							if(proximityArrowRear != null && proximityRear)
							{
								proximityArrowRear.gameObject.SetActive(true);
								proximityArrowRear.position = boundPositionRear;
								
								proximityArrowRear.localEulerAngles = new Vector3(proximityArrowRear.localEulerAngles.x,
																								(90 - driftAngle) * driftSign, 
																								proximityArrowRear.localEulerAngles.z);
								

								// The arrow's local z scale is set to the measured gap, so its
								// length follows the distance.
								proximityArrowRear.localScale = new Vector3(1, 1, hitDistance);
							}

							if(proximityArrowFront != null && proximityFront)
							{
								proximityArrowFront.gameObject.SetActive(true);
								proximityArrowFront.position = boundPositionFront;

								proximityArrowFront.localEulerAngles = new Vector3(proximityArrowFront.localEulerAngles.x,
																								(90 - driftAngle) * driftSign, 
																								proximityArrowFront.localEulerAngles.z);

								proximityArrowFront.localScale = new Vector3(1, 1, hitDistance);
							}

							if(bestProximity > hitDistance || bestProximity == 0f)
							{
								bestProximity = hitDistance;
							}

							// Example: a 0.3 m gap gives ceil(3.33) = 4, times 2 = 8. Any hit
							// inside the 0.5 m range gives at least 4, and gaps under about 0.04 m
							// hit the cap of 50.
							proximityFactor = Mathf.CeilToInt(1 / hitDistance) * 2;
							if(proximityFactor > 50) proximityFactor = 50;
						}
					}		
				}
				else
				{
					proximityTimer = 0;
					
					if(proximityArrowRear != null)
					{
						proximityArrowRear.gameObject.SetActive(false);
					}

					if(proximityArrowFront != null)
					{
						proximityArrowFront.gameObject.SetActive(false);
					}
					
					if(slowdownParticles != null && PersistentData.Instance.slowMotionEffect)
					{
						slowdownParticles.Stop();
					}
				}
			}
			else
			{
				proximityTimer = 0;
				
				if(proximityArrowRear != null)
				{
					proximityArrowRear.gameObject.SetActive(false);
				}

				if(proximityArrowFront != null)
				{
					proximityArrowFront.gameObject.SetActive(false);
				}
				
				if(slowdownParticles != null && PersistentData.Instance.slowMotionEffect)
				{
					slowdownParticles.Stop();
				}
			}
			
			// && binds tighter than ||, so holding F1 slows time on its own. Time eases between
			// 0.5 and 1 at 5 units per second.
			if(proximityFactor > 1 && PersistentData.Instance.slowMotionEffect || Input.GetKey(KeyCode.F1))
			{			
				if(Time.timeScale > 0.5f)
				{
					Time.timeScale -= 5.0f * Time.deltaTime;
				}
			}
			else
			{
				if(Time.timeScale < 1)
				{
					Time.timeScale += 5.0f * Time.deltaTime;
				}
			}
		}
		else
		{
			// Resets the multipliers but leaves partialPoints alone, so a combo in progress keeps
			// its points and loses only its factors.
			driftComboFactor = 1;
			driftTimeFactor = 1;
			radialSlider.fillAmount = 0;
			TMPproximityFactor.text = string.Empty;
			pointsInfoRoot.SetActive(false);

			// The off-track warning shows only when every wheel is off the track and the car is
			// not going the wrong way.
			if(carDynamics.allWheelsOutOfTrack)
			{
				offTrack.SetActive(true);
			}

			if(wrongDirectionChecker.wrongDirection)
			{
				offTrack.SetActive(false);
			}
		}
	}

	void OnCollisionEnter(Collision collInfo)
	{
		// Only impacts with more than 1 unit of relative speed along the contact normal end a
		// combo. Glancing touches are ignored.
		if(Mathf.Abs(Vector3.Dot(collInfo.contacts[0].normal, collInfo.relativeVelocity)) > 1.0f)
		{
			if(partialPoints != 0 && !collision)
			{
				// Records the combo that was lost, which lets the HUD show "Combo Lost!". A second
				// hit during the same collision window does not overwrite it.
				lostComboPoints = partialPoints * Mathf.Max(driftComboFactor, 1) * proximityFactor;
			}

			//salva punteggio precedente
			oldTotalPoints = totalPoints;
			partialPoints = 0;
			oldPartialPoints = 0;
			driftCombo = false;
			driftComboFactor = 1;
			driftTimeFactor = 1;
			proximityFactor = 1;
			startPoints = 0;
			driftTime = 0;

			if(!Input.GetKey(KeyCode.F1))
			{
				Time.timeScale = 1;
			}

			collision = true;

		}
	}

	/// <summary>
	/// Held true during any contact and read by the proximity check.
	/// </summary>
	void OnCollisionStay()
	{
		onCollisionStay = true;
	}
	void OnCollisionExit()
	{
		onCollisionStay = false;
	}

	//round float with precision
	float RoundTo(float value, int precision)
	{
		// Example: precision 2 gives 100, so 11.811 → round(1181.1) / 100 = 11.81.
		int precise = 1;
		for (int i = 1;i <= precision;i++) precise *= 10;
		return Mathf.Round(value * precise) / precise;
	}
}
