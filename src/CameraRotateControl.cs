/*
 * Drives a camera rig whose first child holds the Camera. While not cinematic, each LateUpdate
 * applies a decaying yaw speed, clamps the yaw, derives pitch from yaw and writes the stored field
 * of view; a set focusTransform then pulls the rig onto it in any mode. Public methods start
 * LeanTween tweens that move or rotate the rig or its child, animate the field of view, or shake
 * the child. Cinematic shots go through CameraMovement, which hides the HP panel, enters cinematic
 * mode and can stash a yaw in oldY. LateUpdate applies that stash once, the next time it runs
 * outside cinematic mode, which ResetCamera restores.
 */
using UnityEngine;

public class CameraRotateControl : MonoBehaviour
{
	/// <summary>
	/// Set in Start, so it refers to the instance whose Start ran last.
	/// </summary>
	public static CameraRotateControl _current;

	public GameObject target;
	private Vector3 targetPos;

	public float pos;

	/// <summary>
	/// Degrees added to yaw each frame when its magnitude exceeds 0.1; LateUpdate decays it toward
	/// zero by 10 per second.
	/// </summary>
	public float rotateSpdY;
	public float rotateSpdX;

	/// <summary>
	/// Upper bound for pitch; LateUpdate lowers pitch from this as yaw moves away from 180, but not
	/// below 6.
	/// </summary>
	public float camRotX;
    /// <summary>
    /// Written to the child camera every non-cinematic LateUpdate; seeded from that camera in
    /// Start.
    /// </summary>
    public float camPov;

	private bool isDrag;

	private Vector3 lastPos;

	private Vector3 oldPos;

	public Transform focusTransform;

	private float yAdjust;

	private LTDescr shakeTween;

	private GameObject camobj;

	/// <summary>
	/// When true, LateUpdate skips yaw, pitch and field of view handling so tweens keep control;
	/// Zoom, CameraMovement and CameraPosMidBoss set it, and ResetCamera clears it.
	/// </summary>
	private bool isCinematic;

    /// <summary>
    /// Zoom aims at defFoV minus the level, and ResetCamera tweens back to it.
    /// </summary>
    private float defFoV = 47;

    /// <summary>
    /// Last value from UpdateFoV, used as the start point of the next field of view tween.
    /// </summary>
    private float fov = 47f;

    /// <summary>
    /// float.MaxValue marks "nothing stashed"; any other value replaces yaw once in the next
    /// non-cinematic LateUpdate.
    /// </summary>
    private float oldY = float.MaxValue;

	void Start()
	{
		_current = this;
        // Assumes the rig's first child carries the Camera; every child-targeting tween in this
        // class relies on that layout.
        camPov = this.transform.GetChild(0).GetComponent<Camera>().fieldOfView;
	}

	void Update()
	{
	}

	void OnEnable()
	{
		oldPos = this.transform.position;
	}

	void LateUpdate()
	{
		if(!isCinematic)
		{
			Vector3 angles = this.transform.eulerAngles;
			// Speeds within ±0.1 count as zero; the decay below stops inside that band, so the
			// leftover never turns the rig.
			if(Mathf.Abs(rotateSpdY) > 0.1f)
			{
				angles = angles + new Vector3(0, rotateSpdY, 0);
			}

			// Clamp yaw into 75..270: e.g. 300 becomes 270, and 40 becomes 75.
			if(angles.y > 270)
			{
				angles = new Vector3(angles.x, 270, angles.z);
			}
			else if(angles.y < 75 && angles.y >= 0)
			{
				angles = new Vector3(angles.x, 75, angles.z);
			}

			// E.g. a speed of 2 decays into the ±0.1 band in about (2 - 0.1) / 10 = 0.19 s.
			if(rotateSpdY > 0.1f)
			{
				rotateSpdY -= 10f * Time.deltaTime;
			}

			if(rotateSpdY < -0.1f)
			{
				rotateSpdY += 10f * Time.deltaTime;
			}

            // A yaw stashed by CameraMovement or KeepOldY overrides the clamped value once and is
            // then cleared; it is applied after the clamp, so it is not limited to 75..270.
            if (oldY != float.MaxValue) {
                angles.y = oldY;
                oldY = float.MaxValue;
            }
            // xdif is 0 at yaw 180 and 1 at 90 or 270; pitch = camRotX - 12 * xdif, clamped to [6,
            // camRotX]. E.g. camRotX 20 gives pitch 8 at yaw 270 and 14 at yaw 225.
            float xdif = Mathf.Abs(angles.y - 180f) / 90f;
            xdif = camRotX - xdif * 12;
            if (xdif < 6) {
                xdif = 6;
            } else if (xdif > camRotX) {
                xdif = camRotX;
            }
            angles.x = xdif;

			Quaternion from = this.transform.rotation;
			from.eulerAngles = angles;
			this.transform.rotation = from;

			transform.GetChild(0).GetComponent<Camera>().fieldOfView = camPov;
		}

		// Runs whether or not cinematic mode is on, so the rig sits on focusTransform each frame
		// until SetFocus(Vector3) or ResetCamera clears it.
		if(focusTransform != null)
		{
			this.transform.position = focusTransform.position;
		}
	}

