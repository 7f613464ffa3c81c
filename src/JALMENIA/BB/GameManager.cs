/*
 * Runs a best-of-three, two-fighter match on top of a select screen. StartMatch waits, hides the
 * select canvas, and InitForGame starts the GameStart coroutine, which loads the stage scene
 * additively, builds both fighters under one parent object and enables input. Update then drives
 * each live round frame by frame: it updates health and power bars, hit counters and the
 * countdown, and hands off to TimeOver or RoundEnd when time runs out or a health reaches zero.
 * Both of those lead to WhoWon, which starts sudden death, starts NewRound, or after two round
 * wins runs GameOver, whose arcade branch either advances the opponent list or shows the
 * high-score screen. The gameStarted flag gates all round logic in Update, and the exit coroutines
 * unload the stage by name, destroy the per-match parent and return control to
 * SelectScreenManager.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


namespace JALMENIA.BB
{
    public class GameManager : MonoBehaviour
    {


        /// <summary>
        /// Round length in whole seconds. GameStart and NewRound copy it into actualTime, which
        /// Update counts down once per second.
        /// </summary>
        public int maxTime = 30;
        /// <summary>
        /// Collects frame time until it passes one second. It is then reset to zero rather than
        /// reduced by one, so the part over one second is dropped and each clock tick lasts at
        /// least a full second.
        /// </summary>
        private float internalTimer;
        public int actualTime;
        /// <summary>
        /// Scene name that LoadLevel loads additively and the exit coroutines unload by the same
        /// name. Outside debug mode, GameStart overwrites it from the chosen stage or the current
        /// arcade entry.
        /// </summary>
        public string stage = "level 1";
        /// <summary>
        /// Character ids looked up through CharacterManager.GetChar in CreateCharacters, WhoWon and
        /// GameOver. In arcade mode, p2id is replaced by the current arcade entry's opponent.
        /// </summary>
        public string p1id = "merkel";
        public string p2id = "schultz";

        /// <summary>
        /// Round wins this match. They index winsLeft and winsRight before being incremented, and
        /// the match ends when either reaches 2, so each marker array needs at least two entries.
        /// </summary>
        private int p1_wins;
        private int p2_wins;
        /// <summary>
        /// Seconds a hit counter stays open after the last hit before HandlePowerBars closes it and
        /// clears the count.
        /// </summary>
        public float hitTimer = 2;
        /// <summary>
        /// Upper clamp for both players' power. It is also the widest a power bar can get, because
        /// bar width is set directly to the power value.
        /// </summary>
        public float maxPower = 150f;
        public Color white = Color.white;

        /// <summary>
        /// Camera position restored whenever a match or round starts or ends, together with moving
        /// the camera holder to the origin.
        /// </summary>
        private Vector3 defaultCamTransPos = new Vector3(0,0.87f,-10);
        /// <summary>
        /// Counts clock seconds played: Update adds one per tick. Only the back-to-menu coroutines
        /// clear it, so it keeps growing across consecutive arcade fights, and it is the number
        /// OpenHighscore shows.
        /// </summary>
        public int highscoreTimer = 1;
        public  int minHighScore = 5;

        public Transform[] winsLeft;
        public Transform[] winsRight;
        public Slider player1Slider;
        public Slider player1red;
        public Image player1Icon;
        public Slider player2Slider;
        public Slider player2red;
        public Image player2Icon;
        /// <summary>
        /// Power bar rectangles whose horizontal size is set to the player's power. The matching
        /// animators get a "full" bool when power equals maxPower.
        /// </summary>
        public RectTransform pb_1, pb_2;
        public Animator pb_a_1, pb_a_2;
        /// <summary>
        /// Fighter state components taken from the spawned controller prefabs. They are null until
        /// CreateCharacters first runs, which HandleHealthSlider and CloseHits check for.
        /// </summary>
        StateManager player1;
        StateManager player2;
        public InputHandler inp1, inp2;
        /// <summary>
        /// Assigned in CreateCharacters only in arcade mode, where an AIHandler is added to player
        /// 2's object. The if (aiHandler2) checks skip it when it is unset.
        /// </summary>
        public AIHandler aiHandler2;
        CameraHolder camHolder;
        SelectScreenManager selectScreen;
        public Animator announcerAnimator;
        public GameObject controllerPrefab;

        public bool debugMode;
        bool gameStarted;
        /// <summary>
        /// True while a tied round is being replayed without a clock. WhoWon sets it; Update's
        /// sudden-death branch, NewRound and Escape clear it.
        /// </summary>
        public bool isSuddenDeath;

        /// <summary>
        /// Set in Awake so other components can reach this manager from their own Start methods.
        /// </summary>
        public static GameManager singleton;

        public Animator fader;
        /// <summary>
        /// Colour given to player 2's sprite and icon when both sides picked the same character, so
        /// the two fighters look different.
        /// </summary>
        public Color tint;

        public Image timerN1, timerN2;
        /// <summary>
        /// Digit sprites indexed by digit value, so TimerToSprite needs entries 0 through 9.
        /// </summary>
        public Sprite[] numbersTimer;

        /// <summary>
        /// Canvases swapped by the coroutines: the select canvas is hidden by LoadState, the game
        /// canvas is shown by GameStart, and all the match ones are hidden again on exit.
        /// </summary>
        public GameObject gameCanvas, selectScreenCanvas, vsScreenCanvas;
        public GameObject shadowPrefab;
        public GameObject canvasAll;
        /// <summary>
        /// Empty object created per match that parents both fighters and both shadows. Destroying
        /// it removes the match's objects in one call.
        /// </summary>
        public GameObject destroyablesParent;
        public Animator Fx;
        public bool hasSound;

        /// <summary>
        /// Mirrors the effect animator horizontally before playing its special state. When l is
        /// true the x scale becomes -1, otherwise 1; y and z keep their current values.
        /// </summary>
        public void PlayFx(bool l)
        {
            Vector3 v = Fx.transform.localScale;
            v.x = l ? -1 : 1;
            Fx.transform.localScale = v;
            Fx.Play("special");
        }

        /// <summary>
        /// Halving Time.timeScale halves Time.deltaTime. The round clock, the hit counter windows
        /// and WaitForSeconds delays all run at half speed too, until DisableSlowMotion sets it
        /// back to 1.
        /// </summary>
        public void EnableSlowMotion()
        {
            Time.timeScale = 0.5f;
        }
        public void DisableSlowMotion()
        {
            Time.timeScale = 1f;
        }

        /// <summary>
        /// Hides the game HUD until a match starts and pushes the current sound setting to the
        /// select screen. It reads other singletons, so their Awake must already have run.
        /// </summary>
        void Start()
        {
            canvasAll.SetActive(true);
            gameCanvas.SetActive(false);
            selectScreen = SelectScreenManager.singleton;
            SelectScreenManager.singleton.ChangeSound(hasSound);
            AudioManager.singleton.PlayClipForStage("start", false);
        }

        public void InitForSelectScreen()
        {

            gameCanvas.SetActive(false);
            selectScreenCanvas.SetActive(true);
        }
        /// <summary>
        /// Coroutines here are started by string name. Renaming any of them without updating the
        /// string makes the call fail at runtime rather than at compile time.
        /// </summary>
        public void StartMatch()
        {
            StartCoroutine("LoadState");
        }
        /// <summary>
        /// Waits two seconds of scaled time before swapping the select canvas for the game setup.
        /// </summary>
        IEnumerator LoadState()
        {
            yield return new WaitForSeconds(2);
            selectScreenCanvas.SetActive(false);
            InitForGame();
        }

        /// <summary>
        /// Resets the camera, hides every round marker and clears both win counts, then starts
        /// GameStart. CloseHits runs after GameStart's first step. It hides the hit counters and
        /// sizes the power bars from whatever the player fields hold then, or to zero while they
        /// are null.
        /// </summary>
        private void InitForGame()
        {
            fader.gameObject.SetActive(true);
            camHolder = CameraHolder.singleton;
            camHolder.transform.position = Vector3.zero;
            camHolder.camTrans.position = defaultCamTransPos;
            for (int i = 0; i < winsLeft.Length; i++)
            {
                winsLeft[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < winsRight.Length; i++)
            {
                winsRight[i].gameObject.SetActive(false);
            }
            p1_wins = 0;
            p2_wins = 0;
            StartCoroutine("GameStart");
            CloseHits();
        }

        /// <summary>
        /// The health slider jumps to the new health at once, while the red slider trails it by
        /// lerping with factor delta times 5. For example, with red at 100, health at 80 and a 0.02
        /// s frame, the factor is 0.1 and red becomes 98, so the gap shows recent damage.
        /// </summary>
        void HandleHealthSlider(StateManager s)
        {
            if (s == null)
                return;
                s.healthSlider.value = s.health;
                s.redSlider.value = Mathf.Lerp(s.redSlider.value, s.health, delta * 5);
            }

        /// <summary>
        /// Forces an 800 by 600 window whenever the screen size differs. Awake applies the same
        /// resolution once at startup.
        /// </summary>
        void ResolutionCheck()
        {
            if(Screen.width != 800   || Screen.height != 600)
            {
                
                Screen.SetResolution(800, 600,false);
            }
        }

        float delta;
        /// <summary>
        /// The M toggle and the health bar updates run every frame, even between matches.
        /// Everything after the gameStarted check runs only during a live round.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.M))
            {
                hasSound = !hasSound;
                SelectScreenManager.singleton.ChangeSound(hasSound);
            }

            delta = Time.deltaTime;
            HandleHealthSlider(player1);
            HandleHealthSlider(player2);

            if (!gameStarted)
                return;


            // Escape during a round stops input, the AI and the hit counters at once. Clearing
            // gameStarted then keeps the rest of Update from running while the Escape coroutine
            // tears the match down.
            if(Input.GetKeyUp(KeyCode.Escape))
            {
                CloseHits();
                inp1.CloseInput();
                inp2.CloseInput();

                if (aiHandler2)
                    aiHandler2.gameStarted = false;

                StartCoroutine("Escape");
                gameStarted = false;
                return;
            }


            // Runs before the clock and KO checks, so the power bars and hit counters update even
            // on the frame a round ends.
            HandlePowerBars();

            if (!isSuddenDeath)
            {
                // Sudden death has no clock. Otherwise the clock runs only while time is left, and
                // at 0 Timeout fires once because gameStarted becomes false; that frame ends there,
                // so a KO in it does not end the round a second time.
                if (actualTime > 0)
                {
                    internalTimer += Time.deltaTime;
                    if (internalTimer > 1)
                    {
                        internalTimer = 0;
                        // Each tick lowers the remaining time and adds one second to the
                        // high-score count; TimerToSprite then redraws the two digits.
                        actualTime--;
                        highscoreTimer++;
                        TimerToSprite();
                    }

                    if(actualTime <= 0)
                    {
                        Timeout();
                        return;
                    }
                }
            }

            else
            {
                // In sudden death the round ends on the first hit that makes the two healths
                // differ, once, even when that hit takes the last health.
                if(player1.health != player2.health)
                {
                    gameStarted = false;
                    KO();
                    isSuddenDeath = false;
                    return;
                }
            }

            // Normal KO: gameStarted is cleared before KO, so RoundEnd starts only once. When both
            // healths reach 0 in the same frame, this first check handles it, and WhoWon later
            // decides the winner from the sliders.
            if(player1.health <= 0)
            {
                gameStarted = false;
                KO();
                return;
            }

            if(player2.health <= 0)
            {
                gameStarted = false;
                KO();
                return;
            }
        }

        /// <summary>
        /// Hit counter displays. OpenHitCounter uses entry 0 when isPlayer2 is false and entry 1
        /// when it is true, so at least two entries are needed; HandlePowerBars and CloseHits walk
        /// all of them.
        /// </summary>
        public HitContainer[] hitCons;

        /// <summary>
        /// Hides every counter's digits and clears its state. It then sizes each power bar to its
        /// player's power, or to zero while that player is null.
        /// </summary>
        void CloseHits()
        {
            for (int i = 0; i < hitCons.Length; i++)
            {
                hitCons[i].num1.gameObject.SetActive(false);
                hitCons[i].num2.gameObject.SetActive(false);
                hitCons[i].isOpen = false;
                hitCons[i].isPlaying = false;
               
                hitCons[i].n1 = 0;
                hitCons[i].n2 = 0;
            }


            if(player1 == null)
            {
                pb_1.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
            }
            else
            pb_1.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, player1.power);
           
            if(player2 == null)
            {
                pb_2.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
            }
            else
            pb_2.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, player2.power);
        }

        /// <summary>
        /// Counts hits in two decimal digits, n1 for units and n2 for tens: the tenth hit sets n1
        /// to 0 and n2 to 1. Resetting t restarts the hitTimer window, and clearing isPlaying makes
        /// the next HandlePowerBars replay the digit animations with the new count.
        /// </summary>
        public void OpenHitCounter(bool isPlayer2)
        {
            int i = (isPlayer2) ? 1 : 0;
            HitContainer hc = hitCons[i];
            hc.isOpen = true;
            hc.t = 0;
            hc.n1++;
            if(hc.n1 > 9)
            {
                hc.n1 = 0;
                hc.n2++;
            }
            hc.isPlaying = false;
        }


        bool p1maxAnnounce = false;
        bool p2maxAnnounce = false;
        /// <summary>
        /// Shows each open hit counter and closes it once hitTimer seconds pass without a new hit.
        /// It then clamps both powers and updates the power bars. It dereferences both players, so
        /// it must not run before CreateCharacters; Update reaches it only while gameStarted is
        /// true.
        /// </summary>
        void HandlePowerBars()
        {
            for (int i = 0; i < hitCons.Length; i++)
            {
                HitContainer hc = hitCons[i];
                if (!hc.isOpen)
                {
                    hc.num1.gameObject.SetActive(false);
                    hc.num2.gameObject.SetActive(false);
                }
                else
                {

                    if(!hc.isPlaying)
                    {
                        // The digit animations start once per count change. The tens digit appears
                        // only from ten hits on, so counts 1 to 9 show a single digit.
                        hc.isPlaying = true;
                        hc.num1.gameObject.SetActive(true);
                        hc.num1.Play(Statics.NumToString(hc.n1));

                        if(hc.n2 > 0)
                        {
                            hc.num2.gameObject.SetActive(true);
                            hc.num2.Play(Statics.NumToString(hc.n2));
                        }
                    }


                    hc.t += Time.deltaTime;
                    if(hc.t > hitTimer)
                    {
                        hc.t = 0;
                        hc.isOpen = false;
                        hc.n1 = 0;
                        hc.n2 = 0;
                    }
                }
            }

            // Clamping first makes the exact equality test below dependable: any power above
            // maxPower becomes exactly maxPower. With the default of 150, a power of 160 becomes
            // 150 and counts as full.
            player1.power = Mathf.Clamp(player1.power, 0, maxPower);
            player2.power = Mathf.Clamp(player2.power, 0, maxPower);

            bool p1Full = player1.power == maxPower;

            pb_a_1.SetBool("full", p1Full);
            // The full-power call plays once per fill. The flag is set on the frame the bar fills
            // and cleared on the first frame it is below the maximum, so draining and refilling
            // announces again.
            if(p1Full && !p1maxAnnounce)
            {
                AudioManager.singleton.PlayAnnounce("fullpower");
                p1maxAnnounce = true;
            }
            if(p1maxAnnounce && !p1Full)
            {
                p1maxAnnounce = false;
            }

            bool p2Full = player2.power == maxPower;
            pb_a_2.SetBool("full", p2Full);
            if (p2Full && !p2maxAnnounce)
            {
                AudioManager.singleton.PlayAnnounce("fullpower");
                p2maxAnnounce = true;
            }
            if (p2maxAnnounce && !p2Full)
            {
                p2maxAnnounce = false;
            }

            pb_1.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, player1.power);
            pb_2.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, player2.power);
        }

        /// <summary>
        /// Builds a fresh match. It removes the previous per-match parent and everything listed in
        /// CharacterManager's destroyThis, spawns both fighters from controllerPrefab at the
        /// level's spawn points, and wires each to its character data, moveset, sliders, shadow and
        /// input handler. It reads LevelManager.singleton's spawn points, so outside debug mode
        /// GameStart calls it only after LoadLevel has finished.
        /// </summary>
        void CreateCharacters()
        {
            if(destroyablesParent)
            {
                Destroy(destroyablesParent);
            }

            CharacterManager cm = CharacterManager.singleton;
            for (int i = 0; i < cm.destroyThis.Count; i++)
            {
                if(cm.destroyThis[i])
                Destroy(cm.destroyThis[i]);
            }
            // The list is emptied after its objects are destroyed, so the next match starts from
            // an empty list.
            cm.destroyThis.Clear();
            destroyablesParent = new GameObject();


            LevelManager lvl = LevelManager.singleton;
            GameObject g = Instantiate(controllerPrefab,lvl.spawn1.position,Quaternion.identity);
            g.transform.parent = destroyablesParent.transform;


            Character c = CharacterManager.singleton.GetChar(p1id);
            CharactersMoveset mv = CharacterManager.singleton.GetMoveset(c.id);
            selectScreen.gameNameLeft.sprite = c.stageName;
            player1Icon.sprite = c.icon;
            
            player1 = g.GetComponent<StateManager>();
            player1.isPlayer1 = true;
            player1.moveset = mv;
            player1.healthSlider = player1Slider;
            player1.redSlider = player1red;
            player1.initDelegateId = c.delegateId;

            GameObject sh1 = Instantiate(shadowPrefab);
            player1.shadow = sh1.GetComponent<Shadow>();
            player1.shadow.transform.parent = destroyablesParent.transform;
           
            player1.shadow.Init(player1);
            player1.shadow.anim.runtimeAnimatorController = c.animatorController;

            player1.character = c;
            player1.Init();

            player1.anim.runtimeAnimatorController = c.animatorController;
            player1.defaultColor = white;
            player1.spriteHolder.color = white;
            // Player 1's input handler gets playerInput "1" and its state component, and starts
            // closed until EnableControllers opens it.
            inp1.playerInput = "1";
            inp1.states = player1;
            inp1.CloseInput();

            // Character-specific flags are set from the id string alone; an id matching neither
            // leaves both flags at their current values.
            if(p1id == "grune")
            {
                player1.isGrune = true;
            }

            if(p1id == "wagen")
            {
                player1.isWagen = true;
            }


            GameObject g2 = Instantiate(controllerPrefab, lvl.spawn2.position, Quaternion.identity);

            Character c2 = CharacterManager.singleton.GetChar(p2id);
            CharactersMoveset mv2 = CharacterManager.singleton.GetMoveset(c2.id);
            g2.transform.parent = destroyablesParent.transform;
            selectScreen.gameNameRight.sprite = c2.stageName;
              player2 = g2.GetComponent<StateManager>();
            player2.moveset = mv2;
            player2.healthSlider = player2Slider;
            player2.redSlider = player2red;
            player2.initDelegateId = c2.delegateId;
            player2.character = c2;
            GameObject sh2 = Instantiate(shadowPrefab);
            player2.shadow = sh2.GetComponent<Shadow>();
            player2.shadow.transform.parent = destroyablesParent.transform;

            player2.shadow.Init(player2);
            player2.shadow.anim.runtimeAnimatorController = c2.animatorController;
            player2.Init();
            player2.anim.runtimeAnimatorController = c2.animatorController;

            // Mirror match: when both ids are equal, player 2's sprite and icon use tint instead
            // of white.
            player2.defaultColor = (c.id == c2.id)?tint:white;

            player2Icon.sprite = c2.icon;
            player2Icon.color =  (c.id == c2.id) ? tint : white;

            player2.spriteHolder.color = player2.defaultColor;

            if (p2id == "grune")
            {
                player2.isGrune = true;
            }

            if (p2id == "wagen")
            {
                player2.isWagen = true;
            }

            bool arPlay = SelectScreenManager.singleton.isArcade;
            inp2.states = player2;
            inp2.CloseInput();

            // Versus mode gives player 2 human input "2". Arcade mode adds an AIHandler to player
            // 2's object, marks player 2 as AI and sets player 1's input handler to arcade mode.
            if (!arPlay)
            {
                inp2.enabled = false;
                inp2.playerInput = "2";
                inp1.isArcade = false;
            }
            else
            {
                inp1.isArcade = true;
                aiHandler2 = g2.AddComponent<AIHandler>();
                aiHandler2.states = player2;
                player2.isAI = true;
            }

            // Each fighter targets the other's transform, and player 2's x scale of -1 makes it
            // face player 1 at the start.
            player1.target = g2.transform;
            player2.target = g.transform;

            Vector3 p2t = Vector3.one;
            p2t.x = -1;
            player2.transform.localScale = p2t;

            // The sliders start at 100, the same full health NewRound gives each player, so the
            // health scale here runs from 0 to 100.
            player1Slider.value = 100;
            player1red.value = 100;
            player2Slider.value = 100;
            player2red.value = 100;


            player1.anim.Play("Jump Falling");
            player1.shadow.anim.Play("Jump Falling");
            player2.anim.Play("Jump Falling");
            player2.shadow.anim.Play("Jump Falling");

            AudioManager.singleton.PlayFX("drop", true);
            AudioManager.singleton.PlayFX("drop", false);
        }

        /// <summary>
        /// Clears gameStarted again, since Update already stopped after calling it, and starts the
        /// time-over sequence.
        /// </summary>
        void Timeout()
        {
            gameStarted = false;
            StartCoroutine("TimeOver");
        }

        /// <summary>
        /// Public entry that only starts RoundEnd. If gameStarted stays true and a health is at or
        /// below zero, Update calls it again on the next frame, which is why Update clears the flag
        /// first.
        /// </summary>
        public void KO()
        {
            StartCoroutine("RoundEnd");
        }


        /// <summary>
        /// Draws actualTime as two digits, timerN2 for the tens and timerN1 for the units. For
        /// example, 30 splits into [3,0], and 7 gives the single digit [7] with the tens showing 0.
        /// Anything below 1 shows 00, and only the first two digits of a larger value appear, so
        /// 120 shows 12.
        /// </summary>
        void TimerToSprite()
        {
            if(actualTime < 1)
            {
                timerN1.sprite = numbersTimer[0];
                timerN2.sprite = numbersTimer[0];
            }

            else
            {
                int[] intArray = GetIntArray(actualTime);
                if (intArray.Length > 1)
                {
                    int one = intArray[0];
                    if (one < 1)
                        one = 1;

                    int two = intArray[1];
                    if (two < 0)
                        two = 0;
                    timerN2.sprite = numbersTimer[intArray[0]];
                    timerN1.sprite = numbersTimer[two];
                }
                else
                {
                    timerN2.sprite = numbersTimer[0];
                    timerN1.sprite = numbersTimer[intArray[0]];
                }
            }
        }

        /// <summary>
        /// Splits a positive number into decimal digits, most significant first. For example, 305
        /// yields 5, 0, 3 from the loop and 3, 0, 5 after Reverse; zero or a negative number gives
        /// an empty array.
        /// </summary>
        int[] GetIntArray(int num)
        {
            List<int> listOfInts = new List<int>();
            while (num > 0)
            {
                listOfInts.Add(num % 10);
                num = num / 10;
            }
            listOfInts.Reverse();
            return listOfInts.ToArray();
        }


        /// <summary>
        /// Loads the stage scene additively so this manager's scene stays loaded. It reads the
        /// camera's horizontal limits from LevelManager only after the load has completed.
        /// </summary>
        IEnumerator LoadLevel(string lvl)
        {
            yield return SceneManager.LoadSceneAsync(lvl, LoadSceneMode.Additive);
            camHolder.min = LevelManager.singleton.minX;
            camHolder.max = LevelManager.singleton.maxX;
        }

        /// <summary>
        /// Outside debug mode, the stage, the music and, in arcade mode, the opponent come from
        /// CharacterManager before the level loads. Debug mode keeps the inspector values and loads
        /// nothing. The clock, fighters and fade follow, and EnableControllers at the end sets
        /// gameStarted so Update begins the round.
        /// </summary>
        IEnumerator GameStart()
        {
            if (!debugMode)
            {

                if (SelectScreenManager.singleton.isArcade)
                {
                    ArcadeProgression ap = CharacterManager.singleton.GetCurrentArcade();
                    stage = ap.stage;
                    p2id = ap.characterId;
                    AudioManager.singleton.PlayClipForStage(ap.music,true);
                    yield return LoadLevel(stage);
                }
                else
                {
                    stage = CharacterManager.singleton.GetCurrentStage().levelName;
                    AudioManager.singleton.PlayClipForStage(CharacterManager.singleton.GetCurrentStage().music, true);
                    yield return LoadLevel(stage);
                }
            }

          gameCanvas.SetActive(true);
            selectScreen.selectScreenSky.SetActive(false);
            actualTime = maxTime;

            TimerToSprite();
            CreateCharacters();

            vsScreenCanvas.SetActive(false);
            fader.Play("fade_in");
            yield return new WaitForSeconds(0.3f);
            announcerAnimator.Play("first_round"); AudioManager.singleton.PlayAnnounce("first");
            yield return new WaitForSeconds(1f);
            // The camera follows the fighters only from the fight call on, after the drop-in
            // delay.
            camHolder.target1 = player1.transform;
            camHolder.target2 = player2.transform;
            announcerAnimator.Play("fight"); AudioManager.singleton.PlayAnnounce("fight1");
            AudioManager.singleton.PlayFxGeneral("bell");
            EnableControllers();
        }

        /// <summary>
        /// Stops both inputs and the AI before the two-second announcement, then lets WhoWon decide
        /// from the current health bars.
        /// </summary>
        IEnumerator TimeOver()
        {
            inp1.CloseInput();
            inp2.CloseInput();
            if (aiHandler2)
                aiHandler2.gameStarted = false;


            announcerAnimator.Play("time_over");
            AudioManager.singleton.PlayAnnounce("time over");
            yield return new WaitForSeconds(2);
            StartCoroutine("WhoWon");
        }

        /// <summary>
        /// Puts both fighters into their KO state and clears hit counters and input. After one
        /// second it releases the camera targets and runs WhoWon.
        /// </summary>
        IEnumerator RoundEnd()
        {
            player1.KO_Player();
            player2.KO_Player();
            CloseHits();
            inp1.CloseInput();
            inp2.CloseInput();

            if (aiHandler2)
                aiHandler2.gameStarted = false;

            announcerAnimator.Play("ko"); AudioManager.singleton.PlayAnnounce("ko");
            yield return new WaitForSeconds(1);
            camHolder.target1 = null;
            camHolder.target2 = null;
            StartCoroutine("WhoWon");
        }


        /// <summary>
        /// Judges from the health slider values, which Update sets from health each frame. Equal
        /// non-zero health starts sudden death: the round resumes where it stopped, with
        /// controllers enabled and no clock. Otherwise the higher health wins, and a tie at zero
        /// goes to player 1 through the &gt;= test.
        /// </summary>
        IEnumerator WhoWon()
        {

            if(player1Slider.value == player2Slider.value && player1Slider.value != 0 && player2Slider.value != 0)
            {
                announcerAnimator.Play("sudden_death");
                AudioManager.singleton.PlayAnnounce("sudden");
                gameStarted = true;
                isSuddenDeath = true;
                EnableControllers();
                yield break;
            }

           if(player1Slider.value >= player2Slider.value)
            {
                // The marker is chosen by the win count before it is incremented, so the first win
                // lights entry 0 and the second lights entry 1.
                winsLeft[p1_wins].gameObject.SetActive(true);
                p1_wins++;
                Character c = CharacterManager.singleton.GetChar(p1id);
                selectScreen.announcerName.sprite = c.announcerName;
                AudioManager.singleton.PlayAnnounce(c.nameFx);
            }
            else
            {
                winsRight[p2_wins].gameObject.SetActive(true);
                p2_wins++;
                Character c = CharacterManager.singleton.GetChar(p2id);
                selectScreen.announcerName.sprite = c.announcerName;
                AudioManager.singleton.PlayAnnounce(c.nameFx);
            }

            announcerAnimator.Play("name_wins");
            yield return new WaitForSeconds(1);
            AudioManager.singleton.PlayAnnounce("win1");
            yield return new WaitForSeconds(1f);
            // Best of three: the check follows each single increment, so the match can never reach
            // two wins for each side.
            if(p1_wins >= 2 ||  p2_wins >= 2)
            {
                StartCoroutine("GameOver");
            }
            else
            {
                StartCoroutine("NewRound");
            }
        }

        /// <summary>
        /// Resets the arena behind a fade: clock, camera, spawn positions and facing, all
        /// velocities, health to 100, bars, animators, shadows and gravity. It reopens input after
        /// the announcement. The round is announced as final when each side has one win and as
        /// second otherwise.
        /// </summary>
        IEnumerator NewRound()
        {
            fader.Play("fade_out");
            yield return new WaitForSeconds(0.9f);
            actualTime = maxTime;
            TimerToSprite();
            announcerAnimator.Play("closed");
            // Only isOpen is cleared here; HandlePowerBars hides the digits once it sees the
            // counters closed.
            for (int k = 0; k < hitCons.Length; k++)
            {
                hitCons[k].isOpen = false;
            }

            LevelManager lvl = LevelManager.singleton;
            camHolder.transform.position = Vector3.zero;
            camHolder.camTrans.position = defaultCamTransPos;
            player1.transform.position = lvl.spawn1.position;
            player1.transform.localScale = Vector3.one;
            player2.transform.position = lvl.spawn2.position;
            player2.transform.localScale = new Vector3(-1, 1, 1);

            player1.rigid.velocity = Vector3.zero;
            player2.rigid.velocity = Vector3.zero;
            player1.damageVelocity = Vector3.zero;
            player2.damageVelocity = Vector3.zero;
            player1.extraVelocity = Vector3.zero;
            player2.extraVelocity = Vector3.zero;
            player1.health = 100;
            player2.health = 100;
            player1Slider.value = 100;
            player1red.value = 100;
            player2Slider.value = 100;
            player2red.value = 100;


            player1.anim.enabled = true;
            player2.anim.enabled = true;
            player1.anim.Play("Jump Falling");
            player1.shadow.gameObject.SetActive(true);
            player1.shadow.anim.enabled = true;
            player1.shadow.anim.Play("Jump Falling");
            player2.anim.Play("Jump Falling");
            player2.shadow.anim.enabled = true;
            player2.shadow.gameObject.SetActive(true);
            player2.shadow.anim.Play("Jump Falling");
            // Gravity is set back to 1 and the shadows reactivated, so both fighters can fall in
            // from their spawn points again.
            player1.rigid.gravityScale = 1;
            player2.rigid.gravityScale = 1;

            fader.Play("fade_in");

            AudioManager.singleton.PlayFX("drop", true);
            AudioManager.singleton.PlayFX("drop", false);
            yield return new WaitForSeconds(1.3f);
            // Sudden death ends with the round. The clock is set to maxTime again after the fade,
            // so the round begins with a full display.
            isSuddenDeath = false;
            actualTime = maxTime;
            TimerToSprite();
            if(p1_wins > 0 && p2_wins > 0)
            {
                announcerAnimator.Play("final_round");
                AudioManager.singleton.PlayAnnounce("final");
            }
            else
            {
                announcerAnimator.Play("second_round");
                AudioManager.singleton.PlayAnnounce("second");
            }
            yield return new WaitForSeconds(1.5f);
            announcerAnimator.Play("fight"); AudioManager.singleton.PlayAnnounce("fight2");
            AudioManager.singleton.PlayFxGeneral("bell");
            camHolder.target1 = player1.transform;
            camHolder.target2 = player2.transform;
            EnableControllers();
        }
       

        /// <summary>
        /// Escape exit: fades out, unloads the stage scene, destroys the match objects, resets slow
        /// motion and sudden death, then returns to the menu through LoadBackToMenu.
        /// </summary>
        IEnumerator Escape()
        {
            fader.gameObject.SetActive(true);
            fader.Play("fade_out");
            yield return new WaitForSeconds(1);

            camHolder.transform.position = Vector3.zero;
            camHolder.camTrans.position = defaultCamTransPos;
            yield return SceneManager.UnloadSceneAsync(stage);

            if(destroyablesParent)
            {
                Destroy(destroyablesParent);
            }
            // The match's slow motion and sudden death end with it.
            DisableSlowMotion();
            isSuddenDeath = false;
            gameCanvas.gameObject.SetActive(false);
            fader.gameObject.SetActive(false);
            LoadBackToMenu();
        }

        /// <summary>
        /// Versus mode plays the winner's victory animation on fighter and shadow, unloads the
        /// stage, and calls WinCardsVS with whether player 1 won. Arcade mode only plays the result
        /// here: a player 1 win moves on through LoadNextProgression, and a loss goes to
        /// LoadGameOver.
        /// </summary>
        IEnumerator GameOver()
        {
            bool isArcade = SelectScreenManager.singleton.isArcade;

            if(!isArcade)
            {
                announcerAnimator.Play("game_over");
                AudioManager.singleton.PlayAnnounce("game over");
                bool p1 = false;
                if (p1_wins > p2_wins)
                {
                    p1 = true;
                    // One character flag selects a separate win clip when that fighter is looking
                    // left; every other case plays Victory. The win voice is skipped when the
                    // winner's other flag checked below is set.
                    if(player1.isSchulz)
                    {
                        if (player1.lookingLeft)
                        {
                            player1.anim.Play("schulz_win_left");
                            player1.shadow.anim.Play("schulz_win_left");
                        }
                        else
                        {
                            player1.anim.Play("Victory");
                            player1.shadow.anim.Play("Victory");
                        }
                    }
                    else
                    {
                        player1.anim.Play("Victory");
                        player1.shadow.anim.Play("Victory");
                    }

                    if (!player1.isMerkel)
                        AudioManager.singleton.PlayPlayerFx(CharacterManager.singleton.GetChar(p1id).wins, true);
               }

                else
                {
                    if(player2.isSchulz)
                    {
                        if (player2.lookingLeft)
                        {
                            player2.anim.Play("schulz_win_left");
                            player2.shadow.anim.Play("schulz_win_left");
                        }
                        else
                        {
                            player2.anim.Play("Victory");
                            player2.shadow.anim.Play("Victory");
                        }
                    }
                    else
                    {
                        player2.anim.Play("Victory");
                        player2.shadow.anim.Play("Victory");
                    }

                    if (!player2.isMerkel)
                        AudioManager.singleton.PlayPlayerFx(CharacterManager.singleton.GetChar(p2id).wins, false);
                }
                yield return new WaitForSeconds(2);
                fader.Play("fade_out");
                yield return new WaitForSeconds(2);
                camHolder.transform.position = Vector3.zero;
                camHolder.camTrans.position = defaultCamTransPos;
                yield return SceneManager.UnloadSceneAsync(stage);

                if(destroyablesParent)
                {
                    Destroy(destroyablesParent);
                }
                yield return new WaitForSeconds(1);
                gameCanvas.gameObject.SetActive(false);
                fader.gameObject.SetActive(false);
                SelectScreenManager.singleton.WinCardsVS(p1);
            }

            else
            {
                bool p1 = false;
                if (p1_wins > p2_wins)
                {
                    p1 = true;
                    player1.anim.Play("Victory");
                    player1.shadow.anim.Play("Victory");
                    if (!player1.isMerkel)
                        AudioManager.singleton.PlayPlayerFx(CharacterManager.singleton.GetChar(p1id).wins, true);
                }

                else
                {
                    p1 = false;
                    announcerAnimator.Play("game_over");
                    AudioManager.singleton.PlayAnnounce("game over");
                    player2.anim.Play("Victory");
                    player2.shadow.anim.Play("Victory");
                    if (!player2.isMerkel)
                        AudioManager.singleton.PlayPlayerFx(CharacterManager.singleton.GetChar(p2id).wins, false);
                }

                // In arcade mode, p1 is true only for a player 1 match win, since player 2 is
                // controlled by the AI.
                if(p1)
                {
                   LoadNextOnProgression();
                }
                else
                {
                    StartCoroutine("LoadGameOver");
                    Debug.Log("game over");
                }
            }
        }

        void LoadNextOnProgression()
        {
            StartCoroutine("LoadNextProgression");
        }

        /// <summary>
        /// Final arcade exit after the last opponent. It reads player 1's flag before the unload
        /// and the Destroy, cleans up the match, and passes the last opponent's id to WinCards.
        /// </summary>
        IEnumerator LoadGameOverAfterHighscore(string f)
        {


            fader.Play("fade_out");
           
            camHolder.transform.position = Vector3.zero;
            camHolder.camTrans.position = defaultCamTransPos;
            bool isMerk = player1.isMerkel;
            yield return SceneManager.UnloadSceneAsync(stage);

            if (destroyablesParent)
            {
                Destroy(destroyablesParent);
            }
            gameCanvas.gameObject.SetActive(false);
            yield return new WaitForSeconds(1);
            fader.gameObject.SetActive(false);
            SelectScreenManager s = SelectScreenManager.singleton;
            s.WinCards(true, f, true, isMerk);
        }
        /// <summary>
        /// Arcade loss: waits three seconds on the result, then unloads and cleans up like the
        /// other exits. It calls WinCards with no opponent id and with player 2's flag.
        /// </summary>
        IEnumerator LoadGameOver()
        {
            yield return new WaitForSeconds(3);
            fader.Play("fade_out");

            camHolder.transform.position = Vector3.zero;
            camHolder.camTrans.position = defaultCamTransPos;
            bool isMerk = player2.isMerkel;
            yield return SceneManager.UnloadSceneAsync(stage);

            if (destroyablesParent)
            {
                Destroy(destroyablesParent);
            }
            gameCanvas.gameObject.SetActive(false);
            fader.gameObject.SetActive(false);
            SelectScreenManager s = SelectScreenManager.singleton;
            s.WinCards(false, null, true, isMerk);
        }

        /// <summary>
        /// Saves the beaten opponent's id, then advances the arcade progression, and its result
        /// decides between another fight and the end of the run. When more fights remain, the next
        /// stage and opponent are stored in stage and p2id before WinCards shows the result card.
        /// </summary>
        IEnumerator LoadNextProgression()
        {
            string prevFight = CharacterManager.singleton.GetCurrentArcade().characterId;
           bool hasMore =  CharacterManager.singleton.LoadNextProgresion();
            yield return new WaitForSeconds(1);
            if (hasMore)
            {
                yield return new WaitForSeconds(2);
                fader.Play("fade_out");

                camHolder.transform.position = Vector3.zero;
                camHolder.camTrans.position = defaultCamTransPos;

                yield return SceneManager.UnloadSceneAsync(stage);

                if (destroyablesParent)
                {
                    Destroy(destroyablesParent);
                }
                gameCanvas.gameObject.SetActive(false);
                fader.gameObject.SetActive(false);

                ArcadeProgression ap = CharacterManager.singleton.GetCurrentArcade();
                stage = ap.stage;
                p2id = ap.characterId;
                SelectScreenManager s = SelectScreenManager.singleton;
                s.WinCards(true, prevFight, false, player1.isMerkel);
            }
            if (hasMore)
            {
                
            }
            else
            {
                bool highScore = IsHighscore();
                if (highScore)
                {
                    FireworkManager.singleton.OpenFireworks();
                    announcerAnimator.Play("highscore");
                    SelectScreenManager s = SelectScreenManager.singleton;
                    s.social.SetActive(true);
                    gameCanvas.SetActive(false);
                    float t = 0;
                    while(t < 29)
                    {
                        t += Time.deltaTime;

                        bool shareTwitter = Input.GetKeyDown(KeyCode.V) || Input.GetKeyDown(KeyCode.O);
                        bool shareFb = Input.GetKeyDown(KeyCode.C) || Input.GetKeyDown(KeyCode.I);
                        bool skip = Input.GetKeyDown(KeyCode.B) || Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape);

                        if (shareFb)
                        {
                            if (Application.platform == RuntimePlatform.WebGLPlayer)
                            {
                                Application.ExternalEval("shareFB = true;");
                            }
                            else
                                Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=https://fightgame.example");

                        }

                        if (shareTwitter)
                        {
                            if (Application.platform == RuntimePlatform.WebGLPlayer)
                            {
                                Application.ExternalEval("shareTwitter = true;");
                            }else
                            System.Diagnostics.Process.Start("https://twitter.com/home?status=http://fightgame.example Bundesfighter 2 Turbo- Das Prügelspiel zum Wahlkampf. Mit individuellen Spezial-Attacken und 2-Spielermodus");

                        }

                        if (skip)
                        {
                            t = 100;
                        }
                        yield return null;
                    }
                    // Closes the social panel, the high-score display that OpenHighscore opens,
                    // and the announcer.
                    s.social.SetActive(false);
                    highScoreObject.SetActive(false);
                    announcerAnimator.Play("closed");
                }
                StartCoroutine(LoadGameOverAfterHighscore(prevFight));
            }
        }

        /// <summary>
        /// Public entry for the menu return. Escape uses it after unloading the stage itself,
        /// because BackToMenuForGameOver does not unload any scene.
        /// </summary>
        public void LoadBackToMenu()
        {
            StartCoroutine("BackToMenuForGameOver");
        }

        /// <summary>
        /// Resets run state for the menu. It closes fireworks, zeroes highscoreTimer, stops music,
        /// sets the arcade progression index back to 0, hides the match canvases, and hands control
        /// to the select screen's intro.
        /// </summary>
        IEnumerator BackToMenuForGameOver()
        {
            FireworkManager.singleton.CloseFireworks();
            highscoreTimer = 0;

            AudioManager.singleton.StopMusic();
            
            yield return new WaitForSeconds(1);

            camHolder.transform.position = Vector3.zero;
            camHolder.camTrans.position = defaultCamTransPos;
            SelectScreenManager s = SelectScreenManager.singleton;
            CharacterManager cm = CharacterManager.singleton;
            cm.progressionIndex = 0;
            if (destroyablesParent)
            {
                Destroy(destroyablesParent);
            }
            camHolder.transform.position = Vector3.zero;
            camHolder.camTrans.position = defaultCamTransPos;
            gameCanvas.gameObject.SetActive(false);
            fader.gameObject.SetActive(false);
            vsScreenCanvas.SetActive(false);


            s.introLevel.SetActive(true);
            s.inIntroScene = true;
            inp1.loading = false;
            inp2.loading = false;
            s.BackToSelectMode();
        }

        /// <summary>
        /// Same return as BackToMenuForGameOver, but it fades out and unloads the stage scene
        /// first, so it fits a call made while the stage is still loaded.
        /// </summary>
        IEnumerator BackToMenu()
        {
            FireworkManager.singleton.CloseFireworks();
            highscoreTimer = 0;
            fader.Play("fade_out");

            AudioManager.singleton.StopMusic();

             yield return new WaitForSeconds(1);

            camHolder.transform.position = Vector3.zero;
            camHolder.camTrans.position = defaultCamTransPos;
            yield return SceneManager.UnloadSceneAsync(stage);
            SelectScreenManager s = SelectScreenManager.singleton;
            CharacterManager cm = CharacterManager.singleton;
            cm.progressionIndex = 0;
            if (destroyablesParent)
            {
                Destroy(destroyablesParent);
            }
            camHolder.transform.position = Vector3.zero;
            camHolder.camTrans.position = defaultCamTransPos;
            gameCanvas.gameObject.SetActive(false);
            fader.gameObject.SetActive(false);
            vsScreenCanvas.SetActive(false);
            s.introLevel.SetActive(true);
            s.inIntroScene = true;
            inp1.loading = false;
            inp2.loading = false;
            s.BackToSelectMode();
        }

        void LoadBackToSelect()
        {
            StartCoroutine("BackToSelect");
        }
        /// <summary>
        /// Returns to versus selection. It unloads the stage, cleans up like the menu return, and
        /// clears the select screen's arcade, player-selected, loading and level flags before
        /// ToSelectModeVersus.
        /// </summary>
        IEnumerator BackToSelect()
        {
            yield return new WaitForSeconds(1);
            yield return SceneManager.UnloadSceneAsync(stage);
            SelectScreenManager s = SelectScreenManager.singleton;
            CharacterManager cm = CharacterManager.singleton;
            cm.progressionIndex = 0;
            if (destroyablesParent)
            {
                Destroy(destroyablesParent);
            }
            camHolder.transform.position = Vector3.zero;
            camHolder.camTrans.position = defaultCamTransPos;
            gameCanvas.gameObject.SetActive(false);
            fader.gameObject.SetActive(false);
            vsScreenCanvas.SetActive(false);
            s.introLevel.SetActive(true);
            s.inIntroScene = true;
            inp1.loading = false;
            inp2.loading = false;
            s.inIntroScene = false;
            s.isArcade = false;
            s.pl1Selected = false;
            s.pl2Selected = false;
            s.isLoading = false;
            s.levelSelected = false;
            s.ToSelectModeVersus();
        }

        /// <summary>
        /// gameStarted becomes true only here and in WhoWon's sudden death. In arcade mode, player
        /// 2 is driven by aiHandler2, which CreateCharacters must have added, instead of inp2.
        /// </summary>
        void EnableControllers()
        {
            bool arPlay = SelectScreenManager.singleton.isArcade;
            inp1.EnableInput();
            if (!arPlay)
            {
                inp2.EnableInput();
            }
            else
            {
                aiHandler2.EnableController();
            }
            gameStarted = true;
        }

        /// <summary>
        /// True for any positive count. highscoreTimer starts at 1 and only grows during play, so
        /// this is false only after a back-to-menu reset with no clock tick since.
        /// </summary>
        bool IsHighscore()
        {
            if (highscoreTimer > 0)
            {
                return true;
            }
            return false;
        }


        public GameObject highScoreObject;
        public Animator hs1, hs2, hs3;
        /// <summary>
        /// Shows highscoreTimer on three digit animators: hs1 units, hs2 tens and hs3 hundreds. For
        /// example, 254 splits into [2,5,4] and shows 4, 5 and 2, while 47 shows 7, 4 and 0. Values
        /// over 999 show 999.
        /// </summary>
        public void OpenHighscore()
        {

            highScoreObject.SetActive(true);

            int[] ints = GetIntArray(highscoreTimer);
            if (highscoreTimer < 10)
            {
                hs1.Play(Statics.NumToString(ints[0]));
                hs2.Play(Statics.NumToString(0));
                hs3.Play(Statics.NumToString(0));
            }
            if(highscoreTimer >= 10 && highscoreTimer < 100)
            {
                int one = 0, two = 0;
                if(ints.Length == 1)
                {
                    one = ints[1];
                    two = 0;
                }
                else
                {
                    Debug.Log("v2");
                    one = ints[0];
                    two = ints[1];
                }
                hs1.Play(Statics.NumToString(two));
                hs2.Play(Statics.NumToString(one));
                hs3.Play(Statics.NumToString(0));
            }
            if(highscoreTimer >= 100 && highscoreTimer <= 999)
            {
                int one = 0, two = 0, three = 0;
                if (ints.Length == 1)
                {
                    three = ints[0];
                    one = 0;
                    two = 0;
                }

                if(ints.Length == 2)
                {
                    three = ints[0];
                    one = 0;
                    two = ints[1];
                }

                if(ints.Length == 3)
                {
                    one = ints[2];
                    two = ints[1];
                    three = ints[0];
                }

                hs1.Play(Statics.NumToString(one));
                hs2.Play(Statics.NumToString(two));
                hs3.Play(Statics.NumToString(three));
            }
           
            if(ints.Length > 3)
            {
                hs1.Play(Statics.NumToString(9));
                hs2.Play(Statics.NumToString(9));
                hs3.Play(Statics.NumToString(9));
            }
        }

        /// <summary>
        /// Runs before any Start, so singleton is ready for other components, and it forces the 800
        /// by 600 window at launch.
        /// </summary>
        void Awake()
        {
            singleton = this;
            Screen.SetResolution(800, 600, false);
        }
    }
}
