/*
 * Plain record a career cell is drawn from: the championship index, ownership and paid-only flags,
 * trophy, name, and a sprite name plus medal text for each of four tracks.
 */
using UnityEngine;

public class CareerScrollerData  
{
	public int index;
	public bool isItemOwned;
	public bool onlyInPaidVersion;
	public string champName;
    public string champButton;
    public string locker;
    public Championship.Medal trophy;
    public string trackName1;
    public string medalImage1;
    public string trackName2;
    public string medalImage2;
    public string trackName3;
    public string medalImage3;
    public string trackName4;
    public string medalImage4;
}