	public void Zoom(int level, float dur = 0.5f)
	{
		// Cinematic mode stops LateUpdate from writing camPov over the tween; e.g. level 7 with
		// defFoV 47 tweens from the current fov to 40.
		isCinematic = true;
        LeanTween.value(this.gameObject, UpdateFoV, fov, defFoV + -level, dur);
	}

	public void SetFocus(Vector3 vec, float dur = 0.5f)
	{
		oldPos = this.transform.position;
		// Clearing the followed transform lets this move tween take effect instead of being
		// overridden by LateUpdate.
		focusTransform = null;
		LeanTween.move(this.gameObject, vec, dur);
	}

	public void SetFocus(Transform transform, float yAdjust = 0, float dur = 0.5f)
	{
		oldPos = transform.position;
		this.focusTransform = transform;

		Vector3 vec = transform.position;
		// The rig tweens toward the transform with z forced to 0, then LateUpdate keeps it on the
		// transform's position.
		vec.z = 0;
		LeanTween.move(this.gameObject, vec, dur);
	}

	/// <summary>
	/// LeanTween value callback; keeping fov current lets the next tween start where this one
	/// stopped.
	/// </summary>
	void UpdateFoV(float val)
	{
		fov = val;
		transform.GetChild(0).GetComponent<Camera>().fieldOfView = val;
	}

	public void ResetCamera(float dur = 0.2f)
	{
		// Brings back the HP panel that ShakeCamera and CameraMovement hide.
		if(!GameUIControl._current.pnlHp.activeSelf)
		{
			GameUIControl._current.pnlHp.SetActive(true);
		}

		// Leaving cinematic mode lets LateUpdate resume yaw and pitch control and apply any
		// stashed oldY.
		isCinematic = false;
		focusTransform = null;
		// The rig returns to the current stage object's position, with y fixed at 0.5 and z at 0.
		Vector3 pos = GameControl._current.GetCurrentStage().obj.transform.position;
		pos.z = 0;
		pos.y = 0.5f;
		LeanTween.move(this.gameObject, pos, dur);
        LeanTween.value(this.gameObject, UpdateFoV, fov, defFoV, dur);

        // Child offsets from shakes, pans and the RotateToFront variants return to local (0, 0,
        // -11) in 0.1 s, whatever dur is.
        LeanTween.moveLocalZ(gameObject.transform.GetChild(0).gameObject, -11f, 0.1f);
        LeanTween.moveLocalY(gameObject.transform.GetChild(0).gameObject, 0f, 0.1f);
        LeanTween.moveLocalX(gameObject.transform.GetChild(0).gameObject, 0f, 0.1f);
	}

