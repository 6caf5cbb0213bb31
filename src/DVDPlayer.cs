using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Objects/DVDPlayer")]
public class DVDPlayer : MonoBehaviour
{
	string state = "STOP";
	public Motor dvdDisc; //CD on the DVD rom with angular momentum rotation (linked).
	public Motor dvdMotor; //Motor, typically a beveled rotation device (linked).
	public Disassemble dvdTray; //The tray part of the DVD rom, which slides out of the DVD rom.
	public Disassemble dvdDoor; //The tray door, which slides down the face of the DVD player (linked).
	public Disassemble dvdHead; //The actuator arm that moves over the spinning CD.
	public TextMesh dvdDisplay; //TextMesh display for the DVD player, which displays player status and a time counter.
	public AudioClip dvdOpenSound; //The sound of the DVD player opening the tray.
	public AudioClip dvdCloseSound; //The sound of the DVD player closing the tray.
	public AudioClip dvdPlaySound; //The sound of the dvd player detecting input and starting to play.
	private float discTime; //Private variable set to track the ellapsed time of what was played in the disc.
	bool canOn = true; //Set to true if the power button is viable (set to false for mechanical failure of DVD tray).
	private float buttonTime; //Private variable set to track the ellapsed time since state was changed to open, close, or play.
	private float dvdTrayOriPos; //Private variable set to track the original position of the DVD tray.
	private float dvdTrayTimeOffset; //Private variable set to calibrate the tray value with the door/tray/latch positions.
	private bool dvdAchievement;
	
	void Start ()
	{
		dvdTrayOriPos = dvdTray.transform.localPosition.z;
	}

	void FixedUpdate ()
	{
		if (!canOn) //If the DVD player can no longer be turned on, return.
		{
			return;
		}
		switch (state)
		{
			case "OFF": //DVD player is turned off.
			case "OFFOPEN":
				dvdDisplay.text = string.Empty;
				break;
			case "OPEN": //DVD tray, door, and display sequence for opening the tray.
				dvdDisplay.text = "O P E N";
				if (Time.time - buttonTime + dvdTrayTimeOffset < 1.0f)
				{
					dvdDoor.SendMessage("OnLinkedMovement", Time.time - buttonTime + dvdTrayTimeOffset, SendMessageOptions.DontRequireReceiver);
					dvdTray.SendMessage("OnLinkedMovement", Time.time - buttonTime + dvdTrayTimeOffset, SendMessageOptions.DontRequireReceiver);
					float trayDist = dvdTray.transform.localPosition.z - dvdTrayOriPos;
					dvdTray.SetDistanceMoved(trayDist);
				}
				break;
			case "CLOSE": //DVD tray, door, and display sequence for closing the tray.
				dvdDisplay.text = "C L O S E";
				if (Time.time - buttonTime < dvdTrayTimeOffset)
				{
					dvdDoor.SendMessage("OnLinkedMovement", 1 - (Time.time - buttonTime + 1 - dvdTrayTimeOffset), SendMessageOptions.DontRequireReceiver);
					dvdTray.SendMessage("OnLinkedMovement", 1 - (Time.time - buttonTime + 1 - dvdTrayTimeOffset), SendMessageOptions.DontRequireReceiver);
					float trayDist = dvdTray.transform.localPosition.z - dvdTrayOriPos;
					dvdTray.SetDistanceMoved(trayDist);
				}
				else
				{
					OnPlayButton(); //After closing, the DVD starts playing.
				}
				break;
			case "STOP": //State when the DVD rom is idle, will not play when clsoed. Displays the state as STOP.
				dvdDisplay.text = "S T O P";
				break;
			case "PLAY": //DVD state when playing a disc. Start a timer to display the amount of time that the DVD is playing a disc.
				if (Time.time - buttonTime < 2.0f)
				{
					dvdDisplay.text = "P L A Y";
					dvdHead.SendMessage("OnLinkedMovement", Time.time - buttonTime, SendMessageOptions.DontRequireReceiver);
				}
				else
				{
					discTime += Time.fixedDeltaTime;
					UpdateDiscTimeDisplay();
					if ((!this.dvdAchievement) && (discTime > 7200f))
					{
						AchievementManager.Instance.UnlockAchievement("MOVIE");
						this.dvdAchievement = true;
					}
				}
				break;
			case "PAUSE": //Disc is paused; the disc-time stops counting.
				if (Time.time - buttonTime < 2.0f)
				{
					dvdDisplay.text = "P A U S E";
				}
				else
				{
					UpdateDiscTimeDisplay(); //Continue to display the disc-time while paused.
				}
				break;
			case "PREV": //Skip to the previous track or scene while playing.
				if (Time.time - buttonTime < 2.0f)
				{
					dvdDisplay.text = "P R E V";
					discTime += Time.fixedDeltaTime; //Keep advancing the disc-time while the notification is displayed.
				}
				else
				{
					buttonTime = 0f; //Reset the button timer.
					state = "PLAY"; //Resume state of playing after the skip track notification is displayed.
				}
				break;
			case "NEXT": //Skip to the next track or scene while playing.
				if (Time.time - buttonTime < 2.0f)
				{
					dvdDisplay.text = "N E X T";
					discTime += Time.fixedDeltaTime;
				}
				else
				{
					buttonTime = 0f;
					state = "PLAY";
				}
				break;
		}
	}
	
