/*
 * What the fighters' prefabs and animation assets hold in the editor, built in code: the animator
 * controller with its states and KeepBool behaviours, an override per fighter whose special clips
 * call AnimatorHook's events, the fighter, shadow and hit effect prefabs, and the projectiles.
 */
using System.Collections.Generic;
using JALMENIA.BB;
using UnityEngine;

namespace Play
{
    /// <summary>
    /// Builds in code the fighters' animation setup and objects. Controller makes the shared state
    /// machine and returns it; it does not assign the static controller field. Override and Fighter
    /// both read that field, so the caller must store Controller's result there before calling
    /// them. Override wraps the base with one fighter's special clips and, as a side effect,
    /// appends the sound ids those clips name to clipSounds. Attack clips switch on the child named
    /// "Hit", which Fighter builds under the animated Body. Projectiles builds the special-move
    /// objects and hands them to a CharacterManager.
    /// </summary>
    public static class Fighters
    {
        /// <summary>
        /// Layers: 9 the fighters' solid boxes, 10 the hit boxes; the ground ray skips both.
        /// </summary>
        const int bodyLayer = 9;
        const int hitLayer = 10;

        /// <summary>
        /// Shared base that every override and fighter points at; it stays null until the caller
        /// assigns it.
        /// </summary>
        public static RuntimeAnimatorController controller;
        /// <summary>
        /// Each Override call appends here, so calling Override twice for one id adds duplicates.
        /// Sounds drops the duplicates.
        /// </summary>
        public static List<string> clipSounds = new List<string>();

        /// <summary>
        /// Each state the scripts play, with its length and the state that follows. A state that
        /// hands control back keeps canMove true; attacks keep attacking true and canMirror false.
        /// </summary>
        public static RuntimeAnimatorController Controller()
        {
            RuntimeAnimatorController rc = new RuntimeAnimatorController();
            // These start true to match Idle, which is the default state and is Free.
            rc.bools["canMove"] = true;
            rc.bools["canMirror"] = true;
            // Being the first state added, Idle becomes the default, because State only sets
            // defaultState while it is null.
            Free(rc.State(Make.Clip("Idle", 1, true)));
            // Jump Start hands over to Jump Falling. That state loops and names no next state, so
            // it lasts until code plays another.
            Free(rc.State(Make.Clip("Jump Start", 0.2f), "Jump Falling"));
            Free(rc.State(Make.Clip("Jump Falling", 0.5f, true)));
            // The land plays the step sound at 0.05 s and keeps control away until it returns to
            // Idle at 0.15 s.
            Held(rc.State(Make.Clip("Jump Land", 0.15f).Event(0.05f, "PlayWalkFx"), "Idle"));
            Held(rc.State(Make.Clip("grune_land", 0.2f), "Idle"));
            Free(rc.State(Make.Clip("To Crouch", 0.1f), "Crouch"));
            Free(rc.State(Make.Clip("Crouch", 1, true)));
            Free(rc.State(Make.Clip("To Stand", 0.1f), "Idle"));
            // The last two numbers are the Hit window. Attack 1 is 0.25 + 0.15 = 0.4 s long, with
            // Hit active from 0.1 to 0.25.
            Attack(rc, "Attack 1", "Idle", 0.1f, 0.25f);
            Attack(rc, "Attack 2", "Idle", 0.15f, 0.35f);
            Attack(rc, "Crouch Attack 1", "Crouch", 0.1f, 0.25f);
            Attack(rc, "Crouch Attack 2", "Crouch", 0.15f, 0.35f);
            Attack(rc, "Jump Attack 1", "Jump Falling", 0.05f, 0.3f);
            Attack(rc, "Jump Attack 2", "Jump Falling", 0.05f, 0.35f);
            Attack(rc, "Special Attack", "Idle", 0.2f, 0.5f);
            Attack(rc, "Special Attack 2", "Idle", 0.2f, 0.5f);
            // A from of 0 switches the Hit child on from the clip's first frame.
            Attack(rc, "merkel_jump_attack_2", "Jump Falling", 0, 0.3f);
            string[] hurts = { "Hurt Stand", "Hurt Jump", "Hurt Crouch", "Block Stand", "Block Crouch", "Block Air" };
            // Each hurt and block state lasts 0.35 s without control, then returns to Idle.
            for (int i = 0; i < hurts.Length; i++)
            {
                Held(rc.State(Make.Clip(hurts[i], 0.35f), "Idle"));
            }
            // KO and the win states name no next state, so they hold until code plays something
            // else.
            Held(rc.State(Make.Clip("KO", 1)));
            Held(rc.State(Make.Clip("Victory", 1)));
            Held(rc.State(Make.Clip("schulz_win_left", 1)));
            Held(rc.State(Make.Clip("Schultz_Special_return", 0.4f), "Idle"));
            Held(rc.State(Make.Clip("Lidner_special_return", 0.4f), "Idle"));
            Held(rc.State(Make.Clip("lidner_return 1", 0.3f), "Idle"));
            Held(rc.State(Make.Clip("lidner_return_2", 0.3f), "Idle"));
            Held(rc.State(Make.Clip("lidner_return_3", 0.3f), "Idle"));
            // IsGrounded is called at 0.4 s of this 0.5 s clip.
            Held(rc.State(Make.Clip("schulz_special_1_hit", 0.5f).Event(0.4f, "IsGrounded"), "Idle"));
            return rc;
        }

