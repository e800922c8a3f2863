/*
 * Runs a side-scrolling mini-game on UI objects: two ground pieces scroll left and wrap around,
 * obstacles are reused from a pool at random intervals, and the score rises with time. OnEnable
 * builds the pool and starts play. Update advances the timer, score and ground only while
 * isPlaying is true. GameOver clears isPlaying, after which PlayerJump calls ResetGame instead of
 * jumping.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniGameController : MonoBehaviour
{
    /// <summary>
    /// Assigned in OnEnable, so it holds the most recently enabled instance.
    /// </summary>
    public static MiniGameController _current;

    public GameObject movGround1, movGround2, mainBG, baseObject, Player, obstacle, jumpBtn, fallEffect, tutHand;
    public Text mgScoreText;
    public GameObject txtGameOver;

    public List<GameObject> obstaclePooling;
    public List<Sprite> batus;
    public float mgTimer,length,delay;
    public float speed = 1;
    public float mgScore = 0;

    public bool isPlaying;

    public Vector3 playerPos;

    // Use this for initialization
    void Start()
    {
    }

    void OnEnable()
    {
        LeanTween.delayedCall(3, () =>
        {
            tutHand.SetActive(false);
        });

        _current = this;
        mgScore = 0;
        mgScoreText.text = mgScore.ToString();
        length = baseObject.GetComponent<RectTransform>().rect.width;
        playerPos = Player.GetComponent<RectTransform>().anchoredPosition;
        // Each enable instantiates five inactive obstacles and appends them to the pool.
        for (int i = 0; i < 5; i++)
        {
            var obs = Instantiate(obstacle);
            obs.transform.localPosition = Vector3.zero;

            obs.SetActive(false);
            obstaclePooling.Add(obs);
        }
        // The integer overload excludes the upper bound, so delay is 1, 2 or 3 seconds.
        delay = Random.Range(1, 4);

        isPlaying = true;
        txtGameOver.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (isPlaying) {
            mgTimer += Time.deltaTime;
            // Four points per second: after 2.5 s the score is 10, shown rounded by F0.
            mgScore += Time.deltaTime * 4;
            mgScoreText.text = mgScore.ToString("F0");
            if(mgTimer > delay) {
                mgTimer = 0;

                SpawnObs();
            }
            // Ground moves left 480 × speed units per second; speed starts at 1 and becomes 2
            // after ResetGame.
            movGround1.GetComponent<RectTransform>().anchoredPosition += new Vector2(-480 * speed, 0)*Time.deltaTime;
            movGround2.GetComponent<RectTransform>().anchoredPosition += new Vector2(-480 * speed, 0) * Time.deltaTime;
            if (movGround1.GetComponent<RectTransform>().anchoredPosition.x < -length)
            {
                ResetPos(movGround1);
            }
            if (movGround2.GetComponent<RectTransform>().anchoredPosition.x < -length)
            {
                ResetPos(movGround2);
            }
        }
    }
    public void ResetPos(GameObject x)
    {
        // Adding two widths moves a piece that has left the screen to the far side of its partner,
        // e.g. with length 800 a piece at -801 moves to 799.
        Vector2 pos = new Vector2(length * 2, 0);
        x.GetComponent<RectTransform>().anchoredPosition += pos;
    }

    public void PlayerJump()
    {
        if (isPlaying)
        {
            Player.GetComponent<Animator>().SetBool("isJump", true);
            jumpBtn.GetComponent<Button>().interactable = false;
            // Rises to the base height in 0.4 s, then ping-pongs back once; the button stays
            // disabled until the tween completes, so a jump cannot restart in mid-air.
            LeanTween.moveY(Player.GetComponent<RectTransform>(), baseObject.GetComponent<RectTransform>().rect.height, 0.4f).setLoopPingPong(1).setEase(LeanTweenType.easeOutQuad).setOnComplete(() =>
            {
                jumpBtn.GetComponent<Button>().interactable = true;
            Player.GetComponent<Animator>().SetBool("isJump", false);
            });
        }else
        {
            Debug.Log("reset");
            // Once play has stopped, the jump button restarts the game.
            ResetGame();
        }

    }

    public void SpawnObs()
    {
        delay = Random.Range(1, 4);
        int randomBatu = Random.Range(0,batus.Count);
        // Reuses the first inactive obstacle; if all pooled obstacles are active, nothing spawns
        // this time.
        foreach (var rack in obstaclePooling)
        {
            if(!rack.activeInHierarchy)
            {
                rack.SetActive(true);
                rack.transform.SetParent(mainBG.transform);
                // Starts 15 units past the base width, 45 units below the player's starting y.
                rack.GetComponent<RectTransform>().anchoredPosition = new Vector3(baseObject.GetComponent<RectTransform>().rect.width + 15, playerPos.y - 45, playerPos.z);
                rack.GetComponent<RectTransform>().localScale = Vector2.one;
                // A random index of 0 or 1 picks that sprite; any other value picks index 2.
                rack.GetComponent<Image>().sprite = batus[randomBatu==0?0:randomBatu==1?1:2];
                break;
            }
        }
    }


    public void GameOver()
    {
        isPlaying = false;
        Player.GetComponent<Animator>().SetBool("isDead", true);
        // Grows the fall effect to the player's width on both axes in 0.2 s, then fades it out in
        // 0.2 s.
        LeanTween.scale(fallEffect.GetComponent<RectTransform>(), new Vector2(Player.GetComponent<RectTransform>().rect.width,Player.GetComponent<RectTransform>().rect.width), 0.2f).setOnComplete(()=>
       {
           LeanTween.alpha(fallEffect.GetComponent<RectTransform>(), 0, 0.2f);

       });
        speed = 0;
        txtGameOver.SetActive(true);
    }
    public void ResetGame()
    {
        txtGameOver.SetActive(false);
        foreach (var rack in obstaclePooling)
        {
            if (rack.activeSelf)
            {
                rack.SetActive(false);
            }
        }


        // Restores the fall effect's alpha and scale changed by GameOver.
        LeanTween.alpha(fallEffect.GetComponent<RectTransform>(), 1, 0);
        fallEffect.transform.localScale = Vector2.one;
        jumpBtn.GetComponent<Button>().interactable = true;
        mgTimer = 0;
        Player.GetComponent<Animator>().SetBool("isDead", false);
        Player.GetComponent<Animator>().Play("Run");
        speed = 2;
        mgScore = 0;
        isPlaying = true;
    }


}
