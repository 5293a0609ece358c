// The scenes, built in code as Unity builds them from scene files: the objects, their components and the fields a scene wires.
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

namespace Host
{
	// A button whose onClick targets another object (NGUI's UIButton.onClick): `click NAME OnClick`.
	public class Button : MonoBehaviour
	{
		public Action onClick;
		/// <summary>
		/// Private, so it is reached only through click's reflection lookup, which includes
		/// non-public methods.
		/// </summary>
		void OnClick() => onClick();
	}

	/// <summary>
	/// Each instance builds one scene. Its fields carry objects from Shared to the scene-specific
	/// builder, so Shared has to run before the code that uses them.
	/// </summary>
	public class Scenes
	{
		/// <summary>
		/// The keys are the scene numbers passed to LoadScene. A new Scenes instance is made on
		/// every load, so fields never carry over between scenes.
		/// </summary>
		public static void Register()
		{
			EngineHost.sceneBuilders[0] = () => new Scenes().Loading();
			EngineHost.sceneBuilders[1] = () => new Scenes().PreLoading();
			EngineHost.sceneBuilders[2] = () => new Scenes().Game();
			EngineHost.sceneBuilders[3] = () => new Scenes().Constructor();
		}

		/// <summary>
		/// Every object made by Root, to be switched on together by Activate.
		/// </summary>
		readonly List<GameObject> roots = new List<GameObject>();
		Transform prefabs, popups;
		List<FxControll> effects;
		PopUpQueue queue;
		EventSender eventSender;
		DonateShopPopUp donateShop;
		LosePopUp lose;
		PopUp win;
		OutOfMovesPopUp outOfMoves;
		ReciepeUnlockPopUp recipe;
		BoosterShopIngamePopUp boosterShopIngame;
		FreeBoosterPopUp freeBooster;

		/// <summary>
		/// An object without a parent is always made inactive. With a parent, it follows the active
		/// flag. Unparented objects that are not added through Root, such as Prefabs and the HUD,
		/// are therefore left inactive by Activate.
		/// </summary>
		static GameObject Go(string name, Transform parent, bool active = true)
		{
			var g = new GameObject(name);
			// Deactivating before parenting means the object never shows up active under a parent
			// it shouldn't be active in.
			if (!active || parent == null) g.SetActive(false);
			g.transform.parent = parent;
			return g;
		}

		static T Add<T>(string name, Transform parent, bool active = true) where T : Component => Go(name, parent, active).AddComponent<T>();
		static UISprite Spr(string name, Transform parent, bool active = true) => Add<UISprite>(name, parent, active);
		static UILabel Lbl(string name, Transform parent, string text = "", bool active = true) { var l = Add<UILabel>(name, parent, active); l.text = text; return l; }
		/// <summary>
		/// Builds a list of n items, calling f with each index from 0 to n-1.
		/// </summary>
		static List<T> N<T>(int n, Func<int, T> f) { var l = new List<T>(); for (int i = 0; i < n; i++) l.Add(f(i)); return l; }
		static void Btn(string name, Transform parent, Action onClick) => Add<Button>(name, parent).onClick = onClick;
		/// <summary>
		/// Puts a Button on an existing component's object and returns the component, so the wiring
		/// can be chained.
		/// </summary>
		static T On<T>(T c, Action onClick) where T : Component { c.gameObject.AddComponent<Button>().onClick = onClick; return c; }
		/// <summary>
		/// Each score label starts inactive and carries its own UILabel as lbl.
		/// </summary>
		static ScoreLabel Score(Transform parent) { var s = Add<ScoreLabel>("ScoreLabel", parent, false); s.lbl = s.gameObject.AddComponent<UILabel>(); return s; }

		// Roots are built inactive and activated together at the end, so that Awake/OnEnable/Start run in Unity's order.
		GameObject Root(string name) { var g = Go(name, null); roots.Add(g); return g; }
		/// <summary>
		/// Objects are switched on in the order they were passed to Root.
		/// </summary>
		void Activate() { foreach (var g in roots) g.SetActive(true); }
		/// <summary>
		/// Every popup is an inactive child of the PopUps root and gets the shared queue. Both
		/// popups and queue must already exist, which Shared arranges before its first Pop.
		/// </summary>
		T Pop<T>(string name) where T : PopUp { var p = Add<T>(name, popups, false); p.popUpQueue = queue; return p; }

