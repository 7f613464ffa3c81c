/*
 * The scenes, as the editor's scene files would hold them: the main scene with every object the
 * scripts reach, and a stage scene per stage name. Boot registers them and loads the main scene.
 */
using System.Collections.Generic;
using JALMENIA.BB;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Play
{
    public static class Scenes
    {
        /// <summary>
        /// Key under which Boot registers MainScene and the scene name it loads last.
        /// </summary>
        public const string main = "main";

        /// <summary>
        /// Forgets any earlier game, registers the scenes and the input settings, and loads the
        /// main scene, as starting the player does.
        /// </summary>
        public static void Boot()
        {
            // Reset and Clear run first so that a second Boot starts from nothing. Without the
            // Clear, a scene registered by an earlier Boot would stay loadable even if its stage
            // had left Data.StageList.
            World.Reset();
            SceneManager.scenes.Clear();
            SceneManager.scenes[main] = MainScene;
            Stages[] stages = Data.StageList();
            for (int i = 0; i < stages.Length; i++)
            {
                // Every stage name points to the same Stage builder, so all stages share one
                // layout. A repeated levelName just writes its entry again. A levelName equal to
                // main would replace MainScene, because this loop runs after the main entry is
                // set.
                SceneManager.scenes[stages[i].levelName] = Stage;
            }
            Data.InputSettings();
            // Loading comes last, once the scene table and the input settings are in place.
            SceneManager.LoadScene(main);
        }

        /// <summary>
        /// A plain object from Make.Obj with a RectTransform added. canvasAll passes a null parent,
        /// and the four screen canvases pass canvasAll.
        /// </summary>
        static GameObject Canvas(string name, Transform parent)
        {
            GameObject g = Make.Obj(name, parent);
            g.AddComponent<RectTransform>();
            return g;
        }

        static void MainScene()
        {
            // The controller is built before the overrides, one per id in Data.ids, which
            // Data.Characters receives below. clipSounds is emptied here so that, when it reaches
            // Data.Sounds, it holds only what was added since this scene began building.
            Fighters.controller = Fighters.Controller();
            Fighters.clipSounds.Clear();
            Dictionary<string, AnimatorOverrideController> overrides = new Dictionary<string, AnimatorOverrideController>();
            foreach (string id in Data.ids)
            {
                overrides[id] = Fighters.Override(id);
            }

            // The prefabs lie under an inactive holder, as assets the scripts instantiate.
            Transform prefabs = Make.Obj("Prefabs", null).transform;
            // Deactivating the holder keeps whatever is built under it out of the running scene.
            prefabs.gameObject.SetActive(false);

            GameObject managers = Make.Obj("Managers", null);
            CharacterManager cm = managers.AddComponent<CharacterManager>();
            // These four fields must be filled before Fighters.Projectiles gets cm and before
            // Data.Sounds reads them, so this block stays ahead of both.
            cm.characters = Data.Characters(overrides);
            cm.moves = Data.Movesets();
            cm.stages = Data.StageList();
            cm.progression = Data.Progression();
            Fighters.Projectiles(cm, prefabs);

            AIManager ai = managers.AddComponent<AIManager>();
            ai.behaviors = Data.Behaviours();

            AudioManager am = Make.Add<AudioManager>("Audio", null);
            am.sounds = Data.Sounds(cm.characters, cm.moves, cm.stages, cm.progression, Fighters.clipSounds);

            // The camera rig: the holder eases between the fighters, the camera shakes.
            CameraHolder holder = Make.Add<CameraHolder>("CameraHolder", null);
            // As a child of the holder, the camera is carried along whenever the holder moves. Its
            // local offset stays (0, 0.87, -10).
            GameObject cam = Make.Obj("Main Camera", holder.transform);
            cam.transform.localPosition = new Vector3(0, 0.87f, -10);
            // An orthographic size is half the view's height, so 1.2 shows 2.4 units top to
            // bottom. At 32 pixels per unit, that is 76.8 asset pixels.
            cam.AddComponent<Camera>().orthographicSize = 1.2f;
            cam.AddComponent<ShakeCamera>();
            PixelPerfectCamera ppc = cam.AddComponent<PixelPerfectCamera>();
            ppc.retroSnap = true;
            ppc.assetsPixelsPerUnit = 32;
            holder.camTrans = cam.transform;

            FireworkManager fm = Make.Add<FireworkManager>("Fireworks", null);
            for (int i = 0; i < 3; i++)
            {
                // i - 1 gives -1, 0 and 1 for the three fireworks, passed to Make.Add together
                // with 1. Each firework string matches the number in its object name; for example,
                // i = 2 gives "Firework 3" and "firework3".
                Firework f = Make.Add<Firework>("Firework " + (i + 1), fm.transform, i - 1, 1);
                f.anim = f.gameObject.AddComponent<Animator>();
                f.firework = "firework" + (i + 1);
            }

            // Two handlers, with playerInput "1" and "2", which GameManager receives as inp1 and
            // inp2 just below.
            InputHandler inp1 = Make.Add<InputHandler>("Input 1", null);
            inp1.playerInput = "1";
            InputHandler inp2 = Make.Add<InputHandler>("Input 2", null);
            inp2.playerInput = "2";

            GameManager gm = managers.AddComponent<GameManager>();
            SelectScreenManager ss = managers.AddComponent<SelectScreenManager>();
            gm.inp1 = inp1;
            gm.inp2 = inp2;
            gm.hasSound = true;
            gm.tint = new Color(1, 0.6f, 0.6f);
            // HitFx is given the same holder and runs first, and its result is passed into
            // Fighter, so the fighter prefab is made with the hit effect already in hand.
            gm.controllerPrefab = Fighters.Fighter(prefabs, Fighters.HitFx(prefabs));
            gm.shadowPrefab = Fighters.Shadow(prefabs);
            // Index i holds the sprite named by that digit; for example, numbersTimer[7] is the
            // sprite "7". The ten slots cover 0 to 9.
            gm.numbersTimer = new Sprite[10];
            for (int i = 0; i < 10; i++)
            {
                gm.numbersTimer[i] = Make.Sprite(i.ToString());
            }

            // The canvases: each object sits under the canvas that shows it.
            GameObject all = Canvas("canvasAll", null);
            gm.canvasAll = all;
            Transform title = Canvas("introCanvas", all.transform).transform;
            Transform select = Canvas("selectCanvas", all.transform).transform;
            Transform vs = Canvas("vsScreenCanvas", all.transform).transform;
            Transform game = Canvas("gameCanvas", all.transform).transform;
            ss.introCanvas = title.gameObject;
            ss.selectCanvas = select.gameObject;
            gm.vsScreenCanvas = vs.gameObject;
            gm.gameCanvas = game.gameObject;
            gm.selectScreenCanvas = select.gameObject;
            select.gameObject.SetActive(false);
            vs.gameObject.SetActive(false);

            // Each Make.Fill call takes the manager, the parent to build under and a list of field
            // names. Later lines read fields that earlier calls filled, such as modeImage just
            // below or Selector1 before its Animator, so these calls must keep this order.
            Make.Fill(ss, title, "modeImage", "modeLeft", "modeRight", "logoAnim");
            // The one sprite goes to both modeImage and the arcade field.
            ss.modeImage.sprite = ss.arcade = Make.Sprite("arcade");
            Make.Fill(ss, select, "Selector1", "Selector2", "xleft", "xright", "stage");
            ss.sl1 = ss.Selector1.gameObject.AddComponent<Animator>();
            ss.sl2 = ss.Selector2.gameObject.AddComponent<Animator>();
            // The overlays are built under the selectors, so Selector1 and Selector2 must already
            // be set.
            Make.Fill(ss, ss.Selector1, "sl1_overlay");
            Make.Fill(ss, ss.Selector2, "sl2_overlay");
            Make.Fill(ss, ss.stage.transform, "stageImage", "stageOutline", "stageLeft", "stageRight");
            Make.Fill(ss, vs, "leftBigPotrait", "rightBigPotrait", "rightCard", "cardLeft", "vsLighting");
            ss.left_anim = ss.leftBigPotrait.gameObject.AddComponent<Animator>();
            ss.right_anim = ss.rightBigPotrait.gameObject.AddComponent<Animator>();
            Make.Fill(ss, ss.leftBigPotrait, "left_Big", "left_outline");
            Make.Fill(ss, ss.rightBigPotrait, "right_Big", "right_outline");
            Make.Fill(ss, ss.rightCard.transform, "cardRight");
            ss.vsLightAnimator = ss.vsLighting.AddComponent<Animator>();
            ss.player1pos = new Vector2(0, 0);
            ss.player2pos = new Vector2(1, 0);
            ss.potraitPositions = Data.Grid();
            ss.orange = new Color(1, 0.5f, 0);

            // The title level glides in from the left along the curve.
            ss.introLevel = Make.Obj("introLevel", null, -6, 0);
            ss.introBuilding = Make.Obj("introBuilding", ss.introLevel.transform);
            ss.targetPosition = Vector3.zero;
            ss.introCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

            // The intro plays the cue names and ends with its callback.
            GameObject intro = Make.Obj("intro", all.transform);
            GameObject introAnim = Make.Obj("Intro Anim", intro.transform);
            introAnim.AddComponent<IntroCallback>();
            AudioHook hook = introAnim.AddComponent<AudioHook>();
            hook.high = Make.Add<Animator>("Highlight", intro.transform);
            RuntimeAnimatorController introRc = new RuntimeAnimatorController();
            // The clip is 6 long and its last event sits at exactly 6. This program's Animator
            // clamps the clip time to the length and fires events up to and including it, so
            // IntroHasFinished is still reached. The event at 0 fires in the state's first update.
            introRc.State(Make.Clip("intro", 6).Event(0, "PlayFx", Statics.intro).Event(1, "PlaySoundFx", Statics.whoosh1)
                .Event(2, "OpenHighlight").Event(2.5f, "PlaySoundSec", Statics.lighting).Event(3, "PlayAnnounce", Statics.vsScreen)
                .Event(4, "PlayFx", Statics.ui_select).Event(4.5f, "PlayFx", Statics.ui_select_alt).Event(5, "PlayFx", Statics.ui_approve)
                .Event(6, "IntroHasFinished"));
            Make.Animated(introAnim, introRc);
            ss.intro = intro;

            // The announcer's highscore clip opens the highscore digits.
            gm.announcerAnimator = Make.Add<Animator>("Announcer", all.transform);
            gm.announcerAnimator.gameObject.AddComponent<AnnouncerAnimatorHook>();
            // The states from Make.Controller come first. Then the two-second highscore state is
            // added, whose event at 0.5 calls OpenHighScore.
            RuntimeAnimatorController annRc = Make.Controller(1, "closed", "first_round", "second_round", "final_round", "fight",
                "ko", "time_over", "sudden_death", "name_wins", "game_over");
            annRc.State(Make.Clip("highscore", 2).Event(0.5f, "OpenHighScore"));
            gm.announcerAnimator.runtimeAnimatorController = annRc;
            gm.highScoreObject = Make.Obj("highScoreObject", all.transform);
            // hs1 to hs3 are built under highScoreObject, which is hidden at the end of this
            // method once its children exist.
            Make.Fill(gm, gm.highScoreObject.transform, "hs1", "hs2", "hs3");

            // The match's bars, clock, wins and hit counters.
            Make.Fill(gm, game, "player1Slider", "player1red", "player1Icon", "player2Slider", "player2red", "player2Icon",
                "pb_1", "pb_2", "timerN1", "timerN2");
            // Both the main and the red bar of each side get a maximum of 100.
            Slider[] sliders = { gm.player1Slider, gm.player1red, gm.player2Slider, gm.player2red };
            for (int i = 0; i < sliders.Length; i++)
            {
                sliders[i].maxValue = 100;
            }
            gm.pb_a_1 = gm.pb_1.gameObject.AddComponent<Animator>();
            gm.pb_a_2 = gm.pb_2.gameObject.AddComponent<Animator>();
            // Two win markers per side.
            gm.winsLeft = new Transform[] { Make.Obj("win left 1", game).transform, Make.Obj("win left 2", game).transform };
            gm.winsRight = new Transform[] { Make.Obj("win right 1", game).transform, Make.Obj("win right 2", game).transform };
            // One HitContainer per player, each holding a ones animator and a tens animator.
            gm.hitCons = new HitContainer[2];
            for (int i = 0; i < 2; i++)
            {
                gm.hitCons[i] = new HitContainer();
                gm.hitCons[i].num1 = Make.Add<Animator>("hits " + (i + 1) + " ones", game);
                gm.hitCons[i].num2 = Make.Add<Animator>("hits " + (i + 1) + " tens", game);
            }
            Make.Fill(ss, game, "gameNameLeft", "gameNameRight", "announcerName");

            gm.fader = Make.Add<Animator>("fader", all.transform);
            gm.fader.runtimeAnimatorController = Make.Controller(0.5f, "fade_in", "fade_out");
            gm.Fx = Make.Add<Animator>("Fx", null);
            Make.Fill(ss, all.transform, "winCards", "social");
            Make.Fill(ss, ss.winCards.transform, "leftBeat", "rightBeat", "dialog", "dialText");
            Make.Fill(ss, ss.social.transform, "secSprite");
            // social and highScoreObject are hidden only after their children have been filled
            // under them.
            ss.social.SetActive(false);
            gm.highScoreObject.SetActive(false);
            Make.Fill(ss, all.transform);
            Make.Fill(am, am.transform);
        }

        /// <summary>
        /// A stage: its LevelManager with spawns and limits and, under it, the floor and the
        /// background layers.
        /// </summary>
        static void Stage()
        {
            LevelManager lvl = Make.Add<LevelManager>("LevelManager", null);
            // The limits are -2 and 2, and the spawns sit at -1.5 and 1.5 with 0.5, mirrored about
            // the middle.
            lvl.minX = -2;
            lvl.maxX = 2;
            lvl.spawn1 = Make.Obj("spawn1", lvl.transform, -1.5f, 0.5f).transform;
            lvl.spawn2 = Make.Obj("spawn2", lvl.transform, 1.5f, 0.5f).transform;
            Make.Box(Make.Obj("Floor", lvl.transform, 0, -2.5f), 40, 5, 0, 0, false, 0);

            GameObject back = Make.Obj("Background", lvl.transform);
            Make.Add<followCamera>("Sky", back.transform, 0, 2);
            Make.Add<ParalaxHolder>("Hills", back.transform, 0, 1).offset = 2;
            // The two Scroller names are different classes: one from JALMENIA.BB, one from the
            // global namespace. Each is written in full so the intended one is used.
            Make.Add<JALMENIA.BB.Scroller>("Clouds", back.transform, 0, 2.5f);
            Make.Add<global::Scroller>("Rain", back.transform, 0, 0).scrollSpeed = 0.3f;
            GameObject flag = Make.Obj("Flag", back.transform, 1, 1);
            // animSpeed is added after Make.Animated has set up the flag with its one-state wave
            // controller.
            Make.Animated(flag, Make.Controller(1, "wave"));
            flag.AddComponent<animSpeed>();
            GameObject sign = Make.Obj("Sign", back.transform, -1.03f, 0.52f);
            sign.AddComponent<SpriteRenderer>().sprite = Make.Sprite("sign");
            sign.AddComponent<PixelSnap>();
        }
    }
}