	public void ShakeCamera()
	{
		GameUIControl._current.pnlHp.SetActive(false);
		// Cancelling first keeps an earlier shake or offset tween from fighting this sequence.
		LeanTween.cancel(this.transform.GetChild(0).gameObject);
		float firstAmp = 0.5f;
		float limit = 0.5f;
		int num = 7;
		bool flag = true;
		for(int i = 0; i<num; i++)
		{
			flag = !flag;
			float amp = Mathf.Lerp(firstAmp, 0, (float)i / num);
			// Seven moves 0.05 s long, spaced 0.5 / 7 ≈ 0.071 s apart; flag flips before each
			// move, so i=0 goes to (-0.5, -0.5), i=1 to about (+0.43, +0.43) and i=6 to about
			// (-0.07, -0.07).
			LeanTween.moveLocal(transform.GetChild(0).gameObject, new Vector3(flag?amp:-amp, flag?amp:-amp, -15.1f), 0.05f).setDelay(i * limit / num);
		}
		// The move back to the centre at z -15.1 is delayed to limit, the end of the sequence.
		LeanTween.moveLocal(transform.GetChild(0).gameObject, new Vector3(0, 0, -15.1f), 0.05f).setDelay(limit);
	}

	/// <summary>
	/// Same alternating pattern as ShakeCamera, with amplitude 0.1 over 0.2 s at z -10; the HP
	/// panel is left as it is.
	/// </summary>
	public void ShakeCameraSmall()
	{
		LeanTween.cancel(this.transform.GetChild(0).gameObject);
		float firstAmp = 0.1f;
		float limit = 0.2f;
		int num = 7;
		bool flag = true;
		for(int i = 0; i<num; i++)
		{
			flag = !flag;
			float amp = Mathf.Lerp(firstAmp, 0.0f, (float)i / num);
			LeanTween.moveLocal(transform.GetChild(0).gameObject, new Vector3(flag?amp:-amp, flag?amp:-amp, -10), 0.05f).setDelay(i * limit / num);
		}
		LeanTween.moveLocal(transform.GetChild(0).gameObject, new Vector3(0, 0, -10), 0.05f).setDelay(limit);
	}

	public void GoToStage(GameObject stage, float time)
	{
		LeanTween.moveLocal(this.gameObject, new Vector3(stage.transform.position.x, 0, 0), time);
	}

	//CameraMovement
	public enum CameraMovementType
	{
		move,
		rotate
	}

	/// <summary>
	/// Shared by the shot presets: picks the rig or, with moveChild, its child camera as the tween
	/// target and focuses on t. A rotate negates the target yaw when isProta is false and stashes
	/// the current yaw in oldY, negated when negativeOldY is set and isProta is false. A move
	/// tweens the chosen object's local position.
	/// </summary>
	void CameraMovement(CameraMovementType movementType,
		Vector3 target,
		float movementTime,
		Transform t,
		bool isProta,
		bool negativeOldY = false, 
		bool moveChild = false
	)
	{
		GameUIControl._current.pnlHp.SetActive(false);
		isCinematic = true;
		if (moveChild == false) {
			camobj = gameObject;
		} else {
            camobj = gameObject.transform.GetChild(0).gameObject;
		}
		SetFocus(t, 0.1f, 0.5f);
		if (movementType == CameraMovementType.rotate) {
            if (!isProta) 
            {
                // E.g. RotateToBack's yaw 270 becomes -270, which is the yaw RotateToFront uses.
                target = new Vector3(target.x, -target.y, target.z);
			}
            if (negativeOldY && !isProta) {
                // E.g. a current yaw of 200 is stashed as -200.
                oldY = -1 * this.transform.eulerAngles.y;
			} else {
                oldY = this.transform.eulerAngles.y;
			}
			LeanTween.rotate(camobj, target, movementTime);
		}
		if (movementType == CameraMovementType.move) {
            LeanTween.moveLocal(camobj, target, movementTime);
        }                                
	}

	public void RotateToBack(Transform t, bool isProta)
	{
        CameraMovement(CameraMovementType.rotate, new Vector3(10, 270, 0), 0.1f, t, isProta);
	}

	public void RotateToFront(Transform t, bool isProta)
	{
        CameraMovement(CameraMovementType.rotate, new Vector3(10, -270, 0), 0.1f, t, isProta);
        // Raises the child camera 1 unit; ResetCamera returns it to 0.
        LeanTween.moveLocalY(gameObject.transform.GetChild(0).gameObject, 1f, 0.1f);
    }

