/*
 * The game's assets as data, plainly: the six fighters and their movesets, the 2x3 portrait grid,
 * the stages, the arcade progression, the AI behaviours, every sound id, and the input settings.
 */
using System.Collections.Generic;
using JALMENIA.BB;
using UnityEngine;

namespace Play
{
    /// <summary>
    /// Builds the game's asset tables as arrays from short name lists. Characters, Movesets and
    /// Grid each make one entry per id, in the order of ids, so index i means the same fighter in
    /// all three. StageList, Progression and Behaviours use their own local lists. Sounds has to
    /// run after the others, because it gathers the sound ids they set, adds the given clip sounds
    /// and makes one clip per distinct id. InputSettings replaces the whole key map for both
    /// players.
    /// </summary>
    public static class Data
    {
        /// <summary>
        /// The order is load-bearing: a fighter's index here is its delegateId, its grid cell and
        /// its moveset slot, so reordering moves all three together.
        /// </summary>
        public static readonly string[] ids = { "merkel", "lidner", "schultz", "wagen", "gauland", "grune" };

        /// <summary>
        /// Sound ids the scripts name themselves, beside those in the data below.
        /// </summary>
        static readonly string[] codeSounds =
        {
            "start", "mx_titel", "mx_bf", "mx_win", "move", "select", "lighting", "drop", "first",
            "second", "final", "fight1", "fight2", "bell", "time over", "ko", "sudden", "win1",
            "game over", "fullpower", "alle_block", "keine", "merkel_jump2", "lind_special2_hit1",
            "lind_special2_hit2", "gaul_proj_hit", "intro", "vs_screen", "ui_select",
            "ui_select_alternate", "ui_approve", "whoosh1", "special"
        };

        /// <summary>
        /// Clearing first means a second call replaces the bindings rather than adding to them.
        /// Both players get the same seven button names, ending in "1" or "2".
        /// </summary>
        public static void InputSettings()
        {
            Input.buttons.Clear();
            Button("1", KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.C, KeyCode.V, KeyCode.B);
            Button("2", KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.I, KeyCode.O, KeyCode.P);
        }

        /// <summary>
        /// The keys must come in the order up, down, left, right, Fire1, Fire2, Fire3, and there
        /// must be at least seven of them or keys[i] throws. For example, Button("2", UpArrow, ...)
        /// sets buttons["up2"] to { UpArrow }.
        /// </summary>
        static void Button(string player, params KeyCode[] keys)
        {
            string[] names = { "up", "down", "left", "right", "Fire1", "Fire2", "Fire3" };
            for (int i = 0; i < names.Length; i++)
            {
                // Each button maps to a one-key array, and assigning by index overwrites any entry
                // already there.
                Input.buttons[names[i] + player] = new KeyCode[] { keys[i] };
            }
        }

        /// <summary>
        /// controllers needs an entry for every id, or the lookup below throws
        /// KeyNotFoundException.
        /// </summary>
        public static Character[] Characters(Dictionary<string, AnimatorOverrideController> controllers)
        {
            Character[] all = new Character[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                string id = ids[i];
                Character c = new Character();
                c.id = id;
                // Every fighter's delegateId is its index except "grune", which gets -1.
                c.delegateId = id == "grune" ? -1 : i;
                c.animatorController = controllers[id];
                // Fill is called with no names, so it fills every empty public Sprite, GameObject,
                // Transform or Component field. The parent is null, so the new objects sit at the
                // scene root. The string fields set below are not touched by it.
                Make.Fill(c, null);
                c.ohs = new string[] { id + "_oh1", id + "_oh2" };
                c.nameFx = id + "_name";
                c.jumpFx = id + "_jump";
                c.ko_fx = id + "_ko";
                c.walk_fx = new string[] { id + "_step" };
                c.wins = id + "_wins";
                c.hit = id + "_hit";
                c.vs_anim = id + "_vs";
                all[i] = c;
            }
            return all;
        }

        public static CharactersMoveset[] Movesets()
        {
            CharactersMoveset[] all = new CharactersMoveset[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                CharactersMoveset m = new CharactersMoveset();
                m.id = ids[i];
                m.moveset = new Moveset[8];
                for (int k = 0; k < 8; k++)
                {
                    Moveset mv = new Moveset();
                    mv.keyComb = (KeyComb)k;
                    // Damage rises by one for k = 0..5 (k = 3 gives 5 + 3 = 8), and both k = 6 and
                    // k = 7 deal 20.
                    mv.damage = k < 6 ? 5 + k : 20;
                    mv.i_frames = 0.4f;
                    // Only the last two moves, the 20-damage ones, skip the push.
                    mv.dontAddPush = k >= 6;
                    // The enum value is turned into text here, so the sound id is the fighter id,
                    // an underscore and the KeyComb name. Sounds collects these ids later.
                    mv.sound_fx = new string[] { ids[i] + "_" + mv.keyComb };
                    m.moveset[k] = mv;
                }
                all[i] = m;
            }
            return all;
        }

