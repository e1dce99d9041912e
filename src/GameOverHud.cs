/*
 * Drives the game-over screen as a horizontal carousel of GameOverPanel objects with two shown at
 * once: the panel at panelIndex sits on the right and the one before it on the left. Open resets
 * the carousel to panels 0 and 1. The next and back buttons step two panels at a time by tweening
 * panels between the left anchor, the right anchor and offscreen positions. The last step relabels
 * the next button as retry and shows customize and exit. While Blackboard.Instance.firstTime is
 * set, the colliders of all active UIControls are switched off and one highlighted control is
 * re-enabled per step until the tutorial ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameOverHud : MonoBehaviour 
{
	public SpriteBorderButton backButton;
	public SpriteBorderButton customizeButton;
	public SpriteBorderButton nextButton;
	public SpriteBorderButton exitButton;
	public GameOverPanel[] gameOverPanels;
	public Transform leftSide;
	public Transform rightSide;
	public string retryKey;
	public string nextKey;
	public CustomSoftClip leftSoftClip;
	public CustomSoftClip rightSoftClip;
	public GameObject tutorialHelper;

	private bool updateLeftSoftClip;
	private bool updateRightSoftClip;
	private int nextButtonPressedCounter;
	/// <summary>
	/// Index of the right-hand visible panel; the left one is panelIndex - 1. Open sets it to 1.
	/// </summary>
	private int panelIndex;
	/// <summary>
	/// Controls whose colliders the tutorial switched off, so they can be re-enabled when it ends.
	/// </summary>
	List<UIControl> enabledUIControls = new List<UIControl>();

	void Awake ()
	{
		//we replace MissionPanel(instance) by another mission panel
		for (int i = 0; i < gameOverPanels.Length; ++i)
		{
			GameOverPanel f = gameOverPanels[i];
			if (f.name.Equals("MissionsPanel"))
			{
				// The clone starts 1500 units right of the right anchor and takes the original's
				// slot in the array, so every later move acts on the clone; the break limits this
				// to the first match.
				gameOverPanels[i] = Instantiate(gameOverPanels[i], rightSide.position + Vector3.right * 1500, Quaternion.identity) as GameOverPanel;
				gameOverPanels[i].name = "2 - MissionsPanel";
				// Puts the clone under the same parent as the first panel, alongside the other
				// carousel panels.
				gameOverPanels[i].transform.parent = gameOverPanels[0].transform.parent;
				break;
			}
		}

		// Hidden until LastPanel reveals it on the final step.
		exitButton.gameObject.SetActive(false);
	}

	void OnEnable()
	{
		Debug.Log("1234 OPEN");
		// Each handler added here is removed in OnDisable, so enabling the HUD repeatedly does not
		// stack duplicate subscriptions.
		backButton.onTouch += BackButtonHandler;
		customizeButton.onTouch += CustomizeButtonHandler;
		nextButton.onTouch += NextButtonHandler;
		exitButton.onTouch += ExitButtonHandler;
	}

	void OnDisable()
	{
		backButton.onTouch -= BackButtonHandler;
		customizeButton.onTouch -= CustomizeButtonHandler;
		nextButton.onTouch -= NextButtonHandler;
		exitButton.onTouch -= ExitButtonHandler;
	}

	// Update is called once per frame
	void Update ()
	{
	
	}


	private void BackButtonHandler(InputManager.TouchCollision _collisionInfo)
	{
		BackAction();
	}

	/// <summary>
	/// Undoes a next press by stepping back two panels. Example from panelIndex 5: the first move
	/// gives 4, with panels 3 and 4 on screen; the second gives 3, with panels 2 and 3, and pushes
	/// 4 offscreen to the right.
	/// </summary>
	public void BackAction()
	{
		//We must deactivate the back button manually if current panel is the third one (multiplier panel)
		if (panelIndex == 3)
		{
			// From index 3 the two moves land on the starting pair, panels 0 and 1, where the back
			// button has nothing left to undo.
			backButton.gameObject.SetActive(false);
		}
		else
		{
			// Leaving the last step restores the next label and hides customize and exit, undoing
			// LastPanel.
			NotInLastPanel();
		}
		
		MoveToPreviousPanel();
		MoveToPreviousPanel();//The multiplier panel must be offscreen when using this button too
	}

	/// <summary>
	/// Example with six panels: Open leaves index 1. The first press shows back and moves to 3. The
	/// second press finds 3 == 6 - 3, switches to the retry layout and moves to 5. The third press
	/// finds 5 &gt;= 5 and retries instead of moving.
	/// </summary>
	private void NextButtonHandler(InputManager.TouchCollision _collisionInfo)
	{
		if (InLastSection())
		{
			LastPanel();
		}
		else if (NoMorePanels())
		{
			EnableRetry(null);
		}
		else
		{
			backButton.gameObject.SetActive(true);
		}

		// Checked once before both moves; each MoveToNextPanel reads panelIndex + 1, so the pair
		// of moves needs two more panels past the current one.
		if (!NoMorePanels())
		{
			MoveToNextPanel();
			MoveToNextPanel();//When you are in the multiplier panel(centered) you press the next button, so the missions panel(that was on the right) must go on the left and the upgrades panel(that was on the right too after move one) must be centered but on the right to be visible.
		}

		// During the tutorial each press disables all active controls again. It then unlocks only
		// the next button while the index is below 5; after that, the buy button of the object
		// named EnergyPowerCore becomes the target.
		if (Blackboard.Instance.firstTime)
		{
			DisableButtonsForTutorial();
			if (panelIndex < 5)
			{
				EnableButton(nextButton);
			}
			else
			{
				GameObject facebook = GameObject.Find("EnergyPowerCore");
				if(facebook != null)
				{
					RunbotShopItem item = facebook.GetComponent<RunbotShopItem>();
					EnableButton(item.buyButton);
					// This handler stays subscribed; the firstTime check makes later presses do
					// nothing once the tutorial has ended.
					item.buyButton.onTouch += delegate(InputManager.TouchCollision _collisionInfo1) {	
						if (Blackboard.Instance.firstTime)
						{
							EndTutorial();
						}
					};	
				}
				else
				{
					// If that object is absent, the tutorial ends at once so the player is not
					// left with every control disabled.
					EndTutorial();
				}
			}
		}
	}

	/// <summary>
	/// Needs panelIndex &gt;= 1 and panelIndex + 1 inside the array. Example at index 1: panel 0
	/// slides off to the left, panel 1 moves to the left anchor, panel 2 to the right anchor, and
	/// the index becomes 2.
	/// </summary>
	private void MoveToNextPanel()
	{
		PutOutsideLeft(gameOverPanels[panelIndex - 1], 0);
		PutOnLeft(gameOverPanels[panelIndex], 0);
		PutOnRight(gameOverPanels[panelIndex + 1], 0);
		
		panelIndex++;
		// Open runs on both visible panels after every move, so panel setup has to tolerate
		// repeated calls.
		gameOverPanels[panelIndex].Open(false);
		gameOverPanels[panelIndex - 1].Open(false);
	}

	private void MoveToPreviousPanel()
	{
		// Decrements before reading panelIndex - 1, so it needs panelIndex >= 2 on entry.
		panelIndex--;
		PutOnLeft(gameOverPanels[panelIndex - 1], 0);
		PutOnRight(gameOverPanels[panelIndex], 0);
		PutOutsideRight(gameOverPanels[panelIndex + 1], 0);
		gameOverPanels[panelIndex - 1].Open(false);
		gameOverPanels[panelIndex].Open(false);
	}

	/// <summary>
	/// Takes a touch argument only to match the button handler shape; NextButtonHandler passes
	/// null.
	/// </summary>
	private void EnableRetry(InputManager.TouchCollision _collisionInfo)
	{
		GameMode.Instance.Retry(true);
		// The HUD hides itself after handing control to GameMode, as the customize and exit
		// handlers also do.
		this.gameObject.SetActive(false);
	}

	private void CustomizeButtonHandler(InputManager.TouchCollision _collisionInfo)
	{
		GameMode.Instance.ExitGame("Customize", true);
		this.gameObject.SetActive(false);
	}

	private void ExitButtonHandler(InputManager.TouchCollision _collisionInfo)
	{
		GameMode.Instance.ExitGame("MainMenu", true);
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Resets the carousel to its first pair whatever the previous state. Back reappears on the
	/// first next press, and customize appears in LastPanel.
	/// </summary>
	public void Open()
	{
		Debug.Log("123 OPEN");
		this.gameObject.SetActive(true);
		customizeButton.gameObject.SetActive(false);
		backButton.gameObject.SetActive(false);
		GameOverPanel p1 = gameOverPanels[0];
		GameOverPanel p2 = gameOverPanels[1];
		PutOnLeft(p1, 0);
		PutOnRight(p2, 0);
		p1.Open();
		p2.Open();
		panelIndex = 1;

		if (Blackboard.Instance.firstTime)
		{
			DisableButtonsForTutorial();
			EnableButton(nextButton);
		}
	}

	private void LastPanel()
	{
		// Switches the localized key of the next button's label to retryKey, so the same button
		// now reads as retry; NotInLastPanel switches it back.
		nextButton.GetComponentInChildren<BravoText>().SetKey(retryKey);
		customizeButton.gameObject.SetActive(true);
		exitButton.gameObject.SetActive(true);
	}

	private void NotInLastPanel()
	{
		nextButton.GetComponentInChildren<BravoText>().SetKey(nextKey);
		customizeButton.gameObject.SetActive(false);
		exitButton.gameObject.SetActive(false);
	}

	private void PutOnLeft(GameOverPanel _panel, float _time)
	{
		// Tweens already running on the panel are killed first, so a quick second press retargets
		// the panel instead of leaving two tweens fighting over its position.
		Go.killAllTweensWithTarget(_panel.transform);
		Go.to(_panel.transform, .3f, new TweenConfig().vector3Prop("position", leftSide.position).onComplete(delegate(AbstractTween obj) 
		{	
			this.updateLeftSoftClip = false;
			// When the 0.3 second tween finishes, EndMoving clears moving and lets soft-clipped
			// panels refresh their clip one last time.
			_panel.EndMoving();
		}));
		// Panels with a soft clip update it every frame while this flag is true.
		_panel.moving = true;
	}

	private void PutOnRight(GameOverPanel _panel, float _time)
	{
		Go.killAllTweensWithTarget(_panel.transform);
		Go.to(_panel.transform, .3f, new TweenConfig().vector3Prop("position", rightSide.position).onComplete(delegate(AbstractTween obj) 
		{	
			this.updateRightSoftClip = false;
			_panel.EndMoving();
		}));
		_panel.moving = true;
	}

	private void PutOutsideLeft(GameOverPanel _panel, float _time)
	{
		// The target is 1500 units left of the left anchor, the same offset Awake uses on the
		// right for the cloned missions panel.
		Vector3 position = leftSide.position + (Vector3.left * 1500f);
		Go.killAllTweensWithTarget(_panel.transform);
		Go.to(_panel.transform, .3f, new TweenConfig().vector3Prop("position", position).onComplete(delegate(AbstractTween obj) 
		{	
			this.updateLeftSoftClip = false;
			_panel.EndMoving();
		}));
		
		_panel.moving = true;
	}

	private void PutOutsideRight(GameOverPanel _panel, float _time)
	{
		Vector3 position = rightSide.position + (Vector3.right * 1500f);
		Go.killAllTweensWithTarget(_panel.transform);
		Go.to(_panel.transform, .3f, new TweenConfig().vector3Prop("position", position).onComplete(delegate(AbstractTween obj) 
		{	
			this.updateRightSoftClip = false;
			_panel.EndMoving();
		}));
		_panel.moving = true;
	}

	private bool InLastSection()
	{
		//We must add one more panel in case the player decides to use the "back" button
		return panelIndex == gameOverPanels.Length - 3;
	}

	private bool NoMorePanels()
	{
		// Index Length - 1 means the final panel is already on the right, so no further move is
		// possible.
		return panelIndex >= (gameOverPanels.Length - 1);
	}

	private void DisableButtonsForTutorial()
	{
		// Only controls active at this moment are recorded and disabled, so controls activated
		// later stay clickable.
		Object[] objs = Object.FindObjectsOfType(typeof(UIControl));
		foreach (Object o in objs)
		{
			UIControl c = o as UIControl;
			if (c.gameObject.activeSelf)
			{
				enabledUIControls.Add(c);
				c.collider.enabled = false;
			}
		}
	}

	private void RestoreButtonsAfterTutorial()
	{
		foreach (UIControl c in enabledUIControls)
		{
			c.collider.enabled = true;
		}

		enabledUIControls.Clear();
		// Restores the colliders switched off by DisableButtonsForTutorial, hides the helper and
		// clears firstTime.
		this.enabledUIControls = null;
		tutorialHelper.gameObject.SetActive(false);
		Blackboard.Instance.firstTime = false;
	}

	private void EnableButton(UIControl _controlToEnable)
	{
		// Unlocks one control and drops it from the restore list. The helper moves to the
		// control's x and y, keeping its own z, and is parented to the control so it follows it.
		_controlToEnable.collider.enabled = true;
		enabledUIControls.Remove(_controlToEnable);
		tutorialHelper.gameObject.SetActive(true);
		tutorialHelper.transform.position = new Vector3(_controlToEnable.transform.position.x, _controlToEnable.transform.position.y, tutorialHelper.transform.position.z);
		tutorialHelper.transform.parent = _controlToEnable.transform;
	}

	private void EndTutorial()
	{
		Blackboard.Instance.firstTime = false;
		tutorialHelper.gameObject.SetActive(false);
		// Restore repeats the flag and helper steps and also re-enables the stored colliders.
		RestoreButtonsAfterTutorial();
	}
}