        /// <summary>
        /// Free and Held set the same three bools with opposite canMove and canMirror; the
        /// behaviours are added in the order of the Keep calls.
        /// </summary>
        static void Free(AnimatorState s)
        {
            s.Keep("canMove", true).Keep("attacking", false).Keep("canMirror", true);
        }

        static void Held(AnimatorState s)
        {
            s.Keep("canMove", false).Keep("attacking", false).Keep("canMirror", false);
        }

        /// <summary>
        /// Every attack plays whoosh1 at time 0 and keeps attacking true for its whole state.
        /// </summary>
        static void Attack(RuntimeAnimatorController rc, string name, string next, float from, float to)
        {
            AnimationClip c = Make.Clip(name, to + 0.15f).Active("Hit", from, to).Event(0, "PlaySoundFxRandom", "whoosh1");
            rc.State(c, next).Keep("canMove", false).Keep("attacking", true).Keep("canMirror", false);
        }

        /// <summary>
        /// The special clips of each fighter, calling AnimatorHook's events in the order the moves
        /// need them.
        /// </summary>
        public static AnimatorOverrideController Override(string id)
        {
            AnimatorOverrideController o = new AnimatorOverrideController();
            o.name = id;
            o.runtimeAnimatorController = controller;
            // Every fighter's specials start with PlaySpecialFx at 0 and a voice id at 0.02 s. An
            // id that matches no branch below, such as "grune", keeps only these events.
            AnimationClip s1 = Make.Clip("Special Attack", 0.8f).Event(0, "PlaySpecialFx").Event(0.02f, "PlayPlayerFxActual", id + "_special");
            AnimationClip s2 = Make.Clip("Special Attack 2", 0.8f).Event(0, "PlaySpecialFx").Event(0.02f, "PlayPlayerFxActual", id + "_special2");
            clipSounds.Add(id + "_special");
            clipSounds.Add(id + "_special2");
            if (id == "merkel")
            {
                // CreateProjectile carries an int argument: 0 here, 1 for lidner and 2 for
                // gauland.
                s1.Event(0.05f, "StopVelocity").Event(0.3f, "CreateProjectile", 0);
                // The slow motion opens at 0.1 s and closes at 0.7 s, inside the 0.8 s clip.
                s2.Event(0.1f, "SlowMotionStart").Event(0.3f, "MerkelWave").Event(0.4f, "ShakeEnvCamera").Event(0.7f, "SlowMotionEnd");
                // Replaces Jump Attack 1 with a clip that passes delegate 0 at its start and
                // clears delegates at 0.4 s, before the 0.45 s clip ends.
                o["Jump Attack 1"] = Make.Clip("merkel Jump Attack 1", 0.45f).Active("Hit", 0.05f, 0.3f).Event(0, "PassDelegate", 0).Event(0.4f, "ClearDelegates");
            }
            if (id == "lidner")
            {
                // The int passed steps 1, 2, 3 during the move. It goes back to 0 at 0.7 s, the
                // same moment the Hit window closes.
                s1.Active("Hit", 0.05f, 0.7f).Event(0.05f, "PassLidnersInt", 1).Event(0.25f, "PassLidnersInt", 2).Event(0.3f, "CreateProjectile", 1).Event(0.45f, "PassLidnersInt", 3).Event(0.7f, "PassLidnersInt", 0);
                s2.Event(0.1f, "SlowMotionStart").Event(0.2f, "LidnerGrasshoper");
                // The replacement Attack 2 keeps the base Hit window of 0.15 to 0.35 s. Its selfie
                // sound is named only here, so it is added to clipSounds.
                o["Attack 2"] = Make.Clip("lidner Attack 2", 0.5f).Active("Hit", 0.15f, 0.35f).Event(0.05f, "LidnerSelfie").Event(0.1f, "PlayPlayerFxRandom", "lidner_selfie");
                clipSounds.Add("lidner_selfie");
            }
            if (id == "schultz")
            {
                // Init runs at 0.05 s. The uppercut and OpenCanBlend share 0.1 s, blending closes
                // at 0.35 s, hit boxes clear at 0.4 s as the window ends, and the animator is
                // disabled at 0.45 s.
                s1.Active("Hit", 0.1f, 0.4f).Event(0.05f, "ShcultzUppercutInit").Event(0.1f, "ShcultzUppercut").Event(0.1f, "OpenCanBlend").Event(0.35f, "CloseCanBlend").Event(0.4f, "ClearHitboxesOnHit").Event(0.45f, "SchultzDisableAnimator");
                s2.Event(0.2f, "SchultzTrain");
            }
            if (id == "wagen")
            {
                // Damage is enabled again at 0.35 s, halfway through the 0.1 to 0.6 s Hit window.
                s1.Active("Hit", 0.1f, 0.6f).Event(0.1f, "WagenSpecial1").Event(0.35f, "EnableDamageAgain").Event(0.6f, "EnableNoVelocity");
                s2.Event(0.3f, "WagenSpecial2").Event(0.5f, "PlaySoundsFxActual", "wagen_tower");
                clipSounds.Add("wagen_tower");
            }
            if (id == "gauland")
            {
                s1.Event(0.3f, "CreateProjectile", 2);
                // Velocity is stopped before the charge starts at 0.1 s. SelfHarm runs at 0.5 s,
                // and hit boxes clear at 0.6 s as the window closes.
                s2.Active("Hit", 0.2f, 0.6f).Event(0.05f, "EnableNoVelocity").Event(0.1f, "GaulandCharge").Event(0.5f, "SelfHarm").Event(0.6f, "ClearHitboxesOnHit");
            }
            // The keys are base state names, so these replace the base controller's special clips
            // for this fighter only.
            o["Special Attack"] = s1;
            o["Special Attack 2"] = s2;
            return o;
        }

