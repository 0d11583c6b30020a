/*
 * On Start, this checks the Unity Ads API and only logs when advertising is unsupported or not yet
 * initialized. It never initializes ads itself.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityServicesInitializer : MonoBehaviour 
{

    // Use this for initialization
	void Start () 
	{
	    InitUnityServices();
	}

    private void InitUnityServices()
    {

        if (Advertisement.isSupported)
        {
            if (!Advertisement.isInitialized)
            {
                Debug.Log("Advertisement not initialized");
            }
        }
        else
        {
            Debug.Log("Advertisement not supported");
        }
    }
}