		void Loading()
		{
			// Scene 0 has a single root that carries LoadNextScene.
			Root("Loading").AddComponent<LoadNextScene>();
			Activate();
		}

		void PreLoading()
		{
			var p = Root("PreLoader").AddComponent<PreLoader>();
			// The Play and login buttons are plain labels, so their text shows up under "show".
			// The loading label starts hidden.
			p.playBtn = Lbl("PlayBtn", p.transform, "Play").gameObject;
			p.facebookBtn = Lbl("FacebookBtn", p.transform, "Log in with Facebook").gameObject;
			p.loading = Lbl("LoadingLbl", p.transform, "Loading...", false).gameObject;
			Activate();
		}

		// What the game and the constructor share: FX templates, sounds, the popup queue, the event sender and the in-game popups.
		void Shared(Action<PopUp> close)
		{
			// Prefabs has no parent and is not a root, so it and all the templates under it stay
			// inactive.
			prefabs = Go("Prefabs", null).transform;
			// Builds 18 FX templates. Even indexes get one particle system and odd indexes two (1
			// + i % 2, for example i = 3 gives 2). Index 4 alone also gets a Spawner with its own
			// "Spark" particle.
			effects = N(18, i =>
			{
				var fx = Add<FxControll>("Fx" + i, prefabs);
				fx.allparticles = N(1 + i % 2, k => Add<ParticleSystem>("Particles" + k, fx.transform));
				fx.right = Add<ParticleSystem>("Right", fx.transform);
				fx.left = Add<ParticleSystem>("Left", fx.transform);
				fx.top = Add<ParticleSystem>("Top", fx.transform);
				fx.down = Add<ParticleSystem>("Down", fx.transform);
				if (i == 4) fx.gameObject.AddComponent<Spawner>().particle = Add<ParticleSystem>("Spark", fx.transform);
				return fx;
			});
			var sound = Root("SoundController").AddComponent<SoundController>();
			sound.game = sound.gameObject.AddComponent<AudioSource>();
			sound.wait = sound.gameObject.AddComponent<AudioSource>();
			// Fills 22 sound slots with empty clips.
			sound.sounds = N(22, i => new AudioClip());

			// The queue is created before any popup, because Pop reads it.
			queue = Root("PopUpQueue").AddComponent<PopUpQueue>();
			var fader = queue.fader = Add<Fader>("Fader", queue.transform);
			fader.panel = fader.gameObject.AddComponent<UIPanel>();
			fader.fadeAlpha = fader.gameObject.AddComponent<TweenAlpha>();
			// The rating panel starts inactive, with four slots and four placeholder icons.
			var rating = queue.ratingSystem = Add<RatingSystem>("Rating", queue.transform, false);
			rating.ratingPanel = Add<UIPanel>("RatingPanel", rating.transform);
			rating.iconsPac = N(4, i => (Texture)new Texture2D(1, 1));
			rating.ratingSlot = N(4, i =>
			{
				var s = Add<RatingSlot>("Slot" + i, rating.ratingPanel.transform);
				s.me = Go("Me", s.transform);
				s.iconTexture = Add<UITexture>("Icon", s.transform);
				s.nameLbl = Lbl("Slot" + i + "Name", s.transform);
				s.scoreLbl = Lbl("Slot" + i + "Score", s.transform);
				s.placeLbl = Lbl("Slot" + i + "Place", s.transform);
				return s;
			});

			// Must exist before the first Pop, which parents popups here.
			popups = Root("PopUps").transform;
			eventSender = Root("EventSender").AddComponent<EventSender>();
			eventSender.connectionLost = Pop<ConnectionLost>("ConnectionLost");
			donateShop = Pop<DonateShopPopUp>("DonateShop");
			lose = Pop<LosePopUp>("Lose");
			// The close buttons pass their popup to the callback chosen by the scene.
			Btn("LoseClose", lose.transform, () => close(lose));
			win = Pop<PopUp>("Win");
			Btn("WinClose", win.transform, () => close(win));

			var o = outOfMoves = Pop<OutOfMovesPopUp>("OutOfMoves");
			o.losePopUp = lose;
			o.donateShopPopUp = donateShop;
			o.eventSender = eventSender;
			o.goldCount = Lbl("OutOfMovesGold", o.transform);
			// The ad background gets a Button calling PlayForFree, plus a collider, so "click
			// AdsBg OnClick" passes the collider check while that collider is enabled.
			o.adsbg = On(Spr("AdsBg", o.transform), o.PlayForFree);
			o.adsbg.gameObject.AddComponent<BoxCollider>();
			o.watchAdLbl = Lbl("WatchAdLbl", o.adsbg.transform);
			o.fader = Go("AdFader", o.transform, false);
			o.hide = Go("Hide", o.transform);

			recipe = Pop<ReciepeUnlockPopUp>("ReciepeUnlock");
			recipe.image = Spr("RecipeImage", recipe.transform);
			recipe.description = Lbl("RecipeDesc", recipe.transform);
			// Nine asset names, recipe_1 to recipe_9, pair up by index with the nine display names
			// below.
			recipe.reciepesName = N(9, i => "recipe_" + (i + 1));
			recipe.reciepesNameDesc = new List<string> { "Croissant", "Donut", "Cupcake", "Macaron", "Eclair", "Muffin", "Cheesecake", "Cookie", "Strudel" };

			var b = boosterShopIngame = Pop<BoosterShopIngamePopUp>("BoosterShopIngame");
			b.donateShopPopUp = donateShop;
			b.eventSender = eventSender;
			// Three prices, all zero.
			b.prices = new List<int> { 0, 0, 0 };
			b.name = Lbl("IngameBoosterName", b.transform);
			b.name2 = Lbl("IngameBoosterName2", b.transform);
			b.description = Lbl("IngameBoosterDesc", b.transform);
			b.icon = Spr("IngameBoosterIcon", b.transform);
			b.x3price = Lbl("Price3", b.transform);
			b.x6price = Lbl("Price6", b.transform);
			b.x9price = Lbl("Price9", b.transform);

			freeBooster = Pop<FreeBoosterPopUp>("FreeBooster");
			freeBooster.icon = Spr("FreeBoosterIcon", freeBooster.transform);
			freeBooster.boosterName = Lbl("FreeBoosterName", freeBooster.transform);
			freeBooster.description = Lbl("FreeBoosterDesc", freeBooster.transform);
		}

