using UnityEngine;

public class QTACircleControl : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    /// <summary>
    /// Asks QTAControl to show the second circle tutorial step.
    /// </summary>
    public void CallTutorial()
    {
        QTAControl._current.PauseCircle(true);
    }
}
