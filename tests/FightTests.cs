/*
 * Drives whole versus and arcade matches frame by frame and checks moves, hits, blocks, power,
 * specials, projectiles, AI weights and scenery against the exact values the game produces. Every
 * test starts by building a match through ToVersusMatch, ToArcadeMatch or Match, then steers it
 * with key strings, KeyCodes placed in Input.held and direct writes to fighter fields. Time
 * advances through Wait, Frames or Until, which polls a condition one frame at a time. Touch
 * bypasses physics by calling HitBox's private trigger handler directly, so a contact can be
 * tested with fields set by hand, and Seen captures positions at the moment a camera draws.
 */
using System;
using System.Reflection;
using JALMENIA.BB;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    public class FightTests
    {
        /// <summary>
        /// Versus with the given selector keys (player 1 starts on merkel, player 2 on lidner).
        /// </summary>
        static void Match(string p1, string p2)
        {
            ToVersusSelect();
            // Both selections go through one split, so every non-empty token of p1 and then of p2
            // reaches Keys in order; "Down Down" sends Down twice, and an empty string adds
            // nothing, so Match("", "") sends only C, I, C.
            foreach (string k in (p1 + " " + p2).Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                Keys(k);
            }
            Keys("C");
            Keys("I");
            Keys("C");
            Wait(5);
        }

        static bool Until(Func<bool> done, int frames = 400)
        {
            // Stops at the first frame where done holds; the final done() call also catches a
            // condition that turns true on the last allowed frame, and false means it never held
            // within them.
            for (int i = 0; i < frames && !done(); i++)
            {
                Frames(1);
            }
            return done();
        }

        static void Hold(float seconds, params KeyCode[] keys)
        {
            // UnionWith keeps keys already held, but Clear then releases all of them, including
            // ones the caller added before Hold; the boomerang test re-adds DownArrow for this
            // reason.
            Input.held.UnionWith(keys);
            Wait(seconds);
            Input.held.Clear();
        }

        static void Touch(HitBox hb, GameObject other)
        {
            // The handler is looked up among HitBox's non-public instance methods and invoked with
            // other's Collider2D, so no collider needs to be moved into place and no physics step
            // has to run.
            typeof(HitBox).GetMethod("OnTriggerEnter2D", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(hb, new object[] { other.GetComponent<Collider2D>() });
        }

        static float X(Component c)
        {
            return c.transform.position.x;
        }

        /// <summary>
        /// Filled by OnWillRenderObject, which World.DrawCameras sends only while a camera is
        /// drawing, so at holds the position an object has during drawing rather than after the
        /// frame ends.
        /// </summary>
        class Seen : MonoBehaviour
        {
            public Vector3 at;

            void OnWillRenderObject()
            {
                at = transform.position;
            }
        }

        [Fact]
        public void PlayerWalksJumpsCrouchesTurnsAndStaysInTheArena()
        {
            ToVersusMatch();
            Keys("D 0.5");
            // Precision 1 rounds both values to one decimal, so any x from roughly -0.55 to -0.45
            // passes.
            Assert.Equal(-0.5f, X(P1), 1);
            Keys("W");
            Assert.Equal("Jump Start", P1.anim.playing);
            Assert.Equal("merkel_jump", am.pl1fx.clip.name);
            Assert.True(P1.transform.position.y > 0.3f);
            Assert.True(Until(() => P1.anim.playing == "Jump Land"));
            Assert.True(P1.onGround);
            Hold(0.3f, KeyCode.S, KeyCode.W);
            Assert.Equal("Crouch", P1.anim.playing);
            Assert.Equal(0, P1.transform.position.y, 2);
            // Hold has released S by now, so two frames are enough for the crouch to turn into To
            // Stand.
            Frames(2);
            Assert.Equal("To Stand", P1.anim.playing);
            Keys("D 3");
            // At x 2.3 P1 has turned: lookingLeft is set and its transform is mirrored through
            // localScale.x = -1, while P2's scale stays 1.
            Assert.Equal(2.3f, X(P1), 2);
            Assert.True(P1.lookingLeft);
            Assert.Equal(-1, P1.transform.localScale.x);
            Assert.Equal(1, P2.transform.localScale.x);

            // A jump keeps its run-up in the air, without gaining on it, at any air speed.
            Keys("W A");
            Assert.True(Until(() => P1.anim.playing == "Jump Land"));
            // From 2.3 the first leftward jump must cover 0.4 to 1.0 units; the second, starting
            // wherever the first landed, must still land between 0 and 1 after a_speed is doubled.
            Assert.InRange(X(P1), 1.3f, 1.9f);
            Wait(0.5f);
            P1.a_speed = 2;
            Keys("W A");
            Assert.True(Until(() => P1.anim.playing == "Jump Land"));
            Assert.InRange(X(P1), 0, 1);
        }

        [Fact]
        public void NormalAttacksArmTheHitBoxFromTheMovesetAndPlayTheMoveSound()
        {
            ToVersusMatch();
            string[] keys = { "C", "V", "S C", "S V", "W C", "W V" };
            string[] states = { "Attack 1", "Attack 2", "Crouch Attack 1", "Crouch Attack 2", "Jump Attack 1", "Jump Attack 2" };
            HitBox hb = P1.hitBoxes[0];
            for (int k = 0; k < keys.Length; k++)
            {
                // Zeroing damage first means each assert sees the value this move wrote, not one
                // left from the previous combo.
                hb.damage = 0;
                Keys(keys[k]);
                Assert.Equal(states[k], P1.anim.playing);
                // The start program's movesets deal 5 + the KeyComb index.
                Assert.Equal(5 + k, hb.damage);
                Assert.Equal(0.4f, hb.i_frames);
                Assert.True(hb.addPushBack && hb.canDoDamage);
                // Only k 4 and 5, the jump combos "W C" and "W V", leave dontFreezeframe set.
                Assert.Equal(k >= 4, hb.dontFreezeframe);
                // Concatenating (KeyComb)k uses the enum member's name, so the clip is expected to
                // be named after the combo's KeyComb value.
                Assert.Equal("merkel_" + (KeyComb)k, am.pl1fx.clip.name);
                Wait(1);
            }
        }

        [Fact]
        public void AHitHurtsFlashesKnocksBackFreezesAndCountsWhileBothGainPower()
        {
            ToVersusMatch();
            Keys("D 1");
            Input.held.Add(KeyCode.C);
            // Polling while C is held stops on the frame of the hit, so the checks below see its
            // immediate effects before anything wears off.
            Assert.True(Until(() => P2.health < 100));
            Input.held.Clear();
            // 95 is a single 5-point hit, the damage the moveset test shows the first combo, C,
            // writing into the box.
            Assert.Equal(95, P2.health);
            Assert.Equal("Hurt Stand", P2.anim.playing);
            Assert.True(P2.isInvisible && P2.isFreezeFrame && P1.isFreezeFrame);
            Assert.Equal(15.9f, P2.power, 3);
            // The attacker gains exactly twice what the defender does: 31.8 against 15.9.
            Assert.Equal(31.8f, P1.power, 3);
            Assert.Equal("merkel_hit", am.pl1hit.clip.name);
            Assert.Equal("play", P1.fxHitAnim.playing);
            Assert.Equal(X(P2), X(P1.fxHit.transform), 2);
            float x = X(P2);
            Frames(1);
            // One frame later the freeze has stopped P2's animator, tinted its sprite red and
            // already pushed it right of x.
            Assert.False(P2.anim.enabled);
            Assert.Equal(Color.red, P2.spriteHolder.color);
            Assert.True(X(P2) > x);
            Assert.Equal("one", gm.hitCons[0].num1.playing);
            Assert.Equal(95, gm.player2Slider.value);
            // The slider drops to 95 at once while the red bar still lags above 95.5; after 2.1 s
            // the red bar has drained to 95 (to zero decimals) and the hit counter is hidden.
            Assert.True(gm.player2red.value > 95.5f);
            Wait(2.1f);
            Assert.False(gm.hitCons[0].num1.gameObject.activeSelf);
            Assert.True(P2.anim.enabled && !P2.isInvisible);
            Assert.Equal(Color.white, P2.spriteHolder.color);
            Assert.Equal(95, gm.player2red.value, 0);
        }

        [Fact]
        public void AttackThreeStartsASpecialAbove87AndTheSecondAtFullPowerWhileGruneSaysKeine()
        {
            Match("", "Down Down");
            Assert.Equal("grune", gm.p2id);
            P1.power = 87;
            Frames(1);
            // After one frame the power bar's width tracks the power, 87 units for 87 power.
            Assert.Equal(87, gm.pb_1.sizeDelta.x);
            // At 87 power the B press is ignored: the state stays Idle and nothing is spent, so
            // the special needs more than 87.
            Keys("B");
            Assert.Equal("Idle", P1.anim.playing);
            Assert.Equal(87, P1.power);
            P1.power = 100;
            Keys("B");
            // At 100 the special starts, P1 cannot be damaged during it, and the bar empties to
            // width 0.
            Assert.Equal("Special Attack", P1.anim.playing);
            Assert.True(P1.noDamage);
            Assert.Equal(0, gm.pb_1.sizeDelta.x);
            Wait(1.5f);
            P1.power = gm.maxPower;
            Keys("B");
            Assert.Equal("Special Attack 2", P1.anim.playing);
            Wait(2);
            P2.power = 50;
            // With only 50 power, P still empties P2's power and plays the keine clip without
            // starting any special.
            Keys("P");
            Assert.Equal("keine", am.pl2fx.clip.name);
            Assert.Equal(0, P2.power);
            Assert.DoesNotContain("Special", P2.anim.playing);
        }

        [Fact]
        public void MerkelsAirHitFollowsUpAndHerSpecialDropsOnTheOpponent()
        {
            ToVersusMatch();
            Keys("D 1");
            Keys("W C");
            Assert.Equal("merkel_jump_attack_2", P1.anim.playing);
            Wait(1.5f);
            P1.power = 100;
            Keys("B");
            // The special's falling object is P1.projectile; it must take exactly 20 from P2 while
            // sitting at P2's x to one decimal, then land at y 0, shake the camera within three
            // frames and hide.
            GameObject drop = P1.projectile;
            int health = P2.health;
            Assert.True(Until(() => P2.health < health));
            Assert.True(drop.activeSelf);
            Assert.Equal(X(P2), X(drop.transform), 1);
            Assert.Equal(health - 20, P2.health);
            Animator anim = drop.GetComponentInChildren<Animator>();
            Assert.True(Until(() => anim.playing == "land"));
            Assert.Equal(0, drop.transform.position.y, 3);
            Frames(3);
            Assert.NotEqual(0, CameraHolder.singleton.camTrans.localPosition.x);
            Assert.True(Until(() => !drop.activeSelf));
        }

        [Fact]
        public void ArcadeOpponentMovesAndAttacksButIdlesInFreezeFramesAndAfterTheRound()
        {
            ToArcadeMatch();
            AIHandler ai = gm.aiHandler2;
            Assert.True(ai != null && P2.isAI);
            bool attacked = false;
            // For 180 frames the AI must never press inp1 and inp2 together, must attack at least
            // once and must end up left of x 1.
            for (int i = 0; i < 180; i++)
            {
                Frames(1);
                attacked |= P2.anim.playing.StartsWith("Attack");
                Assert.False(ai.inp1 && ai.inp2);
            }
            Assert.True(attacked);
            Assert.True(X(P2) < 1);
            Assert.True(Until(() => ai.timeSincelastAttack > 0.1f));
            float t = ai.timeSincelastAttack;
            // With the freeze flag set by hand, the attack timer must stay still for four frames
            // and then move again within 30, although the test never clears the flag itself.
            P2.isFreezeFrame = true;
            Frames(4);
            Assert.Equal(t, ai.timeSincelastAttack);
            Assert.True(Until(() => ai.timeSincelastAttack != t, 30));
            // Once P1 is at 0 health the round ends: gameStarted clears within two frames, and
            // neither the timer nor the distance changes over the next half second.
            P1.health = 0;
            Frames(2);
            Assert.False(ai.gameStarted);
            t = ai.timeSincelastAttack;
            float d = ai.distanceFromTarget;
            Wait(0.5f);
            Assert.Equal(t, ai.timeSincelastAttack);
            Assert.Equal(d, ai.distanceFromTarget);
        }

        [Fact]
        public void SceneryFollowsTheCameraScrollsAndAnimates()
        {
            ToVersusMatch();
            Keys("D 1");
            Transform stage = LevelManager.singleton.transform;
            float cam = CameraHolder.singleton.transform.position.x;
            Assert.True(cam > 0.1f);
            // Sky follows the camera fully and Hills moves half as far the other way; with the
            // camera at 0.4, Sky sits at 0.4 and Hills at -0.2.
            Assert.Equal(cam, X(stage.Find("Sky")), 3);
            Assert.Equal(2, stage.Find("Sky").position.y, 3);
            Assert.Equal(-cam / 2, X(stage.Find("Hills")), 3);
            Assert.Equal(1, stage.Find("Hills").position.y, 3);
            JALMENIA.BB.Scroller clouds = stage.Find("Clouds").GetComponent<JALMENIA.BB.Scroller>();
            float prev = clouds.transform.localPosition.x;
            bool wrapped = false;
            for (int i = 0; i < 130; i++)
            {
                Frames(1);
                float now = clouds.transform.localPosition.x;
                Assert.InRange(now, -clouds.max, clouds.max);
                // Over the 130 frames x may only fall by wrapping, each wrap must land exactly on
                // -max, and at least one wrap is required.
                if (now < prev)
                {
                    wrapped = true;
                    Assert.Equal(-clouds.max, now);
                }
                prev = now;
            }
            Assert.True(wrapped);
            Transform rain = stage.Find("Rain");
            // Time.time * 0.3 above 1 ensures the rain has wrapped at least once; at 4 s, 1.2
            // wraps to a height of 0.2.
            Assert.True(Time.time * 0.3f > 1);
            Assert.Equal(Mathf.Repeat(Time.time * 0.3f, 1), rain.position.y, 3);
            Assert.Equal(0.7f, stage.Find("Flag").GetComponent<Animator>().speed);
        }

        [Fact]
        public void AttacksHoldCanMoveTheSignSnapsOnlyWhileDrawnAndTheShadowShrinksWithHeight()
        {
            ToVersusMatch();
            Keys("C");
            // canMove is forced true, yet one frame later the attack has set it back to false;
            // half a second on it is true again.
            P1.anim.SetBool("canMove", true);
            Frames(1);
            Assert.False(P1.anim.GetBool("canMove"));
            Wait(0.5f);
            Assert.True(P1.anim.GetBool("canMove"));
            Transform sign = LevelManager.singleton.transform.Find("Sign");
            Seen seen = sign.gameObject.AddComponent<Seen>();
            Frames(2);
            // The sign's offset from the camera, in steps of 1/32 unit, must be whole while it is
            // drawn: an offset of 0.5 gives 16 and passes.
            float pixels = (seen.at.x - CameraHolder.singleton.camTrans.position.x) * 32;
            Assert.Equal(Mathf.Round(pixels), pixels, 3);
            // The drawn x differs from -1.03, yet the transform is back at -1.03 afterwards, so
            // the snap is undone once drawing ends.
            Assert.NotEqual(-1.03f, seen.at.x);
            Assert.Equal(-1.03f, sign.position.x, 5);
            Transform shadow = P1.shadow.transform;
            Assert.Equal(1, shadow.localScale.y, 2);
            Keys("W");
            Frames(6);
            float y = P1.transform.position.y;
            Assert.True(y > 0.5f);
            Assert.Equal(X(P1), X(shadow), 3);
            // The shadow's y scale shrinks linearly from 1 on the ground, reaching 0.5 at height
            // 0.635 and stopping at 0.43 from about 0.724 up, while its x stays under P1.
            Assert.Equal(Mathf.Max(0.43f, (1.27f - y) / 1.27f), shadow.localScale.y, 2);
        }

        [Fact]
        public void HitBoxSkipsItsOwnFighterAndNoDamageTargetsAndPushesItsOwnerBack()
        {
            Match("D", "Left Down Down");
            HitBox hb = P1.hitBoxes[0];
            hb.canDoDamage = true;
            hb.addPushBack = true;
            // P1's own upCollider is ignored, and a noDamage P2 is spared without using up the
            // box, which stays armed.
            Touch(hb, P1.upCollider);
            Assert.Equal(100, P1.health);
            P2.noDamage = true;
            Touch(hb, P2.upCollider);
            Assert.Equal(100, P2.health);
            Assert.True(hb.canDoDamage);
            P2.noDamage = false;
            Touch(hb, P2.upCollider);
            // A real hit costs hb.damage, disarms the box and, with addPushBack on, gives P1 a
            // damageVelocity.x of -5.
            Assert.Equal(100 - hb.damage, P2.health);
            Assert.False(hb.canDoDamage);
            Assert.Equal(-5, P1.damageVelocity.x);
            P1.damageVelocity = Vector2.zero;
            // The hit left P2 invisible, so that is cleared here; otherwise the next touch could
            // be refused for that reason instead of showing the effect of addPushBack.
            P2.isInvisible = false;
            hb.canDoDamage = true;
            hb.addPushBack = false;
            Touch(hb, P2.upCollider);
            Assert.Equal(Vector2.zero, P1.damageVelocity);

            // A noDamage Lidner turns a deflecting box into the return her lidnerFrame names.
            HitBox gnome = P2.projectile.GetComponent<Gnome>().hitBox;
            string[] returns = { "lidner_return 1", "lidner_return_2", "lidner_return_3" };
            for (int f = 1; f <= 3; f++)
            {
                P1.noDamage = true;
                P1.lidnerFrame = f;
                gnome.enabled = true;
                gnome.canDoDamage = true;
                // Each lidnerFrame from 1 to 3 selects returns[f - 1] as P1's state and switches
                // the gnome's box off, and none of the three costs P1 health.
                Touch(gnome, hb.gameObject);
                Assert.Equal(returns[f - 1], P1.anim.playing);
                Assert.False(gnome.enabled);
            }
            Assert.Equal(100, P1.health);
        }

        [Fact]
        public void DeflectingBoxesCloseTheBoomerangAndBreakTheGnome()
        {
            Match("D", "Left Down Down");
            P1.power = 100;
            P2.power = 100;
            Keys("B P");
            GameObject boomerang = P1.projectile;
            GameObject gnome = P2.projectile;
            // With both specials out, the boomerang must hide before getting within 0.2 of P2, the
            // gnome plays projectile_destroyed with the gaul_proj_hit clip, and neither fighter is
            // hurt.
            Assert.True(Until(() => boomerang.activeSelf));
            Assert.True(Until(() => !boomerang.activeSelf));
            Assert.True(X(boomerang.transform) < X(P2) - 0.2f);
            Assert.Equal("projectile_destroyed", gnome.GetComponent<Animator>().playing);
            Assert.Equal("gaul_proj_hit", am.pl2.clip.name);
            Assert.True(Until(() => !gnome.activeSelf));
            Assert.Equal(100, P1.health);
            Assert.Equal(100, P2.health);
            // Reactivating the boomerang and touching it with the gnome's box must hide it again.
            boomerang.SetActive(true);
            HitBox hb = gnome.GetComponent<Gnome>().hitBox;
            hb.enabled = true;
            Touch(hb, boomerang);
            Assert.False(boomerang.activeSelf);
        }

        [Fact]
        public void HoldingAwayBlocksForTwoDamage()
        {
            ToVersusMatch();
            Keys("Right 1");
            Keys("D 1.5");
            Hold(0.2f, KeyCode.RightArrow, KeyCode.C);
            // The blocked hit costs 2 instead of 5, and P2 gains 11.13 power, 0.7 of the 15.9 a
            // clean hit gives, while P1 still gains 31.8.
            Assert.Equal(98, P2.health);
            Assert.Equal("Block Stand", P2.anim.playing);
            Assert.Equal("alle_block", am.pl2hit.clip.name);
            Assert.Equal(11.13f, P2.power, 3);
            Assert.Equal(31.8f, P1.power, 3);
        }

        [Fact]
        public void KnockbackDependsOnGroundAndBlockAndHitsBuildPower()
        {
            ToVersusMatch();
            float[] push = { 5, 3, 1, 0.5f };
            for (int i = 0; i < push.Length; i++)
            {
                // isInvisible is cleared on each pass so that the previous call's invulnerability
                // cannot refuse the next one.
                P2.isInvisible = false;
                P2.onGround = i < 2;
                P2.moveRight = i % 2 == 1;
                P2.DoDamage(true, 0.4f, null, 5);
                // The four cases give 5 on the ground, 3 on the ground with moveRight, 1 in the
                // air and 0.5 in the air with moveRight.
                Assert.Equal(push[i], P2.damageVelocity.x, 3);
                Assert.Equal(0, P2.damageVelocity.y);
            }
            // Two calls landed as hits (15.9 power and 5 damage each) and two as blocks (11.13 and
            // 2 each): power 54.06 and health 86.
            Assert.Equal(2 * 15.9f + 2 * 11.13f, P2.power, 3);
            Assert.Equal(100 - 5 - 2 - 5 - 2, P2.health);
        }

        [Fact]
        public void LaunchingSpecialsUpCloseHitOnceAndTheUppercutBlendsOrWaitsForLanding()
        {
            // Wagen's jump special: one launching hit, then Wagen lands.
            Match("D S", "");
            Keys("D 1");
            P1.power = 100;
            Keys("B");
            Assert.True(Until(() => P2.health < 100));
            Assert.Equal("Hurt Jump", P2.anim.playing);
            Assert.True(Until(() => P1.anim.playing == "Jump Land"));
            // The special stays up close yet lands only once: 100 - 80 = 20 from a single hit.
            Assert.Equal(80, P2.health);

            // Schultz's uppercut up close launches and blends; a miss leaves him still until he lands.
            Match("S", "");
            Keys("D 1");
            P1.power = 100;
            Keys("B");
            Assert.True(Until(() => P2.health < 100));
            Assert.Equal("Hurt Jump", P2.anim.playing);
            Assert.Equal("schulz_special_1_hit", P1.anim.playing);
            Frames(1);
            // The hit shakes the camera one frame later, and ten frames on, P2 is still airborne
            // above 0.5.
            Assert.NotEqual(0, CameraHolder.singleton.camTrans.localPosition.x);
            Frames(10);
            Assert.False(P2.onGround);
            Assert.True(P2.transform.position.y > 0.5f);
            Wait(2);
            Keys("A 1");
            P1.power = 100;
            Keys("B");
            // A miss from farther away switches P1's animator off while it is airborne and back on
            // only after landing at y 0.
            Assert.True(Until(() => !P1.anim.enabled));
            Assert.True(P1.transform.position.y > 0.5f);
            Assert.True(Until(() => P1.anim.enabled));
            Assert.Equal(0, P1.transform.position.y, 1);
        }

        [Fact]
        public void AiWeightsFollowDistanceHealthAndTimingAndZeroWeightJumpAndCrouchAreNeverPicked()
        {
            ToArcadeMatch();
            AIHandler ai = gm.aiHandler2;
            AIManager m = AIManager.singleton;
            Func<int[]> weights = () => Array.ConvertAll(m.behaviors, b => b.weight);
            ai.timeSincelastAttack = 0;
            ai.distanceFromTarget = 2;
            P2.health = 100;
            P2.crouching = false;
            // GetBehaviorIndex rewrites the weights in m.behaviors as it picks, so it is called
            // before each read of them.
            m.GetBehaviorIndex(ai);
            Assert.Equal(new[] { 50, 15, 20, 25, 60, 25 }, weights());
            ai.distanceFromTarget = 4;
            ai.timeSincelastAttack = 4;
            P2.health = 40;
            m.GetBehaviorIndex(ai);
            // At distance 4, 4 s since the last attack and 40 health, index 4 goes from 60 to 180
            // while the others keep their weights.
            Assert.Equal(new[] { 50, 15, 20, 25, 180, 25 }, weights());
            ai.distanceFromTarget = 0.4f;
            ai.timeSincelastAttack = 0;
            P2.crouching = true;
            m.GetBehaviorIndex(ai);
            // Up close with P2 crouching and no time since attacking, indices 0, 3 and 5 drop to
            // 0, index 1 doubles to 30 and index 4 is 120.
            Assert.Equal(new[] { 0, 30, 20, 0, 120, 0 }, weights());
            int[] picked = new int[6];
            for (int i = 0; i < 2000; i++)
            {
                picked[m.GetBehaviorIndex(ai)]++;
            }
            // Out of 2000 picks, the zero-weight indices 3 and 5 must never come up, while 1, 2
            // and 4 must each come up at least once.
            Assert.Equal(0, picked[3] + picked[5]);
            Assert.True(picked[1] > 0 && picked[2] > 0 && picked[4] > 0);
        }

        [Fact]
        public void BoomerangTurnsBackAfterFiveUnitsAndHidesFiveUnitsPastItsStart()
        {
            Match("D", "");
            P1.power = 100;
            Input.held.Add(KeyCode.DownArrow);
            Hold(0.1f, KeyCode.B);
            // Hold has just cleared DownArrow along with B, so it is added again to keep it held
            // through the throw.
            Input.held.Add(KeyCode.DownArrow);
            Projectile p = P1.projectile.GetComponent<Projectile>();
            Assert.True(Until(() => p.gameObject.activeSelf));
            float start = X(p);
            Assert.True(Until(() => p.reached));
            float far = X(p);
            // The boomerang turns after 5 units, overshooting by less than 0.5, and one frame
            // later it is already moving back.
            Assert.InRange(far - start, 5, 5.5f);
            Frames(1);
            Assert.True(X(p) < far);
            Assert.True(Until(() => !p.gameObject.activeSelf));
            Input.held.Clear();
            // It hides 5 to 5.5 units on the far side of its start, without hurting either
            // fighter.
            Assert.InRange(start - X(p), 5, 5.5f);
            Assert.Equal(100, P1.health);
            Assert.Equal(100, P2.health);
        }

        [Fact]
        public void GrasshopperLeapsASecondTimeOnlyAfterAHit()
        {
            Match("D", "");
            Keys("Right 1");
            P1.power = 150;
            Keys("B");
            Grasshoper g = P1.projectile2.GetComponent<Grasshoper>();
            Assert.True(Until(() => g.gameObject.activeSelf));
            Assert.Equal(0.5f, Time.timeScale);
            // This first leap must end without a hit: the grasshopper hides with steps still 0, P1
            // plays its return, time is back at normal speed and P2 keeps 100.
            Assert.True(Until(() => !g.gameObject.activeSelf || g.steps > 0));
            Assert.Equal(0, g.steps);
            Assert.False(g.gameObject.activeSelf);
            Assert.Equal("Lidner_special_return", P1.anim.playing);
            Assert.Equal(1, Time.timeScale);
            Assert.Equal(100, P2.health);
            Wait(1);
            Keys("Left 0.4");
            P1.power = 150;
            Keys("B");
            // From closer in, after Keys("Left 0.4"), the hit does come, steps reaches 1, and only
            // then does the grasshopper hide.
            Assert.True(Until(() => g.steps == 1));
            Assert.True(P2.health < 100);
            Assert.True(Until(() => !g.gameObject.activeSelf));
            Assert.Equal("Lidner_special_return", P1.anim.playing);
        }

        [Fact]
        public void TrainRunsItsThreePhasesInSlowMotionInTheMiddleAndReturnsSchultz()
        {
            Match("S", "");
            P1.power = 150;
            float home = X(P1);
            Keys("B");
            Train t = P1.projectile.GetComponent<Train>();
            Assert.True(Until(() => t.gameObject.activeSelf));
            Assert.Equal("start", t.anim.playing);
            // While the train runs, P1's animated body is hidden and the camera holder has no
            // target1 to follow.
            Assert.False(P1.anim.gameObject.activeSelf);
            Assert.Null(CameraHolder.singleton.target1);
            // The phases run start, then train at timeScale 0.5, then start again at normal speed,
            // by which point P2 has been hurt.
            Assert.True(Until(() => Time.timeScale == 0.5f));
            Assert.Equal("train", t.anim.playing);
            Assert.True(Until(() => Time.timeScale == 1));
            Assert.Equal("start", t.anim.playing);
            Assert.True(P2.health < 100);
            Assert.True(Until(() => !t.gameObject.activeSelf));
            // Afterwards P1 is back at its starting x, shown again with Schultz_Special_return
            // playing, and the camera follows it once more.
            Assert.Equal(home, X(P1), 3);
            Assert.True(P1.anim.gameObject.activeSelf);
            Assert.Equal("Schultz_Special_return", P1.anim.playing);
            Assert.Equal(P1.transform, CameraHolder.singleton.target1);
        }
    }
}
