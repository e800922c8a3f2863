// Builds "battle": GameControl with its data lists, stages and panels, GameUIControl under a Canvas,
// QTAControl and CameraRotateControl, wired as the scene file would.
using UnityEngine;
using UnityEngine.UI;
using static Host.MainMenuBuilder;

namespace Host
{
	/// <summary>
	/// Creates every object of the battle scene in code and assigns each reference to the
	/// controller fields. It relies on the Obj, Add, Objs and Dialog helpers of MainMenuBuilder,
	/// which it reaches through the static import.
	/// </summary>
	public static class BattleBuilder
	{
		/// <summary>
		/// Run this once; each call builds a fresh "battle" root. Every child position quoted below
		/// depends on the order in which the objects are created here.
		/// </summary>
		public static void Build()
		{
			GameObject root = new GameObject("battle");
			root.SetActive(false);
			// A UI root needs a RectTransform, so it is passed at construction instead of keeping
			// the plain Transform.
			GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
			canvas.transform.SetParent(root.transform);
			canvas.AddComponent<Canvas>();

			// The camera pivot: child 0 holds the Camera.
			CameraRotateControl pivot = Add<CameraRotateControl>(root, "CameraPivot", true);
			// The camera is the pivot's first and only child, so it is child 0, and rotating the
			// pivot swings it around.
			Camera camera = Add<Camera>(pivot.gameObject, "Main Camera", true);
			camera.fieldOfView = 47;

			GameControl game = Add<GameControl>(root, "GameControl", true);
			game.mainCamera = camera.gameObject;

			// Data lists; the tutorial and dungeon lists load their own files.
			game.costumeList = Add<CostumeList>(root, "costumeList", true);
			game.itemTemplate = Add<ItemList>(root, "itemTemplate", true);
			game.charList = Add<CharacterList>(root, "charList", true);
			game.skillList = Add<SkillList>(root, "skillList", true);
			game.buffList = Add<BuffList>(root, "buffList", true);
			game.stageBgList = Add<StageBGList>(root, "stageBgList", true);
			game.stageList = Add<StageList>(root, "stageList", true);
			// The three StageList components share one type and differ only by the isTutorial and
			// isDungeon flags set right after them.
			game.tutorialList = Add<StageList>(root, "tutorialList", true);
			game.tutorialList.isTutorial = true;
			game.dungeonList = Add<StageList>(root, "dungeonList", true);
			game.dungeonList.isDungeon = true;
			game.pvpTable = Add<PvpTable>(root, "pvpTable", true);
			// A single tier runs from 0 to int.MaxValue, so the table holds exactly one rank
			// entry, level 1.
			PvpTable.Tier tier = new PvpTable.Tier();
			tier.min = 0;
			tier.max = int.MaxValue;
			tier.nama = "Bronze";
			tier.level = 1;
			game.pvpTable.tiers = new PvpTable.Tier[] { tier };

			// Three wave stages along x; the walk between two takes |dx| / 10 seconds.
			game.bgPlaceHolder = Obj(root, "bgPlaceHolder", true);
			game.stages = new GameControl.Stage[3];
			// The stages sit at x = 0, -20 and -40, so each walk between neighbours is 20 units,
			// or 2 seconds at |dx| / 10. Only Stage1 starts active (i == 0).
			for (int i = 0; i < 3; i++)
			{
				GameControl.Stage stage = new GameControl.Stage();
				stage.obj = Obj(root, "Stage" + (i + 1), i == 0);
				stage.obj.transform.position = new Vector3(-20f * i, 0, 0);
				stage.heroArea = Obj(stage.obj, "heroArea", true);
				// Heroes stand 4 units right of their stage's origin and enemies 4 units left, 8
				// apart. For Stage2 at -20 that puts heroArea at world x -16 and enemyArea at -24.
				stage.heroArea.transform.localPosition = new Vector3(4f, 0, 0);
				stage.enemyArea = Obj(stage.obj, "enemyArea", true);
				stage.enemyArea.transform.localPosition = new Vector3(-4f, 0, 0);
				game.stages[i] = stage;
			}

			// Effects: every unit copies the hit effect; its controller holds one clip per hit sound.
			game.hitEffect = Obj(root, "hitEffect", true);
			game.hitEffect.AddComponent<ParticleSystem>();
			game.hitEffect.AddComponent<AudioSource>();
			// The five clip slots are allocated but left null, so the array only fixes how many
			// hit sounds there are.
			game.hitEffect.AddComponent<hitFXController>().hitFx = new AudioClip[5];
			game.buffEffect = Obj(root, "buffEffect", true);
			// The marker starts hidden and is shown only when something is targeted.
			game.targetMarker = Obj(root, "targetMarker", false);

			// Sound.
			GameObject sound = Obj(root, "Sound", true);
			// Each array holds a single source, one child of Sound for music and one for effects.
			game.bgmSources = new AudioSource[] { Add<AudioSource>(sound, "BGM", true) };
			game.sfxSources = new AudioSource[] { Add<AudioSource>(sound, "SFX", true) };

			// Battle UI: the turn bar holds the two icon templates as children 0 and 1.
			game.pnlGameUI = Obj(canvas, "pnlGameUI", true);
			GameObject atbBar = Obj(game.pnlGameUI, "pnlAtb", true);
			// Both templates are inactive, so clones made from them stay hidden until activated.
			// They are children 0 and 1 because nothing else was added to pnlAtb first.
			game.atbHeroTemplate = Obj(atbBar, "atbHeroTemplate", false);
			game.atbEnemyTemplate = Obj(atbBar, "atbEnemyTemplate", false);
			foreach (GameObject t in new[] { game.atbHeroTemplate, game.atbEnemyTemplate })
			{
				// Each template gets a "frame" child holding an "icon" Image, giving the path
				// template/frame/icon.
				Add<Image>(Obj(t, "frame", true), "icon", true);
			}
			game.pnlSkill = Obj(game.pnlGameUI, "pnlSkill", true);
			// The skill template is not stored in a field; it is only reachable as a child of
			// pnlSkill.
			Obj(game.pnlSkill, "skillTemplate", false);
			game.txtTime = Add<Text>(game.pnlGameUI, "txtTime", true);
			game.txtStage = Add<Text>(game.pnlGameUI, "txtStage", true);
			game.btnAuto = Button(game.pnlGameUI, "btnAuto", "AUTO", game.ToggleAuto);
			game.btnDoubleSpeed = Button(game.pnlGameUI, "btnDoubleSpeed", "x2", game.SetDoubleSpeed);
			// The lambda passes true, and the pause dialog's Resume buttons pass false through the
			// same Pause method.
			Button(game.pnlGameUI, "btnPause", "PAUSE", () => game.Pause(true));

			// The dialogue: the name text sits in a name box that narration hides.
			game.pnlDialog = Obj(canvas, "pnlDialog", false);
			// The whole dialog panel is a Button, so a tap anywhere on it advances the dialogue.
			game.pnlDialog.AddComponent<Button>().onClick.AddListener(game.NextDialog);
			game.imgDialogLeft = Add<Image>(game.pnlDialog, "imgDialogLeft", false);
			game.imgDialogRight = Add<Image>(game.pnlDialog, "imgDialogRight", false);
			game.txtDialog = Add<Text>(game.pnlDialog, "txtDialog", true);
			// Parenting the name text under nameBox lets narration hide the box and the name
			// together.
			game.txtDialogName = Add<Text>(Obj(game.pnlDialog, "nameBox", true), "txtDialogName", true);
			Button(game.pnlDialog, "btnSkip", "SKIP", game.SkipDialog);
			game.pnlComic = Obj(canvas, "pnlComic", false);

			// Results: hidden until the battle ends.
			game.pnlVictory = Obj(canvas, "pnlVictory", false);
			VictoryUIControl victory = game.pnlVictory.AddComponent<VictoryUIControl>();
			// This builds the path pnlVictory/pnlStars/stars/star0..star2. The stars start
			// inactive so the animation can turn them on.
			GameObject starRow = Obj(Obj(game.pnlVictory, "pnlStars", true), "stars", true);
			victory.stars = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				victory.stars[i] = Obj(starRow, "star" + i, false);
				victory.stars[i].AddComponent<Image>();
			}
			Obj(game.pnlVictory, "pnlLoot", true);
			// The goal descriptions use the same three-goal layout as the pause panel, but start
			// hidden.
			GameObject descs = Obj(game.pnlVictory, "pnlDesc", false);
			StarGoals(descs);
			// The victory panel's animation shows the stars and goals; a tap on it opens the overview.
			game.pnlVictory.AddComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Game/AnimUI/Victory");
			// The lambda ignores its event and always opens the overview with argument 0.
			game.pnlVictory.AddComponent<Button>().onClick.AddListener(() => game.ShowOverview(0));

