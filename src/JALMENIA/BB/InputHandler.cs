/*
 * Reads one player's buttons every physics step and sends them either to the selection screens or
 * to a StateManager. FixedUpdate polls the buttons, calls SelectScreen until gameStarted is set,
 * and after that calls UpdateStates and then states.Tick. The underscore-prefixed flags keep the
 * previous step's values, so a held button acts only once until it is released; SelectScreen and
 * UpdateStates share these flags. CloseInput and EnableInput pause and resume this loop through
 * loading and gameStarted.
 */
using UnityEngine;

namespace JALMENIA.BB
{
	public class InputHandler : MonoBehaviour
	{

		/// <summary>
		/// Appended to every button name, so "1" turns "up" into "up1"; SelectScreen treats only
		/// the exact value "1" as player one.
		/// </summary>
		public string playerInput;
		public bool isArcade;

		bool up, down, left, right;
		/// <summary>
		/// Previous-step copies; an action fires only when a button goes from false to true.
		/// </summary>
		bool _up, _down, _left, _right;
		bool inp1, inp2, inp3, jump, crouch;
		bool _inp1, _inp2, _inp3;

		string u = "up";
		string d = "down";
		string l = "left";
		string r = "right";
		string a1 = "Fire1";
		string a2 = "Fire2";
		string a3 = "Fire3";

		public StateManager states;
		public bool loading;
		public bool gameStarted;

		string CombineInput(string inp){
			return inp + playerInput;
		}

		string CombineInput2(string inp){
			// Always appends "2", whatever playerInput is, so "Fire1" becomes "Fire12"; arcade
			// mode uses this to read a second button set.
			return inp + "2";
		}

		void FixedUpdate ()
		{
			if(loading)
				return;

			if(!isArcade){
				GetInput ();
			}
			else{
				GetInputArcade ();
			}

			if(!gameStarted){
				SelectScreen ();
				return;
			}
			
			UpdateStates ();
			states.Tick ();

		}

		/// <summary>
		/// Drives the mode, character and stage selection screens from the current input
		/// </summary>
		void SelectScreen(){

			SelectScreenManager s = SelectScreenManager.singleton;

			bool p1 = (playerInput == "1");

			if(s.introAnim)
				return;

			if(s.inIntroScene){
				if(inp1 || inp2 || inp3){
					s.SelectMode ();
					// Marking all three buttons as already held means the button that picked the
					// mode must be released before it can pick a character.
					_inp1 = true;
					_inp2 = true;
					_inp3 = true;
				}
				else{
					if(!_left && left){
						s.ChangeMode (false);
						_left = true;
					}
					_left = left;

					if(!_right && right){
						s.ChangeMode (true);
						_right = true;
					}
					_right = right;
				}


				return;
			}

			// In arcade mode this handler takes the first-player branch whatever its playerInput
			// is.
			if(p1 || isArcade){
				if(s.pl1Selected){
					// Handle level selecting here
					if(!_inp1 && inp1){
						s.SelectLevel ();
						_inp1 = true;
						return;
					}
					// The buttons are tested in order, and the first new press returns, so each
					// step calls SelectLevel at most once.
					_inp1 = inp1;
					if(!_inp2 && inp2){
						s.SelectLevel ();
						_inp2 = true;
						return;
					}
					_inp2 = inp2;
					if(!_inp3 && inp3){
						s.SelectLevel ();
						_inp3 = true;
						return;
					}
					_inp3 = inp3;

					// Once a level is chosen, left and right stop cycling stages.
					if(s.levelSelected)
						return;

					if(!_left && left){
						s.ChangeStage (false);
						_left = true;
					}
					_left = left;

					if(!_right && right){
						s.ChangeStage (true);
						_right = true;
					}
					_right = right;
					return;
				}
			}
			else{
				if(s.pl2Selected){
					// Handle level selecting here
					if(!_inp1 && inp1){
						s.SelectLevel ();
						_inp1 = true;
						return;
					}
					_inp1 = inp1;
					if(!_inp2 && inp2){
						s.SelectLevel ();
						_inp2 = true;
						return;
					}
					_inp2 = inp2;
					if(!_inp3 && inp3){
						s.SelectLevel ();
						_inp3 = true;
						return;
					}
					_inp3 = inp3;

					if(s.levelSelected)
						return;

					if(!_left && left){
						s.ChangeStage (false);
						_left = true;
					}
					_left = left;

					if(!_right && right){
						s.ChangeStage (true);
						_right = true;
					}
					_right = right;

					return;
				}
			}

			if(!_inp1 && inp1){
				s.SelectCharacter (p1);
				_inp1 = true;
				return;
			}
			_inp1 = inp1;

			if(!_inp2 && inp2){
				s.SelectCharacter (p1);
				_inp2 = true;
				return;
			}
			_inp2 = inp2;
			if(!_inp3 && inp3){
				s.SelectCharacter (p1);
				_inp3 = true;
				return;
			}
			_inp3 = inp3;

			Vector2 tempDir = Vector2.zero;

			// Up gives y = -1 and left gives x = 1, so the selection grid moves opposite to the
			// sign of the direction.
			if(!_up && up){
				tempDir.y = -1;
				_up = true;
			}
			_up = up;

			if(!_down && down){
				tempDir.y = 1;
				_down = true;
			}
			_down = down;

			if(!_left && left){
				tempDir.x = 1;
				_left = true;
			}
			_left = left;

			if(!_right && right){
				tempDir.x = -1;
				_right = true;
			}
			_right = right;

			s.SelectNewCharacter (tempDir, p1);

			// Escape is read straight from the keyboard, not through the player's buttons, so any
			// handler reacts to it.
			if(Input.GetKey(KeyCode.Escape))
				s.BackToSelectMode ();
		}