		// The level's controllers on `level` (kept active), the board and HUD under `hud`.
		LevelController BuildGame(Transform level, Transform hud, Action quit)
		{
			// The level's controllers sit on the level object itself, which the caller keeps
			// active, while the board and HUD hang under hud.
			var lc = level.gameObject.AddComponent<LevelController>();
			level.gameObject.AddComponent<LevelAi>().chocolateDelay = 1;
			var pool = level.gameObject.AddComponent<PoolObjects>();
			lc.fxController = Add<FxController>("Fx", level);
			lc.fxController.effects = effects;
			var bc = Add<BoosterController>("BoosterController", level);
			// Each booster animation sits on a child of its own holder object under the
			// BoosterController, for example Lollipop/LollipopAnim.
			SkeletonAnimation Anim(string n) => Add<SkeletonAnimation>(n + "Anim", Go(n, bc.transform).transform);
			bc.lollipopAnim = Anim("Lollipop");
			bc.dryerAnim = Anim("Dryer");
			bc.potholderAnim = Anim("Potholder");
			var tutor = lc.turorController = Add<TutorialController>("Tutorial", level);
			// Fifteen tutorials, each with one hidden object, except index 14, which has two.
			tutor.tutors = N(15, i => new Tutorial { obj = N(i == 14 ? 2 : 1, k => Go("Tutorial_" + i + "_" + k, tutor.transform, false)) });
			tutor.fader = Go("TutorialFader", tutor.transform, false);
			var burst = Add<PlayBurst>("PlayBurst", level);
			burst.burst = Add<ParticleSystem>("Burst", burst.transform);

			var board = Go("Board", hud).transform;
			var sc = lc.squaresController = board.gameObject.AddComponent<SquaresController>();
			var squares = Go("Squares", board).transform;
			// Builds 81 squares, enough for a 9 by 9 board. Each is made inactive, with a down
			// obstacle, then a top obstacle (each with four hidden layer sprites and a score
			// label), and a score label of its own.
			sc.squares = N(81, i =>
			{
				// Squares start inactive. Show and At treat the board as off until game code
				// activates the first one.
				var sq = Add<Square>("Square", squares, false);
				sq.spr = sq.gameObject.AddComponent<UISprite>();
				Obstacle Obst(string n)
				{
					var ob = Add<Obstacle>(n, sq.transform);
					ob.square = sq;
					ob.spr = ob.gameObject.AddComponent<UISprite>();
					ob.layers = N(4, k => Spr("Layer" + k, ob.transform, false));
					ob.scoreLabel = Score(ob.transform);
					return ob;
				}
				sq.obstacleDown = Obst("ObstacleDown");
				sq.obstacleTop = Obst("ObstacleTop");
				sq.scoreLabel = Score(sq.transform);
				return sq;
			});
			var borders = sc.borderController = Add<BorderController>("Borders", board);
			// Builds 81 borders, one per square slot, each inactive with four lines, four corners
			// and hidden masks.
			borders.borders = N(81, i =>
			{
				var b = Add<Border>("Border", borders.transform, false);
				b.main = b.gameObject.AddComponent<UISprite>();
				b.lines = N(4, k => Spr("Line" + k, b.transform));
				b.corner = N(4, k => Spr("Corner" + k, b.transform));
				b.mask = Go("Mask", b.transform, false);
				b.maskFX = Go("MaskFX", b.transform, false);
				return b;
			});
			borders.fxborders = N(4, k => Go("FxBorder" + k, borders.transform).transform);
			var elements = Go("Elements", board).transform;
			// Builds 150 pooled objects, each inactive and holding one Element child that points
			// back to its pool object.
			pool.poolObjects = N(150, i =>
			{
				var po = Add<PoolObject>("PoolObject", elements, false);
				var e = po.element = Add<Element>("Element", po.transform);
				e.spr = e.gameObject.AddComponent<UISprite>();
				e.poolObject = po;
				e.scoreLabel = Score(e.transform);
				return po;
			});

			var stars = lc.levelStars = Add<LevelStars>("LevelStars", hud);
			UIProgressBar Bar(string n) => Add<UIProgressBar>(n, stars.transform);
			stars.oneStarLine = Bar("OneStarLine");
			stars.twoStarsLine = Bar("TwoStarsLine");
			stars.threeStarsLine = Bar("ThreeStarsLine");
			stars.moreThanStarsLine = Bar("MoreThanStarsLine");
			stars.oneStarSpr = Spr("OneStarSpr", stars.transform);
			stars.twoStarsSpr = Spr("TwoStarsSpr", stars.transform);
			stars.threeStarsSpr = Spr("ThreeStarsSpr", stars.transform);
			// Three HUD tasks named Task1 to Task3, each with its check box hidden.
			lc.levelTasks = N(3, i =>
			{
				var t = Add<LevelTask>("Task" + (i + 1), hud);
				t.spr = t.gameObject.AddComponent<UISprite>();
				t.lbl = Lbl("Task" + (i + 1) + "Lbl", t.transform);
				t.checkBox = Go("Task" + (i + 1) + "Check", t.transform, false);
				return t;
			});
			var bg = lc.levelBG = Add<LevelBG>("LevelBG", hud);
			bg.main = bg.gameObject.AddComponent<UITexture>();
			// Eight placeholder background textures.
			bg.bgs = N(8, i => (Texture)new Texture2D(1, 1));

			// The same HudController serves as the level's HUD and as the in-game booster shop's
			// HUD.
			var hc = lc.hud = boosterShopIngame.hud = Add<HudController>("Boosters", hud);
			hc.boosterShopIngamePopUp = boosterShopIngame;
			hc.freeBoosterPopUp = freeBooster;
			string[] icons = { "icon_swap2", "icon_shovel", "icon_swap", "icon_dryer", "icon_claws" };
			// Five boosters. Clicking "Booster{i} OnClick" calls UseBooster(i) with that booster's
			// own index, because each lambda captures the i passed to it by N.
			hc.boosters = N(5, i =>
			{
				var b = On(Add<Booster>("Booster" + i, hc.transform), () => hc.UseBooster(i));
				b.boosterId = i;
				b.spriteName = icons[i];
				b.bg = b.gameObject.AddComponent<UISprite>();
				b.col = b.gameObject.AddComponent<BoxCollider>();
				b.plusGO = Go("Plus", b.transform);
				b.countLbl = Lbl("Booster" + i + "Count", b.transform);
				b.boosterCircle = Go("Circle", b.transform);
				return b;
			});
			lc.boyController = Add<BoyController>("Boy", hud);
			lc.boyController.animator = lc.boyController.gameObject.AddComponent<Animator>();
			var cs = lc.congratulationSprite = Add<CongratulationSprite>("Congratulation", hud, false);
			cs.congratulationSprite = cs.gameObject.AddComponent<SkeletonAnimation>();
			lc.scoreLbl = Lbl("Score", hud);
			lc.movesLbl = Lbl("Moves", hud);
			// Only the game scene passes a quit action. The constructor passes null and gets no
			// QuitBtn.
			if (quit != null) Btn("QuitBtn", hud, quit);
			lc.outOfMovesPopUp = outOfMoves;
			lc.winPopUp = win;
			lc.reciepeUnlockPopUp = recipe;
			return lc;
		}