			game.pnlOverview = Obj(canvas, "pnlOverview", false);
			// Children 6 to 8 and 10 animate at the end; child 11 offers the extra loot for a rewarded video.
			for (int i = 0; i < 12; i++) Obj(game.pnlOverview, "part" + i, i != 11);
			// GetChild(11) resolves to part11 only because no other child was added to pnlOverview
			// before the loop.
			Button(game.pnlOverview.transform.GetChild(11).gameObject, "btnWatchAd", "WATCH AD", game.ShowAd);
			game.pnlOverviewStageName = Obj(game.pnlOverview, "pnlOverviewStageName", true);
			Add<Text>(game.pnlOverviewStageName, "label", true);
			Add<Text>(game.pnlOverviewStageName, "txtStageName", true);
			game.btnOverviewNextStage = Button(game.pnlOverview, "btnOverviewNextStage", "NEXT", game.NextStage);
			game.btnOverviewRetry = Button(game.pnlOverview, "btnOverviewRetry", "RETRY", game.Retry);
			game.btnOverviewExit = Button(game.pnlOverview, "btnOverviewExit", "EXIT", game.QuitToStage);
			game.btnOverviewMenu = Button(game.pnlOverview, "btnOverviewMenu", "MENU", game.GoToMenu);
			Button(game.pnlOverview, "btnSkipOverview", "SKIP", game.TapSkipOverview);
			game.pnlStar = Obj(game.pnlOverview, "pnlStar", true);
			game.pnlLoot = Obj(game.pnlOverview, "pnlLoot", true);
			Obj(game.pnlLoot, "charTemplate", false);
			Obj(game.pnlLoot, "itemTemplate", false);
			game.txtNoItem = Obj(game.pnlOverview, "txtNoItem", false);
			game.txtGundu = Add<Text>(game.pnlOverview, "txtGundu", true);
			game.txtGunduBonus = Add<Text>(game.pnlOverview, "txtGunduBonus", true);
			game.pnlTeamMembers = Objs(game.pnlOverview, "pnlTeamMember", 3);
			game.pnlTeamExtras = Objs(game.pnlOverview, "pnlTeamExtra", 3);

