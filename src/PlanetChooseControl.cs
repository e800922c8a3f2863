/*
 * Runs the adventure map screen in three stages: a ring of planet models for each galaxy that the
 * player spins to pick a planet, a zoomed view where the chosen planet's stages appear as 2D
 * markers over its 3D stage anchors, and then the stage detail and team preview panels that lead
 * into a battle. Awake builds the planet rings through PopulateStage and prebuilds a pool of 100
 * stage markers, each styled from the player's clearance count. OnEnable then picks either the
 * tutorial layout or the normal flow; the normal flow spins the ring to the remembered planet and
 * calls ChoosePlanet to zoom in. Update animates the ring or the chosen planet, steered by flags
 * (isPlanetSelection, canRotate, canSwipe, rotationSensitivity) that the input handlers and tween
 * callbacks toggle. A stage's global number is planet index times 20 plus its 1-based number
 * within the planet, and StartGame passes that to GameControl before loading the battle through
 * the loading scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Publishes its instance through the static _current in Awake; the static last*Idx fields and the
/// isNextStage/nextStageId pair outlive the instance and carry the selection between visits.
/// </summary>
public class PlanetChooseControl : MonoBehaviour
{
    // methods
	    // private methods
			private void Awake()
			{
				// Set first so the static handle is usable before any other setup runs.
				_current = this;

				canSwipe = true;
				canRotate = true;

				// Template for stage number markers: the first child of pnlStagePoint's second
				// child. The loop below clones it 100 times into the template's own parent.
				stagePointTxt = pnlStagePoint.transform.GetChild(1).GetChild(0).gameObject;
				// The start pose of the camera is stored so that EndTap(true) and GoToMenu can
				// tween back to it after ChoosePlanet has tilted and moved the camera.
				camOriginalRot = mainCamera.transform.localEulerAngles;
				camOriginalPos = mainCamera.transform.localPosition;

				// Zero means no free spin of the chosen planet; StartTap raises it to 200 and
				// Update lets it decay.
				rotationSensitivity = 0;

				// When the screen is opened to jump to a requested stage, the galaxy, planet and
				// stage indices are kept instead of being reset.
				if(!isNextStage)
				{
					galaxyActiveIdx = 0;
					planetActiveIdx = 0;
					stageActiveIdx = 1;
				}

				isPlanetSelection = true;

				// Ring span scaled by 7 per planet gap, e.g. 5 planets gives (5 - 1) * 7 = 28.
				maxSwipePos = ((galaxyList.galaxys[galaxyActiveIdx].planets.Length - 1) * 7);

				// PopulateStage has to fill instantiatedPlanets before RefreshPlanetInfo runs,
				// because that method indexes the clones by galaxy and planet.
				PopulateStage();
				RefreshGalaxyInfo();
				RefreshPlanetInfo();

				// The marker pool is sized for 100 global stages, which is five planets of 20
				// stages. SetStagePoint indexes these arrays by the 0-based global stage number,
				// so any index has to stay below 100.
				maxStageNum = 100;
				stagePointTxtClones = new GameObject[maxStageNum];
				stagePointBgClones = new GameObject[maxStageNum];

				// Planets with an index above 3 show the lock image and cannot be chosen by a tap
				// (see EndTap). OnEnable steps back one planet when the clearance count points
				// past this limit.
				planetLimit = 3;

				for (int i = 0; i < maxStageNum; i++)
				{	
					bool isCurrentStage = false;
					bool isUnlocked = false;

					// The current stage is the first uncleared one. With 7 clearances, i = 7 is
					// current, 0..6 are cleared and 8 onward are beyond reach.
					isCurrentStage = (i == PlayerData.GetCurrent().stageClearance.Count);
					// Despite its name, isUnlocked is true for stages past the current one, and
					// false for cleared stages and the current stage.
					isUnlocked = (i > PlayerData.GetCurrent().stageClearance.Count);

					GameObject newStagePointTxt = Instantiate(stagePointTxt);
					// Every twentieth stage (i % 20 == 19, i.e. stages 20, 40, ...) gets the boss
					// background whatever its state. Other stages get the current, cleared
					// (stagePointBg) or out-of-reach (stagePointBgDisable) art.
					GameObject newStagePointBg = Instantiate(i % 20 == 19 ? stagePointBgBoss :
											    (isCurrentStage ? stagePointBgCurr : (!isUnlocked ? stagePointBg : stagePointBgDisable))
											    );

					newStagePointTxt.transform.SetParent(stagePointTxt.transform.parent);
					newStagePointTxt.GetComponent<RectTransform>().anchoredPosition = stagePointTxt.GetComponent<RectTransform>().anchoredPosition;
					newStagePointTxt.transform.localScale = Vector3.one;
					newStagePointTxt.transform.localEulerAngles = Vector3.zero;
					newStagePointTxt.transform.localPosition = Vector3.zero;

					// Colour slot 0 marks the current stage, 1 a cleared stage and 2 a stage
					// beyond reach, so stageColors needs at least three entries.
					newStagePointTxt.GetComponent<Text>().color = stageColors[(i == PlayerData.GetCurrent().stageClearance.Count) ? 0 : ((i < PlayerData.GetCurrent().stageClearance.Count) ? 1 : 2)];

					newStagePointBg.transform.SetParent(stagePointBgParent.transform);
					newStagePointBg.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
					newStagePointBg.transform.localScale = Vector3.one;
					newStagePointBg.transform.localEulerAngles = Vector3.zero;
					newStagePointBg.transform.localPosition = Vector3.zero;

					// Boss markers have no number. The rest are numbered 1..20 within their
					// planet, e.g. i = 27 shows 27 % 20 + 1 = 8.
					if(i % 20 == 19)
					{
						newStagePointTxt.GetComponent<Text>().text = string.Empty;
					}
					else
					{
						newStagePointTxt.GetComponent<Text>().text = (i%20+1) + string.Empty;	
					}

					if(!isUnlocked)
					{
						// The text button passes the 1-based global stage (i + 1), and
						// RotateStageToCamera folds it into the planet-local 1..20 range.
						AddStagePointListener(newStagePointTxt.transform.GetComponent<Button>(), i + 1);
					}
					else
					{
					}
						
					stagePointTxtClones[i] = newStagePointTxt;
					stagePointBgClones[i] = newStagePointBg;

					// Every marker starts hidden; showStagePoint and SetStagePoint reveal only
					// those whose anchors are near the camera.
					newStagePointTxt.SetActive(false);
					newStagePointBg.SetActive(false);

					// The current stage's marker is enlarged 1.5 times and moved to first sibling,
					// so it renders before, and therefore beneath, the other markers under the
					// same parent.
					if(isCurrentStage)
					{
                        newStagePointTxt.transform.localScale = Vector3.one * 1.5f;
                        newStagePointBg.transform.localScale = Vector3.one * 1.5f;
                        newStagePointTxt.transform.SetAsFirstSibling();
                        newStagePointBg.transform.SetAsFirstSibling();
					}

					// stageActiveIdx is overwritten on every pass, so after the loop it is 1
					// unless index 99 is the current stage. maxStage keeps the 1-based number of
					// the current stage, e.g. 7 clearances give 8.
					if(isCurrentStage)
					{
						stageActiveIdx = i;
						maxStage = i + 1;
					}
					else
					{
						stageActiveIdx = 1;
					}

					if(!isUnlocked)
					{
						// Child 0 of the background carries the button that opens stage detail; it
						// is passed the 0-based index and SetShowStageListener adds one.
						SetShowStageListener(newStagePointBg.transform.GetChild(0).GetComponent<Button>(), i);
					}

					// Star icons are set only for cleared stages, where i < Count keeps the
					// stageClearance[i] lookup in range. A clearance with 2 stars turns on the
					// first two of the three star children.
					if(!isUnlocked && !isCurrentStage)
					{
						for (int j = 0; j < 3; j++)
						{
							if(j < PlayerData.GetCurrent().stageClearance[i].GetStar())
							{
								newStagePointBg.transform.GetChild(1).GetChild(j).gameObject.SetActive(true);
							}
							else
							{
								newStagePointBg.transform.GetChild(1).GetChild(j).gameObject.SetActive(false);	
							}
						}
					}
				}
			}

			private void OnEnable()
			{
				// The map camera is reactivated here because GoToHeroes switches it off on the way
				// out.
				mainCamera.gameObject.SetActive(true);

				isTutorial = false;

				pnlStageSelection.SetActive(false);
				// Coming back from the hero list skips the planet ring and returns straight to
				// stage selection.
				if(!isFromHeroList)
				{
					pnlPlanetSelection.SetActive(true);
					currentPanel = pnlPlanetSelection;
				}
				else
				{
					pnlPlanetSelection.SetActive(false);	
					currentPanel = pnlStageSelection;
				}

				// A shopSource of 1 reopens the stage detail of the remembered stage. A value of 2
				// returns to stage selection and leaves the team panel as it was.
				if(shopSource == 1)
				{
					pnlPlanetSelection.SetActive(false);
					currentPanel = pnlStageSelection;

					ShowStageDetail();
				}
				else
				{
					pnlStageDetail.SetActive(false);	
				}

				if(shopSource == 2)
				{
					pnlPlanetSelection.SetActive(false);
					currentPanel = pnlStageSelection;
				}
				else
				{
					if(!isFromHeroList) pnlTeamSelect.SetActive(false);
				}

				pnlStageTutorial.SetActive(false);
				Debug.Log("AAA " + PlayerData.GetCurrent().currTutorialIdx + " " + PlayerData.GetCurrent().tutorialClearance.Count);
				// The tutorial layout applies while fewer than tutorCount (8) tutorial stages are
				// cleared and the tutorial index is below 5. It also applies whenever
				// MenuControl's GetPatchInfo returns false.
				if((PlayerData.GetCurrent().tutorialClearance.Count < tutorCount && PlayerData.GetCurrent().currTutorialIdx < 5) || !MenuControl._current.GetPatchInfo())
				{
					pnlPlanetSelection.SetActive(false);
					pnlStageSelection.SetActive(true);
					pnlStageTutorial.SetActive(true);
					pnlNormalSelect.SetActive(false);
					tutorialParent.SetActive(true);
					btnDungeon.SetActive(false);
					galaxysParent.SetActive(false);

					isTutorial = true;

					Debug.Log(PlayerData.GetCurrent().tutorialClearance.Count);

					// The guiding finger is hidden once all tutorial stages are cleared, which can
					// only be the case here through the GetPatchInfo condition.
					if(PlayerData.GetCurrent().tutorialClearance.Count >= tutorCount)
					{
						finger.SetActive(false);
					}

					// Each tutorial point gets a background. The next uncleared one gets current
					// art and the finger moves onto it. Earlier points after the first become
					// clickable only when GetPatchInfo is false and the tutorial index is past 4.
					// All other points are disabled.
					for (int i = 0; i < tutorCount; i++)
			        {
						bool isFromApi = false;
				        GameObject bg;

				        if(i == PlayerData.GetCurrent().tutorialClearance.Count)
				        {
				            bg = stagePointBgCurr;
				            finger.transform.localPosition = tutorialStagePoints[i].transform.localPosition;

				        }
				        else if(i > 0 && i < PlayerData.GetCurrent().tutorialClearance.Count && !MenuControl._current.GetPatchInfo() && PlayerData.GetCurrent().currTutorialIdx > 4)
				        {
							// The last child of each tutorial point holds the Button that reacts
							// to clicks.
							tutorialStagePoints[i].transform.GetChild(tutorialStagePoints[i].transform.childCount - 1).GetComponent<Button>().interactable = true;
				            bg = stagePointBg;
				        }
				        else
				        {
							tutorialStagePoints[i].transform.GetChild(tutorialStagePoints[i].transform.childCount - 1).GetComponent<Button>().interactable = false;
				            bg = stagePointBgDisable;
							isFromApi = true;
				        }

				        // The background is a fresh instance each time OnEnable runs. It is placed
				        // as first sibling so it draws beneath the point's own children, and it is
				        // centred by the zero anchoredPosition3D.
				        GameObject stagePoint = Instantiate(bg);
				        stagePoint.transform.SetParent(tutorialStagePoints[i].transform);
				        stagePoint.transform.SetAsFirstSibling();
				        stagePoint.transform.localScale = Vector3.one;
				        stagePoint.transform.localEulerAngles = Vector3.zero;
				        stagePoint.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;

						// The home buttons stay hidden during the early tutorial (index below 5).
						// The check gives the same result on every pass of the loop.
						if(isTutorial && PlayerData.GetCurrent().currTutorialIdx < 5)
			            {
							homeButtonStgDetail.SetActive(false);
							homeButtonTeamPrev.SetActive(false);
			            }
			            else
			            {
							homeButtonStgDetail.SetActive(true);
							homeButtonTeamPrev.SetActive(true);
			            }	
			        }

					// Tutorial sequence 6 continues with its next step as soon as this screen
					// opens.
					if(MenuControl._current.currTutorialSeq == 6) MenuControl._current.ShowTutorial(6);
				}
				else
				{
					btnDungeon.SetActive(true);

					canTap = true;
					// Twenty stages per planet: a nextStageId of 45 gives (45 - 1) / 20 = 2, and
					// 45 clearances also give planet 2.
					planetActiveIdx = isNextStage ? ((nextStageId-1) / 20) : ((PlayerData.GetCurrent().stageClearance.Count)/20);

					// A planet index past planetLimit steps back by one, e.g. 80 clearances give
					// planet 4, which becomes 3.
					if(planetActiveIdx > planetLimit)
					{
						planetActiveIdx--;
					}
					// Returning from the shop or the hero list restores the planet and galaxy that
					// ShowStageDetail remembered.
					if(shopSource != 0 || isFromHeroList) 
					{
						planetActiveIdx = lastPlanetIdx;
						galaxyActiveIdx = lastGalaxyIdx;
					}
					
					pnlNormalSelect.SetActive(true);
					tutorialParent.SetActive(false);
					galaxysParent.SetActive(true);

					isTutorial = false;

					// Cleared before the tween so that Update's ring-easing branch does not act
					// during it; canRotate is still true, so the stage-view branch is skipped too.
					isPlanetSelection = false;

					// Turns the ring to the planet's slot using integer division: 5 planets give
					// 72 degrees per slot, so planet 2 is at 144. When the tween ends,
					// ChoosePlanet zooms in on that planet.
					LeanTween.rotateY(planetsParents[galaxyActiveIdx].gameObject,planetActiveIdx * (360 / galaxyList.galaxys[galaxyActiveIdx].planets.Length),0.5f).setOnComplete(() => {
						ChoosePlanet();
					});
				}

				// The tutorial hides the planet and stage arrows and the first child of the stage
				// selection panel; the normal flow shows them again.
				if(isTutorial)
				{
					planetSelectionLeft.gameObject.SetActive(false);
					planetSelectionRight.gameObject.SetActive(false);
					stageSelectionLeft.gameObject.SetActive(false);
					stageSelectionRight.gameObject.SetActive(false);
					pnlStageSelection.transform.GetChild(0).gameObject.SetActive(false);
				}
				else
				{
					planetSelectionLeft.gameObject.SetActive(true);
					planetSelectionRight.gameObject.SetActive(true);
					stageSelectionLeft.gameObject.SetActive(true);
					stageSelectionRight.gameObject.SetActive(true);
					pnlStageSelection.transform.GetChild(0).gameObject.SetActive(true);
				}
			}

			private void RefreshGalaxyInfo()
			{
				// With one galaxy or none, both galaxy arrows are greyed out. Nothing in this
				// class restores their colour.
				if(galaxyList.galaxys.Length <= 1)
				{
					galaxySelectionRight.transform.GetChild(0).GetComponent<Image>().color = new Color32(131, 131, 131, 255);
					galaxySelectionLeft.transform.GetChild(0).GetComponent<Image>().color = new Color32(131, 131, 131, 255);
				}

				pnlPlanetSelection.transform.GetChild(1).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString(galaxyList.galaxys[galaxyActiveIdx].namaGalaxy);
				// Shows the planet count after a slash; the 1-based active planet number goes into
				// the sibling text.
				pnlPlanetSelection.transform.GetChild(1).GetChild(1).GetChild(1).GetComponent<Text>().text = "/" + galaxyList.galaxys[galaxyActiveIdx].planets.Length + " planets";
				pnlPlanetSelection.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = (planetActiveIdx + 1) + string.Empty;
			}

			private void RefreshPlanetInfo()
			{
				// With one planet or none, the planet arrows are greyed out and no planet is
				// tinted.
				if(galaxyList.galaxys[galaxyActiveIdx].planets.Length <= 1)
				{
					planetSelectionRight.transform.GetChild(0).GetComponent<Image>().color = new Color32(131, 131, 131, 255);
        			planetSelectionLeft.transform.GetChild(0).GetComponent<Image>().color = new Color32(131, 131, 131, 255);
				}
				else
				{
		            // The active planet is set to full white with no grayscale, and every other
		            // planet is darkened to (20, 20, 20) with grayscale 0.8. The material sits
		            // either on the planet itself or on its first child.
		            foreach (GameObject planet in instantiatedPlanets[galaxyActiveIdx])
		            {
		                if (instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].Equals(planet))
		                {
		                    if (planet.GetComponent<MeshRenderer>() != null)
		                    {
		                        // Reading .material gives each renderer its own material instance,
		                        // so tinting one planet leaves other planets built from the same
		                        // prefab unchanged.
		                        planet.GetComponent<MeshRenderer>().material.SetColor("_Color", Color.white);
		                        planet.GetComponent<MeshRenderer>().material.SetColor("_ColorEmit", Color.white);
		                        planet.GetComponent<MeshRenderer>().material.SetFloat("_Grayscale", 0);
		                    }
		                    else
		                    {
								planet.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetFloat("_Grayscale", 0);
		                        planet.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_Color", Color.white);
								planet.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_ColorEmit", Color.white);
		                    }
		                }
		                else
		                {
		                    if (planet.GetComponent<MeshRenderer>() != null)
		                    {
		                        planet.GetComponent<MeshRenderer>().material.SetColor("_Color", new Color32(20, 20, 20, 255));
		                        planet.GetComponent<MeshRenderer>().material.SetColor("_ColorEmit", new Color32(20, 20, 20, 255));
		                        planet.GetComponent<MeshRenderer>().material.SetFloat("_Grayscale", 0.8f);
		                    }
		                    else
		                    {
								planet.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_Color", new Color32(20, 20, 20, 255));
		                        planet.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_ColorEmit", new Color32(20, 20, 20, 255));
								planet.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetFloat("_Grayscale", 0.8f);
		                    }
		                }
		            }
				}

	            // This reads the galaxy's prefab slot; the null check guards empty slots in that
	            // prefab array.
	            if (galaxyList.galaxys[galaxyActiveIdx].planets[planetActiveIdx] != null)
	            {
					txtPlanetName.text = txtPlanetName2.text = galaxyList.galaxys[galaxyActiveIdx].planets[planetActiveIdx].GetComponent<PlanetInfo>().namaPlanet;
					txtPlanetDesc.text = txtPlanetDesc2.text = WordingControl.GetLocalizedString(galaxyList.galaxys[galaxyActiveIdx].planets[planetActiveIdx].GetComponent<PlanetInfo>().deskripsi);

					int totalStar = 0;

		            // Adds up the stars of the cleared stages on this planet only, e.g. planet 1
		            // sums clearances 20..39.
		            for (int i = 0; i < PlayerData.GetCurrent().stageClearance.Count; i++)
		            {
		                if (i >= planetActiveIdx * 20 && i < (planetActiveIdx + 1) * 20)
		                {
		                    totalStar += PlayerData.GetCurrent().stageClearance[i].GetStar();
		                }   
		            }

					txtTotalStar.text = string.Empty + totalStar;

					// Slot 0 of iconPlanets is the tutorial icon, so real planets are offset by
					// one.
					imgPlanetIcon.sprite = imgPlanetIcon2.sprite = iconPlanets[isTutorial ? 0 : planetActiveIdx+1]; 

					if(isTutorial)
					{
						txtPlanetNameDtl.text = "SPACE SHIP";
						txtPlanetDescDtl.text = "TUTORIAL";
					}
					else
					{
						txtPlanetNameDtl.text = galaxyList.galaxys[galaxyActiveIdx].planets[planetActiveIdx].GetComponent<PlanetInfo>().namaPlanet;
						txtPlanetDescDtl.text = WordingControl.GetLocalizedString(galaxyList.galaxys[galaxyActiveIdx].planets[planetActiveIdx].GetComponent<PlanetInfo>().deskripsi);
					}

	                // A locked planet swaps the second child of the stage panel's second child for
	                // the third child.
	                if (instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].GetComponent<PlanetInfo>().isLocked)
	                {
	                    pnlStageSelection.transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
	                    pnlStageSelection.transform.GetChild(1).GetChild(2).gameObject.SetActive(true);
	                }
	                else
	                {
	                    pnlStageSelection.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
	                    pnlStageSelection.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
	                    
	                }
		
					// The lock image shows for any planet past planetLimit, whether the player
					// reached it by dragging or by the arrows.
					if(planetActiveIdx > planetLimit)
					{
						Debug.Log("tolong laig " + planetActiveIdx + planetLimit);
						imgPlanetLock.SetActive(true);
					}
					else
					{
						imgPlanetLock.SetActive(false);
					}
	            }
			}

			private void Update()
	        {
				// Escape closes the top-most panel in priority order: the error popup (by invoking
				// its first button), load game, team preview, stage detail, then stage selection.
				// Stage selection goes back to the ring through EndTap(true), or to the cockpit in
				// the tutorial. Escape does nothing while the tutorial index is below 5.
				if(Input.GetKeyUp(KeyCode.Escape))
				{
					if(PlayerData._current.currTutorialIdx < 5) return;
					if(pnlError.activeSelf)
					{
						pnlError.transform.GetChild(0).GetChild(2).GetComponent<Button>().onClick.Invoke();
					}
					else if(pnlLoadGame.activeSelf)
					{
						pnlLoadGame.SetActive(false);
					}
					else if(pnlTeamSelect.activeSelf)
					{
						CloseTeamPreview();
					}
					else if(pnlStageDetail.activeSelf)
					{
						CloseStageDetail();
					}
					else if(pnlStageSelection.activeSelf && !isTutorial)
					{
						EndTap(true);
					}
                    else if (pnlStageSelection.activeSelf && isTutorial)
                    {
                        MenuControl._current.OpenCockpit(true);
                    }
					else
					{
						MenuControl._current.OpenCockpit(true);	
					}
				}

	            // While canRotate is set, every planet of the active galaxy spins 20 degrees per
	            // second around world up; ChoosePlanet clears the flag.
	            if (canRotate)
	            {

	                foreach (GameObject planet in instantiatedPlanets[galaxyActiveIdx])
	                {         
	                    planet.transform.rotation =
	                    Quaternion.AngleAxis(20 * Time.deltaTime, Vector3.up) *
	                    planet.transform.rotation;
	                }

	            }
	            if (isPlanetSelection)
	            {
	                // When not dragging, the ring eases toward the active planet's slot. The lerp
	                // factor is (now - releaseTime) / 3, so it rises from 0 and reaches 1 three
	                // seconds after release.
	                if (!isDrag)
		            {
		                // isLastDrag marks the first frame after a drag so that the release time
		                // is stamped only once.
		                if (isLastDrag)
		                {
		                    isLastDrag = false;
		                    releaseTime = Time.time;
		                }

		                int idx = planetActiveIdx % galaxyList.galaxys[galaxyActiveIdx].planets.Length;
		                planetsParents[galaxyActiveIdx].transform.localRotation = Quaternion.Lerp(planetsParents[galaxyActiveIdx].transform.localRotation, Quaternion.Euler(0, (360f / galaxyList.galaxys[galaxyActiveIdx].planets.Length) * idx, 0), ((Time.time - releaseTime) / 3));
		                pnlPlanetSelection.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = (planetActiveIdx + 1) + string.Empty;
		                RefreshPlanetInfo();
		            }
		            else
		            {
		                isLastDrag = true;
		                // Finds the slot nearest the current angle by adding half a slot and
		                // flooring, using integer slot sizes. With 5 planets (72-degree slots,
		                // 36-degree half), y = 100 gives 136 / 72 = 1, and y = 350 gives 386 / 72
		                // = 5, which wraps to 0.
		                float rot = planetsParents[galaxyActiveIdx].transform.localEulerAngles.y + (360 / galaxyList.galaxys[galaxyActiveIdx].planets.Length / 2);
		                planetActiveIdx = Mathf.FloorToInt(rot / (360 / galaxyList.galaxys[galaxyActiveIdx].planets.Length)) % galaxyList.galaxys[galaxyActiveIdx].planets.Length;                

		                planetActiveIdx = planetActiveIdx % galaxyList.galaxys[galaxyActiveIdx].planets.Length;

		                pnlPlanetSelection.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Text>().text = (planetActiveIdx + 1) + string.Empty;
		                RefreshPlanetInfo();
		            }

		            if (planetActiveIdx != oldIdx)
		            {
		                oldIdx = planetActiveIdx;
		            }
	            }
	            else if (!isPlanetSelection && !canRotate && canSwipe)
	            {   
			    	if(planetsParents[galaxyActiveIdx].transform.localRotation != Quaternion.Lerp(planetsParents[galaxyActiveIdx].transform.localRotation, Quaternion.Euler(0, (360f / galaxyList.galaxys[galaxyActiveIdx].planets.Length) * (planetActiveIdx % galaxyList.galaxys[galaxyActiveIdx].planets.Length), 0), ((Time.time - releaseTime) / 3)))
					{
						planetsParents[galaxyActiveIdx].transform.localRotation = Quaternion.Lerp(planetsParents[galaxyActiveIdx].transform.localRotation, Quaternion.Euler(0, (360f / galaxyList.galaxys[galaxyActiveIdx].planets.Length) * (planetActiveIdx % galaxyList.galaxys[galaxyActiveIdx].planets.Length), 0), ((Time.time - releaseTime) / 3));
					}

	                // A positive rotationSensitivity means a free spin of the chosen planet is in
	                // progress. StartTap sets it to 200, and it decays by 50 per second after
	                // release, which gives about 4 seconds of inertia.
	                if (rotationSensitivity > 0)
	                {
	                    // New input is sampled only at the full 200, i.e. while the pointer is
	                    // held. After release the last xAxis and yAxis keep being applied with a
	                    // falling sensitivity.
	                    if (rotationSensitivity >= 200)
	                    {
	                        if (Input.touchCount > 0)
	                        {
	                            // Once an axis exceeds 0.15, a zero touch delta does not overwrite
	                            // it, so a finger held still keeps the previous spin. Touch deltas
	                            // are divided by 25 and clamped, e.g. a 50 px move gives 1.
	                            if (xAxis > 0.15f || xAxis < -0.15f || yAxis > 0.15f || yAxis < -0.15f)
	                            {
	                                if (Input.touches[0].deltaPosition.x != 0)
	                                {
	                                    xAxis = Mathf.Clamp(Input.touches[0].deltaPosition.x / 25, -1, 1);
	                                }

	                                if (Input.touches[0].deltaPosition.y != 0)
	                                {
	                                    yAxis = Mathf.Clamp(Input.touches[0].deltaPosition.y / 25, -1, 1);
	                                }
	                            }
	                            else
	                            {
	                                xAxis = Mathf.Clamp(Input.touches[0].deltaPosition.x / 25, -1, 1);
	                                yAxis = Mathf.Clamp(Input.touches[0].deltaPosition.y / 25, -1, 1);
	                            }
	                        }
	                        else
	                        {
	                            // Without touches, mouse axes drive the spin.
	                            xAxis = Input.GetAxis("Mouse X");
	                            yAxis = Input.GetAxis("Mouse Y");
	                        }
	                    }

	                    // With xAxis 1, sensitivity 200 and a 0.016 s frame, the planet turns 3.2
	                    // degrees around up. Both values are reset below, so they act as per-frame
	                    // increments only.
	                    rotationX -= xAxis * rotationSensitivity * Time.deltaTime;
	                    rotationY += yAxis * rotationSensitivity * Time.deltaTime;

	                    // Pre-multiplying applies the increments around world axes rather than the
	                    // planet's own axes.
	                    instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].transform.rotation = Quaternion.AngleAxis(rotationY, Vector3.right) *
	                        Quaternion.AngleAxis(rotationX, Vector3.up) * instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].transform.rotation;

	                    rotationX = 0f;
	                    rotationY = 0f;
	                }

	                if (rotationSensitivity > 0)
	                {
	                    // Markers are repositioned every frame while the planet spins, so they
	                    // follow the moving anchors.
	                    showStagePoint();
	                }

	                if (!isRotating && rotationSensitivity > 0)
	                {
	                    // The decay begins only after EndTap clears isRotating, and it runs until
	                    // the value drops to zero or below.
	                    rotationSensitivity -= 50 * Time.deltaTime;
	                }
	            }
	        }

			void LateUpdate()
	        {
	            // While RotateStageToCamera's tween runs (canSwipe false), markers are refreshed
	            // after Update and the tween have moved the planet.
	            if (!canSwipe)
	            {
	                showStagePoint();
	            }
	        }

			private void AddStagePointListener(Button b, int idx)
	        {
	            // Existing listeners are removed first, so setting up the button again does not
	            // stack extra calls.
	            b.onClick.RemoveAllListeners();
	            b.onClick.AddListener(delegate {
					RotateStageToCamera(idx);
	            });
	        }
	    // public methods
            public void AnimateButton(GameObject btn)
			{
				// A click feedback that squeezes the button to 0.9 over 0.1 s and then restores
				// it.
				LeanTween.scale(btn,new Vector3(0.9f,0.9f,1),0.1f).setOnComplete(() => {
					LeanTween.scale(btn,new Vector3(1,1,1),0.1f);	
				});
			}

			public void RotateStageToCamera(int idx)
			{
				// Folds a 1-based global stage into 1..20 within its planet: 27 becomes 26 % 20 +
				// 1 = 7, 20 stays 20 and 40 becomes 20.
				idx--;
                idx %= 20;
                idx++;

				// The tutorial has no planet to turn, so stage detail opens at once.
				if(isTutorial)
				{
					stageActiveIdx = idx;
					ShowStageDetail();
					return;
				}

				// Running tweens on the planet are cancelled so the new rotation does not fight an
				// earlier one.
				LeanTween.cancel(instantiatedPlanets[galaxyActiveIdx][planetActiveIdx]);

				// Stops any inertia spin left over from StartTap.
				xAxis = yAxis = rotationSensitivity = 0;
	            stageActiveIdx = idx; 
				Debug.Log("yololo " + idx);
	            if (idx < 0)
	            {
	                idx = 0;
	            }
	            // Cleared until the tween finishes, so Update stops easing the ring and LateUpdate
	            // keeps the markers in step.
	            canSwipe = false;

	            // Stage anchors are children of the planet, with stage n at child n, so a planet
	            // with only one child has no stage to turn to. The tween turns the anchor's local
	            // direction toward a point far behind the camera on its centre ray, which faces
	            // the anchor at the camera. The ring's angles are subtracted to work in the
	            // planet's local frame.
	            if (instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].transform.childCount > 1)
	            {
	                LeanTween.rotateLocal(instantiatedPlanets[galaxyActiveIdx][planetActiveIdx],
										Quaternion.FromToRotation(
											instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].transform.GetChild(idx).transform.localPosition,
											mainCamera.ViewportPointToRay(new Vector3(.5f, .5f)).GetPoint(-10000) - transform.position).eulerAngles
									- planetsParents[galaxyActiveIdx].transform.localEulerAngles , 
									0.35f).setEase(LeanTweenType.easeOutCubic).setOnComplete(()=>{
										canSwipe = true;
										// Markers are refreshed 0.1 s after the turn settles,
										// through Invoke by method name.
										Invoke("showStagePoint", 0.1f);
									});
	            }
	            else
	            {
	                canSwipe = true;
	            }

				Debug.Log(planetActiveIdx + " " + stageActiveIdx + " ");
			}

			public void CloseStageDetail()
			{
				Debug.Log("close");

				MenuControl._current.PlayAudioClick(0);

				// Stage selection is shown at once, while the detail panel shrinks to half size in
				// 0.1 s. It is then hidden and reset to full scale so it opens at normal size next
				// time.
				pnlStageSelection.SetActive(true);

				LeanTween.scale(pnlStageDetail,Vector3.one * 0.5f,0.1f).setOnComplete(()=>{
					pnlStageDetail.SetActive(false);
					LeanTween.scale(pnlStageDetail,Vector3.one,0);
				});
			
				Debug.Log(currentPanel.name + " wah");
			}

	        public void SetShowStageListener(Button btn, int id)
			{
	        	// Listeners are added without clearing old ones, so this relies on being set up
	        	// once per marker in Awake. The 0-based id becomes 1-based, and the detail appears
	        	// 0.2 s after the 0.35 s rotation starts.
	        	btn.onClick.AddListener(delegate{
					AnimateButton(btn.gameObject);

					RotateStageToCamera(id + 1);
					Invoke("ShowStageDetail",0.2f);
	        	});
			}

			public void ShowStageDetail()
			{
		        // Tutorial sequence 1 at tutorial index 4 moves on to step 2 when stage detail
		        // opens.
		        if (MenuControl._current.currTutorialSeq == 1 && PlayerData._current.currTutorialIdx == 4)
		        {
					MenuControl._current.ShowTutorial(2);
		        }else{
		            Debug.Log("HEY HEY");
		        }

				int saveStageIdx = stageActiveIdx;
				// The static last* fields keep the stage, planet and galaxy, so OnEnable and
				// ChoosePlanet can restore them after a trip to the shop or the hero list.
				lastStageIdx = stageActiveIdx;
				lastPlanetIdx = planetActiveIdx;
				lastGalaxyIdx = galaxyActiveIdx;

				MenuControl._current.PlayAudioClick(0);

				pnlStageDetail.SetActive(true);

				pnlTeamSelect.SetActive(false);

				Debug.Log(stageActiveIdx);

				// The tutorial indexes its own list directly. Normal stages use a 0-based global
				// index, e.g. stage 7 on planet 2 gives 6 + 40 = 46.
				StageContent stg = isTutorial ? MenuControl._current.tutorialList.stageListActual[stageActiveIdx] : MenuControl._current.stageList.stageListActual[stageActiveIdx - 1 + (planetActiveIdx * 20)];
				txtEnergyCost.text = string.Empty + stg.energyCost;

				List<string> enemies = new List<string>();

				if(isTutorial)
				{
					// Tutorial stage names show (index + 1) % 20. Normal names map a remainder of
					// 0 to 20, so stage 40 is shown as 20.
					txtStageName.text = WordingControl.GetLocalizedString("UI_STAGEDETAIL_02") + " " + ((saveStageIdx+1) % 20);
				}
				else
				{
					txtStageName.text = WordingControl.GetLocalizedString("UI_STAGEDETAIL_02") + " " + (saveStageIdx % 20 > 0 ? saveStageIdx % 20 : 20);	
				}


				// Collects each distinct enemy code once across the three waves, in order of first
				// appearance.
				for (int i = 0; i < stg.stage1.Count; i++)
				{
					if(!enemies.Contains(stg.stage1[i].code))
					{
						enemies.Add(stg.stage1[i].code);
					}
				}

				for (int i = 0; i < stg.stage2.Count; i++)
				{
					if(!enemies.Contains(stg.stage2[i].code))
					{
						enemies.Add(stg.stage2[i].code);
					}
				}

				for (int i = 0; i < stg.stage3.Count; i++)
				{
					if(!enemies.Contains(stg.stage3[i].code))
					{
						enemies.Add(stg.stage3[i].code);
					}
				}

				// There are six enemy slots: extra distinct enemies are not shown, and unused
				// slots are hidden.
				for (int i = 0; i < 6; i++)
	            {
	                if(i < enemies.Count)
					{
						CharacterData chr = MenuControl._current.charTemplate.GetCharByCode(enemies[i]);

						Debug.Log(chr.nama + " awawawawawa");

						pnlEnemy.transform.GetChild(i).gameObject.SetActive(true);

						// Icons missing from the icon map fall back to the entry under key "00".
						if(MenuControl._current.charIcon.ContainsKey(chr.icon))
						{
							pnlEnemy.transform.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().sprite
							 = MenuControl._current.charIcon[chr.icon];
						}
						else
						{
							pnlEnemy.transform.GetChild(i).GetChild(0).GetChild(1).GetComponent<Image>().sprite
							 = MenuControl._current.charIcon["00"];	
						}

						// The rarity frame is picked by the enum's integer value, and up to three
						// star children are lit by chr.star.
						pnlEnemy.transform.GetChild(i).GetChild(0).GetChild(0).GetComponent<Image>().sprite = MenuControl._current.heroRarities[(int)chr.rarity];

						for (int j = 0; j < 3; j++)
						{
							if(j < chr.star)
							{
								pnlEnemy.transform.GetChild(i).GetChild(1).GetChild(j).gameObject.SetActive(true);
							}
							else
							{
								pnlEnemy.transform.GetChild(i).GetChild(1).GetChild(j).gameObject.SetActive(false);	
							}
						}
					}
					else
					{
	                    pnlEnemy.transform.GetChild(i).gameObject.SetActive(false);
					}

	        	}
					
				// The first two loot slots always show maximum gold and experience; slots 2..5
				// hold up to four drops.
				pnlLoot.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = string.Empty + stg.lootGoldMax;
				pnlLoot.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = string.Empty + stg.lootExp;

				int lootStarted = 2;

				// Every drop slot is cleared first, so drops from a previously shown stage do not
				// linger.
				for (int i = 2; i < 6; i++)
	        	{
	        		pnlLoot.transform.GetChild(i).GetChild(0).gameObject.SetActive(false);
	        		pnlLoot.transform.GetChild(i).GetChild(1).gameObject.SetActive(false);
	        		pnlLoot.transform.GetChild(i).GetChild(2).gameObject.SetActive(false);
	        	}

				// Each drop is looked up as a character first and then as an item. A character
				// icon goes in child 2, an item icon in child 0, and the slot background shows the
				// rarity. An unknown code does not advance lootStarted, so the next drop reuses
				// that slot.
				foreach (StageContent.Loot loot in stg.loot)
				{
	                if(lootStarted >= 6) break;

					if(MenuControl._current.charTemplate.GetCharByCode(loot.code) != null)
					{
						if(MenuControl._current.charIcon.ContainsKey(MenuControl._current.charTemplate.GetCharByCode(loot.code).icon))
			            {
			                pnlLoot.transform.GetChild(lootStarted).GetChild(2).GetChild(0).GetComponent<Image>().sprite = 
			                    MenuControl._current.charIcon[MenuControl._current.charTemplate.GetCharByCode(loot.code).icon];
			            }
			            else
			            {
			                pnlLoot.transform.GetChild(lootStarted).GetChild(2).GetChild(0).GetComponent<Image>().sprite = 
			                    MenuControl._current.charIcon["00"];
			            }

						pnlLoot.transform.GetChild(lootStarted).GetChild(2).gameObject.SetActive(true);

						pnlLoot.transform.GetChild(lootStarted).GetComponent<Image>().sprite = 
								MenuControl._current.itemRarityBGs[(int)MenuControl._current.charTemplate.GetCharByCode(loot.code).rarity];
						
						lootStarted++;
					}
					else if(MenuControl._current.itemTemplate.GetItemByCode(loot.code) != null)
					{
						if(MenuControl._current.itemIcons.ContainsKey(MenuControl._current.itemTemplate.GetItemByCode(loot.code).icon))
	        			{
	        				pnlLoot.transform.GetChild(lootStarted).GetChild(0).GetComponent<Image>().sprite = 
	        					MenuControl._current.itemIcons[MenuControl._current.itemTemplate.GetItemByCode(loot.code).icon];
	        			}
	        			else
	        			{
	        				pnlLoot.transform.GetChild(lootStarted).GetChild(0).GetComponent<Image>().sprite = 
	        					MenuControl._current.itemIcons["00"];
	        			}

						pnlLoot.transform.GetChild(lootStarted).GetChild(0).gameObject.SetActive(true);

						pnlLoot.transform.GetChild(lootStarted).GetComponent<Image>().sprite = 
								MenuControl._current.itemRarityBGs[(int)MenuControl._current.itemTemplate.GetItemByCode(loot.code).rarity];
						
						lootStarted++;
					}
					else
					{
						pnlLoot.transform.GetChild(lootStarted).GetChild(0).gameObject.SetActive(false);
					}
				}

	            // Tutorial sequence 7 shows its step whenever stage detail opens.
	            if(MenuControl._current.currTutorialSeq == 7)
	            {
	                Debug.Log("tutorstagedetail");
					MenuControl._current.ShowTutorial(7);
	            }

				imgStageilust.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite = imgStageIlusts[(isTutorial ? 0 : planetActiveIdx + 1)];

				// starcond holds 1-based condition ids separated by ';', e.g. "1;3" picks entries
				// 0 and 2 of starDescs and starSprites. Star slots past the count keep whatever
				// they showed before.
				string[] starCond = stg.starcond.Split(new char[]{';'},System.StringSplitOptions.RemoveEmptyEntries);

				for (int i = 0; i < starCond.Length; i++)
				{
					pnlStar[i].GetComponent<Text>().text = WordingControl.GetLocalizedString(starDescs[int.Parse(starCond[i])-1]);
					pnlStar[i].transform.GetChild(0).GetComponent<Image>().sprite = starSprites[int.Parse(starCond[i])-1];
				}

				imgPlanetIconDtl.sprite = iconPlanets[isTutorial ? 0 : planetActiveIdx + 1];
				imgPlanetIconDtl.transform.parent.parent.gameObject.SetActive(true);

				// Stage selection is hidden while the detail panel is open, and CloseStageDetail
				// brings it back.
				pnlStageSelection.SetActive(false);
			}

	    	public void ShowTeamPreview()
			{
	        	// Tutorial sequence 4 at tutorial index 4 advances to step 5 when the team preview
	        	// opens.
	        	if (MenuControl._current.currTutorialSeq == 4 && PlayerData._current.currTutorialIdx == 4)
	        	{
					MenuControl._current.ShowTutorial(5);
	        	}

	        	MenuControl._current.PlayAudioClick(0);
				// The team preview and the stage detail swap places; CloseTeamPreview swaps them
				// back.
				pnlTeamSelect.SetActive(true);
				pnlStageDetail.SetActive(false);
			}

			public void CloseTeamPreview()
			{
				MenuControl._current.PlayAudioClick(0);
			
				pnlTeamSelect.SetActive(false);
				pnlStageDetail.SetActive(true);

				Debug.Log(currentPanel.name + "  WAWWAWAWAWAWAWAWW");
			}

			private void showStagePoint()
	        {
	            // Every marker is hidden first, so only anchors still near the camera reappear.
	            for (int i = 0; i < stagePointTxtClones.Length; i++)
	            {
	                stagePointTxtClones[i].SetActive(false);
	                stagePointBgClones[i].SetActive(false);
	            }

	            // A 3.5-radius sphere swept 0.5 units forward from the camera collects the
	            // colliders close to the view.
	            RaycastHit[] hits = Physics.SphereCastAll(mainCamera.transform.position,3.5f,mainCamera.transform.forward,.5f);

	            foreach (RaycastHit hit in hits)
	            {
	                // Planet base offset in the marker pool: 0, 20 or 40 for planets 0..2, and 60
	                // for planet 3 and above.
	                int stageIndex = (planetActiveIdx == 0) ? 0 : ((planetActiveIdx == 1) ? 20 : ((planetActiveIdx == 2) ? 40 : 60));

	                // Hits with fewer than two children are treated as stage anchors. Sibling
	                // index n is stage n, so planet 2 at sibling 7 gives marker 40 + 7 - 1 = 46.
	                if (hit.transform.childCount < 2)
	                    SetStagePoint(hit.transform.gameObject, stageIndex + hit.transform.GetSiblingIndex()-1);
	            }
	        }

	        public void StartTap()
	        {   
				// Press time and position are recorded for EndTap's tap test.
				clickTime = Time.time;
	            if (Input.touchCount > 0)
	            {
	                Touch touch = Input.GetTouch(0);
	                clickPos = touch.position;
	            }
	            else
	            {
	                clickPos = Input.mousePosition;
	            }

				// In planet selection a press only records the tap. In the stage view it starts a
				// free spin: full sensitivity, with isRotating keeping decay off until release.
				if(isPlanetSelection) return;

				if(rotationSensitivity > 0)
				{
					xAxis = yAxis = rotationSensitivity = 0f;
				}

				isPutar = false;

                rotationSensitivity = 200;
                isRotating = true;
			
				Debug.Log("start tap");
	        }

	        public void EndTap(bool isButton = false)
	        {
	            isPutar = false;
				// canTap stays false while camera and panel tweens run, which blocks taps until
				// their callbacks set it again.
				if(!canTap) return;

	            if (isPlanetSelection)
	            {
	                // A tap is a release within 0.15 s and within a 10 px box around the press
	                // position, e.g. press at (100, 200) and release at (108, 195) counts. A
	                // planet past planetLimit ignores the tap.
	                if (Time.time - clickTime < 0.15f)
	                {
		                if (Input.mousePosition.x  >= clickPos.x - 10)
		                {
		                    if (Input.mousePosition.x <= clickPos.x + 10)
		                    {
		                        if (Input.mousePosition.y >= clickPos.y - 10)
		                        {
		                            if (Input.mousePosition.y <= clickPos.y + 10)
		                            {
		                                if(planetActiveIdx > planetLimit)
										{
											return;
										}
										canTap = false;
		                                ChoosePlanet();
		                                isRotating = false;
		                                return;
		                            }
		                        }
		                    }
		                }
		            }  
	            }

				// The back path cancels planet tweens, hides the current panel, restores ring spin
				// and tweens the camera home. Planets drop back to height 0, and the planet panel
				// returns when the camera arrives.
				if(isButton)
				{
					Debug.Log(currentPanel.name + " AWAWJAWKHJAWJAWHJAWH");
					LeanTween.cancel(instantiatedPlanets[galaxyActiveIdx][planetActiveIdx]);

					if(currentPanel != null) currentPanel.SetActive(false);

					canTap = false;
					canRotate = true;

					LeanTween.rotate(mainCamera.gameObject,camOriginalRot,0.5f).setEase(LeanTweenType.easeInOutQuad);
					LeanTween.moveLocal(mainCamera.gameObject,camOriginalPos,0.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => {
						canTap = true;
			        	isPlanetSelection = true;
						ChangePnlTo(pnlPlanetSelection);
					});

					foreach (GameObject obj in instantiatedPlanets[galaxyActiveIdx])
					{
						LeanTween.moveLocalY(obj,0,0.5f).setEase(LeanTweenType.easeInCubic);
					}
					for (int i = 0; i < stagePointTxtClones.Length; i++)
					{
						stagePointTxtClones[i].SetActive(false);
						stagePointBgClones[i].SetActive(false);
					}
				}

				// Clearing isRotating lets Update start decaying the spin.
				isRotating = false;
	        }

			public void ChoosePlanet()
	        {
	            if (galaxyList.galaxys[galaxyActiveIdx].planets[planetActiveIdx] != null)
	            {
	                txtPlanetName.text = galaxyList.galaxys[galaxyActiveIdx].planets[planetActiveIdx].GetComponent<PlanetInfo>().namaPlanet;
	                txtPlanetName2.text = galaxyList.galaxys[galaxyActiveIdx].planets[planetActiveIdx].GetComponent<PlanetInfo>().namaPlanet;

	                // Stops the idle spin so the chosen planet holds still for the zoom.
	                canRotate = false;

	                for (int i = 0; i < galaxyList.galaxys[galaxyActiveIdx].planets.Length; i++)
	                {                    
	                    if (planetActiveIdx != i)
	                    {
	                        // Other planets rise to height 40 over 0.75 s, leaving the chosen one
	                        // alone in view.
	                        LeanTween.moveLocalY(instantiatedPlanets[galaxyActiveIdx][i],40,0.75f).setEase(LeanTweenType.easeOutCubic);
	                    }
	                    else
	                    {
							if (instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].GetComponent<MeshRenderer>() != null)
		                    {
		                        instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].GetComponent<MeshRenderer>().material.SetColor("_Color", Color.white);
		                        instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].GetComponent<MeshRenderer>().material.SetColor("_ColorEmit", Color.white);
		                        instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].GetComponent<MeshRenderer>().material.SetFloat("_Grayscale", 0);
		                    }
		                    else
		                    {
								instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].transform.GetChild(0).GetComponent<MeshRenderer>().material.SetFloat("_Grayscale", 0);
		                        instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_Color", Color.white);
								instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_ColorEmit", Color.white);
		                    }

	                        // The rest of the zoom runs after this 0.1 s settle tween on the
	                        // chosen planet.
	                        LeanTween.moveLocalY(instantiatedPlanets[galaxyActiveIdx][i],0,0.1f).setEase(LeanTweenType.easeInCubic).setOnComplete(() => {
	                            // Picks the first uncleared stage on this planet, e.g. 25 cleared
	                            // stages on planet 1 gives 25 - 20 + 1 = 6. Below one falls back
	                            // to stage 1.
	                            stageActiveIdx = PlayerData.GetCurrent().stageClearance.Count - (planetActiveIdx * 20) + 1;
	                            if (stageActiveIdx < 1)
	                            {
	                                stageActiveIdx = 1;
	                            }
	                            isPlanetSelection = false;
								// After the shop or the hero list, the remembered stage replaces
								// the computed one.
								if(shopSource != 0 || isFromHeroList) 
	                            	stageActiveIdx = lastStageIdx;
								// Tilts the camera 25 degrees and moves it to (0, 2.25, -25) over
								// 0.5 s; taps come back when it arrives.
								LeanTween.rotateX(mainCamera.gameObject,25,0.5f).setEase(LeanTweenType.easeInOutQuad);
								LeanTween.moveLocal(mainCamera.gameObject,new Vector3(0,2.25f,-25),0.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => {
									canTap = true;
								});

								// shopSource and isFromHeroList are one-shot markers cleared here,
								// and in those cases the current panel is kept. Otherwise the
								// panel switches to stage selection.
								if(shopSource > 0) 
									shopSource = 0;
								else if(isFromHeroList)
									isFromHeroList = false;
								else
									ChangePnlTo(pnlStageSelection);

								showStagePoint();
	                            
	                            RefreshPlanetInfo();
	                            // A requested next stage is capped at maxStage, the current stage.
	                            // nextStageId 45 gives stage 5 on planet 2, and 40 gives a
	                            // remainder of 0, i.e. stage 20 on planet 1. Detail opens 0.3 s
	                            // after the turn starts.
	                            if(isNextStage)
	                            {
	                                isNextStage = false;

	                                if(nextStageId > maxStage)
	                                {
	                                    stageActiveIdx = (maxStage % 20) > 0 ? (maxStage % 20) : 20;
	                                    planetActiveIdx = (maxStage-1) / 20;
	                                }
	                                else
	                                {
	                                    stageActiveIdx = (nextStageId % 20) > 0 ? (nextStageId % 20) : 20;
	                                    planetActiveIdx = (nextStageId-1) / 20;
	                                }

									Debug.Log(nextStageId-1);
									Debug.Log(planetActiveIdx + " " + stageActiveIdx + " ");
									
									RotateStageToCamera(stageActiveIdx);
	                                LeanTween.delayedCall(0.3f,()=>{
	                                    ShowStageDetail();
	                                });
	                            }
	                            else
	                            {
	                                RotateStageToCamera(stageActiveIdx);
	                            }
	                        });
	                    }
	                }
	            }
	        }

			public void SetStagePoint(GameObject obj, int idx)
	        {

	            // Converts the anchor's world position into coordinates local to pnlStagePoint's
	            // parent canvas rect, whose origin is its centre.
	            RectTransform CanvasRect = pnlStagePoint.transform.parent.transform as RectTransform;

	            Vector3 ViewportPosition = mainCamera.WorldToViewportPoint(obj.transform.position);
	            ViewportPosition.z = 0;
	            // Viewport 0..1 is scaled by the canvas size and shifted by half, e.g. width 1080
	            // and viewport x 0.75 give 810 - 540 = 270.
	            Vector2 WorldObject_ScreenPosition = new Vector2(
	                ((ViewportPosition.x * CanvasRect.sizeDelta.x) - (CanvasRect.sizeDelta.x * 0.5f)),
	                ((ViewportPosition.y * CanvasRect.sizeDelta.y) - (CanvasRect.sizeDelta.y * 0.5f)));

	            // Points past an edge are pinned 30 units inside that edge, e.g. x = -700 on a
	            // 1080-wide canvas becomes -510.
	            WorldObject_ScreenPosition.x = WorldObject_ScreenPosition.x < -CanvasRect.sizeDelta.x * 0.5f ? -CanvasRect.sizeDelta.x * 0.5f + 30 : WorldObject_ScreenPosition.x;
	            WorldObject_ScreenPosition.x = WorldObject_ScreenPosition.x > CanvasRect.sizeDelta.x * 0.5f ? CanvasRect.sizeDelta.x * 0.5f - 30 : WorldObject_ScreenPosition.x;
	            WorldObject_ScreenPosition.y = WorldObject_ScreenPosition.y < -CanvasRect.sizeDelta.y * 0.5f ? -CanvasRect.sizeDelta.y * 0.5f + 30 : WorldObject_ScreenPosition.y;
	            WorldObject_ScreenPosition.y = WorldObject_ScreenPosition.y > CanvasRect.sizeDelta.y * 0.5f ? CanvasRect.sizeDelta.y * 0.5f - 30 : WorldObject_ScreenPosition.y;

	            if (ViewportPosition.z < 0)
	            {
	                WorldObject_ScreenPosition.y = -CanvasRect.sizeDelta.y * 0.5f + 30;
	            }
	            // idx is the 0-based global stage index into the 100-entry pools.
	            stagePointTxtClones[idx].GetComponent<RectTransform>().anchoredPosition = WorldObject_ScreenPosition;
	            stagePointBgClones[idx].GetComponent<RectTransform>().anchoredPosition = WorldObject_ScreenPosition;

	            stagePointTxtClones[idx].SetActive(true);
	            stagePointBgClones[idx].SetActive(true);
	        }

			public void BeginDrag()
	        {
	            // Dragging works only on the planet ring; the stage view uses StartTap and EndTap
	            // instead.
	            if (!isPlanetSelection)
	            {
	                return;
	            }
	            isDrag = true;
	            if (Input.touchCount > 0)
	            {
	                Touch touch = Input.GetTouch(0);

	                lastT = touch.position;
	            }
	            else
	            {
	                lastT = Input.mousePosition;
	            }
	        }

			public void Drag()
	        {
	            if (!isPlanetSelection)
	            {
					return;
	            }

	            if (Input.touchCount > 0)
	            {
	                Touch touch = Input.GetTouch(0);
	                // A touch turns the ring by half the horizontal delta, scaled up with planet
	                // count, e.g. 10 planets give a factor of 1 + 10 / 50 = 1.2.
	                planetsParents[galaxyActiveIdx].transform.Rotate(0, (-touch.deltaPosition.x / 2) * (1 + (galaxyList.galaxys[galaxyActiveIdx].planets.Length / 50f)), 0);
	            }
	            else
	            {
	                // The mouse turns the ring -0.5 degrees per pixel moved since the previous
	                // frame.
	                planetsParents[galaxyActiveIdx].transform.Rotate(0, (Input.mousePosition.x - lastT.x) * -0.5f, 0);
	                lastT = Input.mousePosition;
	            }
	        }

			public void EndDrag()
	        {
	            // Clearing isDrag lets Update start easing to the nearest slot on the next frame,
	            // when it also stamps releaseTime.
	            isDrag = false;
	            lastTurn = Time.time;
	        }

			public void PopulateStage()
	        {
	            for (int i = 0; i < galaxyList.galaxys.Length; i++)
	            {
	                // Clones the planetsParent template once per galaxy into the template's own
	                // parent, at zero rotation and position.
	                GameObject newPlanetsParent = Instantiate(planetsParent);
	                newPlanetsParent.transform.SetParent(planetsParent.transform.parent);
	                newPlanetsParent.transform.rotation = Quaternion.Euler(0, 0, 0);
	                newPlanetsParent.transform.localPosition = Vector3.zero;

	                planetsParents.Add(newPlanetsParent);

	                // instantiatedPlanets gets one list per galaxy, parallel to planetsParents;
	                // null prefab slots add no entry.
	                instantiatedPlanets.Add(new List<GameObject>());

	                int j = 0;
	                foreach (GameObject planet in galaxyList.galaxys[i].planets)
	                {
	                    if (planet != null)
	                    {
	                        // Each planet sits on a circle of radius 20 at j * 360 / count + 180
	                        // degrees, in integer maths, e.g. 7 planets put j = 1 at 51 + 180 =
	                        // 231. The planet is rotated by the same angle and its height is
	                        // zeroed.
	                        float rot = j * 360 / galaxyList.galaxys[i].planets.Length + 180;

	                        Vector3 forward = planetsParents[galaxyActiveIdx].transform.localPosition + Quaternion.Euler(0.0f, -rot, 0.0f) * planetsParents[galaxyActiveIdx].transform.forward * 20.0f;

	                        forward.y = 0;

	                        GameObject newPlanet = Instantiate(planet);
	                        newPlanet.transform.SetParent(newPlanetsParent.transform);
	                        newPlanet.transform.rotation = Quaternion.Euler(0, rot, 0);
	                        newPlanet.transform.localPosition = forward;
	                        newPlanet.SetActive(true);

	                        instantiatedPlanets[i].Add(newPlanet);

	                        j++;
	                    }
	                }
	            }
	        }

			public void ChangePnlTo(GameObject newPanel)
			{
				
				// Taps stay blocked until the new panel has faded in.
				canTap = false;

				// The old panel fades out over 0.25 s, and currentPanel is only replaced in that
				// callback. Passing the current panel skips the fade-out and only fades it in
				// again.
				if(currentPanel != null && currentPanel != newPanel)
				{
					if(currentPanel == pnlPlanetSelection)
					{
						// The planet panel's separate button group fades along with it.
						LeanTween.alphaCanvas(pnlPlanetSelectionBtn.GetComponent<CanvasGroup>(),0,0.25f);
					}

					LeanTween.alphaCanvas(currentPanel.GetComponent<CanvasGroup>(),0,0.25f).setOnComplete(() => {
						currentPanel.SetActive(false);
						currentPanel = newPanel;
					});
				}

				if(newPanel != null)
				{
					Debug.Log("change to " + newPanel + " from " + currentPanel);
					
					// The new panel starts fully transparent and fades in over 0.5 s, with taps
					// re-enabled in the callback.
					newPanel.GetComponent<CanvasGroup>().alpha = 0;
					newPanel.SetActive(true);

					if(newPanel == pnlPlanetSelection)
					{
						LeanTween.alphaCanvas(pnlPlanetSelectionBtn.GetComponent<CanvasGroup>(),1,0.5f);
					}

					LeanTween.alphaCanvas(newPanel.GetComponent<CanvasGroup>(),1,0.5f).setOnComplete(() => {
						canTap = true;
					});
				}


				// Records whether the player was last on the planet ring (true) or in a planet's
				// stage view (false), and saves on every panel change.
				if(newPanel == pnlStageSelection)
				{
					SaveData._current.isAdventureSelectPlanet = false;
				}
				else
				{
					SaveData._current.isAdventureSelectPlanet = true;
				}

				SaveLoad.Save();
			}

			public void GoToHeroes()
			{
				// OnEnable reads this flag on return and goes straight to stage selection;
				// ChoosePlanet clears it.
				isFromHeroList = true;

				MenuControl._current.pnlCharacters.SetActive(true);
				MenuControl._current.mainCamera.SetActive(true);

				// The map camera is switched off here and is turned back on by OnEnable.
				mainCamera.gameObject.SetActive(false);

				HeroListControl.isFromTeamPreview = true;
				MenuControl._current.pnlCockpit.SetActive(false);
				MenuControl._current.pnlStageSelect.gameObject.SetActive(false);
			}

			public void GoToMenu()
			{
	            // Same return to the ring as EndTap(true), and it then also opens the cockpit once
	            // the camera is home.
	            foreach (GameObject obj in instantiatedPlanets[galaxyActiveIdx])
	            {
	                LeanTween.moveLocalY(obj, 0, 0.5f).setEase(LeanTweenType.easeInCubic);
	            }

	            for (int i = 0; i < stagePointTxtClones.Length; i++)
	            {
	                stagePointTxtClones[i].SetActive(false);
	                stagePointBgClones[i].SetActive(false);

	            }

	            LeanTween.cancel(instantiatedPlanets[galaxyActiveIdx][planetActiveIdx]);

	            if (currentPanel != null) currentPanel.SetActive(false);

	            canTap = false;
	            canRotate = true;

	            LeanTween.rotate(mainCamera.gameObject, camOriginalRot, 0.5f).setEase(LeanTweenType.easeInOutQuad);
	            LeanTween.moveLocal(mainCamera.gameObject, camOriginalPos, 0.5f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(() => {
	                canTap = true;
	                isPlanetSelection = true;
	                ChangePnlTo(pnlPlanetSelection);
					MenuControl._current.OpenCockpit(true);
	            });
			}

	        public void PlanetLeft()
	        {
	            // Resetting releaseTime restarts Update's ease toward the new slot from a slow
	            // start. Moving left wraps, e.g. with 5 planets 0 becomes -1 + 5 = 4.
	            releaseTime = Time.time;
	            planetActiveIdx--;
	            if (planetActiveIdx < 0)
	            {
	                planetActiveIdx = (planetActiveIdx) + galaxyList.galaxys[galaxyActiveIdx].planets.Length;
	            }
	        }

	        public void PlanetRight()
	        {
	            releaseTime = Time.time;
	            planetActiveIdx++;
	            // Moving right wraps by modulo, e.g. 4 of 5 becomes 0.
	            planetActiveIdx = planetActiveIdx % galaxyList.galaxys[galaxyActiveIdx].planets.Length;
	        }

			public void StartGame()
			{
		    	// An invalid team stops here. The null delegate keeps the current error callback,
		    	// and the message appears after ShowError's 0.5 s delay.
		    	if(!pnlTeamSelect.GetComponent<TeamPreviewControl>().isTeamOk)
		    	{
		    		ShowError(null,WordingControl.GetLocalizedString("SUBUI_COMPOSECONFIRM_01"));
		    		return;
		    	}
		    	
				MenuControl._current.PlayAudioClick(0);

				if(isTutorial)
				{
					GameControl.lvlIdx = stageActiveIdx;
				}
				else
				{
	            	// The global level index for normal stages, e.g. stage 7 on planet 2 gives 47.
	            	// Tutorial stages use their index as it is.
	            	GameControl.lvlIdx = stageActiveIdx + (planetActiveIdx * 20);
				}
					
	            GameControl.isTutorial = isTutorial;
	            GameControl.isDungeon = false;
	            GameControl.isPvp = false;

				if(isTutorial)
				{	
	                GameControl.planetIdx = 0;
				}
				else
				{
	            	GameControl.planetIdx = planetActiveIdx;
				}

	            // The level within the planet is 1..20, with a remainder of 0 mapped to 20.
	            // Tutorial levels get one added.
	            int level = stageActiveIdx % 20 > 0 ? stageActiveIdx % 20 : 20;
				if(isTutorial) level += 1;

                // The error popup's retry reruns this method.
                MenuControl._current.SetErrorCallback(StartGame);
                // At tutorial sequence 7 and tutorial index 4, a successful start first goes
                // through RecordTutorialAdv, which records tutorial index 5 before the battle
                // loads.
                if (MenuControl._current.currTutorialSeq == 7 && PlayerData._current.currTutorialIdx == 4)
                {
                    PlayerData.GetCurrent().StartAdventure(isTutorial ? -1 : planetActiveIdx, level, RecordTutorialAdv, ShowError);
                }
                else
                {
                    PlayerData.GetCurrent().StartAdventure(isTutorial ? -1 : planetActiveIdx, level, StartGame, ShowError);
                }
				
			}

	        void RecordTutorialAdv(string result)
	        {
	            RecordTutorialAdv();
	        }

	        void RecordTutorialAdv()
	        {
	            // A failed recording retries this step through the error callback.
	            MenuControl._current.SetErrorCallback(RecordTutorialAdv);
	            PlayerData.GetCurrent().SetTutorialIdx(5, StartGame, ShowError);
	            AnalyticsHelper.TutorialComplete(5);
	        }

	        /// <summary>
	        /// Success callback for StartAdventure: it logs the level start and loads the "loading"
	        /// scene asynchronously, with "battle" set as the scene to load next.
	        /// </summary>
	        void StartGame(string result)
	        {
				int level = stageActiveIdx % 20 > 0 ? stageActiveIdx % 20 : 20;	
				if(isTutorial) level += 1;
	            AnalyticsHelper.LevelStart(level + string.Empty);
	            LoadingScreen.levelName = "battle";
	            SceneManager.LoadSceneAsync("loading");
	        }

	        public void StageLeft()
	        {
	            stageActiveIdx--;
	            if (stageActiveIdx < 1)
	            {
	                // Wraps within stages 1..childCount - 1, skipping child 0. With 21 children,
	                // going left from 1 gives 0 + 20 = 20.
	                stageActiveIdx = (stageActiveIdx) + (instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].transform.childCount - 1);
	            }
	            RotateStageToCamera(stageActiveIdx);
	        }

	        public void StageRight()
	        {
	            stageActiveIdx++;
	            // Going right from 20 with 21 children gives 21 % 21 = 0, which is mapped to 1.
	            stageActiveIdx = stageActiveIdx % instantiatedPlanets[galaxyActiveIdx][planetActiveIdx].transform.childCount;
	            if (stageActiveIdx == 0)
	            {
	                stageActiveIdx = 1;
	            }
	            RotateStageToCamera(stageActiveIdx);
	        }

			public void StageCurrent()
			{
				Debug.Log("now " + stageActiveIdx);
				RotateStageToCamera(stageActiveIdx);
			}

	        public void GalaxyRight()
	        {
	            // Only the planet index is reset and the labels refreshed; galaxyActiveIdx is not
	            // changed here.
	            planetActiveIdx = 0;
	            RefreshGalaxyInfo();
	        }

	        public void GalaxyLeft()
	        {
	            planetActiveIdx = 0;
	            RefreshGalaxyInfo();
	        }

			public void ShowLoading()
			{
				pnlLoadingSmall.SetActive(true);
			}

			public void DismissLoading()
			{
				pnlLoadingSmall.SetActive(false);
			}

			public void ShowError(string error, int errorcode = 0)
			{
				// Resets the popup to one centred button and hides the second button before any
				// branch runs.
				pnlError.transform.GetChild(0).GetChild(2).transform.localPosition = new Vector3(0, pnlError.transform.GetChild(0).GetChild(2).transform.localPosition.y);
				pnlError.transform.GetChild(0).GetChild(3).gameObject.SetActive(false);		

				// An errorcode of 0 shows the message text alone and keeps whatever retry callback
				// was set.
				if(errorcode != 0)
				{
					DismissLoading();

					pnlError.SetActive(true);

					// Codes in MenuControl's two-button list drop the retry callback and show the
					// message without a title. The first button moves to x -200 and the second
					// appears at x 50, with a label and destination set per code.
					if(MenuControl._current.twoBtnErrorCode.Contains(errorcode))
					{
						MenuControl._current.SetErrorCallback(null);

						pnlError.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = string.Empty;
						pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = error;

						pnlError.transform.GetChild(0).GetChild(2).transform.localPosition = new Vector3(-200, pnlError.transform.GetChild(0).GetChild(2).transform.localPosition.y);
						pnlError.transform.GetChild(0).GetChild(3).transform.localPosition = new Vector3(50, pnlError.transform.GetChild(0).GetChild(2).transform.localPosition.y);

						pnlError.transform.GetChild(0).GetChild(3).gameObject.SetActive(true);
						pnlError.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.RemoveAllListeners();

						// Each listed code gets its own label and target: the shop with a
						// code-specific argument, the special dungeon, or stage select. The
						// popup's close animation runs before the target opens.
						if(errorcode == 9101)
						{
							pnlError.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_MAINMENU_08");
							pnlError.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.AddListener(() => {
								pnlError.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();

								MenuControl._current.OpenShopFromPlanetChoose(3);
							});
						}
						else if(errorcode == 9102)
						{
							pnlError.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_MAINMENU_08");
							pnlError.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.AddListener(() => {
								pnlError.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();

								MenuControl._current.OpenShopFromPlanetChoose(7);
							});
						}
						else if(errorcode == 9103)
						{
							pnlError.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_MAINMENU_08");
							pnlError.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.AddListener(() => {
								pnlError.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();

								MenuControl._current.OpenShopFromPlanetChoose(1);
							});
						}
						else if(errorcode == 9104)
						{
							pnlError.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_ADVENTURE_02");
							pnlError.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.AddListener(() => {
								pnlError.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();

								MenuControl._current.OpenSpecialDungeon();
							});
						}
						else if(errorcode == 9105)
						{
							pnlError.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_MAINMENU_12");
							pnlError.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.AddListener(() => {
								pnlError.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();

								MenuControl._current.OpenStageSelect();
							});
						}
	                    else if (errorcode == 9107)
	                    {
							pnlError.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("UI_MAINMENU_08");
							pnlError.transform.GetChild(0).GetChild(3).GetComponent<Button>().onClick.AddListener(() => {
								pnlError.transform.GetChild(0).GetComponent<ImageCloseAnimation>().CloseAnimation();

								MenuControl._current.OpenShopFromPlanetChoose(4);
							});
	                    }
						return;
					}

					// Any other code gives a generic error title, and the first button goes back
					// to the title screen.
					MenuControl._current.SetErrorCallback(MenuControl._current.GoToTitle);
					pnlError.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("HEAD_ERROR_01");

					// These codes, and 111 with its own title, take their message from a localized
					// "SERVER_" key built from the code.
					if(errorcode == 101 || errorcode == 121 || errorcode == 911)
					{
						pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = WordingControl.GetLocalizedString("SERVER_" + errorcode);
					}
					else if(errorcode == 111)
					{
						pnlError.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = WordingControl.GetLocalizedString("HEAD_MAINTENANCE_01");
						pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = WordingControl.GetLocalizedString("SERVER_" + errorcode);
					}
					else if(errorcode == 131)
					{
						// For this code the error text has the form body;title, so its first part
						// becomes the message and its second part, if present, the title.
						pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = error.Split(new char[]{';'})[0];

						if(error.Split(new char[]{';'}).Length > 1)
						{
							pnlError.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = error.Split(new char[]{';'})[1];
						}
					}
				}
				else
				{
					Debug.Log(error);

					pnlError.SetActive(true);

					pnlError.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = error;

					DismissLoading();
				}
			}

			public void ShowError(MenuControl.ButtonDelegate dlgt,string error, int errorcode = 0)
			{
				// The popup appears after 0.5 s. A non-null delegate becomes the retry callback
				// first, and a null one keeps the current callback.
				LeanTween.delayedCall(0.5f,()=>{
					if(dlgt != null) MenuControl._current.SetErrorCallback(dlgt);
					ShowError(error,errorcode);
				});
			}

    // inspector variables
        [Header("Objects")]
			public Camera mainCamera;
			public GameObject tutorialParent;
			public GameObject galaxysParent;
			public GameObject planetsParent;
			public GalaxyList galaxyList;
			/// <summary>
			/// Parent of the stage marker template; its parent's RectTransform is the canvas that
			/// SetStagePoint maps positions into.
			/// </summary>
			public GameObject pnlStagePoint;
			public GameObject pnlNormalSelect;
			/// <summary>
			/// Shown when the active planet index exceeds planetLimit.
			/// </summary>
			public GameObject imgPlanetLock;
			public GameObject homeButtonStgDetail;
			public GameObject homeButtonTeamPrev;
			public GameObject pnlLoadingSmall;
			public GameObject pnlError;
			public GameObject pnlLoadGame;
			public Text txtLoadGame;
			public GameObject btnDungeon;

		[Header("PlanetSelection")]
			public Text txtPlanetName;
			public Text txtPlanetDesc;
			public Image imgPlanetIcon;
			public GameObject ExtraBG;

		[Header("StageSelection")]
			public Text txtPlanetName2;
			public Text txtPlanetDesc2;
			public Image imgPlanetIcon2;
			public Text txtTotalStar;

		[Header("StageDetail")]
			public Text txtStageName;
			public Text txtPlanetNameDtl;
			public Text txtPlanetDescDtl;
			public Text txtEnergyCost;
			public Image imgStageilust;
			/// <summary>
			/// Indexed 0 for the tutorial and planet index + 1 otherwise, like iconPlanets.
			/// </summary>
			public Sprite[] imgStageIlusts;
			public GameObject[] pnlStar;
			public Sprite[] starSprites;
			/// <summary>
			/// starDescs and starSprites are indexed by a star condition id minus one.
			/// </summary>
			public string[] starDescs;
			public Image imgPlanetIconDtl;
	        public Sprite[] iconPlanets;
			

		[Header("Buttons")]
			public Button galaxySelectionRight;
			public Button galaxySelectionLeft;
			public Button planetSelectionRight;
			public Button planetSelectionLeft;
			public Button stageSelectionRight;
			public Button stageSelectionLeft;

		[Header("UI Panels")]
	        public GameObject pnlPlanetSelection;
	        public GameObject pnlPlanetSelectionBtn;
	        public GameObject pnlStageSelection;
			public GameObject pnlStageTutorial;
				public GameObject finger;
				public GameObject[] tutorialStagePoints;
	        public GameObject pnlStageDetail;
	        public GameObject pnlTeamSelect;
			public GameObject pnlLoot;
			public GameObject pnlEnemy;

		[Header("UI Variables")]
			public float stopTime;
			/// <summary>
			/// Overwritten with 100 in Awake, whatever value the inspector holds.
			/// </summary>
			public int maxStageNum;

		[Header("Stage Point Image")]
	        private Vector3 camOriginalPos;
	        private Vector3 camOriginalRot;
	        /// <summary>
	        /// Needs three colours: current, cleared and beyond reach.
	        /// </summary>
	        public Color[] stageColors;
	        private GameObject stagePointTxt;
	        public GameObject stagePointBgParent;
	        public GameObject stagePointBg;
	        public GameObject stagePointBgDisable;
	        public GameObject stagePointBgCurr;
			public GameObject stagePointBgBoss;

			/// <summary>
			/// These three indices describe the selection. Stage numbers are 1-based within a
			/// planet; a planet holds 20 stages.
			/// </summary>
			[HideInInspector]
			public int galaxyActiveIdx;
			[HideInInspector]
			public int planetActiveIdx;
			[HideInInspector]
			public int stageActiveIdx;

			/// <summary>
			/// Static, so the remembered selection survives this component being disabled and
			/// re-enabled.
			/// </summary>
			private static int lastGalaxyIdx;
			private static int lastStageIdx;
	        private static int lastPlanetIdx;

    // private non-inspector variables
		public List<GameObject> planetsParents = new List<GameObject>();
		/// <summary>
		/// Planet clones per galaxy, indexed by galaxy and then by planet.
		/// </summary>
		public List<List<GameObject>> instantiatedPlanets = new List<List<GameObject>>();

		private int oldIdx = -1;

		/// <summary>
		/// Marker pools indexed by 0-based global stage, filled in Awake.
		/// </summary>
		private GameObject[] stagePointTxtClones;
		private GameObject[] stagePointBgClones;

		public int planetLimit;

		private int currentStar;

		/// <summary>
		/// 1-based number of the first uncleared stage, set in Awake; requested next stages are
		/// capped to it.
		/// </summary>
		public int maxStage;
		/// <summary>
		/// Number of tutorial stage points.
		/// </summary>
		private int tutorCount = 8;
		
	// static variables
	    public static PlanetChooseControl _current;
	    /// <summary>
	    /// Read in Awake, OnEnable and ChoosePlanet to jump to stage nextStageId (1-based global);
	    /// ChoosePlanet clears the flag once used.
	    /// </summary>
	    public static bool isNextStage;
	    public static int nextStageId;
	    public static bool isNextStageTutorial;

	    #region old

        /// <summary>
        /// Free-spin strength of the chosen planet: 200 while held, decaying to zero after release.
        /// </summary>
        float rotationSensitivity;
        float rotationX;
        float rotationY;
        float xAxis;
        float yAxis;
        float maxSwipePos;

        /// <summary>
        /// Start time for Update's lerp toward the ring slot.
        /// </summary>
        float releaseTime;

		/// <summary>
		/// Blocks taps while camera and panel tweens run.
		/// </summary>
		private bool canTap = true;
		private Vector2 startPosition = Vector2.zero;
		private Vector2 touchToWorld = Vector2.zero;

        bool isRotating;

        /// <summary>
        /// True on the planet ring and false in the stage view; it decides which Update branch runs
        /// and whether drags act.
        /// </summary>
        bool isPlanetSelection;

        bool isDrag;
        bool isLastDrag;

        /// <summary>
        /// True while planets spin idly, i.e. before a planet is chosen and again after returning
        /// to the ring.
        /// </summary>
        bool canRotate;

		bool isTutorial;

        /// <summary>
        /// False during RotateStageToCamera's tween.
        /// </summary>
        bool canSwipe;

	    Vector3 clickPos;
	    bool isPutar;
	    float lastTurn;
	    float clickTime;

	    Vector2 lastT;
	    RaycastHit hit;
	    /// <summary>
	    /// Panel currently shown; ChangePnlTo replaces it only after the old panel has faded out.
	    /// </summary>
	    GameObject currentPanel;
        /// <summary>
        /// 0 for a normal visit, 1 to reopen stage detail, 2 to reopen stage selection;
        /// ChoosePlanet resets it to 0.
        /// </summary>
        public int shopSource;

        Vector2 finalPosition;

        /// <summary>
        /// Set by GoToHeroes and cleared by ChoosePlanet after the return.
        /// </summary>
        public bool isFromHeroList;

	    #endregion
}