        /// <summary>
        /// The fighter: StateManager and body on the root, the solid down and up boxes, and the
        /// animated child with its hook and the hit box that the attack clips switch on.
        /// </summary>
        public static GameObject Fighter(Transform holder, GameObject fxHit)
        {
            GameObject root = Make.Obj("Fighter", holder);
            StateManager st = root.AddComponent<StateManager>();
            root.AddComponent<Rigidbody2D>();
            st.downCollider = Make.Obj("Down", root.transform);
            // Down is 0.5 high... stacked boxes: Down spans y 0 to 0.4 (height 0.4, centred at
            // 0.2), and Up spans 0.4 to 0.9 (height 0.5, centred at 0.65), so the two meet without
            // a gap.
            Make.Box(st.downCollider, 0.5f, 0.4f, 0, 0.2f, false, bodyLayer);
            st.upCollider = Make.Obj("Up", root.transform);
            Make.Box(st.upCollider, 0.5f, 0.5f, 0, 0.65f, false, bodyLayer);
            GameObject body = Make.Obj("Body", root.transform);
            // The Animator is on the Body child, not the root, so animated children such as Hit
            // move with the sprite.
            st.anim = body.AddComponent<Animator>();
            st.spriteHolder = body.AddComponent<SpriteRenderer>();
            body.AddComponent<AnimatorHook>();
            // The name must be "Hit", because the attack clips' Active curves switch on the child
            // with that name.
            GameObject hit = Make.Obj("Hit", body.transform);
            // A trigger 0.7 wide centred 0.6 ahead, reaching from x 0.25 to 0.95 in front of the
            // body.
            Make.Box(hit, 0.7f, 0.5f, 0.6f, 0.5f, true, hitLayer);
            st.hitBoxes = new HitBox[] { hit.AddComponent<HitBox>() };
            // Each fighter gets its own override controller over the shared base.
            st.animController = new AnimatorOverrideController();
            st.animController.runtimeAnimatorController = controller;
            st.fxHitPrefab = fxHit;
            st.a_speed = 1;
            st.j_force = 4;
            st.shculz_jump = 4;
            st.defaultColor = Color.white;
            return root;
        }