	public void OnOpenButton() //Opens the DVD tray so that the user can change disc:
	{
		if (state == "STOP") //Open DVD rom and reset DVD timer to 0 if currently stopped.
		{
			discTime = 0; //Reset time to 0.
			state = "OPEN"; //Change state from "STOP" to "OPEN".
			buttonTime = Time.time; //Reset the ellapsed time of the trayDist (opening and closing the tray).
			dvdTrayTimeOffset = CalculateTrayTimeOffset(); //Offset the ellapsed time if tray is already partially opened/closed.
			GetComponent<AudioSource>().PlayOneShot(dvdOpenSound); //Plays a sound of a DVD tray opening.
		}
		else if (state == "OPEN") //If the stopped state while toggled open, close the tray.
		{
			state = "CLOSE"; //Change state from "OPEN" to "CLOSE".
			buttonTime = Time.time; //Reset the ellapsed time of the trayDist (opening and closing the tray).
			dvdTrayTimeOffset = CalculateTrayTimeOffset(); //Offset the ellapsed time if tray is already partially opened/closed.
			GetComponent<AudioSource>().PlayOneShot(dvdCloseSound); //Plays a sound of a DVD tray closing.
		}
	}
	
	public void OnPlayButton() //Plays the disc in the DVD rom.
	{
		if (state == "STOP" || state == "PREV" || state == "NEXT" || state == "PAUSE" || state == "CLOSE") //Plays the DVD disc as long as the disc was stopped (skipped, paused, or forced closed).
		{
			state = "PLAY"; //Change state from "STOP" to "PLAY".
			buttonTime = Time.time; //Set the ellapsed time of the button (resume starts played disc).
			if (!dvdMotor.on) //If the motor is off, play by forcing motor and disc turned on.
			{
				dvdMotor.OnLinkedTouch(true);
				dvdDisc.OnLinkedTouch(true);
			}
			GetComponent<AudioSource>().PlayOneShot(dvdPlaySound); //Plays a sound of the DVD player detecting player input (activating button).
		}
	}
	
	public void OnPauseButton() //Pauses or resumes the playing disc.
	{
		if (state == "PAUSE") //Resume playing the disc.
		{
			state = "PLAY"; //Change state from "PAUSE" to "PLAY".
			buttonTime = 0; //Set the ellapsed time of the button to 0
		}
		else if (state == "PLAY" || state == "PREV" || state == "NEXT") //Pause the playing disc.
		{
			state = "PAUSE"; //Change state from "PLAY" to "PAUSE".
			buttonTime = Time.time; //Set the ellapsed time of the button (pause the player).
		}
	}
	