		// Scene 2: the map, the popups and the level (HUD).
		void Game()
		{
			// play starts as null because the close callback passed to Shared captures the
			// variable. It is assigned at the PlayLevel popup below, and the callback only runs
			// later, when Win or Lose is closed.
			PlayLevelPopUp play = null;
			Shared(p => play.ClearHide());
			var level = Root("Level").transform;
			var main = Root("Main");
			// The HUD is unparented and not a root, so Activate leaves it inactive.
			var hud = Go("HUD", null);
			// Created after Shared because it needs the Lose popup. Its Show method becomes the
			// HUD's quit button.
			var quitLevel = Pop<QuitLevelPopUp>("QuitLevel");
			quitLevel.losePopUp = lose;
			var lc = BuildGame(level, hud.transform, quitLevel.Show);
			// The recipe popup is given the HUD as its game object and the map root as its menu.
			recipe.game = hud;
			recipe.menu = main;

			var getLives = Pop<GetLivesPopup>("GetLives");
			var more = getLives.gameObject.AddComponent<MoreLifeMenu>();
			more.popup = getLives;
			more.lbl = Lbl("RechargeLbl", getLives.transform);
			var settings = Pop<SettingsPopUp>("Settings");
			settings.notificationsCross = Go("NotificationsCross", settings.transform);
			var pause = settings.gameObject.AddComponent<Pause>();
			pause.musicCross = Go("MusicCross", settings.transform);
			pause.soundCross = Go("SoundCross", settings.transform);
			var messages = Pop<MessagesPopUp>("Messages");
			messages.sendLivesPopUp = Pop<SendLivesPopUp>("SendLives");
			messages.inviteFriendsPopUp = Pop<InviteFriendsPopUp>("InviteFriends");
			var wheel = Pop<MagicWheelPopUp>("MagicWheel");
			wheel.magicWheelPopUp = wheel;
			var rot = Add<MagicWheelRotate>("Wheel", wheel.transform);
			rot.rotateSpeed = -10;
			rot.giftProbability = new List<float> { 25, 40, 45, 60, 75, 80, 95, 100 };
			// Wheel buttons get a Button and a collider, so click reaches Stop and Collect only
			// while their colliders are enabled.
			GameObject WheelBtn(string n, Action onClick) { var s = On(Spr(n, wheel.transform), onClick); s.gameObject.AddComponent<BoxCollider>(); return s.gameObject; }
			rot.stopBtn = WheelBtn("StopBtn", rot.Stop);
			rot.collectBtn = WheelBtn("CollectBtn", rot.Collect);
			var shop = Pop<BoosterShopPopUp>("BoosterShop");
			shop.donateShopPopUp = donateShop;
			shop.eventSender = eventSender;
			shop.icon = Spr("BoosterShopIcon", shop.transform);
			shop.boosterName = Lbl("BoosterShopName", shop.transform);
			shop.description = Lbl("BoosterShopDesc", shop.transform);
			shop.price = Lbl("BoosterShopPrice", shop.transform);

			// One PlayLevel popup is shared by the booster shop, the popup controller and the
			// Win/Lose close callback.
			play = shop.playLevelPopUp = Pop<PlayLevelPopUp>("PlayLevel");
			var pt = play.transform;
			play.ratingSystem = queue.ratingSystem;
			play.getLivesPopup = getLives;
			play.boosterShopPopUp = shop;
			play.levelController = lc;
			play.Main = main;
			play.HUD = hud;
			play.levelLabel = Lbl("LevelLbl", pt);
			play.oneStarSpr = Spr("Star1", pt);
			play.twoStarSpr = Spr("Star2", pt);
			play.threeStarSpr = Spr("Star3", pt);
			play.goalGrid = Add<UIGrid>("Goals", pt);
			play.goalSprites = N(3, i => Spr("Goal" + (i + 1), play.goalGrid.transform));
			play.goalLabels = N(3, i => Lbl("Goal" + (i + 1) + "Lbl", play.goalSprites[i].transform));
			// Pre-booster icons 1 to 3 call Stripped, Package and Bomb in that order.
			Action[] preBoosters = { play.Stripped, play.Package, play.Bomb };
			play.boosterIcon = N(3, i => { var s = On(Spr("PreBooster" + (i + 1), pt), preBoosters[i]); s.gameObject.AddComponent<BoxCollider>(); return s; });
			// The child names Check, Plus and Circle repeat under every icon, so a click by one of
			// these names reaches the first active one in search order.
			play.boosterCheck = N(3, i => Go("Check", play.boosterIcon[i].transform));
			play.boosterPlus = N(3, i => Go("Plus", play.boosterIcon[i].transform));
			play.boosterValue = N(3, i => Lbl("PreBooster" + (i + 1) + "Value", play.boosterIcon[i].transform));
			play.boosterCircle = N(3, i => Go("Circle", play.boosterIcon[i].transform));

			var mc = main.AddComponent<MainController>();
			var mt = main.transform;
			mc.settingsPopUp = settings;
			mc.messagesPopUp = messages;
			mc.getLivesPopup = getLives;
			mc.donateShopPopUp = donateShop;
			mc.magicWheell = wheel;
			mc.bakery = Go("Bakery", mt, false);
			mc.liveTimer = Lbl("LiveTimer", mt);
			mc.liveCount = Lbl("LiveCount", mt);
			mc.goldCount = Lbl("Gold", mt);
			// The LivesAddBtn component is a BoxCollider, and On puts the Button on that same
			// object.
			mc.livesAddBtn = On(Add<BoxCollider>("LivesAddBtn", mt), mc.GetLives);
			mc.bakeryBtn = On(Go("BakeryBtn", mt).transform, mc.Bakery).gameObject;
			// The same object is the main screen's wheel button and the wheel's own button.
			mc.magicWhellBtn = rot.magicWheelBtn = On(Go("MagicWheelBtn", mt).transform, mc.MagicWhellShow).gameObject;

			var map = Add<MapLevelsController>("Map", mt);
			map.panel = map.gameObject.AddComponent<UIPanel>();
			map.tran = Go("MapAnchor", map.transform).transform;
			// Places the map anchor 960 units below the map's origin.
			map.tran.localPosition = new Vector3(0, -960, 0);
			map.iconMovement = Add<IconMovement>("Icon", map.transform);
			map.iconMovement.mapLevelsController = map;
			// If no levels are loaded yet, they are loaded once through a temporary PreLoader that
			// is destroyed afterwards. A failure is only logged, and the map is then built with no
			// levels.
			if (PreLoader.levels == null)
			{
				var loader = Go("LevelsLoader", null);
				try { loader.AddComponent<PreLoader>().LoadLevels(); }
				catch (Exception e) { Debug.LogError("Levels couldn't be loaded: " + e.Message); }
				UnityEngine.Object.Destroy(loader);
			}
			var levels = PreLoader.levels ?? new List<Level>();
			map.mapLevels = N(levels.Count, i =>
			{
				var ml = Add<MapLevel>("MapLevel" + (i + 1), map.transform);
				// Levels are stacked 200 units apart starting at 200, for example the third level
				// sits at y = 600.
				ml.transform.localPosition = new Vector3(0, 200 * (i + 1), 0);
				ml.id = i;
				ml.chapter = levels[i].chapter;
				ml.levelN = levels[i].level;
				ml.mapLevelsController = map;
				ml.spr = ml.gameObject.AddComponent<UISprite>();
				ml.bc = ml.gameObject.AddComponent<BoxCollider>();
				// All three star objects start active, so "show" reports 3 stars until game code
				// hides some.
				ml.starsGO = Go("Stars", ml.transform);
				ml.oneStar = Go("OneStar", ml.starsGO.transform);
				ml.twoStar = Go("TwoStar", ml.starsGO.transform);
				ml.threeStar = Go("ThreeStar", ml.starsGO.transform);
				return ml;
			});

			Root("PopupContlroller").AddComponent<PopupContlroller>().playLevelPopUp = play;
			var sound = Root("MainSound").AddComponent<MainSound>();
			sound.game = sound.gameObject.AddComponent<AudioSource>();
			sound.music = Add<UISlider>("MusicSlider", sound.transform);
			Root("FPSDisplay").AddComponent<FPSDisplay>();
			Root("ClearData").AddComponent<ClearData>();
			// Activation comes last, so every root's components start together after all the
			// wiring is done.
			Activate();
		}

