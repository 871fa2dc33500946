/*
 * Shows either the presentVersion or the missVersion objects of an obstacle and swaps them on
 * every reality change. Start finds the CambioLayer by tag, applies the starting side from
 * isOnFirstLayer and subscribes React to LayerCambiato. React then flips isNowInLayerOne and
 * activates the matching list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstacleScript : MonoBehaviour
{

    [Space]
    public List<GameObject> presentVersion;
    public List<GameObject> missVersion;
    public bool isOnFirstLayer = true;

    public CambioLayer layerManager;

    private bool isNowInLayerOne;
    void Start()
    {
        // Needs an object tagged CambioLayer in the scene, or the GetComponent call fails.
        layerManager = GameObject.FindGameObjectWithTag("CambioLayer").GetComponent<CambioLayer>();
        SetupObstacle();
        layerManager.LayerCambiato += React;
        // Starts the toggle on the side SetupObstacle showed, so the first event flips it.
        // Example: with isOnFirstLayer true, presentVersion shows at start and missVersion shows
        // after the first switch.
        isNowInLayerOne = isOnFirstLayer;
    }

    void React()
    {
        isNowInLayerOne = !isNowInLayerOne;

        if (isNowInLayerOne)
        {
            foreach (GameObject item in presentVersion)
            {
                item.SetActive(true);
            }
            foreach (GameObject item in missVersion)
            {
                item.SetActive(false);
            }
        }
        else
        {
            foreach (GameObject item in presentVersion)
            {
                item.SetActive(false);
            }
            foreach (GameObject item in missVersion)
            {
                item.SetActive(true);
            }
        }
    }
 
    public void SetupObstacle()
    {
        if (isOnFirstLayer)
        {
            foreach (GameObject item in presentVersion)
            {
                item.SetActive(true);
            }
            foreach (GameObject item in missVersion)
            {
                item.SetActive(false);
            }
        }
        else {
            foreach (GameObject item in presentVersion)
            {
                item.SetActive(false);
            }
            foreach (GameObject item in missVersion)
            {
                item.SetActive(true);
            }
        }
    }
}
