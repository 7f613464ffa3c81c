/*
 * Plays rounds to their results: clock expiry and sudden death, KOs, two round wins ending the
 * game, arcade progression, leaving a match with Escape, and the digit displays. Rounds are forced
 * by writing fighter or game fields directly, such as health, power, actualTime or the private
 * internalTimer through reflection, and then waiting set frame counts. The checks then read
 * announcer and animator state names, clip names and win markers. The waits follow the game's
 * round timings, so changing a delay there changes which state each check sees.
 */
using System.Reflection;
using JALMENIA.BB;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    public class RoundTests
    {
        /// <summary>
        /// Zero health ends the round for the opponent; the wait lets the round end play out so the
        /// next step starts from a settled state.
        /// </summary>
        static void WinRound(StateManager loser, float wait)
        {
            loser.health = 0;
            Wait(wait);
        }

        [Fact]
        public void ClockRunsOutIntoSuddenDeathThatTheFirstHitEnds()
        {
            ToVersusMatch();
            Assert.Equal(gm.maxTime, gm.actualTime);
            // The clock shows its tens digit on timerN2 and units on timerN1, named by digit.
            Assert.Equal("3", gm.timerN2.sprite.name);
            Wait(1.1f);
            Assert.True(gm.actualTime < gm.maxTime);
            Assert.Equal((gm.actualTime / 10).ToString(), gm.timerN2.sprite.name);
            Assert.Equal((gm.actualTime % 10).ToString(), gm.timerN1.sprite.name);
            // 29 more seconds bring the clock to 0, announcing time_over with input locked; 2.1 s
            // later sudden death starts and input reopens.
            Wait(29);
            Assert.Equal(0, gm.actualTime);
            Assert.Equal("time_over", gm.announcerAnimator.playing);
            Assert.False(gm.inp1.gameStarted);
            Wait(2.1f);
            Assert.True(gm.isSuddenDeath);
            Assert.Equal("sudden_death", gm.announcerAnimator.playing);
            Assert.True(gm.inp1.gameStarted);
            // D with its 1.2 argument brings player one in and C attacks; the first hit ends
            // sudden death with a KO and a win marker for player one.
            Keys("D 1.2");
            Keys("C");
            Wait(0.3f);
            Assert.True(P2.health < 100);
            Assert.False(gm.isSuddenDeath);
            Assert.Equal("ko", gm.announcerAnimator.playing);
            Wait(1.5f);
            Assert.True(gm.winsLeft[0].gameObject.activeSelf);

            // A tie-breaking hit that takes the last health ends the round once.
            Wait(6);
            // Equal health and one second left make the clock expire again into sudden death; the
            // final hit must give exactly the second marker and the match result.
            P1.health = 5;
            P2.health = 5;
            gm.actualTime = 1;
            Wait(3.2f);
            Assert.True(gm.isSuddenDeath);
            Keys("D 1.2");
            Keys("C");
            Wait(1.8f);
            Assert.True(gm.winsLeft[1].gameObject.activeSelf);
            Assert.Equal("name_wins", gm.announcerAnimator.playing);
        }

        [Fact]
        public void KoGivesTheRoundAndTheNextRoundResetsTheFighters()
        {
            ToVersusMatch();
            // Two frames after zero health the KO animation and announcer have both started.
            Keys("D 0.5");
            P2.health = 0;
            Frames(2);
            Assert.Equal("KO", P2.anim.playing);
            Assert.Equal("ko", gm.announcerAnimator.playing);
            Assert.Equal("ko", am.announcer.clip.name);
            Wait(1.5f);
            Assert.True(gm.winsLeft[0].gameObject.activeSelf);
            Assert.False(gm.winsRight[0].gameObject.activeSelf);
            Assert.Equal("merkel_name", am.announcer.clip.name);
            // 4.5 s later the second round has started with player one back at x = -1.5 and player
            // two's health and bar restored to 100.
            Wait(4.5f);
            Assert.Equal("second_round", gm.announcerAnimator.playing);
            Assert.Equal(-1.5f, P1.transform.position.x, 2);
            Assert.Equal(100, P2.health);
            Assert.Equal(100, gm.player2Slider.value);
            Wait(1.5f);
            Assert.True(gm.inp1.gameStarted);
        }

        [Fact]
        public void VersusResultShowsVictoryThenCardsThenVersusSelect()
        {
            ToVersusSelect();
            // Left and Down move player two onto schultz before the pick.
            Keys("C");
            Keys("Left");
            Keys("Down");
            Keys("I");
            Keys("C");
            Wait(5);
            Assert.Equal("schultz", P2.character.id);
            // Player one loses twice: the second loss ends the game at 3.1 s with schultz's win
            // animation and line.
            WinRound(P1, 7);
            WinRound(P1, 3.1f);
            Assert.Equal("game_over", gm.announcerAnimator.playing);
            Assert.Equal("schulz_win_left", P2.anim.playing);
            Assert.Equal("schultz_wins", am.pl2fx.clip.name);
            Wait(2.1f);
            Assert.Equal("fade_out", gm.fader.playing);
            Wait(3.6f);
            // Unity's overloaded == treats a destroyed object as null, so this proves the level
            // was unloaded.
            Assert.True(LevelManager.singleton == null);
            Assert.True(ss.winCards.activeSelf);
            Keys("C");
            Wait(0.6f);
            Assert.False(ss.winCards.activeSelf);
            Assert.True(ss.selectCanvas.activeSelf);
            Assert.False(ss.pl1Selected);
        }

        [Fact]
        public void ArcadeWinsLeadToTheNextOpponentThenHighscoreAndMenu()
        {
            ToArcadeMatch();
            Assert.Equal("lidner", P2.character.id);
            Assert.Equal("level 2", gm.stage);
            WinRound(P2, 7);
            WinRound(P2, 7);
            Assert.True(ss.winCards.activeSelf);
            // C on the cards goes straight to the next opponent's splash.
            Keys("C");
            Assert.Equal("schultz_vs", ss.right_anim.playing);
            Wait(5);
            Assert.Equal("schultz", P2.character.id);
            Assert.Equal("level 3", gm.stage);
            WinRound(P2, 7);
            WinRound(P2, 5);
            // Beating the last entry opens fireworks, the highscore and the social panel.
            Assert.True(FireworkManager.singleton.isOpen);
            Assert.Equal("highscore", gm.announcerAnimator.playing);
            Assert.True(ss.social.activeSelf);
            Assert.True(gm.highScoreObject.activeSelf);
            // hs1 holds the units digit and hs2 the tens of highscoreTimer, named by NumToString.
            Assert.Equal(Statics.NumToString(gm.highscoreTimer % 10), gm.hs1.playing);
            Assert.Equal(Statics.NumToString(gm.highscoreTimer / 10 % 10), gm.hs2.playing);
            // V leaves the social panel open; B closes it, and after the cards C returns to the
            // title menu.
            Keys("V");
            Assert.True(ss.social.activeSelf);
            Keys("B");
            Assert.False(ss.social.activeSelf);
            Wait(2);
            Assert.True(ss.winCards.activeSelf);
            Keys("C");
            Wait(1.2f);
            Assert.True(ss.introCanvas.activeSelf);
            Assert.Equal("mx_titel", am.stageSound.clip.name);
        }

        [Fact]
        public void EscapeInAMatchGoesBackToTheModeMenuLeavingNoSuddenDeathOrSlowMotion()
        {
            ToModeMenu();
            // S puts player one on schultz; one second on the clock leads to sudden death with the
            // AI running.
            ArcadeFromModeMenu("S");
            gm.actualTime = 1;
            Wait(3.2f);
            Assert.True(gm.isSuddenDeath);
            Assert.True(gm.aiHandler2.gameStarted);
            // Kept to show that Escape destroys the match objects, not only the level.
            GameObject match = gm.destroyablesParent;
            Keys("Escape");
            Assert.False(gm.inp1.gameStarted);
            Assert.False(gm.aiHandler2.gameStarted);
            Assert.Equal("fade_out", gm.fader.playing);
            Wait(2.5f);
            Assert.True(LevelManager.singleton == null);
            Assert.True(match == null);
            Assert.True(ss.introCanvas.activeSelf);
            Assert.Equal("mx_titel", am.stageSound.clip.name);

            // The next match has its clock again; Escape during the train puts time back.
            ArcadeFromModeMenu("S");
            Wait(1.1f);
            Assert.True(gm.actualTime < gm.maxTime);
            // Power 150 lets B start the move; the loop polls up to 400 frames (about 6.7 s) for
            // timeScale to drop from 1.
            P1.power = 150;
            Keys("B");
            for (int i = 0; i < 400 && Time.timeScale == 1; i++)
            {
                Frames(1);
            }
            Assert.Equal(0.5f, Time.timeScale);
            Keys("Escape");
            Wait(6);
            Assert.True(ss.introCanvas.activeSelf);
            Assert.Equal(1, Time.timeScale);
        }

        [Fact]
        public void ClockAndHighscoreShowTheirDigits()
        {
            Boot();
            // TimerToSprite is private, so it is called by reflection after setting actualTime.
            MethodInfo timer = typeof(GameManager).GetMethod("TimerToSprite", BindingFlags.NonPublic | BindingFlags.Instance);
            int[] times = { 30, 7, 0, -3 };
            // Single digits get a leading zero, and 0 and -3 both show "00".
            string[] shown = { "30", "07", "00", "00" };
            for (int i = 0; i < times.Length; i++)
            {
                gm.actualTime = times[i];
                timer.Invoke(gm, null);
                Assert.Equal(shown[i], gm.timerN2.sprite.name + gm.timerN1.sprite.name);
            }
            int[] scores = { 7, 42, 305, 999, 1234 };
            // Three digits from hundreds to units; 1234 is above the display and shows as 999.
            string[] digits = { "zero zero seven", "zero four two", "three zero five", "nine nine nine", "nine nine nine" };
            for (int i = 0; i < scores.Length; i++)
            {
                gm.highscoreTimer = scores[i];
                gm.OpenHighscore();
                Assert.Equal(digits[i], gm.hs3.playing + " " + gm.hs2.playing + " " + gm.hs1.playing);
            }
        }

        [Fact]
        public void BothBarsAtZeroGoToPlayerOneAndOneAllLeadsToTheFinalRound()
        {
            ToVersusMatch();
            // With both bars at zero in the same frame, the round goes to player one.
            P1.health = 0;
            P2.health = 0;
            Wait(1.5f);
            Assert.True(gm.winsLeft[0].gameObject.activeSelf);
            Assert.False(gm.winsRight[0].gameObject.activeSelf);
            Wait(5.5f);
            // A player-one loss now gives player two a round, making it one all, so the next round
            // is announced as final.
            WinRound(P1, 1.5f);
            Assert.True(gm.winsRight[0].gameObject.activeSelf);
            Wait(4.5f);
            Assert.Equal("final_round", gm.announcerAnimator.playing);
            Assert.Equal("final", am.announcer.clip.name);

            // A KO in the frame the clock runs out ends the deciding round once.
            Wait(1.6f);
            // Clock at 1 and internalTimer at 1 make the clock run out in the same frame as the
            // KO.
            gm.actualTime = 1;
            typeof(GameManager).GetField("internalTimer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gm, 1f);
            P2.health = 0;
            Frames(1);
            Assert.Equal("time_over", gm.announcerAnimator.playing);
            // Only one result follows: name_wins with player one's second marker, then game_over.
            Wait(2.1f);
            Assert.Equal("name_wins", gm.announcerAnimator.playing);
            Assert.True(gm.winsLeft[1].gameObject.activeSelf);
            Wait(2);
            Assert.Equal("game_over", gm.announcerAnimator.playing);
        }

        [Fact]
        public void ArcadeEndsAtTheLastEntryOrOnALoss()
        {
            ToArcadeMatch();
            CharacterManager cm = CharacterManager.singleton;
            // From index 0 one advance succeeds and the next fails, leaving the index at 1 as the
            // last entry.
            Assert.True(cm.LoadNextProgresion());
            Assert.False(cm.LoadNextProgresion());
            Assert.Equal(1, cm.progressionIndex);
            // Index reset to 0, so the loss below is taken before the last entry.
            cm.progressionIndex = 0;
            WinRound(P1, 7);
            WinRound(P1, 3.1f);
            Assert.Equal("game_over", gm.announcerAnimator.playing);
            Assert.Equal("Victory", P2.anim.playing);
            Wait(4);
            Assert.True(ss.winCards.activeSelf);
            // After an arcade loss C leads back to the menu, not to selection.
            Keys("C");
            Wait(1.2f);
            Assert.False(ss.winCards.activeSelf);
            Assert.True(ss.introCanvas.activeSelf);
        }

        [Fact]
        public void PowerIsClampedAndFullPowerIsAnnouncedOncePerFill()
        {
            ToVersusMatch();
            // Out-of-range power is clamped on the next frame: 500 to maxPower and -20 to 0.
            P1.power = 500;
            P2.power = -20;
            Frames(1);
            Assert.Equal(gm.maxPower, P1.power);
            Assert.Equal(0, P2.power);
            Assert.True(gm.pb_a_1.GetBool("full"));
            Assert.Equal("fullpower", am.announcer.clip.name);
            // With the clip cleared, five frames at full power must not announce again.
            am.announcer.clip = null;
            Frames(5);
            Assert.Null(am.announcer.clip);
            // Dropping to 100 clears the full flag, so refilling announces fullpower once more.
            P1.power = 100;
            Frames(1);
            Assert.False(gm.pb_a_1.GetBool("full"));
            P1.power = gm.maxPower;
            Frames(1);
            Assert.Equal("fullpower", am.announcer.clip.name);
        }
    }
}
