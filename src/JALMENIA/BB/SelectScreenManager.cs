/*
 * Runs the title, mode-select, character-select, versus and win-card screens as one state machine
 * driven from Update. Start shows the intro. A key release calls IntroFinished, and Update then
 * plays the curve-driven intro move. After that it waits in the intro scene until SelectMode runs
 * the ModeSelect coroutine, which leads to arcade setup, versus setup or credits. During select,
 * the public methods update cursor and selection flags, and MonitorSelect opens the versus screen
 * once both players and a stage are chosen. The win-card coroutines then return to versus select,
 * the next versus screen or the menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace JALMENIA.BB
{
    public class SelectScreenManager :MonoBehaviour
    {
		 public Image left_Big;
		public Image left_outline;
		public Animator left_anim;

		public Image right_Big;
		public Image right_outline;
		public Animator right_anim;

		public GameObject rightCard;
		public GameObject tutCard;

		public RectTransform leftBigPotrait;
		public RectTransform rightBigPotrait;
		/// <summary>
		/// Distance, in anchored units, that a big portrait is pushed off-center before it slides
		/// back to zero on a character change.
		/// </summary>
		public float potraitOffset = 250;
		 /// <summary>
		 /// Setting either flag makes the next Update restart the left (change1) or right (change2)
		 /// portrait slide once; the flag is then cleared.
		 /// </summary>
		 public bool change1;
		 public bool change2;

		 /// <summary>
		 /// Slide progress for the left and right portraits. ChangeCharacter resets it to 0 and
		 /// Lerps clamps it at 1.
		 /// </summary>
		 float t1;
		 float t2;
		 bool isLerping1;
		 bool isLerping2;

		 /// <summary>
		 /// Frame time cached by Update, read by both the intro move and Lerps.
		 /// </summary>
		 float delta;
		 public float lerpSpeed = 1;
		 public RectTransform Selector1;
		 public Animator sl1;
		 public Animator sl1_overlay;
		 public RectTransform Selector2;
		 public Animator sl2;
		 public Animator sl2_overlay;

		 public Animator xleft;
		 public Animator xright;

		 /// <summary>
		 /// Grid cursors: x wraps within 0–1 and y within 0–2. They are matched against
		 /// potraitPositions by their floored x and y.
		 /// </summary>
		 public Vector2 player1pos;
		 public Vector2 player2pos;
		 /// <summary>
		 /// Every reachable cursor cell needs an entry here, because GetPos returns null when no
		 /// entry matches.
		 /// </summary>
		 public PotraitPosition[] potraitPositions;

		 public bool pl1Selected;
		 public bool pl2Selected;

		 public bool levelSelected;
		 /// <summary>
		 /// While true, MonitorSelect cannot start another versus transition. VsScreen sets it and
		 /// the select setups clear it.
		 /// </summary>
		 public bool isLoading;
		 public GameObject stage;
		 public Image stageImage;
		public Image stageOutline;
		public Animator stageLeft;
		public Animator stageRight;

		public GameObject vsLighting;
		public Animator vsLightAnimator;

		 public GameObject selectCanvas;
		 public GameObject selectScreenSky;

		 public Image soundOptions;
		 public Sprite sound;
		 public Sprite noSound;

		 public Image modeImage;

		 public GameObject introLevel;
		public GameObject introBuilding;
		public GameObject introCanvas;
		 /// <summary>
		 /// The intro runs in order: introAnim moves the level first, then inIntroScene holds on
		 /// the title/mode screen until a mode takes over.
		 /// </summary>
		 public bool inIntroScene;
		 public bool introAnim;
		 /// <summary>
		 /// Intro progress from 0 to 1. It is sampled through introCurve to lerp introLevel from
		 /// startPosition to targetPosition.
		 /// </summary>
		 float _introT;

		 public Vector3 targetPosition;
		 Vector3 startPosition;
		 public AnimationCurve introCurve;
		public float introSpeed = 0.2f;

		public Image cardLeft;
		public Image cardRight;

		public Image gameNameLeft;
		public Image gameNameRight;
		public Image announcerName;

		/// <summary>
		/// Stays false until a key release calls IntroFinished; until then Update does nothing
		/// else.
		/// </summary>
		public bool introHasFinished;

		public Animator logoAnim;

		public GameObject credits;
		public GameObject intro;
		public GameObject winCards;

		public Image leftBeat;
		public Image rightBeat;
		public Sprite dialogRed;
		public Sprite dialogBlue;
		public Image dialog;

		public GameObject social;
		public Image secSprite;

		/// <summary>
		/// Last committed cursor positions. A cursor move is acted on only when the new position
		/// differs from these.
		/// </summary>
		Vector2 p1prev;
		Vector2 p2prev;

		bool inCredits;
		/// <summary>
		/// Blocks repeat SelectMode calls. Only BackToSelectMode or leaving credits with Escape
		/// clears it.
		/// </summary>
		public bool hasSelected;

		public bool isArcade;

		public Animator modeRight;
		public Animator modeLeft;
		public Sprite arcade;
		public Sprite versus;
		public Color orange;
		/// <summary>
		/// 0 is arcade, 1 is versus and 2 is credits. ChangeMode wraps it within 0–2.
		/// </summary>
		int modeIndex;

		public Sprite creditSprite;

		public Image dialText;
        /// <summary>
        /// Assigned in Awake, so other objects can read it from their Start methods in the same
        /// scene.
        /// </summary>
        public static SelectScreenManager singleton;


		/// <summary>
		/// Puts the screens into the pre-intro state, seeds the previous cursor positions so the
		/// first real move is detected, and places both selectors on their starting cells.
		/// </summary>
		void Start(){
			credits.SetActive(false);
			tutCard.SetActive (false);
			winCards.SetActive (false);
			isArcade = true;
			p1prev = player1pos;
			p2prev = player2pos;
			SetOnPosition (Selector1, player1pos, true);
			SetOnPosition (Selector2, player2pos, false);
			selectScreenSky.SetActive (true);
			introAnim = true;
			// Captured here, before introLevel is deactivated, as the origin of the intro lerp.
			startPosition = introLevel.transform.position;
			introCanvas.SetActive (false);

			stageImage.sprite = CharacterManager.singleton.GetCurrentStage().stageThumb;

			logoAnim.gameObject.SetActive (false);
			introLevel.SetActive (false);
			intro.SetActive (true);
		}

		 /// <summary>
		 /// Adds step p to one player's cursor and wraps it on the 2-by-3 grid. On a real change it
		 /// plays a sound, moves that selector and slides in that side's portrait. Example:
		 /// player1pos (1,2) plus (1,0) gives x 2, which wraps to 0; then (0,1) gives y 3, which
		 /// wraps to 0.
		 /// </summary>
		 public void SelectNewCharacter(Vector2 p, bool isFirst){


			if (isFirst) {
				player1pos += p;
				// The comparison runs before wrapping, so a step that wraps still counts as a
				// move. A zero step skips the sound and the slide.
				if (player1pos != p1prev) {
					if (player1pos.x > 1) {
						player1pos.x = 0;
					}
					
					if (player1pos.x < 0) {
						player1pos.x = 1;
					}
					
					if (player1pos.y < 0) {
						player1pos.y = 2;
					}
					
					if (player1pos.y > 2) {
						player1pos.y = 0;
					}
					
					AudioManager.singleton.PlayFX ("move", isFirst);
					
					SetOnPosition (Selector1, player1pos, true);

					// Player 1 drives the left portrait, so isRight is false here.
					ChangeCharacter(false);
				}
				// Stored after wrapping, so the next comparison uses the in-range position.
				p1prev = player1pos;
			}
			else{
				
				
				player2pos += p;
				if (player2pos != p2prev) {
					if (player2pos.x > 1) {
						player2pos.x = 0;
					}
					
					if (player2pos.x < 0) {
						player2pos.x = 1;
					}
					
					if (player2pos.y < 0) {
						player2pos.y = 2;
					}
					
					if (player2pos.y > 2) {
						player2pos.y = 0;
					}
					
					AudioManager.singleton.PlayFX ("move", isFirst);
					
					SetOnPosition (Selector2, player2pos, false);

					ChangeCharacter(true);
				}
				p2prev = player2pos;
			}
			
		}
		/// <summary>
		/// Ends the pre-intro stage: it fades in, shows introLevel and starts the title music. The
		/// next Update begins the intro move.
		/// </summary>
		public void IntroFinished(){

			introHasFinished = true;
			GameManager.singleton.fader.gameObject.SetActive (true);
			GameManager.singleton.fader.Play ("fade_in");

			introLevel.SetActive (true);
			intro.SetActive (false);
			AudioManager.singleton.PlayClipForStage ("mx_titel",true);

		}

		/// <summary>
		/// Runs one stage per frame and returns early. Pre-intro waits for a key release, the intro
		/// move advances, the intro scene only handles leaving credits, and otherwise the portrait
		/// slides and the select check run.
		/// </summary>
		void Update(){

			if (!introHasFinished) {
				// A release of C, V, B, I, O or P counts as a confirm. The coroutines below test
				// the same key set.
				bool inp = Input.GetKeyUp (KeyCode.C) || Input.GetKeyUp (KeyCode.V) ||
				           Input.GetKeyUp (KeyCode.B) ||
				           Input.GetKeyUp (KeyCode.I) ||
				           Input.GetKeyUp (KeyCode.O) ||
				           Input.GetKeyUp (KeyCode.P);

				if (inp) {
					IntroFinished ();
				}
				return;
			}

			delta = (Time.deltaTime);
			if (introAnim) {
				bool inp =  Input.GetKeyUp (KeyCode.C) || Input.GetKeyUp (KeyCode.V) ||
					Input.GetKeyUp (KeyCode.B) ||
					Input.GetKeyUp (KeyCode.I) ||
					Input.GetKeyUp (KeyCode.O) ||
					Input.GetKeyUp (KeyCode.P);

				if(inp){
					// A confirm jumps the intro to its end. The add below then pushes _introT past
					// 1 on this same frame and triggers the finish branch.
					_introT = 1;
				}

				_introT += delta * introSpeed;
				// On finishing, the title canvas and logo appear and control passes to the
				// intro-scene stage. _introT is clamped so the curve is sampled at exactly 1.
				if (_introT > 1) {
					AudioManager.singleton.distThunder.enabled = true;
					introCanvas.SetActive (true);
					introAnim = false;
					inIntroScene = true;
					_introT = 1;
					logoAnim.gameObject.SetActive (true);
					logoAnim.Play ("logo_start");
				}

				float t = introCurve.Evaluate (_introT);

				introLevel.transform.position = Vector3.Lerp (startPosition, targetPosition, t);
				return;
			}

			if (inIntroScene) {

				// Escape matters only while credits are shown. It restores the title screen and
				// clears hasSelected so a mode can be picked again.
				if (inCredits && Input.GetKeyUp (KeyCode.Escape)) {
					modeImage.color = Color.white;
					introCanvas.SetActive (true);
					introBuilding.SetActive (true);
					credits.SetActive (false);
					inCredits = false;
					hasSelected = false;
				}
				return;
			}

		


			if (change1) {
				change1 = false;
				ChangeCharacter (false);
			}
				

			if (change2) {
				change2 = false;
				ChangeCharacter (true);
			}
				


			Lerps ();
			MonitorSelect ();

		}

		 /// <summary>
		 /// Marks the stage as chosen and tints its outline. MonitorSelect needs this in addition
		 /// to both player selections.
		 /// </summary>
		 public void SelectLevel(){
			stageOutline.color = orange;
			levelSelected = true;
		}
		/// <summary>
		/// Moves selector s to the grid cell at id and applies that cell's character to one side:
		/// animation, outline, card and GameManager's player id. The right side is updated only
		/// while its big portrait is active in the hierarchy, so arcade setup, which hides it,
		/// leaves p2id as set from the progression.
		/// </summary>
		void SetOnPosition(RectTransform s, Vector2 id, bool isp1){
			PotraitPosition p = GetPos(id);
			s.anchoredPosition = p.pos;

			Character c = CharacterManager.singleton.GetChar(p.characterId);
			if (isp1) {
				// Play is skipped on a disabled animator, but the outline and card still update.
				if (left_anim.isActiveAndEnabled) {
					left_anim.Play (c.id);
				}
				left_outline.sprite = c.outline_left;
				cardLeft.sprite = c.cardleft;
				GameManager.singleton.p1id = c.id;
			}
			else{
				if (rightBigPotrait.gameObject.activeInHierarchy) {
					if (right_anim.isActiveAndEnabled) {
						right_anim.Play (c.id);
					}
					cardRight.sprite = c.cardRight;
					right_outline.sprite = c.outline_right;
					GameManager.singleton.p2id = c.id;
				}
			}
		}

		/// <summary>
		/// Linear search of potraitPositions for the entry whose x and y equal the floored cursor
		/// coordinates. The first match wins, and null is returned when none matches.
		/// </summary>
		PotraitPosition GetPos(Vector2 id){
			int x = Mathf.FloorToInt (id.x);
			int y = Mathf.FloorToInt (id.y);
			for (int i = 0; i < potraitPositions.Length; i++) {
				PotraitPosition p = potraitPositions [i];
				if (p.x == x && p.y == y) {
					return potraitPositions [i];
				}
			}
			return null;
		}
		/// <summary>
		/// Each frame moves a big portrait from its current position toward zero by a growing t, so
		/// the motion eases out. It lands exactly at zero when t reaches 1, after about 1/lerpSpeed
		/// seconds; with lerpSpeed 1 that is one second.
		/// </summary>
		void Lerps(){
			if (isLerping1) {
				t1 += delta* lerpSpeed;
				if (t1 > 1) {
					t1 = 1;
					isLerping1 = false;
				}
				Vector2 p = Vector2.Lerp (leftBigPotrait.anchoredPosition, Vector2.zero, t1);
				leftBigPotrait.anchoredPosition = p;
			}

			if (isLerping2) {
				t2 += delta* lerpSpeed;
				if(t2 > 1){
					t2 = 1;
					isLerping2 = false;
				}
				
				Vector2 p = Vector2.Lerp (rightBigPotrait.anchoredPosition, Vector2.zero, t2);
				rightBigPotrait.anchoredPosition = p;
			}
		}

		/// <summary>
		/// Snaps the chosen big portrait off-center by potraitOffset (right side +x, left side −x)
		/// and restarts its slide; Lerps does the motion. Example: an offset of 250 places the
		/// right portrait at (250,0).
		/// </summary>
		void ChangeCharacter(bool isRight){

			if (isRight) {
				isLerping2 = true;
				t2 = 0;
				Vector2 mo = new Vector2 (potraitOffset, 0);
				rightBigPotrait.anchoredPosition = mo;
			}
			else{
				isLerping1 = true;
				t1 = 0;
				Vector2 mo = new Vector2 (-potraitOffset, 0);
				leftBigPotrait.anchoredPosition = mo;

			}

		}



		 /// <summary>
		 /// Locks a player's choice and plays the confirm feedback. UnSelectCharacter reverses both
		 /// the flag and the animations.
		 /// </summary>
		 public void SelectCharacter(bool isp1){
			if (isp1) {
				AudioManager.singleton.PlayFX ("select", true);
				pl1Selected = true;
				xleft.Play ("x");
				sl1_overlay.Play ("left1");
			}
			else{
				pl2Selected = true;
				xright.Play ("x");
				sl2_overlay.Play ("right1");
				AudioManager.singleton.PlayFX ("select", false);
			}
		}

		public void UnSelectCharacter(bool isp1){
			if (isp1) {
				pl1Selected = false;
				xleft.Play ("empty");
				sl1_overlay.Play ("close");
			}
			else{
				pl2Selected = false;
				xright.Play ("empty");
				sl2_overlay.Play ("close");
			}
		}

		 /// <summary>
		 /// Steps the stage forward or back through CharacterManager and shows the returned stage's
		 /// thumbnail. It does not set levelSelected.
		 /// </summary>
		 public void ChangeStage(bool next){
			Stages st = null;
			stageRight.Play ("arrow_big");
			stageLeft.Play("arrow_big");
			AudioManager.singleton.PlayFxGeneral ("move");
			if (next) {
				st = CharacterManager.singleton.GetNextStage (true);
			}
			else{
				st = CharacterManager.singleton.GetNextStage (false);
			}

			stageImage.sprite = st.stageThumb;
		}

		public void SelectMode(){

			if (hasSelected) {
				return;
			}
			hasSelected = true;
			modeImage.color = orange;
			// The coroutine is started by its method name, so renaming ModeSelect also requires
			// changing this string.
			StartCoroutine ("ModeSelect");
			AudioManager.singleton.PlayFX ("select", true);

		}
		/// <summary>
		/// Returns from select to the title/mode screen. It resets the cursors to cells (0,0) and
		/// (1,0), clears every selection flag, and sets inIntroScene so Update stops running the
		/// select logic.
		/// </summary>
		public void BackToSelectMode(){
			isLoading = false;
			player1pos = new Vector2(0,0);
			player2pos = new Vector2(1,0);
			// The previous positions are reset along with the cursors, so the next move is
			// compared against the new cells.
			p1prev = player1pos;
			p2prev = player2pos;
			SetOnPosition (Selector1, player1pos, true);
			SetOnPosition (Selector2, player2pos, false);
			modeImage.color = Color.white;

			selectCanvas.SetActive(false);
			introCanvas.SetActive(true);
			introBuilding.SetActive(true);
			tutCard.SetActive (false);
			pl2Selected = false;
			pl1Selected = false;
			levelSelected = false;
			inIntroScene = true;
			GameManager.singleton.vsScreenCanvas.SetActive (false);
			AudioManager.singleton.PlayClipForStage ("mx_titel",true);
			hasSelected = false;

		}

		/// <summary>
		/// Hides the title after 0.5 s. For arcade or versus it shows the tutorial card for up to
		/// 30 s or until a confirm key, then enters the chosen select setup. For modeIndex 2 it
		/// shows the credits instead.
		/// </summary>
		IEnumerator ModeSelect(){

			yield return new WaitForSeconds (0.5f);
			introCanvas.SetActive (false);
			introBuilding.SetActive (false);
			if (modeIndex != 2) {
				tutCard.SetActive (true);
				float t = 0;
				while (t < 30) {

					bool inp =  Input.GetKeyUp (KeyCode.C) || Input.GetKeyUp (KeyCode.V) ||
								Input.GetKeyUp (KeyCode.B) ||
							     Input.GetKeyUp (KeyCode.I) ||
							    Input.GetKeyUp (KeyCode.O) ||
								 Input.GetKeyUp (KeyCode.P);

					if(inp){
						// Forces the loop to end on this pass, because the deltaTime add below
						// leaves t far above 30.
						t = 5000;
						AudioManager.singleton.PlayFX ("select", true);
					}

					t += Time.deltaTime;
					yield return null;
				}

				left_outline.enabled = true;
				right_outline.enabled = true;
				// isArcade, kept by ChangeMode, decides which setup runs and is copied onto player
				// 1's input object.
				if (isArcade) {
					GameManager.singleton.inp1.isArcade = true;
					ToSelectModeArcade();

				} else {
					GameManager.singleton.inp1.isArcade = false;
					ToSelectModeVersus ();
				}

			}
			else{
				credits.SetActive (true);
				inCredits = true;
			}
		}

		/// <summary>
		/// Sets up single-player select. It hides player 2's selector and big portrait and takes
		/// the opponent and stage from CharacterManager's current progression entry. It marks
		/// player 2 and the stage as already chosen, so MonitorSelect starts the match as soon as
		/// player 1 selects.
		/// </summary>
		public void ToSelectModeArcade(){
			stageOutline.color = Color.white;
			vsLighting.SetActive (false);
			tutCard.SetActive (false);
			selectCanvas.SetActive(true);
			GameManager.singleton.vsScreenCanvas.SetActive (true);
			inIntroScene = false;

				sl1.Play ("select1");
				sl2.gameObject.SetActive (false);
				pl2Selected = true;

				rightBigPotrait.gameObject.SetActive(false);
				rightCard.SetActive (true);
			
			CharacterManager m = CharacterManager.singleton;
			GameManager.singleton.p2id = m.progression[m.progressionIndex].characterId;
			GameManager.singleton.stage = m.progression [m.progressionIndex].stage;
			levelSelected = true;
			stage.SetActive (false);

			xright.Play ("x");
			cardRight.gameObject.SetActive (false);
		}

		/// <summary>
		/// Sets up two-player select. It clears both player selections and the stage selection,
		/// shows the second selector and portrait, and switches to the versus music.
		/// </summary>
		public void ToSelectModeVersus(){
			GameManager m = GameManager.singleton;
			m.inp1.loading = false;
			m.inp2.loading = false;
			AudioManager.singleton.PlayClipForStage("mx_bf", true);
			stageOutline.color = Color.white;
			vsLighting.SetActive (false);
			tutCard.SetActive (false);
			selectCanvas.SetActive(true);
			m.vsScreenCanvas.SetActive (true);
			inIntroScene = false;
			introLevel.SetActive(true);
            sl1.Play("select1");
			levelSelected = false;

			sl2.gameObject.SetActive (true);
			pl1Selected = false;
			pl2Selected = false;
			stage.SetActive (false);

			sl2.Play ("select2");
			rightCard.SetActive (true);
			rightBigPotrait.gameObject.SetActive (true);
			// Must come after rightBigPotrait is activated, because SetOnPosition updates the
			// right side, including p2id, only while that portrait is active.
			SetOnPosition (Selector2, player2pos, false);
			cardRight.gameObject.SetActive (true);
			isLoading = false;
		}

		/// <summary>
		/// Moves modeIndex one step and shows that mode's sprite. It does nothing while the right
		/// arrow animator is inactive. Example: going back from 0 gives −1, which wraps to 2
		/// (credits).
		/// </summary>
		public void ChangeMode(bool next){
			if (!modeRight.isActiveAndEnabled) {
				return;
			}
			isArcade = !isArcade;
			if (modeRight.isActiveAndEnabled) {
				modeRight.Play ("arrow_big");
			}
		
			if (modeLeft.isActiveAndEnabled) {
				modeLeft.Play ("arrow_big");
			}
			AudioManager.singleton.PlayFxGeneral ("move");
			if (next) {
				modeIndex++;
			}
			else{
				modeIndex--;
			}

			if (modeIndex < 0) {
				modeIndex = 2;
			}

			if (modeIndex > 2) {
				modeIndex = 0;
			}


			switch (modeIndex) {

			case 0:
				modeImage.sprite = arcade;
				isArcade = true;
				break;
			case 1:
				modeImage.sprite = versus;
				isArcade = false;
				break;
			case 2:
				isArcade = false;
				modeImage.sprite = creditSprite;
				break;
			}

		}


		/// <summary>
		/// Controls when select ends. In versus, the stage picker is shown once either player has
		/// selected. Once both players and a stage are chosen, it sets isLoading and starts
		/// ToVsScreen a single time.
		/// </summary>
		void MonitorSelect(){
			// While loading, arcade keeps the stage picker hidden and nothing else is checked.
			if (isLoading) {
				if (isArcade) {
					stage.SetActive (false);
				}
				return;
			}
			if (!isArcade) {
				if (pl1Selected || pl2Selected) {
					stage.SetActive (true);
				} else {
					stage.SetActive (false);
				}
			}


			if (!pl1Selected) {
				return;
			}
			if (!pl2Selected) {
				return;
			}
			if (!levelSelected) {
				return;
			}

			isLoading = true;
			StartCoroutine ("ToVsScreen");

		}

		/// <summary>
		/// Waits 0.8 s, then hides select and calls VsScreen with startMatch true.
		/// </summary>
		IEnumerator ToVsScreen()
		{
			yield return new WaitForSeconds (0.8f);
			selectCanvas.SetActive (false);
			VsScreen (true);

		}
		/// <summary>
		/// Runs the arcade win-card sequence. Besides the outcome, it passes the loser's id,
		/// whether this was the last fight, and the isMerkel flag that picks alternateWin over
		/// bigIcon.
		/// </summary>
		public void WinCards(bool playerWon, string lost, bool isFinal, bool isMerkel){

			StartCoroutine(ToWinCards(playerWon, lost, isFinal, isMerkel));
		}

		public void WinCardsVS(bool player1Won){

			StartCoroutine(ToWinCardsVS(player1Won));
		}
		/// <summary>
		/// Shows the versus result. The winner's card uses alternateWin or bigIcon depending on its
		/// state's isMerkel, the loser's card uses beat, and both cards are mirrored when player 2
		/// wins. It waits up to 15 s, or for a confirm key after 0.5 s, then waits another 0.5 s
		/// and returns to versus select.
		/// </summary>
		IEnumerator ToWinCardsVS(bool player1Won){
			FireworkManager.singleton.CloseFireworks();

			selectCanvas.SetActive(false);
			introLevel.SetActive(true);
			introBuilding.SetActive (false);
			if (player1Won) {
				StateManager st1 = GameManager.singleton.inp1.states;
				StateManager st2 = GameManager.singleton.inp2.states;

				dialog.sprite = dialogRed;
				Character c = CharacterManager.singleton.GetChar(GameManager.singleton.p2id);
				rightBeat.sprite = (player1Won ? c.beat : (st2.isMerkel)? c.alternateWin: c.bigIcon);
				rightBeat.transform.localScale = Vector3.one;
				Character c1 = CharacterManager.singleton.GetChar(GameManager.singleton.p1id);
				leftBeat.sprite = (player1Won)? (st1.isMerkel)? c1.alternateWin : c1.bigIcon : c1.beat;
				leftBeat.transform.localScale = Vector3.one;
				winCards.SetActive(true);
				AudioManager.singleton.PlayClipForStage("mx_win",true);
				dialText.sprite = c1.dialog;
			}
			else{
				StateManager st2 = GameManager.singleton.inp2.states;
				dialog.sprite = dialogBlue;
				
				Character c = CharacterManager.singleton.GetChar(GameManager.singleton.p2id);
				rightBeat.sprite = (st2.isMerkel)? c.alternateWin : c.bigIcon;
				rightBeat.transform.localScale = new Vector3(-1,1,1);
				Character c1 = CharacterManager.singleton.GetChar(GameManager.singleton.p1id);
				leftBeat.sprite = c1.beat;
				leftBeat.transform.localScale = new Vector3(-1,1,1);
				winCards.SetActive(true);
				AudioManager.singleton.PlayClipForStage("mx_win",true);
				dialText.sprite = c.dialog;
			}

			float t = 0;
			while (t < 15) {
				t += Time.deltaTime;

				// Uses GetKey rather than GetKeyUp, so a key held down ends the wait as soon as
				// 0.5 s have passed.
				bool inp =  Input.GetKey (KeyCode.C) || Input.GetKey (KeyCode.V) ||
					Input.GetKey (KeyCode.B) ||
					Input.GetKey (KeyCode.I) ||
					Input.GetKey (KeyCode.O) ||
					Input.GetKey (KeyCode.P);
				if (inp && t > .5f) {
					break;
				}
				yield return null;
			}

			yield return new WaitForSeconds (.5f);
			winCards.SetActive(false);
			ToSelectModeVersus();
		}
		/// <summary>
		/// Shows the arcade result. On a win it shows the beaten opponent and player 1's win art,
		/// waits up to 15 s or for a confirm release after 0.5 s, then opens the next versus
		/// screen, or loads the menu when isFinal is set. On a loss it shows player 2 as the
		/// winner, accepts a confirm release with no minimum time, and loads the menu.
		/// </summary>
		IEnumerator ToWinCards(bool playerWon, string lost, bool isFinal, bool isMerkel){

			FireworkManager.singleton.CloseFireworks();
		
		
			selectCanvas.SetActive(false);
			introLevel.SetActive(true);
			introBuilding.SetActive (false);
			if (playerWon) {
				dialog.sprite = dialogBlue;
				Character c = CharacterManager.singleton.GetChar(lost);
				rightBeat.sprite = c.beat;
				rightBeat.transform.localScale = Vector3.one;
				Character c1 = CharacterManager.singleton.GetChar(GameManager.singleton.p1id);
				dialText.sprite = c1.dialog;

				leftBeat.sprite = (isMerkel)? c1.alternateWin : c1.bigIcon;
				leftBeat.transform.localScale = Vector3.one;
				winCards.SetActive(true);
				AudioManager.singleton.PlayClipForStage("mx_win",true);
			

				float t = 0;
				while (t < 15) {
					t += Time.deltaTime;

					bool inp =  Input.GetKeyUp (KeyCode.C) || Input.GetKeyUp (KeyCode.V) ||
						Input.GetKeyUp (KeyCode.B) ||
							     Input.GetKeyUp (KeyCode.I) ||
							    Input.GetKeyUp (KeyCode.O) ||
								 Input.GetKeyUp (KeyCode.P);
					if (inp && t > .5f) {
						break;
					}
					yield return null;
				}

				winCards.SetActive(false);
				if (!isFinal) {
					GameManager.singleton.vsScreenCanvas.SetActive (true);
					// Opens the versus screen with the current p2id and starts the next match.
					VsScreen (true);
				} else {
					GameManager.singleton.LoadBackToMenu();

				}
			}
			else{
				dialog.sprite = dialogRed;
				Character c = CharacterManager.singleton.GetChar(GameManager.singleton.p2id);
				rightBeat.sprite = (isMerkel)? c.alternateWin : c.bigIcon;
				rightBeat.transform.localScale = new Vector3(-1,1,1);
				dialText.sprite = c.dialog;

				Character c1 = CharacterManager.singleton.GetChar(GameManager.singleton.p1id);
				leftBeat.sprite = c1.beat;
				leftBeat.transform.localScale = new Vector3(-1,1,1);
				winCards.SetActive(true);

				float t = 0;
				while (t < 15) {
					t += Time.deltaTime;

					bool inp =  Input.GetKeyUp (KeyCode.C) || Input.GetKeyUp (KeyCode.V) ||
						Input.GetKeyUp (KeyCode.B) ||
							     Input.GetKeyUp (KeyCode.I) ||
							    Input.GetKeyUp (KeyCode.O) ||
								 Input.GetKeyUp (KeyCode.P);
					if (inp) {
						t = 5000;
					}
					yield return null;
				}

				winCards.SetActive(false);
				GameManager.singleton.LoadBackToMenu();
			}
		}

		 /// <summary>
		 /// Builds the versus screen from GameManager's p1id and p2id. Each portrait plays its id
		 /// followed by "_vs", the outlines are hidden, the lighting starts, and isLoading is set
		 /// so MonitorSelect stays idle. When startMatch is true, GameManager starts the match.
		 /// </summary>
		 public void VsScreen(bool startMatch){

			introLevel.SetActive(true);

			Character c = CharacterManager.singleton.GetChar(GameManager.singleton.p2id);
			cardRight.sprite = c.cardRight;
			cardRight.gameObject.SetActive(true);
			xleft.Play ("x_idle");
			xright.Play ("x_idle");
			left_outline.enabled = false;
			right_outline.enabled = false;
			left_anim.enabled = true;
			left_anim.Play (GameManager.singleton.p1id+"_vs");

			rightCard.SetActive (true);
			rightBigPotrait.gameObject.SetActive (true);
			right_anim.enabled = true;
			right_anim.Play (GameManager.singleton.p2id+"_vs");
			vsLighting.SetActive (true);
			vsLightAnimator.Play ("vs_start");
			isLoading = true;
			AudioManager.singleton.PlayFX ("lighting", true);
			AudioManager.singleton.PlayClipForStage("mx_bf",true);
			if (startMatch) {
				GameManager.singleton.StartMatch ();
			}

		}

		/// <summary>
		/// Passes the sound on/off choice to AudioManager and swaps the option icon. In both cases
		/// it also disables distThunder.
		/// </summary>
		public void ChangeSound(bool has){
			AudioManager.singleton.ChangeVolume (has);
			soundOptions.sprite = (has) ? sound : noSound;
			AudioManager.singleton.distThunder.enabled = false;
		}

		void Awake(){
			singleton = this;
		}
	}
}
