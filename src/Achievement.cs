using UnityEngine;

/// <summary>
/// Empty component; the achievement logic itself sits in AchievementModel.
/// </summary>
public class Achievement : MonoBehaviour {
    // Use this for initialization
    void Start () 
    {
       
    }

    // Update is called once per frame
    void Update ()
    {
    }
}