		// Scene 3: the level constructor, with its own board ("Game") for play mode and no map.
		void Constructor()
		{
			// Here closing Win or Lose just calls ClearHide on that popup itself.
			Shared(p => p.ClearHide());
			// No map here: the play-test's end popups are not the map's "Win" and "Lose", whose rating reads the level chosen on it.
			win.name = "PlayTestWin";
			lose.name = "PlayTestLose";
			var lcon = Root("LevelConstructor").AddComponent<LevelConstructor>();
			// "Game" is unparented and not a root, so Activate leaves the play-mode board
			// inactive.
			var game = lcon.game = Go("Game", null);
			lcon.levelController = BuildGame(Go("Level", game.transform).transform, Go("HUD", game.transform).transform, null);
			var con = lcon.constructor = Go("Constructor", lcon.transform);
			var t = con.transform;
			recipe.game = game;
			recipe.menu = con;
			// The constructor starts from a 9 by 9 board, which matches the 81 squares BuildGame
			// makes.
			lcon.columns = lcon.rows = 9;
			// Makes a UIInput whose change event passes the value of UIInput.current (the input
			// being reported) to the handler. By default it goes under the constructor object.
			UIInput In(string n, Action<string> f, Transform p = null)
			{
				var i = Add<UIInput>(n, p ?? t);
				EventDelegate.Add(i.onChange, () => f(UIInput.current.value));
				return i;
			}
			lcon.levelNameInput = In("LevelName", lcon.ChangeLevelName);
			In("Chapter", lcon.ChangeChapter);
			In("LevelNumber", lcon.ChangeLevel);
			// Columns and rows share one handler, which receives an empty string for the field
			// that did not change.
			lcon.columnsInput = In("Columns", v => lcon.ChangeSizeField(v, ""));
			lcon.rowsInput = In("Rows", v => lcon.ChangeSizeField("", v));
			lcon.onestarInput = In("OneStar", lcon.ChangeOneStar);
			lcon.twostarsInput = In("TwoStars", lcon.ChangeTwoStars);
			lcon.threestarsInput = In("ThreeStars", lcon.ChangeThreeStars);
			lcon.movesInput = In("Moves", lcon.ChangeMoves);
			// The enabled-colours field is a label preset to "4", so "type EnableColors N" sets
			// its text directly.
			lcon.enableColorsInput = Lbl("EnableColors", t, "4");
			lcon.levelId = Lbl("LevelId", t);
			lcon.columnsSlider = Add<UISlider>("ColumnsSlider", t);
			lcon.rowsSlider = Add<UISlider>("RowsSlider", t);
			// Each constructor task panel edits the Task at its own index.
			lcon.tasks = N(3, i => new Task());
			lcon.levelConstructorTasks = N(3, i =>
			{
				string n = "Task" + (i + 1);
				var k = Add<LevelConstructorTask>(n, t);
				k.levelConstructor = lcon;
				k.currentTask = lcon.tasks[i];
				k.index = i;
				k.firstTaskList = Add<UIPopupList>(n + "_Rule", k.transform);
				k.secondTaskList = Add<UIPopupList>(n + "_Kind", k.transform);
				// Both popup lists forward the value of UIPopupList.current to the task's
				// selectors.
				EventDelegate.Add(k.firstTaskList.onChange, () => k.SelectFirstTask(UIPopupList.current.value));
				EventDelegate.Add(k.secondTaskList.onChange, () => k.SelectSecondTask(UIPopupList.current.value));
				k.countInput = In(n + "_Count", k.ChangeCount, k.transform);
				k.secondTaskGO = k.secondTaskList.gameObject;
				k.countGO = k.countInput.gameObject;
				return k;
			});
			lcon.bg = Spr("BG", t);
			lcon.squareField = Go("SquareField", t).transform;
			var sel = lcon.levelConstructorLoadSelection = Add<LevelConstructorLoadSelection>("LoadSelection", t);
			sel.gameObject.AddComponent<UIPopupList>();
			sel.levelConstructor = lcon;
			var err = lcon.levelConstructorErrorPopUp = Add<LevelConstructorErrorPopUp>("ErrorPopUp", lcon.transform, false);
			err.windowsLbl = Lbl("ErrorTitle", err.transform);
			err.textLbl = Lbl("ErrorText", err.transform);
			err.btn1Lbl = Lbl("Btn1Lbl", Go("Btn1", err.transform).transform);
			err.btn2Lbl = Lbl("Btn2Lbl", Go("Btn2", err.transform).transform);

			LevelConstructorObstacle Obs(string n, Transform p, ObstacleType type, bool top)
			{
				var x = Add<LevelConstructorObstacle>(n, p);
				x.levelConstructor = lcon;
				x.obstacleType = type;
				x.obstacleTop = top;
				x.spr = x.gameObject.AddComponent<UISprite>();
				return x;
			}
			LevelConstructorSquare Sq(string n, Transform p, bool active = true)
			{
				var q = Add<LevelConstructorSquare>(n, p, active);
				q.levelConstructor = lcon;
				q.spr = q.gameObject.AddComponent<UISprite>();
				return q;
			}
			LevelConstructorElement El(string n, Transform p, LevelConstructorSquare sq, UISprite spr)
			{
				// When the name matches the square's own name, the element goes onto the square
				// object itself, as the prefab needs. Otherwise it gets a new child object under
				// p.
				var e = sq.gameObject.name == n ? sq.gameObject.AddComponent<LevelConstructorElement>() : Add<LevelConstructorElement>(n, p);
				e.levelConstructor = lcon;
				e.levelConstructorSquare = sq;
				// Uses the given sprite, or adds a new one when none is passed.
				e.spr = spr ?? e.gameObject.AddComponent<UISprite>();
				return e;
			}
			// The square prefab lives under the inactive Prefabs object. Its element shares the
			// square's object and draws with a separate "Element" child sprite.
			var pref = lcon.levelConstructorSquarePref = Sq("ConstructorSquare", prefabs);
			pref.levelConstructorElement = El("ConstructorSquare", prefabs, pref, Spr("Element", pref.transform));
			pref.obstacleDown = Obs("ObstacleDown", pref.transform, ObstacleType.None, false);
			pref.obstacleTop = Obs("ObstacleTop", pref.transform, ObstacleType.None, true);

			var pal = Go("Palette", t).transform;
			// One inactive square is shared as the owner of every palette element.
			var shared = Sq("PaletteSquare", pal, false);
			void Paint(ElementColor c, MatchShape s) { var e = El("Palette_" + c + "_" + s, pal, shared, null); e.elementColor = c; e.matchShape = s; }
			// Each colour from Red through Purple, in enum order, gets the five shapes below. Four
			// special entries follow.
			for (var c = ElementColor.Red; c <= ElementColor.Purple; c++)
				foreach (var s in new[] { MatchShape.None, MatchShape.LittleT, MatchShape.HorizontalStripped, MatchShape.VerticalStripped, MatchShape.Package })
					Paint(c, s);
			Paint(ElementColor.Random, MatchShape.None);
			Paint(ElementColor.BlackGrille, MatchShape.None);
			Paint(ElementColor.DontMatch, MatchShape.Bomb);
			Paint(ElementColor.DontMatch, MatchShape.BigT);
			foreach (ObstacleType o in Enum.GetValues(typeof(ObstacleType)))
				Obs("Palette_" + o, pal, o, o != ObstacleType.Jelly);
			foreach (SquareType s in Enum.GetValues(typeof(SquareType)))
				Sq("Palette_Square_" + s, pal).squareType = s;
			Activate();
		}
	}
}