			game.pnlDefeat = Obj(canvas, "pnlDefeat", false);
			Button(game.pnlDefeat, "btnRetry", "RETRY", game.Retry);
			Button(game.pnlDefeat, "btnExit", "EXIT", game.QuitToStage);
			Button(game.pnlDefeat, "btnMenu", "MENU", game.GoToMenu);
			game.pnlDungeonVictory = Obj(canvas, "pnlDungeonVictory", false);
			Button(game.pnlDungeonVictory, "btnDungeon", "OK", game.GoToDungeon);
			game.pnlPvpVictory = Obj(canvas, "pnlPvpVictory", false);
			Button(game.pnlPvpVictory, "btnPvp", "OK", game.GoToPvp);
			game.pnlPvpDefeat = Obj(canvas, "pnlPvpDefeat", false);
			Button(game.pnlPvpDefeat, "btnPvp", "OK", game.GoToPvp);
			game.pnlPvpExtra = Obj(canvas, "pnlPvpExtra", false);
			game.pnlPreview = Obj(canvas, "pnlPreview", false);
			game.txtUsernameP = Add<Text>(game.pnlPreview, "txtUsernameP", true);
			game.txtPointP = Add<Text>(game.pnlPreview, "txtPointP", true);
			game.txtRankP = Add<Text>(game.pnlPreview, "txtRankP", true);
			game.txtPlayerLvlp = Add<Text>(game.pnlPreview, "txtPlayerLvlp", true);
			game.txtUsernameE = Add<Text>(game.pnlPreview, "txtUsernameE", true);
			game.txtPointE = Add<Text>(game.pnlPreview, "txtPointE", true);
			game.txtRankE = Add<Text>(game.pnlPreview, "txtRankE", true);
			game.txtPlayerLvle = Add<Text>(game.pnlPreview, "txtPlayerLvle", true);

