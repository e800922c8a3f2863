using UnityEngine;

public class hitFXController : MonoBehaviour {
    public AudioClip[] hitFx;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// idx must be a valid index into hitFx; this only sets the clip without playing it.
    /// </summary>
    public void changeAudio(int idx)
    {
        this.GetComponent<AudioSource>().clip = hitFx[idx];
    }
}