        public static GameObject Shadow(Transform holder)
        {
            GameObject g = Make.Obj("Shadow", holder);
            g.AddComponent<SpriteRenderer>();
            Shadow s = g.AddComponent<Shadow>();
            s.anim = g.AddComponent<Animator>();
            // DummyHook is given the same Animator that Shadow reads.
            g.AddComponent<DummyHook>().anim = s.anim;
            return g;
        }

        public static GameObject HitFx(Transform holder)
        {
            GameObject g = Make.Obj("Hit Fx", holder);
            g.AddComponent<SpriteRenderer>();
            RuntimeAnimatorController rc = new RuntimeAnimatorController();
            // "empty" is added first, so it is the default; "play" returns to it after 0.3 s.
            rc.State(Make.Clip("empty", 1));
            rc.State(Make.Clip("play", 0.3f), "empty");
            Make.Animated(g, rc);
            return g;
        }

        /// <summary>
        /// Every projectile hit box is a trigger on hitLayer carrying a HitBox.
        /// </summary>
        static HitBox Hit(Transform parent, string name, float w, float h, float x, float y)
        {
            GameObject g = Make.Obj(name, parent);
            Make.Box(g, w, h, x, y, true, hitLayer);
            return g.AddComponent<HitBox>();
        }

        /// <summary>
        /// The projectile objects of CharacterManager, each with the parts its script reads.
        /// </summary>
        public static void Projectiles(CharacterManager cm, Transform holder)
        {
            // Merkel's falling projectile: the animated child starts the fall and closes it.
            GameObject fall = Make.Obj("Merkel Projectile", holder);
            FallingProjectile fp = fall.AddComponent<FallingProjectile>();
            fp.damageCollider = Make.Box(fall, 0.4f, 0.4f, 0, 0, true, hitLayer);
            GameObject fallAnim = Make.Obj("Projectile Anim", fall.transform);
            fallAnim.AddComponent<SpriteRenderer>();
            fallAnim.AddComponent<Project_Anim_Hook>();
            RuntimeAnimatorController fallRc = new RuntimeAnimatorController();
            // The fall clip names no next state, so it holds until the script changes state.
            fallRc.State(Make.Clip("fall", 1).Event(0.05f, "StartFalling"));
            // Camera shake comes first, the collider closes at 0.1 s, and the projectile closes at
            // 0.45 s, before the 0.5 s clip ends.
            fallRc.State(Make.Clip("land", 0.5f).Event(0, "ShakeCamera_").Event(0.1f, "CloseCollider").Event(0.45f, "CloseProjectile"));
            fp.anim = Make.Animated(fallAnim, fallRc);
            fp.hitBox = Hit(fall.transform, "Hit", 0.6f, 0.5f, 0, 0.3f);
            cm.merkelProjectile = fall;

            // Merkel's wave, hung in front of the camera, hits across the whole arena.
            GameObject wave = Make.Obj("Merkel Wave", holder);
            MerkelWave mw = wave.AddComponent<MerkelWave>();
            RuntimeAnimatorController waveRc = new RuntimeAnimatorController();
            // "close" is added first, so the wave rests there until "start" plays, and "start"
            // returns to it.
            waveRc.State(Make.Clip("close", 1));
            waveRc.State(Make.Clip("start", 0.8f).Active("Wave Hit", 0.2f, 0.6f), "close");
            mw.anim = Make.Animated(wave, waveRc);
            // The hit box is 12 wide and 1 high, centred 0.4 below the object.
            mw.hb = Hit(wave.transform, "Wave Hit", 12, 1, 0, -0.4f);
            cm.merkelWave = wave;

            // Lidner's boomerang has a body so it meets hit boxes as well as fighters.
            GameObject boomerang = Make.Obj("Lidner Projectile", holder);
            Projectile p = boomerang.AddComponent<Projectile>();
            p.rigid = boomerang.AddComponent<Rigidbody2D>();
            // Being kinematic, the body is not moved by gravity or forces.
            p.rigid.bodyType = RigidbodyType2D.Kinematic;
            p.damageCollider = Make.Box(boomerang, 0.3f, 0.3f, 0, 0, true, hitLayer);
            p.spriteHolder = boomerang.AddComponent<SpriteRenderer>();
            p.anim = Make.Animated(boomerang, Make.Controller(0.5f, "spin"));
            p.hitBox = Hit(boomerang.transform, "Hit", 0.4f, 0.3f, 0, 0);
            cm.lidnerProjectile1 = boomerang;

            // Lidner's grasshopper: three parts that trail one another, a damage object per leap.
            GameObject hopper = Make.Obj("Lidner Grasshoper", holder);
            Grasshoper g = hopper.AddComponent<Grasshoper>();
            g.sprite = hopper.AddComponent<SpriteRenderer>();
            g.top = Make.Obj("top", hopper.transform).transform;
            g.middle = Make.Obj("middle", hopper.transform).transform;
            g.bottom = Make.Obj("bottom", hopper.transform).transform;
            // The renderers go top, middle, bottom, the same order as the sprites in ph1 and ph2.
            g.rens = new SpriteRenderer[] { g.top.gameObject.AddComponent<SpriteRenderer>(), g.middle.gameObject.AddComponent<SpriteRenderer>(), g.bottom.gameObject.AddComponent<SpriteRenderer>() };
            g.ph1 = new Sprite[] { Make.Sprite("hopper top 1"), Make.Sprite("hopper middle 1"), Make.Sprite("hopper bottom 1") };
            g.ph2 = new Sprite[] { Make.Sprite("hopper top 2"), Make.Sprite("hopper middle 2"), Make.Sprite("hopper bottom 2") };
            g.dm1 = Make.Obj("dm1", g.middle);
            g.dm2 = Make.Obj("dm2", g.middle);
            g.hbx = new HitBox[] { Hit(g.dm1.transform, "Hit 1", 0.6f, 0.6f, 0, -0.2f), Hit(g.dm2.transform, "Hit 2", 0.6f, 0.6f, 0, -0.2f) };
            // The three legs run 0 to 3, then 3 to 0, then 0 to 3 along x.
            g.sp1 = Vector3.zero;
            g.tp1 = new Vector3(3, 0, 0);
            g.sp2 = new Vector3(3, 0, 0);
            g.tp2 = Vector3.zero;
            g.sp3 = Vector3.zero;
            g.tp3 = new Vector3(3, 0, 0);
            cm.lidnerGrasshoper = hopper;

            // Schultz's train: in on an arc, a flat run through the opponent, out on an arc.
            GameObject train = Make.Obj("Schultz Train", holder);
            Train t = train.AddComponent<Train>();
            GameObject trainSprite = Make.Obj("Train Sprite", train.transform);
            t.sprite = trainSprite.transform;
            t.spriteHolder = trainSprite.AddComponent<SpriteRenderer>();
            RuntimeAnimatorController trainRc = Make.Controller(1, "start", "train");
            t.anim = Make.Animated(trainSprite, trainRc);
            GameObject trainShadow = Make.Obj("Train Shadow", train.transform);
            t.shadow = trainShadow.AddComponent<Shadow>();
            // The shadow shares the sprite's controller, so both hold the same start and train
            // states.
            t.shadow.anim = Make.Animated(trainShadow, trainRc);
            t.dm1 = Make.Obj("dm1", trainSprite.transform);
            t.hbx = Hit(t.dm1.transform, "Hit", 1.2f, 0.8f, 0, 0.4f);
            // The legs join end to start: -4 to -2, -2 to 4, then 4 to 7. The middle leg is the
            // slowest, at 0.8 against 2.
            t.sp = new Vector3[] { new Vector3(-4, 0, 0), new Vector3(-2, 0, 0), new Vector3(4, 0, 0) };
            t.tp = new Vector3[] { new Vector3(-2, 0, 0), new Vector3(4, 0, 0), new Vector3(7, 0, 0) };
            t.t_speeds = new float[] { 2, 0.8f, 2 };
            cm.schultz_train = train;

            // Wagen's tower rises beside the opponent.
            GameObject tower = Make.Obj("Wagen Tower", holder);
            WagenTower wt = tower.AddComponent<WagenTower>();
            tower.AddComponent<SpriteRenderer>();
            RuntimeAnimatorController towerRc = new RuntimeAnimatorController();
            towerRc.State(Make.Clip("idle", 1));
            // "idle" is the default, and "start" returns to it after 1 s.
            towerRc.State(Make.Clip("start", 1).Active("Tower Hit", 0.2f, 0.6f), "idle");
            wt.anim = Make.Animated(tower, towerRc);
            wt.hit = Hit(tower.transform, "Tower Hit", 1.6f, 1.5f, 0, 0.75f);
            cm.wagenTower = tower;

            // Gauland's gnome projectile slides and breaks; the broken clip closes it.
            GameObject gnome = Make.Obj("Gauland Projectile", holder);
            Gnome gn = gnome.AddComponent<Gnome>();
            gnome.AddComponent<SpriteRenderer>();
            RuntimeAnimatorController gnomeRc = new RuntimeAnimatorController();
            gnomeRc.State(Make.Clip("projectile_loop", 0.5f, true));
            // The destroyed clip closes the object at 0.45 s of its 0.5 s.
            gnomeRc.State(Make.Clip("projectile_destroyed", 0.5f).Event(0.45f, "CloseObject"));
            gn.anim = Make.Animated(gnome, gnomeRc);
            gn.hitBox = Hit(gnome.transform, "Hit", 0.4f, 0.8f, 0, -0.6f);
            cm.gaulandProjectile = gnome;

            // Gauland's charging gnome, shown under him during the charge.
            GameObject charge = Make.Obj("Gauland Gnome", holder);
            charge.AddComponent<SpriteRenderer>();
            RuntimeAnimatorController chargeRc = new RuntimeAnimatorController();
            chargeRc.State(Make.Clip("hidden", 1));
            // "hidden" is the default; "gnome" shows for 0.6 s and then returns to it.
            chargeRc.State(Make.Clip("gnome", 0.6f), "hidden");
            Make.Animated(charge, chargeRc);
            cm.gaulGnome = charge;
        }
    }
}