		void GetInput ()
		{
			up = (Input.GetButton (CombineInput (u)));
			down = (Input.GetButton (CombineInput (d)));
			left = (Input.GetButton (CombineInput (l)));
			right = (Input.GetButton (CombineInput (r)));
			inp1 = (Input.GetButton (CombineInput (a1)));
			inp2 = (Input.GetButton (CombineInput (a2)));
			inp3 = (Input.GetButton (CombineInput (a3)));

			// Down wins over up, so jump and crouch are never both true.
			if(down){
				up = false;
			}
		}

		void GetInputArcade(){
			up = (Input.GetButton (CombineInput (u)) || Input.GetButton(CombineInput2(u)));
			down = (Input.GetButton (CombineInput (d)) || Input.GetButton(CombineInput2(d)));
			left = (Input.GetButton (CombineInput (l)) || Input.GetButton(CombineInput2(l)));
			right = (Input.GetButton (CombineInput (r)) || Input.GetButton(CombineInput2(r)));
			inp1 = (Input.GetButton (CombineInput (a1)) || Input.GetButton(CombineInput2(a1)));
			inp2 = (Input.GetButton (CombineInput (a2)) || Input.GetButton(CombineInput2(a2)));
			inp3 = (Input.GetButton (CombineInput (a3)) || Input.GetButton(CombineInput2(a3)));

			// Down wins over up here too.
			if(down){
				up = false;
			}
		}

		void UpdateStates ()
		{
			// Perform various input pre-checks and logic
			// Call states.functions
			if(!states.onGround){
				// While airborne, jump and crouch are sent as false.
				up = false;
				down = false;
			}

			states.jump = up;
			states.crouch = down;

			states.moveRight = right;
			states.moveLeft = left;

			// states.inp1 is written only when the button was up in the previous step; while the
			// button stays held, the field is left as it is.
			if(!_inp1){
				states.inp1 = inp1;
				if(inp1)
					_inp1 = true;
			}

			if(!_inp2){
				states.inp2 = inp2;
				if(_inp2)
					_inp2 = true;
			}

			if(!_inp3){
				states.inp3 = inp3;
				if(inp3)
					_inp3 = true;
			}

			// Refreshed last so that the next step compares against this step's buttons.
			_inp1 = inp1;
			_inp2 = inp2;
			_inp3 = inp3;
		}

		public void CloseInput(){
			// Falls back to the StateManager on the same GameObject when none is assigned.
			if(states == null)
				states = GetComponent<StateManager> ();
			
			loading = true;
			gameStarted = false;
			states.Close ();
		}

		public void EnableInput(){
			loading = false;
			gameStarted = true;
			states.inputIsDisabled = false;
			// Re-enabling the component lets FixedUpdate run again if the component had been
			// disabled.
			this.enabled = true;
		}
	}

}
