/*
 * Starts the analytics SDK, then sends two custom events, one after 5 seconds and one after 10
 * seconds. The first event carries device and graphics details. The second carries the product
 * name and version set in the Inspector. Each event is marked as sent in PlayerPrefs only when
 * CustomEvent returns Ok, so a rejected send is tried again on a later run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class UnityAnalyticsIntegration : MonoBehaviour {

    // Set ProductName and ProductVersion properties from the Unity Editor Inspector.
    public string ProductName;
    public string ProductVersion;

    // Check sysInfo and productInfo were sent or not. ( PlayerPrefs key name )
    static private string SYSTEM_INFO_NAME = "BELNELIN_SI_CHECK1";
    static private string PRODUCT_INFO_NAME = "BELNELIN_PI_CHECK1";

    void Start()
    {
        // Insert Your Game ID.
        UnityAnalytics.StartSDK ("YOUR_GAME_ID");

        // The two coroutines run independently of each other.
        StartCoroutine(SendSystemInfo(5.0f));
        StartCoroutine(SendProductInfo(10.0f));
    }


    // SEND SYSTEM INFO
    IEnumerator SendSystemInfo(float waitSec)
    {
        yield return new WaitForSeconds(waitSec);

        if(PlayerPrefs.GetInt(SYSTEM_INFO_NAME) != 1){

            Dictionary<string, object> systemInfo = new Dictionary<string, object>();

            systemInfo.Add("deviceModel" , SystemInfo.deviceModel);
            systemInfo.Add("deviceName"  , SystemInfo.deviceName);
            systemInfo.Add("deviceUniqueIdentifier"  , SystemInfo.deviceUniqueIdentifier);
            systemInfo.Add("graphicsDeviceName"  , SystemInfo.graphicsDeviceName);
            systemInfo.Add("graphicsDeviceVendor"  , SystemInfo.graphicsDeviceVendor);
            systemInfo.Add("graphicsDeviceVersion"  , SystemInfo.graphicsDeviceVersion);
            systemInfo.Add("operatingSystem"  , SystemInfo.operatingSystem);
                
            if( UnityAnalytics.CustomEvent("Device", systemInfo) == AnalyticsResult.Ok){

                PlayerPrefs.SetInt(SYSTEM_INFO_NAME , 1);
            }
        }
    }

    // SEND PRODUCT INFO
    IEnumerator SendProductInfo(float waitSec)
    {
        yield return new WaitForSeconds(waitSec);

        // Appending ProductVersion gives each version its own flag, so changing ProductVersion
        // from 1.1 to 1.2 sends the product event again.
        if(PlayerPrefs.GetInt(PRODUCT_INFO_NAME + ProductVersion) != 1){

            Dictionary<string, object> productInfo = new Dictionary<string, object>();

            productInfo.Add("Name" , ProductName);
            productInfo.Add("Version" , ProductVersion);
            
            if( UnityAnalytics.CustomEvent("Product", productInfo) == AnalyticsResult.Ok){

                PlayerPrefs.SetInt(PRODUCT_INFO_NAME + ProductVersion , 1);
            }
        }
    }
}
