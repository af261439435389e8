// Stand-in for the ad plug-in's AirScript: logs the call and shows no ad.
public static class AirScript
{
	public static void startAirSmartWallAd() { UnityEngine.Debug.Log("AirScript.startAirSmartWallAd: no ad in this stand-in"); }
}
