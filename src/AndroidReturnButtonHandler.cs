using UnityEngine;

public class AndroidReturnButtonHandler : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Unity passes true when the app goes to background and false on resume.
    /// </summary>
    void OnApplicationPause(bool paused)
    {

    }

}