	public void RotateToFrontSlow(Transform t, bool isProta)
	{
		// Slower 0.5 s turn to yaw 225 with oldY negated; the zero-length tweens below set the
		// child's local z to -8 and y to 1.5.
		CameraMovement(CameraMovementType.rotate,new Vector3(15, 225, 0), 0.5f, t, isProta, true);
        LeanTween.moveLocalZ(gameObject.transform.GetChild(0).gameObject, -8f, 0f);
		LeanTween.moveLocalY(gameObject.transform.GetChild(0).gameObject, 1.5f, 0f);
	}

	public void RotateToUp(Transform t, bool isProta)
	{
		// Pitch 60 gives a steep downward view; oldY is negated here as in RotateToFrontSlow.
		CameraMovement(CameraMovementType.rotate, new Vector3(60, 270, 0), 0.1f, t, isProta, true);
	}

	public void Pan(float dur = 0.5f)
	{
		// Pulls the child camera in to local z -5; ZoomOutFromPan sets a caller-given z back in
		// 0.1 s.
		LeanTween.moveLocalZ(gameObject.transform.GetChild(0).gameObject, -5f, dur);
	}

    public void ZoomOutFromPan(float posZ)
	{
		LeanTween.moveLocalZ(gameObject.transform.GetChild(0).gameObject, posZ, 0.1f);
    }
    