			// Pause: child 0 is the window that closes the panel; the stars sit in its child 1.
			game.pnlPause = Dialog(canvas, "pnlPause");
			Add<Text>(game.pnlPause.transform.GetChild(0).gameObject, "txtTitle", true).text = "PAUSE";
			StarGoals(Obj(game.pnlPause.transform.GetChild(0).gameObject, "pnlStars", true));
			Button(game.pnlPause.transform.GetChild(0).gameObject, "btnResume", "RESUME", () => game.Pause(false));
			// Leaving from the pause runs time again first, then quits to the stage select.
			Button(game.pnlPause.transform.GetChild(0).gameObject, "btnExit", "EXIT", game.NormalizeTime).GetComponent<Button>().onClick.AddListener(game.QuitToStage);
			// The second pause dialog has only a Resume button, with no star goals or exit.
			game.pnlPause2 = Dialog(canvas, "pnlPause2");
			Button(game.pnlPause2.transform.GetChild(0).gameObject, "btnResume", "RESUME", () => game.Pause(false));
			game.pnlSetting = Obj(canvas, "pnlSetting", false);
			game.pnlLoading = Obj(canvas, "pnlLoading", false);
			game.pnlError = Obj(canvas, "pnlError", false);
			GameObject errorWindow = Obj(game.pnlError, "Window", true);
			Add<Text>(errorWindow, "txtTitle", true);
			Add<Text>(errorWindow, "txtError", true);
			Button(errorWindow, "btnOk", "OK", game.ErrorCallback);

			// Tutorial prompts: each is its own overlay, tapped through NextTutorial(id).
			game.pnlTutorial = Obj(canvas, "pnlTutorial", false);
			game.tutorials = new GameObject[10];
			for (int i = 0; i < 10; i++)
			{
				// The loop variable is copied into id because a for loop shares one variable
				// across iterations. Without the copy, every lambda would see its final value of
				// 10.
				int id = i;
				game.tutorials[i] = Obj(game.pnlTutorial, "tutorial" + i, false);
				game.tutorials[i].AddComponent<Button>().onClick.AddListener(() => game.NextTutorial(id));
				// The placeholder text of each prompt is its own name, "tutorial0" to "tutorial9".
				Add<Text>(game.tutorials[i], "txtTutorial", true).text = "tutorial" + i;
			}

			// Icon tables indexed by enums and star conditions.
			game.starSprites = new Sprite[16];
			game.starDescs = new string[16];
			// Index i holds key STAR_COND_(i + 1), so index 0 is STAR_COND_1 and index 15 is
			// STAR_COND_16.
			for (int i = 0; i < 16; i++) game.starDescs[i] = "STAR_COND_" + (i + 1);
			// The sprite tables are sized but every entry is left null.
			game.bgCharRarity = new Sprite[4];
			game.CharTypeIcons = new Sprite[4];
			game.bgItemRarity = new Sprite[4];
			game.attributeIcon = new Sprite[4];
			game.skillTypes = new Sprite[8];
			game.heroStarTranscend = new Sprite[2];

			// GameUIControl: child 0 is the special-skill bar's Animator; numbers and HP bars float on the Canvas.
			GameUIControl ui = Add<GameUIControl>(canvas, "GameUI", true);
			// This is the first child added to GameUI, which is what makes it child 0 as the
			// comment above says.
			Add<Animator>(ui.gameObject, "pnlUISpecial", true);
			ui.mainCamera = camera;
			// The damage-text prefab stays inactive under GameUI and carries an Animation and a
			// "Text" child. Its copies are meant for pnlDamage.
			ui.dTextPrefab = Obj(ui.gameObject, "dTextPrefab", false);
			ui.dTextPrefab.AddComponent<Animation>();
			Add<Text>(ui.dTextPrefab, "Text", true);
			ui.pnlDamage = Obj(canvas, "pnlDamage", true);
			ui.pnlHp = Obj(canvas, "pnlHp", true);
			ui.hpPrefab = Obj(ui.gameObject, "hpPrefab", false);
			ui.hpPrefabEnemy = Obj(ui.gameObject, "hpPrefabEnemy", false);
			foreach (GameObject hp in new[] { ui.hpPrefab, ui.hpPrefabEnemy })
			{
				// Hero and enemy bars share the same setup: an HPBarControl whose txtLevel is the
				// prefab's own "txtLevel" child.
				hp.AddComponent<HPBarControl>().txtLevel = Add<Text>(hp, "txtLevel", true);
			}
			ui.pnlReady = Obj(canvas, "pnlReady", true);
			ui.pnlSpecial = Obj(canvas, "pnlSpecial", true);
			ui.pnlTop = Obj(canvas, "pnlTop", true);
			ui.pnlGameOver = Obj(canvas, "pnlGameOver", false);
			// The Spine SkeletonGraphic starts hidden.
			ui.startBattleAnimation = Add<Spine.Unity.SkeletonGraphic>(canvas, "startBattleAnimation", false);

