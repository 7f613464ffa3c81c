/*
 * Drives the game from boot through the intro, title glide, mode menu, character and stage
 * selection into a live versus match, using the Game helpers that boot the scene with a fixed
 * seed, feed key lines and advance frames at 60 per second. Most tests start from Boot or a To...
 * helper, so each depends on those helpers reaching a known screen rather than on another test's
 * leftovers. All of them share the singletons gm, ss and am, which is why parallel test runs are
 * disabled for the assembly. Screen changes are observed through active flags, animator state
 * names and the clip names on audio channels.
 */
using System.Reflection;
using JALMENIA.BB;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Expected state once the intro has ended by either path: intro hidden, title level shown,
        /// fader on fade_in and title music on the stage channel. Both halves of the first test use
        /// it, so the timed path and the key path must end identically.
        /// </summary>
        static void TitleShown()
        {
            Assert.True(ss.introHasFinished);
            Assert.False(ss.intro.activeSelf);
            Assert.True(ss.introLevel.activeSelf);
            Assert.Equal("fade_in", gm.fader.playing);
            Assert.Equal("mx_titel", am.stageSound.clip.name);
        }

        [Fact]
        public void StartPlaysStartAndTheIntroEndsByItsEventOrAnActionKey()
        {
            Boot();
            Assert.Equal("start", am.stageSound.clip.name);
            Assert.False(ss.introHasFinished);
            // Wait turns seconds into frames as floor(seconds * 60 + 0.5), so 6.2 s is 372 frames;
            // the intro must have ended by then with no key pressed.
            Wait(6.2f);
            TitleShown();
            // A second Boot reloads the scene, so O is pressed on a fresh intro and must end it
            // without any frames passing.
            Boot();
            Keys("O");
            TitleShown();
        }

        [Fact]
        public void TitleGlidesAlongTheCurveAndAnActionKeyJumpsToTheEnd()
        {
            Boot();
            // This C ends the intro; the two samples one second apart must rise strictly, stay
            // right of -6 and stay short of targetPosition, showing the title is still moving
            // right.
            Keys("C");
            Wait(1);
            float x1 = ss.introLevel.transform.position.x;
            Wait(1);
            float x2 = ss.introLevel.transform.position.x;
            Assert.True(-6 < x1 && x1 < x2 && x2 < ss.targetPosition.x);
            Assert.False(ss.introCanvas.activeSelf);
            Assert.False(am.distThunder.enabled);
            // A second action key mid-glide snaps to targetPosition exactly and turns on the
            // canvas, distant thunder and logo animation in the same call.
            Keys("V");
            Assert.Equal(ss.targetPosition, ss.introLevel.transform.position);
            Assert.True(am.distThunder.enabled);
            Assert.True(ss.introCanvas.activeSelf);
            Assert.Equal("logo_start", ss.logoAnim.playing);
        }

        [Fact]
        public void ModeMenuPicksVersusByKeyAndArcadeAfterTheCardTimesOut()
        {
            ToModeMenu();
            // The menu opens on arcade; D steps to versus and plays both arrow animations and the
            // move sound.
            Keys("D");
            Assert.Same(ss.versus, ss.modeImage.sprite);
            Assert.Equal("arrow_big", ss.modeRight.playing);
            Assert.Equal("arrow_big", ss.modeLeft.playing);
            Assert.Equal("move", am.fx_general.clip.name);
            // B confirms: the image turns orange and player one's channel plays select.
            Keys("B");
            Assert.Equal(ss.orange, ss.modeImage.color);
            Assert.Equal("select", am.pl1.clip.name);
            // 0.6 s is 36 frames; by then the how-to-play card has replaced the menu canvas, and P
            // skips it into a two-player selection.
            Wait(0.6f);
            Assert.True(ss.tutCard.activeSelf);
            Assert.False(ss.introCanvas.activeSelf);
            Keys("P");
            Assert.True(ss.selectCanvas.activeSelf);
            Assert.True(ss.sl2.gameObject.activeSelf);
            Assert.False(ss.isArcade);

            ToModeMenu();
            Keys("C");
            // Confirming arcade and leaving the card alone: it is still up after 29 s and has
            // closed by 31 s, opening a one-player selection with isArcade set.
            Wait(29);
            Assert.True(ss.tutCard.activeSelf);
            Wait(2);
            Assert.True(ss.selectCanvas.activeSelf);
            Assert.False(ss.sl2.gameObject.activeSelf);
            Assert.True(ss.isArcade);
        }

        [Fact]
        public void ModeMenuWrapsBothWaysAndEscapeLeavesTheCredits()
        {
            ToModeMenu();
            // From arcade, A wraps to the credits entry and D wraps back, so the list is circular
            // in both directions.
            Keys("A");
            Assert.Same(ss.creditSprite, ss.modeImage.sprite);
            Keys("D");
            Assert.Same(ss.arcade, ss.modeImage.sprite);
            Assert.True(ss.isArcade);
            Keys("A");
            // Confirming credits opens the credits screen, not the tutorial card.
            Keys("C");
            Wait(0.6f);
            Assert.True(ss.credits.activeSelf);
            Assert.False(ss.introCanvas.activeSelf);
            Assert.False(ss.tutCard.activeSelf);
            // Escape closes credits and resets the tint to white and hasSelected to false, so
            // another pick can be made.
            Keys("Escape");
            Assert.False(ss.credits.activeSelf);
            Assert.True(ss.introCanvas.activeSelf);
            Assert.Equal(Color.white, ss.modeImage.color);
            Assert.False(ss.hasSelected);
        }

        [Fact]
        public void SoundKeySwitchesEveryChannelAndTheIcon()
        {
            ToModeMenu();
            // The true argument includes inactive children, so channels on disabled objects are
            // counted; the count is pinned at 13.
            AudioSource[] all = am.GetComponentsInChildren<AudioSource>(true);
            Assert.Equal(13, all.Length);
            Keys("M");
            foreach (AudioSource s in all)
            {
                Assert.Equal(0, s.volume);
            }
            Assert.Same(ss.noSound, ss.soundOptions.sprite);
            Assert.False(am.distThunder.enabled);
            Keys("M");
            foreach (AudioSource s in all)
            {
                // After unmute every channel is back at maxVolume except the stage music, which
                // sits volumeDifference lower; compared to 4 decimal places.
                float v = s == am.stageSound ? am.maxVolume - am.volumeDifference : am.maxVolume;
                Assert.Equal(v, s.volume, 4);
            }
            Assert.Same(ss.sound, ss.soundOptions.sprite);
        }

        [Fact]
        public void VersusSelectorsMovePortraitsSlideAndAnAttackPicks()
        {
            ToVersusSelect();
            // Escape from selection returns to the menu scene; C, a 0.6 s wait and C then re-enter
            // selection through the card.
            Keys("Escape");
            Assert.True(ss.introCanvas.activeSelf);
            Assert.False(ss.selectCanvas.activeSelf);
            Assert.True(ss.inIntroScene);
            Keys("C");
            Wait(0.6f);
            Keys("C");
            Keys("S");
            // Read right after S, so the left portrait is caught mid-slide, strictly between
            // -potraitOffset and -potraitOffset/4.
            float x = ss.leftBigPotrait.anchoredPosition.x;
            Assert.True(-ss.potraitOffset < x && x < -ss.potraitOffset / 4);
            Keys("Down");
            Assert.True(ss.rightBigPotrait.anchoredPosition.x > ss.potraitOffset / 4);
            Assert.Equal("move", am.pl2.clip.name);
            // 1.1 s (66 frames) lets both slides settle at zero; S and Down have moved the players
            // onto schultz and wagen.
            Wait(1.1f);
            Assert.Equal(Vector2.zero, ss.leftBigPotrait.anchoredPosition);
            Assert.Equal(Vector2.zero, ss.rightBigPotrait.anchoredPosition);
            Assert.Equal("schultz", gm.p1id);
            Assert.Equal("wagen", gm.p2id);
            // V picks for player one only: the X mark, overlay and select sound play, and player
            // two stays unselected.
            Keys("V");
            Assert.True(ss.pl1Selected);
            Assert.Equal("x", ss.xleft.playing);
            Assert.Equal("left1", ss.sl1_overlay.playing);
            Assert.Equal("select", am.pl1.clip.name);
            Assert.False(ss.pl2Selected);
        }

        [Fact]
        public void GridWrapsBothWaysForEachPlayer()
        {
            ToVersusSelect();
            // Pairs of key and expected id. Player one starts on merkel and each move is undone by
            // its opposite, so the selector ends back at (0,0).
            string[] p1 = { "D", "lidner", "A", "merkel", "W", "gauland", "S", "merkel" };
            for (int i = 0; i < p1.Length; i += 2)
            {
                Keys(p1[i]);
                Assert.Equal(p1[i + 1], gm.p1id);
            }
            // Same pattern for player two on the arrow keys, starting and ending on lidner at
            // (1,0).
            string[] p2 = { "Left", "merkel", "Right", "lidner", "Up", "grune", "Down", "lidner" };
            for (int i = 0; i < p2.Length; i += 2)
            {
                Keys(p2[i]);
                Assert.Equal(p2[i + 1], gm.p2id);
            }
            Assert.Equal(new Vector2(0, 0), ss.player1pos);
            Assert.Equal(new Vector2(1, 0), ss.player2pos);
        }

        [Fact]
        public void VersusStagePanelCyclesWithWrapAndConfirmsIntoTheSplash()
        {
            ToVersusSelect();
            Assert.False(ss.stage.activeSelf);
            Keys("I");
            Assert.True(ss.stage.activeSelf);
            Keys("Left");
            Assert.Equal("thumb level 3", ss.stageImage.sprite.name);
            Assert.Equal("arrow_big", ss.stageLeft.playing);
            Assert.Equal("arrow_big", ss.stageRight.playing);
            Assert.Equal("move", am.fx_general.clip.name);
            Keys("Right");
            Assert.Equal("thumb level 1", ss.stageImage.sprite.name);
            // Right reaches level 2 and O locks it; the Left after the lock must leave the current
            // stage at level 2.
            Keys("Right");
            Keys("O");
            Assert.True(ss.levelSelected);
            Keys("Left");
            Assert.Equal("level 2", CharacterManager.singleton.GetCurrentStage().levelName);
            Keys("C");
            Wait(1);
            Assert.Equal("vs_start", ss.vsLightAnimator.playing);
        }

        [Fact]
        public void ArcadeTakesOpponentAndStageFromTheProgression()
        {
            ToModeMenu();
            Keys("C");
            Wait(0.6f);
            Keys("C");
            // Opponent and stage come from the progression entry at the current index; the second
            // selector stays hidden.
            CharacterManager cm = CharacterManager.singleton;
            ArcadeProgression ap = cm.progression[cm.progressionIndex];
            Assert.Equal(ap.characterId, gm.p2id);
            Assert.Equal(ap.stage, gm.stage);
            Assert.False(ss.sl2.gameObject.activeSelf);
            // In arcade S moves only player one's selector, to schultz as the left splash later
            // shows, and the stage panel stays closed.
            Keys("S");
            Assert.False(ss.stage.activeSelf);
            Keys("C");
            Wait(1);
            Assert.Equal("vs_start", ss.vsLightAnimator.playing);
            Assert.Equal("schultz_vs", ss.left_anim.playing);
            Assert.Equal(ap.characterId + "_vs", ss.right_anim.playing);
        }

        [Fact]
        public void SplashThenTheStageLoadsAndTheMatchStarts()
        {
            ToVersusSelect();
            Keys("C");
            Keys("I");
            Keys("C");
            Wait(0.8f);
            Assert.Equal("merkel_vs", ss.left_anim.playing);
            Assert.Equal("lidner_vs", ss.right_anim.playing);
            Assert.Equal("vs_start", ss.vsLightAnimator.playing);
            Assert.Equal("mx_bf", am.stageSound.clip.name);
            // Kept so the later check proves a newly loaded level, not the one present before.
            LevelManager old = LevelManager.singleton;
            Wait(2);
            LevelManager lvl = LevelManager.singleton;
            Assert.True(lvl != null && lvl != old);
            // The camera bounds copy the level's minX and maxX, and each fighter stands at its
            // spawn x within 2 decimal places.
            Assert.Equal(lvl.minX, CameraHolder.singleton.min);
            Assert.Equal(lvl.maxX, CameraHolder.singleton.max);
            Assert.Equal("mx_stage1", am.stageSound.clip.name);
            Assert.Equal("drop", am.pl1.clip.name);
            Assert.Equal(lvl.spawn1.position.x, P1.transform.position.x, 2);
            Assert.Equal(lvl.spawn2.position.x, P2.transform.position.x, 2);
            Assert.NotNull(P1.shadow);
            Assert.NotNull(P2.shadow);
            Assert.NotNull(P1.fxHit);
            Assert.NotNull(P1.fallingProjectile);
            Assert.NotNull(P2.projectile.GetComponent<Projectile>());
            Wait(0.7f);
            Assert.Equal("first_round", gm.announcerAnimator.playing);
            Assert.Equal("first", am.announcer.clip.name);
            // At first_round the input is still locked; it opens only with fight, when the bell
            // plays and the camera targets both fighters.
            Assert.False(gm.inp1.gameStarted);
            Wait(1);
            Assert.Equal("fight", gm.announcerAnimator.playing);
            Assert.Equal("fight1", am.announcer.clip.name);
            Assert.Equal("bell", am.fx_general.clip.name);
            Assert.Same(P1.transform, CameraHolder.singleton.target1);
            Assert.Same(P2.transform, CameraHolder.singleton.target2);
            Assert.True(gm.inp1.gameStarted && gm.inp2.gameStarted);
        }

        [Fact]
        public void ScreenIsSetTo800x600AtStart()
        {
            // Starting from 1024x768 makes the check show that Boot itself sets 800x600.
            Screen.SetResolution(1024, 768, false);
            Boot();
            Assert.Equal(800, Screen.width);
            Assert.Equal(600, Screen.height);
        }

        [Fact]
        public void NumToStringGivesZeroOutsideTheDigits()
        {
            // Single digits map to words; 10 and -1 are out of range and give "zero".
            Assert.Equal("nine", Statics.NumToString(9));
            Assert.Equal("zero", Statics.NumToString(10));
            Assert.Equal("zero", Statics.NumToString(-1));
        }

        [Fact]
        public void UncalledPublicCallsWork()
        {
            Boot();
            // Each AudioHook call lands on its own channel: PlayFx on fx_general, PlaySoundFx on
            // pl2, PlayAnnounce on announcer, PlaySoundSec on pl2fx.
            AudioHook hook = ss.intro.GetComponentInChildren<AudioHook>();
            hook.PlayFx("bell");
            hook.PlaySoundFx("move");
            hook.PlayAnnounce("first");
            hook.PlaySoundSec("ko");
            hook.OpenHighlight();
            Assert.Equal("bell", am.fx_general.clip.name);
            Assert.Equal("move", am.pl2.clip.name);
            Assert.Equal("first", am.announcer.clip.name);
            Assert.Equal("ko", am.pl2fx.clip.name);
            Assert.Equal("high", hook.high.playing);

            ToVersusMatch();
            DummyHook dh = P1.shadow.GetComponent<DummyHook>();
            // Invokes every method DummyHook declares, public or not, passing 0 for int parameters
            // and null for all others; the test fails if any call throws.
            foreach (MethodInfo m in typeof(DummyHook).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++)
                {
                    args[i] = ps[i].ParameterType == typeof(int) ? (object)0 : null;
                }
                m.Invoke(dh, args);
            }
            // DisableAnimator turns the animator off and the private EnableAnimatorOnLand, reached
            // by reflection, turns it back on.
            dh.DisableAnimator();
            Assert.False(dh.anim.enabled);
            typeof(DummyHook).GetMethod("EnableAnimatorOnLand", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dh, null);
            Assert.True(dh.anim.enabled);

            // Called once per side; afterwards both selections are cleared, with X marks empty and
            // overlays closed.
            ss.UnSelectCharacter(true);
            ss.UnSelectCharacter(false);
            Assert.False(ss.pl1Selected || ss.pl2Selected);
            Assert.Equal("empty", ss.xleft.playing);
            Assert.Equal("close", ss.sl1_overlay.playing);
            Assert.Equal("empty", ss.xright.playing);
            Assert.Equal("close", ss.sl2_overlay.playing);
            // Returning to the select screen hides the game canvas and shows the select canvas.
            gm.InitForSelectScreen();
            Assert.False(gm.gameCanvas.activeSelf);
            Assert.True(ss.selectCanvas.activeSelf);
        }
    }
}
