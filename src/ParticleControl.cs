/*
 * Plays a particle effect for duration seconds after enabling, then stops it and deactivates the
 * object. With isStay, the effect detaches to the scene root while running and is then put back
 * under its saved parent at its saved local position.
 */
using UnityEngine;

public class ParticleControl : MonoBehaviour
{
    public float duration;
    public bool isStay;

    private float startTime;
    private bool isStarted;

    private Transform parent;
    private Vector3 pos;

    void OnEnable()
    {
        isStarted = true;
        startTime = Time.time;
        if (isStay == true)
        {
            parent = this.transform.parent;
            pos = this.transform.localPosition;
            // Passing true keeps the world position, so the effect no longer moves with its former
            // parent.
            this.transform.SetParent(null, true);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (isStarted == false) return;

        if ((Time.time - startTime) >= duration)
        {
            isStarted = false;
            this.GetComponent<ParticleSystem>().Stop();
            gameObject.SetActive(false);
            if (isStay == true)
            {
                // The parent and local position saved in OnEnable are restored so the next enable
                // starts from the same spot.
                this.transform.SetParent(parent, true);
                this.transform.localPosition = pos;
            }
        }
    }
}
