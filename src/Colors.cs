/*
 * Holds the body and rim colour lists filled in the Inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;
using CodeStage.AntiCheat.Storage;
    
public class Colors : MonoBehaviour
{
	public BodyColor[] bodyColors;
	public RimColor[] rimColors;
}