			// QTE: the circle's animation moves its ring (child 1); the series has four numbered taps.
			QTAControl qta = Add<QTAControl>(canvas, "QTA", true);
			qta.qtaCircle = Obj(qta.gameObject, "qtaCircle", false);
			qta.qtaCircle.AddComponent<QTACircleControl>();
			qta.qtaCircle.AddComponent<Button>().onClick.AddListener(qta.OnQTAClicked);
			qta.qtaCircle.AddComponent<Animator>().runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Game/AnimUI/QTACircle");
			// "target" is added first, so "ring" becomes child 1 as the animation expects.
			Obj(qta.qtaCircle, "target", true);
			Obj(qta.qtaCircle, "ring", true);
			qta.qtaSeries = Obj(qta.gameObject, "qtaSeries", false);
			GameObject[] series = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				// num copies the count for the closure, so the buttons call OnQTASeries with 1 to
				// 4 and show the captions "1" to "4".
				int num = i + 1;
				series[i] = Button(qta.qtaSeries, "series" + num, num.ToString(), () => qta.OnQTASeries(num));
				series[i].AddComponent<Animator>();
			}
			qta.series1 = series[0];
			qta.series2 = series[1];
			qta.series3 = series[2];
			qta.series4 = series[3];
			qta.qtaRoullette = Obj(qta.gameObject, "qtaRoullette", false);
			qta.qtaRoullette.AddComponent<Button>().onClick.AddListener(qta.OnQTAClicked);
			// The wheel (child 0) and its pointer (child 1), whose x the tap reads; the scene's animation moves it.
			GameObject wheel = Obj(qta.qtaRoullette, "wheel", true);
			Obj(wheel, "face", true);
			Obj(wheel, "pointer", true);
			qta.qtaBar = Obj(qta.gameObject, "qtaBar", false);
			qta.qtaBar.AddComponent<Button>().onClick.AddListener(qta.OnQTAClicked);
			// The three result banners each get an Animator with no controller assigned and start
			// active.
			qta.perfectBanner = Add<Animator>(qta.gameObject, "perfectBanner", true).gameObject;
			qta.greatBanner = Add<Animator>(qta.gameObject, "greatBanner", true).gameObject;
			qta.missBanner = Add<Animator>(qta.gameObject, "missBanner", true).gameObject;

			// Activating the root now runs Awake and OnEnable on every component, with all fields
			// already set.
			root.SetActive(true);
		}

		/// <summary>Three star goals, each an icon (child 0) and a description (child 1), faded by a CanvasGroup.</summary>
		static void StarGoals(GameObject parent)
		{
			// Each goal gets an icon as child 0 and txtGoal as child 1, with a CanvasGroup on the
			// goal itself for fading.
			for (int i = 0; i < 3; i++)
			{
				GameObject goal = Obj(parent, "goal" + i, true);
				goal.AddComponent<CanvasGroup>();
				Add<Image>(goal, "icon", true);
				Add<Text>(goal, "txtGoal", true);
			}
		}

		/// <summary>A button with a caption (child 0) that calls the handler, as its OnClick in the scene.</summary>
		static GameObject Button(GameObject parent, string name, string caption, UnityEngine.Events.UnityAction onClick)
		{
			// The button's caption object "Text" is its first child. The helper returns the
			// GameObject rather than the Button, so callers wanting the component must fetch it.
			GameObject go = Obj(parent, name, true);
			go.AddComponent<Image>();
			go.AddComponent<Button>().onClick.AddListener(onClick);
			Add<Text>(go, "Text", true).text = caption;
			return go;
		}
	}
}