        /// <summary>
        /// Cells x 0..1 by y 0..2, filled row by row in the order of ids.
        /// </summary>
        public static PotraitPosition[] Grid()
        {
            PotraitPosition[] all = new PotraitPosition[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                PotraitPosition p = new PotraitPosition();
                // Index 3 gives x = 3 % 2 = 1 and y = 3 / 2 = 1.
                p.x = i % 2;
                p.y = i / 2;
                // x 0 and 1 sit at -60 and 60, and rows y 0..2 sit at 100, 0 and -100. Index 3
                // therefore lands at (60, 0).
                p.pos = new Vector2(-60 + 120 * p.x, 100 - 100 * p.y);
                p.characterId = ids[i];
                all[i] = p;
            }
            return all;
        }

        public static Stages[] StageList()
        {
            string[] names = { "level 1", "level 2", "level 3" };
            Stages[] all = new Stages[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                all[i] = new Stages();
                all[i].levelName = names[i];
                all[i].stageThumb = Make.Sprite("thumb " + names[i]);
                // Stage i gets music "mx_stage" + (i + 1), so the three stages play mx_stage1 to
                // mx_stage3.
                all[i].music = "mx_stage" + (i + 1);
            }
            return all;
        }

        public static ArcadeProgression[] Progression()
        {
            string[] fighters = { "lidner", "schultz" };
            ArcadeProgression[] all = new ArcadeProgression[fighters.Length];
            for (int i = 0; i < fighters.Length; i++)
            {
                all[i] = new ArcadeProgression();
                all[i].characterId = fighters[i];
                // stageIndex and the stage name agree with StageList: i = 0 gives index 1 and
                // "level 2", which is StageList's entry 1.
                all[i].stageIndex = i + 1;
                all[i].stage = "level " + (i + 2);
                all[i].music = "mx_arcade" + (i + 1);
            }
            return all;
        }

        public static AIBehavior[] Behaviours()
        {
            string[] names = { "closeGap", "raiseGap", "doNothing", "jump", "attackNormal", "crouch" };
            AIBehavior[] all = new AIBehavior[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                all[i] = new AIBehavior();
                all[i].behaviorId = names[i];
                // All six behaviours share a life range of 0.3 to 1.2.
                all[i].minLife = 0.3f;
                all[i].maxLife = 1.2f;
                // Only attackNormal waits for its animation.
                all[i].waitForAnim = names[i] == "attackNormal";
            }
            return all;
        }

        /// <summary>
        /// Every sound id the scripts and the data name, each a blank clip named by its id.
        /// </summary>
        public static SoundFxScriptable Sounds(Character[] chars, CharactersMoveset[] moves, Stages[] stages, ArcadeProgression[] arcade, IEnumerable<string> clipSounds)
        {
            // The list can hold repeats at this point; they are dropped further down.
            List<string> names = new List<string>(codeSounds);
            foreach (Character c in chars)
            {
                names.AddRange(c.ohs);
                names.AddRange(c.walk_fx);
                names.AddRange(new string[] { c.nameFx, c.jumpFx, c.ko_fx, c.wins, c.hit });
            }
            foreach (CharactersMoveset m in moves)
            {
                foreach (Moveset mv in m.moveset)
                {
                    names.AddRange(mv.sound_fx);
                }
            }
            foreach (Stages s in stages)
            {
                names.Add(s.music);
            }
            foreach (ArcadeProgression a in arcade)
            {
                names.Add(a.music);
            }
            // clipSounds is added last, so ids that only the special clips name still get a clip.
            names.AddRange(clipSounds);
            SoundFxScriptable fx = ScriptableObject.CreateInstance<SoundFxScriptable>();
            List<AudioFX> list = new List<AudioFX>();
            HashSet<string> seen = new HashSet<string>();
            foreach (string n in names)
            {
                // HashSet.Add returns false for a repeat, so each id keeps its first position. An
                // id that is both in codeSounds and in clipSounds becomes one AudioFX, placed
                // where codeSounds put it.
                if (seen.Add(n))
                {
                    AudioFX a = new AudioFX();
                    a.id = n;
                    a.clip = new AudioClip();
                    a.clip.name = n;
                    list.Add(a);
                }
            }
            fx.audioFxs = list.ToArray();
            return fx;
        }
    }
}
