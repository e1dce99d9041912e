/*
 * Game-over panel that lists the three assigned mission rows and shows the multiplier progress
 * bar. Open fills each row from BravoMissionManager by slot index, and fills them again whenever a
 * refresh is forced; the title is hidden in pause mode. Each row's NewMissionAssignedEvent
 * triggers RefreshMultiplier, which updates the xN labels and the bar and plays
 * newMultiplierLevelSound when progress falls back.
 */
using UnityEngine;

public class GameOverMissionsPanel : GameOverPanel
{
	public MissionsMenuRow[] missionRows;
	public ExperienceBar progressBar;
	public int levelForNormalMissions;
	public int levelForAdvancedMissions;
	public BravoText previousMultiplier;
	public BravoText nextMultiplier;

	public bool pauseMode;

	public AudioClip newMultiplierLevelSound;

	/// <summary>
	/// Open sets OPENING; the two tween-style callbacks set OPENED and CLOSED.
	/// </summary>
	private enum STATE
	{
		OPENING,
		OPENED,
		CLOSING,
		CLOSED
	}

	private Vector3 originalPosition;
	private STATE state = STATE.CLOSED;
	/// <summary>
	/// Last bar fraction shown, starting at 0; a lower new value triggers the level sound.
	/// </summary>
	private float oldMultiplierProgress;


	void Awake()
	{
		originalPosition = transform.localPosition;
	}

	void OnEnable()
	{
		// Rows 0 to 2 are wired by index, so missionRows needs at least three entries.
		missionRows[0].NewMissionAssignedEvent += NewMissionAssignedHandler;
		missionRows[1].NewMissionAssignedEvent += NewMissionAssignedHandler;
		missionRows[2].NewMissionAssignedEvent += NewMissionAssignedHandler;
	}

	void OnDisable()
	{
		missionRows[0].NewMissionAssignedEvent -= NewMissionAssignedHandler;
		missionRows[1].NewMissionAssignedEvent -= NewMissionAssignedHandler;
		missionRows[2].NewMissionAssignedEvent -= NewMissionAssignedHandler;
	}

	public override void Open(bool _forceRefresh = false)
	{
		// _forceRefresh reruns the row setup even after the first open.
		if (!opened || _forceRefresh)
		{
			this.gameObject.SetActive(true);
			opened = true;
			state = STATE.OPENING;
			InitializeMissionsRows();
			title.gameObject.SetActive(!pauseMode);
		}
	}

	private void OnOpeningComplete(AbstractTween obj)
	{
		state = STATE.OPENED;
	}

	private void OnClosingComplete(AbstractTween obj)
	{
		state = STATE.CLOSED;
	}

	private void InitializeMissionsRows()
	{
		// Each row receives the missions assigned to its own slot index.
		missionRows[0].Initialize(BravoMissionManager.Instance.GetAssignedMissions(0), 0, false);
		missionRows[1].Initialize(BravoMissionManager.Instance.GetAssignedMissions(1), 1, false);
		missionRows[2].Initialize(BravoMissionManager.Instance.GetAssignedMissions(2), 2, false);
	}

	/// <summary>
	/// Example with levelForNormalMissions 5 and levelForAdvancedMissions 10: rank 7 gives NORMAL,
	/// rank 12 gives ADVANCED and rank 3 gives BASIC.
	/// </summary>
	private BravoMission.GLOBAL_DIFFICULTY GetMissionCategoryForPlayerLevel()
	{
		BravoMission.GLOBAL_DIFFICULTY category = BravoMission.GLOBAL_DIFFICULTY.BASIC;
		int playerRank = (int) Blackboard.Instance.GetComponent<ExperienceModule>().GetRank(Blackboard.Instance.saveData.playerExperience);

		// The higher ADVANCED threshold is checked first, then the NORMAL one.
		if (playerRank >= levelForAdvancedMissions)
		{
			category = BravoMission.GLOBAL_DIFFICULTY.ADVANCED;
		}
		else if (playerRank >= levelForNormalMissions)
		{
			category = BravoMission.GLOBAL_DIFFICULTY.NORMAL;
		}

		return category;
	}

	private void RefreshMultiplier()
	{

		// The rank is floored, so a rank of 3.6 shows x3 and x4.
		int multiplier = Mathf.FloorToInt(Blackboard.Instance.multiplierXPModule.GetRank(Blackboard.Instance.saveData.currentMuliplierXP));
		int nextMultiplierValue = multiplier + 1;
		
		previousMultiplier.SetText("x" + multiplier);
		nextMultiplier.SetText("x" + nextMultiplierValue);

		// Zero XP shows an empty bar and leaves oldMultiplierProgress unchanged.
		if (Blackboard.Instance.saveData.currentMuliplierXP == 0)
		{
			progressBar.SetPercentage(0);
		}
		else
		{
			// Subtracts the XP of level 1, then divides by the XP that multiplierXPModule returns
			// for the next multiplier value.
			float levelXP = Blackboard.Instance.saveData.currentMuliplierXP - Blackboard.Instance.multiplierXPModule.GetLevelExp(1);
			float levelProgress = levelXP / Blackboard.Instance.multiplierXPModule.GetLevelExp(nextMultiplierValue);
			
			if (levelProgress < oldMultiplierProgress)
			{
				SoundManager.Instance.Play2DSound(newMultiplierLevelSound);
			}	

			oldMultiplierProgress = levelProgress;
			
			progressBar.SetPercentage(levelProgress);
		}		
	}

	private void NewMissionAssignedHandler(BravoMission _mission)
	{
		RefreshMultiplier();
	}
} 