    /// <summary>
    /// The presets that follow pass fixed angles or offsets to CameraMovement; the rotate presets
    /// rely on its isProta yaw mirroring, and the move presets move the child camera.
    /// </summary>
    public void RotateCameraBbb1(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(10, -116, 0), 0.1f, t, isProta);
    }

    public void CameraPosBbb1(Transform t, bool isProta)
    {
        // A move target is not mirrored by CameraMovement, so the side is chosen here by the x
        // offset.
        if (isProta)
        {
            CameraMovement(CameraMovementType.move, new Vector3(0.7f, 0.81f, -7.28f), 0.1f, t, isProta, false, true);
        } else
        {
            CameraMovement(CameraMovementType.move, new Vector3(-1f, 1.3f, -7.28f), 0.1f, t, isProta, false, true);
        }
    }

    public void RotateCameraGopal1(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(10, -90, 0), 0.1f, t, isProta);
    }

    public void CameraPosGopal1(Transform t, bool isProta)
    {
        // The rig's own localPosition becomes the child camera's local target.
        CameraMovement(CameraMovementType.move, transform.localPosition, 0.1f, t, true, false, true);
    }

    public void RotateCameraGopal2(Transform t, bool isProta)
    {
        // A duration of 0 makes the turn land almost at once.
        CameraMovement(CameraMovementType.rotate, new Vector3(10, -270, 0), 0, t, isProta);
    }

    public void CameraPosGopal2(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.move, new Vector3(0f, 1f, -5f), 0, t, true, false, true);
    }

    public void RotateCameraGopal2_F(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(10, -90, 0), 0, t, isProta);
    }

    public void CameraPosGopal2_F(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.move, new Vector3(0f, 2f, 0.1f), 0, t, true, false, true);
    }

    public void RotateCameraYaya2(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(10, -270, 0), 0, t, isProta);
    }

    public void CameraPosYaya2(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.move, new Vector3(0f, 1f, -4f), 0, t, true, false, true);
    }

    public void RotateCameraYaya2_F(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(17f, -110.73f, 0), 0, t, isProta);
    }

    public void CameraPosYaya2_F(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.move, new Vector3(1f, 1.3f, -6f), 0, t, true, false, true);
    }

    public void RotateCameraYing1(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(10, -110, 0), 0, t, isProta);
    }

    public void CameraPosYing1(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.move, new Vector3(1.3f, 1.4f, -6f), 0, t, true, false, true);
    }

    public void RotateCameraMiibot1(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(10, -124, 0), 0, t, isProta);
    }

    public void CameraPosMiibot1(Transform t, bool isProta)
    {
        if (isProta)
        {
            CameraMovement(CameraMovementType.move, new Vector3(0.5f, 0.88f, -5f), 0, t, true, false, true);
        }
        else
        {
            CameraMovement(CameraMovementType.move, new Vector3(-0.2f, 0.88f, -5f), 0, t, true, false, true);
        }
    }

    public void RotateCameraRobobot1(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(10, -124, 0), 0, t, isProta);
    }

    public void CameraPosRobobot1(Transform t, bool isProta)
    {
        if (isProta)
        {
            CameraMovement(CameraMovementType.move, new Vector3(0.5f, 0.88f, -5f), 0, t, true, false, true);
        }
        else
        {
            CameraMovement(CameraMovementType.move, new Vector3(-0.2f, 0.88f, -5f), 0, t, true, false, true);
        }
    }

    public void CameraPosRobobot2(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.move, new Vector3(0f, 1f, -4f), 0, t, true, false, true);
    }

    public void RotateCameraFlybot2(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(10, -270, 0), 0, t, isProta);
    }

    public void CameraPosFlybot2(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.move, new Vector3(0f, 1f, -5f), 0, t, true, false, true);
    }

    public void RotateCameraFlybot2_F(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(20, -90, 0), 0, t, isProta);
    }

    public void CameraPosFlybot2_F(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.move, new Vector3(0f, 1.5f, -10f), 0, t, true, false, true);
    }

    public void RotateCameraScylla1(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(20, -132, 0), 0, t, isProta);
    }

    public void RotateCameraDracolith1(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(22, -207, 0), 0, t, isProta);
    }

    public void CameraPosDracolith1(Transform t, bool isProta)
    {
        if (isProta)
        {
            CameraMovement(CameraMovementType.move, new Vector3(1.2f, 1.1f, -9f), 0, t, true, false, true);
        } else
        {
            CameraMovement(CameraMovementType.move, new Vector3(0f, 1.1f, -9f), 0, t, true, false, true);
        }
    }

    public void RotateCameraBBBCrystal2(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(22, -100, 0), 0, t, isProta);
    }

    public void CameraPosBBBCrystal2(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.move, new Vector3(0f, 1.4f, -6f), 0, t, true, false, true);
    }

    public void RotateCameraBBBLightning2(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(10, -111, 0), 0, t, isProta);
    }

    public void CameraPosBBBLightning2(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.move, new Vector3(1.3f, 1.4f, -4f), 0, t, true, false, true);
    }

    public void RotateCameraEarth2(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(27.85f, -90, 0), 0, t, isProta); 
    }

    public void CameraPosBBBEarth2(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.move, new Vector3(0f, 0.5f, -8f), 0, t, true, false, true);
    }

    public void RotateCameraWind2(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.rotate, new Vector3(38.5f, -122.26f, 0), 0, t, isProta);
    }

    public void CameraPosBBBWind2(Transform t, bool isProta)
    {
        CameraMovement(CameraMovementType.move, new Vector3(1.17f, 2f, -8.72f), 0, t, true, false, true);
    }

    /// <summary>
    /// Turns the rig to pitch 18, yaw -270 without going through CameraMovement, so focus, the HP
    /// panel and oldY stay untouched; once done, it slides 8 units along x while easing to pitch
    /// 12, yaw -271.5.
    /// </summary>
    public void CameraPosMidBoss()
    {
        isCinematic = true;
        LeanTween.rotate(gameObject, new Vector3(18, -270, 0), 0.3f).setOnComplete(() =>
		{
            // The base is the rig's world x when the first turn ends.
            LeanTween.moveLocal(gameObject, new Vector3(gameObject.transform.position.x + 8, 0, 0), 0.25f);
            LeanTween.rotate(gameObject, new Vector3(12, -271.5f, 0), 0.25f);
		});
    }

    /// <summary>
    /// Stashes the current yaw so the next non-cinematic LateUpdate uses it instead of the clamped
    /// value.
    /// </summary>
    public void KeepOldY()
    {
        oldY = transform.eulerAngles.y;
    }
}
