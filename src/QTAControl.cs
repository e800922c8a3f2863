/*
 * Runs four timing mini-games (circle, roullette, series and bar) on shared UI objects and reports
 * each outcome through one QTAResult callback. The results are 1 for perfect, 2 for great and 0
 * for a miss, except that a circle miss reports 3. ShowQTA resets state and shows a panel,
 * OnQTAClicked and OnQTASeries score taps, and DismissQTA hides every panel and finalizes bar,
 * series and roullette outcomes. The circle mode and PauseCircle also run a one-time first-level
 * tutorial by setting Time.timeScale. The current type, miss flag and bar values are fields shared
 * across all these calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class QTAControl : MonoBehaviour
{
    /// <summary>
    /// precision is 1 for perfect, 2 for great, 0 for a miss, or 3 for a circle miss. The banner
    /// shown follows the same value.
    /// </summary>
    public delegate void QTAResult(int precision);
    private QTAResult onResult;

    public enum QTAType
    {
        circle,
        roullette,
        series,
        bar
    }

    /// <summary>
    /// Set in Start; until then the static field is null for callers such as the circle tutorial
    /// hook.
    /// </summary>
    public static QTAControl _current;

    public GameObject qtaCircle;

    public GameObject qtaSeries;
    public GameObject series1;
    public GameObject series2;
    public GameObject series3;
    public GameObject series4;

    public GameObject qtaRoullette;

    public GameObject qtaBar;

    public GameObject perfectBanner;
    public GameObject greatBanner;
    public GameObject missBanner;

    private QTAType type;

    /// <summary>
    /// Stays true until the player does something that counts. DismissQTA uses it to report a miss
    /// only once for series and roullette.
    /// </summary>
    private bool isMiss = true;

    /// <summary>
    /// isQtaDone records that the circle tutorial has finished so it never reappears. isQtaTutorial
    /// blocks circle taps while the tutorial is showing.
    /// </summary>
    private bool isQtaDone;
    private bool isQtaTutorial;

    /// <summary>
    /// barTime is the visible countdown in seconds from 3. barFill is the player's level, which
    /// decays while positive and is raised by taps.
    /// </summary>
    private float barTime = 3;
    private float barFill = 5;

    /// <summary>
    /// series is the last button tapped in order (0 to 4). startSeries is when the series round
    /// began.
    /// </summary>
    private int series;
    private float startSeries;

    // Use this for initialization
    void Start()
    {
        _current = this;
    }
    void Update()
    {
        // Runs every frame whatever mode is active, so the bar values keep changing even while the
        // bar is hidden. ShowQTA resets them.
        barTime -= Time.deltaTime;
        // Fill goes from 1 at 3 seconds down to 0; for example, 1.5 seconds left shows half.
        qtaBar.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<Image>().fillAmount = barTime / 3;

        // barFill decays only while positive, so it can dip just below 0 once and then stays there
        // until taps raise it.
        if (barFill > 0)
        {
            barFill -= Time.deltaTime;
        }
        // The level maps into the fill range 0.48 to 0.82; for example, barFill 5 gives 0.48 +
        // 0.34 * 0.5 = 0.65.
        qtaBar.transform.GetChild(0).GetChild(1).GetChild(0).GetComponent<Image>().fillAmount = 0.48f + (0.34f * (barFill / 10));
    }

    public void DismissQTA()
    {
        qtaCircle.SetActive(false);
        qtaSeries.SetActive(false);
        qtaRoullette.SetActive(false);
        qtaBar.SetActive(false);

        // The bar is scored only here, when it is dismissed. For example, barFill 9 is perfect,
        // 6.5 is great, and 5 or below is a miss.
        if (type == QTAType.bar)
        {
            var precision = 0;
            if (barFill > 8)
            {
                precision = 1;
            }
            else if (barFill > 5)
            {
                precision = 2;
            }
            onResult(precision);
            if (precision == 1)
            {
                perfectBanner.GetComponent<Animator>().SetTrigger("show");
            }
            else if (precision == 2)
            {
                greatBanner.GetComponent<Animator>().SetTrigger("show");
            }
            else
            {
                missBanner.GetComponent<Animator>().SetTrigger("show");
            }
        }
        else if (type != QTAType.circle)
        {
            if (isMiss == true)
            {
                missBanner.GetComponent<Animator>().SetTrigger("show");
                if (onResult != null)
                {
                    onResult(0);
                }
                // Cleared so that a second dismissal does not report the miss again.
                isMiss = false;
            }
        }
    }

    public void ShowQTA(QTAType qtaType, QTAResult onResult)
    {
        // Every new round starts as a miss until OnQTAClicked or a completed series clears the
        // flag.
        isMiss = true;

        this.onResult = onResult;

        type = qtaType;

        if (qtaType == QTAType.circle)
        {
            qtaCircle.GetComponent<Animator>().speed = 1;
            qtaCircle.SetActive(true);
            qtaCircle.GetComponent<Animator>().Play("CircleMove");

            // Only on the first level during the tutorial, and only until PauseCircle marks it
            // done. The game pauses and tutorials[8] is shown while circle taps are blocked.
            if (GameControl.isTutorial == true && GameControl.lvlIdx == 0 && isQtaDone == false)
            {
                GameControl._current.pnlTutorial.SetActive(true);
                GameControl._current.isTutorialPause = true;
                GameControl._current.tutorials[8].SetActive(true);
                Time.timeScale = 0;
                isQtaTutorial = true;
            }
        }
        if (qtaType == QTAType.series)
        {
            // Series counts as missed until all four buttons are tapped; a wrong tap dismisses.
            isMiss = true;
            startSeries = Time.time;
            series = 0;
            // Integer Random.Range excludes the upper bound: x is -600 to 599, and y is -150 to
            // 299 for the first button and -300 to 299 for the others.
            var moveSeries1x = Random.Range(-600, 600);
            var moveSeries1y = Random.Range(-150, 300);
            series1.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveSeries1x, moveSeries1y);
            series1.GetComponent<Button>().interactable = true;
            var moveSeries2x = Random.Range(-600, 600);
            var moveSeries2y = Random.Range(-300, 300);
            // Rerolls until each new button is at least 250 units from every button already
            // placed, so no two buttons of the series overlap.
            while (Vector2.Distance(new Vector2(moveSeries1x, moveSeries1y), new Vector2(moveSeries2x, moveSeries2y)) < 250)
            {
                moveSeries2x = Random.Range(-600, 600);
                moveSeries2y = Random.Range(-300, 300);
            }
            series2.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveSeries2x, moveSeries2y);
            series2.GetComponent<Button>().interactable = true;
            var moveSeries3x = Random.Range(-600, 600);
            var moveSeries3y = Random.Range(-300, 300);
            while (Vector2.Distance(new Vector2(moveSeries1x, moveSeries1y), new Vector2(moveSeries3x, moveSeries3y)) < 250 ||
                   Vector2.Distance(new Vector2(moveSeries2x, moveSeries2y), new Vector2(moveSeries3x, moveSeries3y)) < 250)
            {
                moveSeries3x = Random.Range(-600, 600);
                moveSeries3y = Random.Range(-300, 300);
            }
            series3.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveSeries3x, moveSeries3y);
            series3.GetComponent<Button>().interactable = true;
            var moveSeries4x = Random.Range(-600, 600);
            var moveSeries4y = Random.Range(-300, 300);
            while (Vector2.Distance(new Vector2(moveSeries1x, moveSeries1y), new Vector2(moveSeries4x, moveSeries4y)) < 250 ||
                   Vector2.Distance(new Vector2(moveSeries2x, moveSeries2y), new Vector2(moveSeries4x, moveSeries4y)) < 250 ||
                   Vector2.Distance(new Vector2(moveSeries3x, moveSeries3y), new Vector2(moveSeries4x, moveSeries4y)) < 250)
            {
                moveSeries4x = Random.Range(-600, 600);
                moveSeries4y = Random.Range(-300, 300);
            }
            series4.GetComponent<RectTransform>().anchoredPosition = new Vector2(moveSeries4x, moveSeries4y);
            series4.GetComponent<Button>().interactable = true;
            qtaSeries.SetActive(true);
        }
        if (qtaType == QTAType.roullette)
        {
            qtaRoullette.SetActive(true);
        }
        // Each bar round restarts with barFill 5, just at the great threshold, and with 3 seconds
        // on the timer.
        if (type == QTAType.bar)
        {
            qtaBar.SetActive(true);

            barFill = 5;
            barTime = 3;
        }
    }

    public void OnQTAClicked()
    {
        // While the circle tutorial is up, taps are ignored so the pause cannot be scored.
        if (isQtaTutorial == true) return;

        if (onResult != null)
        {
            var precision = 0;
            if (type == QTAType.circle)
            {
                isMiss = true;
                qtaCircle.GetComponent<Animator>().speed = 0;
                var circleScale = qtaCircle.transform.GetChild(1).localScale.x;
                // Scored by the frozen scale of the ring child: between 6.24 and 6.7 is perfect,
                // and 5.5 to 7.5 is great. For example, 7.0 gives great, and 8.0 gives 3.
                if (circleScale < 6.7f && circleScale > 6.24)
                {
                    precision = 1;
                }
                else if (circleScale < 7.5f && circleScale > 5.5f)
                {
                    precision = 2;
                }
                else
                {
                    precision = 3;
                }
                onResult(precision);

                if (precision == 1)
                {
                    perfectBanner.GetComponent<Animator>().SetTrigger("show");
                }
                else if (precision == 2)
                {
                    greatBanner.GetComponent<Animator>().SetTrigger("show");
                }
                else
                {
                    missBanner.GetComponent<Animator>().SetTrigger("show");
                }
            }
            if (type == QTAType.series)
            {
                // OnQTASeries reaches here with isMiss false only after all four buttons are
                // tapped in order. Finishing within 1.25 seconds of ShowQTA is perfect; later is
                // great.
                if (isMiss == true)
                {
                    precision = 0;
                }
                else if (Time.time - startSeries > 1.25f)
                {
                    precision = 2;
                }
                else
                {
                    precision = 1;
                }
                onResult(precision);

                if (precision == 1)
                {
                    perfectBanner.GetComponent<Animator>().SetTrigger("show");
                }
                else if (precision == 2)
                {
                    greatBanner.GetComponent<Animator>().SetTrigger("show");
                }
                else
                {
                    missBanner.GetComponent<Animator>().SetTrigger("show");
                }
            }
            if (type == QTAType.roullette)
            {
                // Clearing isMiss first means the later DismissQTA reports nothing for this round.
                isMiss = false;
                var posX = qtaRoullette.transform.GetChild(0).GetChild(1).GetComponent<RectTransform>().anchoredPosition.x;
                precision = 0;
                // Scored by the marker's anchored x: 315 to 355 is perfect, and 280 to 400 is
                // great. For example, 370 gives great and 250 a miss.
                if (posX >= 315 && posX <= 355)
                {
                    precision = 1;
                }
                else if (posX >= 280 && posX <= 400)
                {
                    precision = 2;
                }

                onResult(precision);
                if (precision == 1)
                {
                    perfectBanner.GetComponent<Animator>().SetTrigger("show");
                }
                else if (precision == 2)
                {
                    greatBanner.GetComponent<Animator>().SetTrigger("show");
                }
                else
                {
                    missBanner.GetComponent<Animator>().SetTrigger("show");
                }
            }
            if (type == QTAType.bar)
            {
                // Each bar tap adds half a unit against the decay of one unit per second; the
                // result is read in DismissQTA.
                barFill += 0.5f;
            }
        }
    }

    public void OnQTASeries(int num)
    {
        Debug.Log(num);
        // Buttons must be tapped as 1, 2, 3, 4. Any other number ends the round, and DismissQTA
        // reports 0.
        if (num != series + 1)
        {
            isMiss = true;
            this.DismissQTA();
        }
        else
        {
            series = num;
            if (series == 1)
            {
                series1.GetComponent<Button>().interactable = false;
                series1.GetComponent<Animator>().SetBool("isSuccess", true);
            }
            if (series == 2)
            {
                series2.GetComponent<Button>().interactable = false;
                series2.GetComponent<Animator>().SetBool("isSuccess", true);
            }
            if (series == 3)
            {
                series3.GetComponent<Button>().interactable = false;
                series3.GetComponent<Animator>().SetBool("isSuccess", true);
            }
            if (series == 4)
            {
                series4.GetComponent<Button>().interactable = false;
                series4.GetComponent<Animator>().SetBool("isSuccess", true);

                // With all four tapped, clearing isMiss lets OnQTAClicked score the series by
                // elapsed time.
                isMiss = false;
                this.OnQTAClicked();
            }
        }
    }

    /// <summary>
    /// Called with true from the circle's tutorial hook and with false to resume the game.
    /// </summary>
    public void PauseCircle(bool isPause)
    {
        if (isPause == true)
        {
            if (GameControl.isTutorial == true && GameControl.lvlIdx == 0 && isQtaDone == false)
            {
                // The second tutorial step follows only the one opened in ShowQTA. It unblocks
                // taps, marks the tutorial as done and shows tutorials[3] while paused.
                if (isQtaTutorial == true)
                {
                    isQtaTutorial = false;
                    isQtaDone = true;
                    GameControl._current.pnlTutorial.SetActive(true);
                    GameControl._current.isTutorialPause = true;
                    GameControl._current.tutorials[3].SetActive(true);
                    Time.timeScale = 0;
                }
            }
        }
        else
        {
            // Resuming always restores a time scale of 1, whatever pause set it to 0.
            Time.timeScale = 1;
        }
    }
}
