/*
 * Runs the item box scene once from Start. The box drops while the camera dips and shakes, the
 * box's first child rises and its second child is shown, then the first child flies up as the
 * camera pulls back. Each step is chained through LeanTween completion callbacks or Invoke calls
 * by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemGachaAnimationControl : MonoBehaviour {
	public GameObject gachaBox;
	public GameObject mainCamera;
	public GameObject smokeEffect;
	public AudioSource boxLand;
	public AudioSource flyingBox;
	public AudioSource boxOpen1;
	public AudioSource boxOpen2;


	void Start () {
		mainCamera.transform.localPosition = new Vector3(0,1.5f,-7);
		mainCamera.transform.localEulerAngles = new Vector3(-25,0,0);
		gachaBox.transform.localPosition = new Vector3(0,2f,-5.5f);
		Invoke("OpenGacha",0.25f);
		flyingBox.Play();
	}

	void Update() {
		
	}

	/// <summary>
	/// After the shake ends, the open sound and the first child's rise both start 0.35 s later, and
	/// OpenGachaContinue runs 1.25 s later.
	/// </summary>
	void OpenGacha(){
		LeanTween.moveLocalY(gachaBox,0.4f,0.25f).setOnComplete(delegate{
			boxLand.Play();
			flyingBox.Stop();
		});
		LeanTween.rotateX(mainCamera,17.5f,0.25f);
		LeanTween.moveLocal(mainCamera,new Vector3(0,1.15f,-7.5f),0.25f).setOnComplete(delegate{
			smokeEffect.SetActive(true);
			LeanTween.moveLocalY(mainCamera,1.25f,0.05f).setOnComplete(delegate{
				LeanTween.moveLocalY(mainCamera,1.15f,0.05f).setOnComplete(delegate{
					Invoke("PlayBoxOpenAudio",0.35f);
					LeanTween.moveLocalY(gachaBox.transform.GetChild(0).gameObject,0.35f,0.35f).setDelay(0.35f).setOnComplete(delegate{
						gachaBox.transform.GetChild(1).gameObject.SetActive(true);
					});
					Invoke("OpenGachaContinue",1.25f);
				});
			});
		});
	}

	void PlayBoxOpenAudio(){
		boxOpen1.Play();
	}

	void OpenGachaContinue(){
		boxOpen2.Play();
		LeanTween.moveLocalY(gachaBox.transform.GetChild(0).gameObject,3.5f,0.25f);
		LeanTween.rotateX(mainCamera,25,0.25f);
		LeanTween.moveLocal(mainCamera,new Vector3(0,2.6f,-8.5f),0.25f).setOnComplete(delegate{
		});
	}
}
