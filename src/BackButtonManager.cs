/*
 * Keeps one finite-state machine whose current state decides what an Escape release does. Callers
 * switch states through ChangeState, and each frame Update runs the current state's Execute. The
 * first read of Instance finds the scene's component and builds every state object once, so
 * nothing runs until some script has read Instance. The getters below search the scene again on
 * every call and return null when the screen is absent.
 */
using UnityEngine;

//EL MENSAJE DEBE DE PROVENIR DE LA PANTALLA QUE SE ESTA VIENDO QUE ES NECESARIO LA ACCION DE ATRAS.

public class BackButtonManager : MonoBehaviour {
	
	/// <summary>
	/// Cached by the Instance getter and stays null until the first scene lookup succeeds.
	/// </summary>
	private static BackButtonManager instance;
	/// <summary>
	/// Created in Init, so it and the Fsm property are null until Instance has been read once.
	/// </summary>
	protected FSM<BackButtonManager> fsm;
	protected bool initialized = false;
	
	/// <summary>
	/// Public so other scripts can pass these to ChangeState; whatever the Inspector holds here is
	/// replaced by the objects Init creates.
	/// </summary>
	public MainMenuState mainMenuState;
	public OptionsMainMenuState optionsMainMenuState;
	public DailyRewardMainMenuState dailyRewardMainMenuState;
	public FacebookPopUpMainMenuState facebookPopUpMainMenuState;

	public UpgradesMainMenuState upgradesMainMenuState;
	public CustomizeMainMenuState customizeMainMenuState;
	public ShopMainMenuState shopMainMenuState;

	public GameState gameState;	
	public PausedGameState pausedGameState;
	public GameOverGameState gameOverGameState;

	public static BackButtonManager Instance
	{
		get	{
			if(instance == null){
				// instance is assigned before Init runs, so any read of Instance made while the
				// states are being built returns this object instead of searching again.
				instance = FindObjectOfType(typeof(BackButtonManager)) as BackButtonManager;
				if(instance != null)
					instance.Init();
			}
			
			// Reached only when no active BackButtonManager exists; null is still returned, so
			// each state's owner would also be null.
			if (instance == null){
				Debug.LogError("You must create a GameObject with Blackboard script attached to the scene");
			}
			
			return instance;
		}
	}

	public FSM<BackButtonManager> Fsm{
		get	{ 
			return this.fsm; 
		}
	}	

	void Init(){	
		// Guards against building a second FSM and replacing the state objects if Init is reached
		// again.
		if(!initialized){

			fsm = new FSM<BackButtonManager>(this);
			//MAIN MENU STATES
			mainMenuState = fsm.CreateFSMState<MainMenuState>();
			optionsMainMenuState = fsm.CreateFSMState<OptionsMainMenuState>();
			dailyRewardMainMenuState = fsm.CreateFSMState<DailyRewardMainMenuState>();
			facebookPopUpMainMenuState = fsm.CreateFSMState<FacebookPopUpMainMenuState>();
			upgradesMainMenuState = fsm.CreateFSMState<UpgradesMainMenuState>();
			customizeMainMenuState = fsm.CreateFSMState<CustomizeMainMenuState>();
			shopMainMenuState = fsm.CreateFSMState<ShopMainMenuState>();
			//GAME STATES
			gameState = fsm.CreateFSMState<GameState>();
			pausedGameState = fsm.CreateFSMState<PausedGameState>();
			gameOverGameState = fsm.CreateFSMState<GameOverGameState>();

			Debug.Log("Back Btn is Ready");

			initialized = true;
		}	
	}
	
	void Update(){
		// This component's own Update is not a path to Init, so it stays idle until something
		// reads Instance.
		if(initialized){
			fsm.Update();
		}
	}
	
	public void ChangeState(FSM<BackButtonManager>.FSMState _state){
		// Requests made before initialization are dropped, not queued.
		if(initialized){
			fsm.ChangeState(_state);
		}
	}

	/*----- MAINMENU STATE ------*/
	public MainMenu getMainMenu(){
		// GameObject.Find matches by name among active objects only, so a hidden or renamed menu
		// yields null.
		GameObject menu = GameObject.Find("MainMenu");
		if(menu != null){
			return menu.GetComponent<MainMenu>();
		}else
			return null;
	}

	public FacebookLogingPopupReminder getFacebookPopUp(){
		GameObject menu = GameObject.Find("FacebookPopUp");
		if(menu != null){
			return menu.GetComponent<FacebookLogingPopupReminder>();
		}else
			return null;
	}

	public UpgradesMenu getUpgradesMenu(){
		GameObject menu = GameObject.Find("UpgradesParent");
		if(menu != null){
			return menu.GetComponent<UpgradesMenu>();
		}else
			return null;			
	}

	public CustomizationMenu getCustomizationMenu(){
		GameObject menu = GameObject.Find("CustomizeParent");
		if(menu != null){
			return menu.GetComponent<CustomizationMenu>();
		}else
			return null;
	}

	public BravoShopPopUp getShopMenu(){
		// FindObjectOfType returns an active component of that type, or null when none is loaded.
		return FindObjectOfType<BravoShopPopUp>();
	}

	public RunbotDailyRewards getDailyReward(){
		return FindObjectOfType<RunbotDailyRewards>();
	}

	/*-------- GAME STATE --------*/
	public GameMode getGameMode(){
		return FindObjectOfType<GameMode>();
	}

	public GameObject getPauseButton(){
		return GameObject.Find("PauseButton");
	}

	public PauseMenu getPauseMenu(){
		return FindObjectOfType<PauseMenu>();
	}

}