	public void OnStopButton() //Stops playing the disc and return the cursor to the beginning of the disc.
	{
		if (state == "PLAY" || state == "PREV" || state == "NEXT" || state == "PAUSE") //Only stop if the disc was playing (stopped, skipped, or paused).
		{
			state = "STOP"; //Change state from "PLAY" to "STOP".
			discTime = 0f; //Reset disc time to 0.
			if (dvdMotor.on) //If the motor is on, try to set the state to stopped by turning the motor and disc off.
			{
				dvdMotor.OnLinkedTouch(false);
				dvdDisc.OnLinkedTouch(false);
			}
		}
	}
	
	public void OnPrevButton() //Plays the previous scene if the disc was playing.
	{
		if (state == "PLAY" || state == "NEXT") //Skip to the prev scene or disc in file system if playing.
		{
			state = "PREV"; //Change state from "PLAY" to "PREV".
			buttonTime = Time.time; //Set the ellapsed time of the button (show "prev" message for 2.0f before resuming).
		}
	}
	
	public void OnNextButton() //Plays the next scene if the disc was playing.
	{
		if (state == "PLAY" || state == "PREV") //Skip to the next scene or disc in file system if playing.
		{
			state = "NEXT"; //Change state from "PLAY" to "NEXT".
			buttonTime = Time.time; //Set the ellapsed time of the button (show "next" message for 2.0f before resuming).
		}
	}
	
	public void OnPowerButton(bool isOn) //Turns the DVD off and on.
	{
		if (isOn) //Turns the DVD player on.
		{
			state = (state == "OFFOPEN" ? "OPEN" : "STOP");
		}
		else //Turns the DVD player off.
		{
			discTime = 0f; //Reset disc time to 0.
			if (dvdMotor.on) //If the motor is on, try to set the state to stopped by turning the motor and disc off.
			{
				dvdMotor.OnLinkedTouch(false);
				dvdDisc.OnLinkedTouch(false);
			}
			state = (state == "OPEN" ? "OFFOPEN" : "OFF");
		}
	}
	
	public void OnLinkedDisassemble(DisassembleState distate) //Disables the DVD player once it is disassembled.
	{
		if (distate == DisassembleState.Disassembled)
		{
			dvdDisplay.text = string.Empty;
			if (dvdMotor.on) //If the motor is on, try to set the state to stopped by turning the motor and disc off.
			{
				dvdMotor.OnLinkedTouch(false);
				dvdDisc.OnLinkedTouch(false);
			}
			canOn = false; //Turing on the DVD player is disabled by mechanical failure.
		}
	}
	
	void UpdateDiscTimeDisplay() //Function to update time display of the playing disc in the DVD player.
	{
		int seconds = (int)discTime;
		dvdDisplay.text = string.Format("{0:D2} : {1:D2} : {2:D2}", seconds / 3600 % 99, seconds / 60 % 60, seconds % 60);
	}
	
	float CalculateTrayTimeOffset() //The function to offset the ellapsed time of what the tray position currently is.
	{
		LinkedMovementCurve lmc = dvdTray.GetComponent<LinkedMovementCurve>(); //Get the linked movement curve attached from dvdTray gameObject.
		AnimationCurve curve = lmc.curve; //Get curve from the linked movement.
		float trayDist = dvdTray.transform.localPosition.z - dvdTrayOriPos; //Calculate distance between tray current position and original tray position.
		float timeOffset = 1 - curve.Evaluate((2.5f - trayDist) / 2.5f);
		return timeOffset; //Returns the time to offset the tray positions according to curve.
	} //End of CalculateTrayTimeOffset() function.
} //End of class DVDPlayer
