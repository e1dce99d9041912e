/*
 * Drives one pooled track segment. EnableModule activates it, turns it to follow the previous
 * module (plus or minus 90 degrees at corners) and moves it to the attach point. It also disables
 * the module two links back, so only a short chain stays active, and then fills the module from a
 * preset chosen by difficulty. DisableModule undoes this: it re-enables parts hidden for a corner,
 * returns obstacles and items to their pools and reports back to ModulesManager. Presets are kept
 * as a sorted list of names resolved through ModulesManager, and the editor-facing methods build,
 * copy and lay out those presets.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class Module : MonoBehaviour {

	/// <summary>
	/// Left and Right turn the next module by 90 degrees; Both marks a piece whose next positions
	/// must be requested one side at a time.
	/// </summary>
	public enum CORNER_TYPE : int
	{
		None,
		Both,
		Left,
		Right
	}

	public string moduleId;
	/// <summary>
	/// Extent along the game direction. It sets the next attach point, the cap on the last column's
	/// offset and the number of flying item rows.
	/// </summary>
	public float length;
	public ModulesManager.ZONE transitionZone;
	public bool hasFallTrigger;
	public CORNER_TYPE cornerType;
	public Preset[] presetsToAdd;
	public int minimumDifficulty;
	/// <summary>
	/// Disabled together with this module in play mode; in edit mode it is destroyed instead.
	/// </summary>
	[HideInInspector]
	public Module extraPreviousModule;
	/// <summary>
	/// Preset names resolved through ModulesManager.GetLoadedPreset; LoadPreset takes an index into
	/// this list.
	/// </summary>
	[HideInInspector]
	public List<string> presets = new List<string>();
    public float weight = 1f;
	[HideInInspector]
	public bool itemsFreeMove;
    public string nightScene = "GameNight";
	[HideInInspector]
	public int selectedPresetIndex = -1;
    [HideInInspector]
    public int previousSelectedPresetIndex = -1;

	private Transform myTransform;
	private Module previousModule;
	/// <summary>
	/// Parts of this module switched off when a Both-corner module was attached after it;
	/// DisableModule switches them back on.
	/// </summary>
	private List<GameObject> disabledPartsForCorner = new List<GameObject>();

	/// <summary>
	/// Can hold null entries, because PlaceObstacle returns null for disabled cells or prefabs
	/// without the script.
	/// </summary>
	[HideInInspector]
	public List<AbstractTrackElement> obstacles = new List<AbstractTrackElement>();
	[HideInInspector]
    public List<AbstractItem> items = new List<AbstractItem>();

	/// <summary>
	/// Null when obstacles were requested but no preset matched; flying mode leaves it unchanged.
	/// </summary>
	public Preset CurrentLoadedPreset { get; protected set; }

    private void Awake()
	{
		myTransform = transform;
	}

	public bool IsInUse()
	{
		return gameObject.activeSelf;
	}

	/// <summary>
	/// Rotation and position are set before the fall trigger is spawned, because the trigger's spot
	/// comes from GetNextModuleAttachPosition, which reads the current transform.
	/// </summary>
	public virtual void EnableModule(Module _previousModule, Vector3 _attachPosition, CORNER_TYPE _corner, bool _generateObstacles, Preset _noRandomPreset = null)
	{
		gameObject.SetActive(true);

		if (_previousModule != null)
		{
			previousModule = _previousModule;

            // Keeps the active chain short: with modules A and B followed by this one, enabling
            // this module disables A. The self check covers a pool that hands back the very module
            // sitting two links back.
            if (_previousModule.GetPreviousModule() != null && _previousModule.GetPreviousModule().GetPreviousModule() != null)
            {
                Module prePreviousModule = _previousModule.GetPreviousModule().GetPreviousModule();
                if (prePreviousModule != this)
                {
                    prePreviousModule.DisableModule();
                }
                else
                {
                    Debug.LogError("[ERROR] Rare case, we can not disable previoius.previous module because is equal to this");
                }
                    
            }
				

			Vector3 targetForwardDirection = _previousModule.transform.forward;

			// Roofs modules ignore the previous module's heading and use the shared final
			// orientation, which a corner can still rotate.
			if (transitionZone == ModulesManager.ZONE.ROOFS)
			{
				targetForwardDirection = ModulesManager.specialFinalModuleOrientation;
			}

			// use the correct corner piece
			if (_corner == CORNER_TYPE.Right)
			{
				targetForwardDirection = Quaternion.Euler(new Vector3(0,90f,0)) * targetForwardDirection;
			}
			else if (_corner == CORNER_TYPE.Left)
			{
				targetForwardDirection = Quaternion.Euler(new Vector3(0,-90f,0)) * targetForwardDirection;
			}

			transform.forward = targetForwardDirection;
		}
		else
		{
			Debug.LogWarning("No previous module for this module: " + gameObject.name);
		}
		
		transform.position = _attachPosition;

		if (hasFallTrigger)
		{
            if (Application.isPlaying)
            {
                Pool pool = PoolManager.Instance.GetPool(ModulesManager.Instance.fallKillTrigger, true);
                // Places the trigger 4 units below the far end of this module, using the rotation
                // just applied.
                pool.GetElement(GetNextModuleAttachPosition() + myTransform.up * -4.0f, myTransform.rotation);
            }
		}

		PlaceObstaclesAndItems(_generateObstacles, _noRandomPreset);

		// Only the first ModuleEnterTrigger found among the children is reset.
		ModuleEnterTrigger triggers = GetComponentInChildren<ModuleEnterTrigger>();
		if (triggers != null)
			triggers.Reset();

		// Hidden parts are recorded on the previous module, so they come back when that module is
		// disabled, not this one.
		if (cornerType == CORNER_TYPE.Both && _previousModule != null)
		{
			DisableForCorners[] disableForCorners = _previousModule.GetComponentsInChildren<DisableForCorners>();

			foreach (DisableForCorners disable in disableForCorners)
			{
				_previousModule.disabledPartsForCorner.Add(disable.ToggleOff());				
			}
		}
	}

    /// <summary>
    /// Places the generated obstacles into the newly created module.
    /// </summary>
    /// <param name="_obstacles">If false, only flying items are generated.</param>
    /// <param name="_noRandomPreset">Preset to place in the module, if null then pick random.</param>
    public void PlaceObstaclesAndItems(bool _obstacles, Preset _noRandomPreset = null)
    {
        if (_obstacles)
        {
            Preset selected = null;

            if(_noRandomPreset == null)
                selected = GetRandomPreset((int)GameMode.Instance.difficulty.currentValue);
            else
                selected = _noRandomPreset;
            
            if (selected != null)
            {
                InstantiatePreset(selected);
                GenerateItems(selected, false);
            }

            // Assigned even when null, so the property never keeps a preset from an earlier use of
            // this pooled module.
            CurrentLoadedPreset = selected;
        }
        else
        {
            // Flying mode places items along the module without reading any preset.
            GenerateItems(null, true);
        }
    }

	public void DisableModule()
	{
		// The guard turns repeated or recursive calls into no-ops once the module is inactive.
		if (gameObject.activeSelf)
		{
			if (disabledPartsForCorner.Count > 0)
			{
				foreach (GameObject disabledElement in disabledPartsForCorner)
				{
					disabledElement.SetActive(true);
				}

				disabledPartsForCorner.Clear();
            }

            gameObject.SetActive(false);

            if (extraPreviousModule != null)
            {
                if(Application.isPlaying)
                {
                    // The recursion stops at any module that is already inactive, because of the
                    // activeSelf guard.
                    extraPreviousModule.DisableModule();
                    extraPreviousModule = null;
                }
                else
                {
                    DestroyImmediate(extraPreviousModule.gameObject);
                }
            }

			// Obstacles and items are returned before ModulesManager is told, and the previous
			// link is dropped last.
			ResetModule();

			ModulesManager.Instance.DisableModule(this);

			previousModule = null;
		}
	}

	/// <summary>
	/// Straight modules use the manager's global GameDirection rather than this module's forward.
	/// The Left and Right sides read marker transforms on a CornerObstacle child, which must exist.
	/// </summary>
	public virtual Vector3 GetNextModuleAttachPosition(CORNER_TYPE _corner = CORNER_TYPE.None)
	{
		Vector3 position = Vector3.zero;

		if (_corner == CORNER_TYPE.None)
		{
			position = transform.position +  ModulesManager.Instance.GameDirection * length;
		}
		else if (_corner == CORNER_TYPE.Left)
		{
			CornerObstacle cornerObstacle = transform.GetComponentInChildren<CornerObstacle>();
			position = cornerObstacle.nextModuleLeftPosition.position;
		}
		else if (_corner == CORNER_TYPE.Right)
		{
			CornerObstacle cornerObstacle = transform.GetComponentInChildren<CornerObstacle>();
			position = cornerObstacle.nextModuleRightPosition.position;
		}
        else if (_corner == CORNER_TYPE.Both)
        {
            // After logging, Both returns Vector3.zero.
            Debug.LogError("[ERROR] You can not use Corner = Both to get next module position, call this method two times with left and right instead");            
        }

		return position;
	}

	public Module GetPreviousModule()
	{
		return previousModule;
	}

	/// <summary>
	/// Spaces columns evenly and centres the cells on a middle lane. With separation 5 and three
	/// columns, the offsets are 0, 5 and 10, and the cells get cellIndex -1, 0, 1 and so on.
	/// </summary>
	public void CalculateDefaultColumnPositions(Preset _preset)
	{
		for (int i = 0; i < _preset.columns.Count; i++)
        {
            _preset.columns[i].columnAxisOffset = ModulesManager.Instance.obstaclesRowSeparation * i;
            
            for(int t =0; t < _preset.columns[i].cells.Length; t++)
            {
                _preset.columns[i].cells[t].cellIndex = t - 1;
            }
        }
	}

	/// <summary>
	/// Gets an obstacle from the obstacle pool, places it at the cell position inside the module and configures its fields from the cell values.
	/// </summary>
	/// <returns>Placed obstacle, or null if the cell is disabled or the prefab has no obstacle script.</returns>
	/// <param name="_cell">Cell holding the obstacle prefab.</param>
	/// <param name="_column">Column of the cell.</param>
	private AbstractTrackElement PlaceObstacle(Cell _cell, Column _column)
	{
        AbstractTrackElement poolOriginalPrefab = _cell.obstacle.GetComponent<AbstractTrackElement>();

        // The disabled check comes after the prefab lookup, so _cell.obstacle must be set even for
        // a disabled cell.
        if (_cell.disabled)
        {
            return null;
        }
        
		if (poolOriginalPrefab == null)
		{
			Debug.LogError("The obstacle: " + _cell.obstacle.name + " must have the script Obstacle attached");
            return null;
		}

        // The pooled instance is parented before its world position is set, so the identity
        // localRotation lines it up with this module.
        AbstractTrackElement instancedObstacle = ModulesManager.Instance.GetObstacleFromPool(_cell.obstacle.GetComponent<AbstractTrackElement>());
        Transform instancedObstacleTransform = instancedObstacle.transform;

        // set parents
        if (Application.isPlaying)
            instancedObstacleTransform.parent = myTransform;
        else
            instancedObstacleTransform.parent = transform;

        // set local transform
        instancedObstacleTransform.position = _cell.GetPosition(this, _column);
        instancedObstacleTransform.localRotation = Quaternion.identity;

        // configure all configurable fields
        FieldInfo[] fieldInfo = poolOriginalPrefab.GetType().GetFields();

        // Reflection covers every public field of the prefab's concrete type. Vector3 fields are
        // always overwritten and get zero when the cell has no entry. Float fields change only
        // when a nonzero value is stored, so otherwise the pooled instance keeps the float it
        // already had.
        foreach (FieldInfo field in fieldInfo)
        {
            if (field.FieldType == typeof(Vector3))
            {
                field.SetValue(instancedObstacle, _cell.GetVectorValue(field.Name));
            }
            else if (field.FieldType == typeof(float))
            {
                if (_cell.GetFloatValue(field.Name) != 0f)
                    field.SetValue(instancedObstacle, _cell.GetFloatValue(field.Name));
            }
        }

        // Initialize runs after the fields are written, so it sees the cell's values.
        instancedObstacle.Initialize();
        return instancedObstacle;
	}

	/// <summary>
	/// Returns false when any collider on a layer that is not excluded lies within
	/// securityObstacleRadius of the point.
	/// </summary>
	public bool IsValidBoundaries(Vector3 _obstaclePosition)
    {
        bool valid = true;

        // layers ignored by the overlap check
        int ignoreRaycast = LayerMask.NameToLayer("Ignore Raycast");
        int floor = LayerMask.NameToLayer("Floor");
        int obstacle = LayerMask.NameToLayer("Obstacle");
        int autoshoot = LayerMask.NameToLayer("AutoShoot");
        int player = LayerMask.NameToLayer("Player");
        int change = LayerMask.NameToLayer("ChangeColor");
        // Each layer name becomes one bit; inverting the mask makes the overlap test check every
        // other layer.
        int layerMask = ~((1 << ignoreRaycast) | (1 << floor) | (1 << obstacle) | (1 << autoshoot) | (1 << player) | (1 << change));

        // there is already colliders in this position in other objects not connected to the cell system.
        if (Physics.OverlapSphere(_obstaclePosition, ModulesManager.Instance.securityObstacleRadius, layerMask).Length >= 1)
            valid = false;

        return valid;
    }

	/// <summary>
	/// Disables items using this module's name, then empties both lists so the next EnableModule
	/// starts from nothing.
	/// </summary>
	public void ResetModule()
	{
        DisableAllObstacles();

        foreach (AbstractItem item in items)
        {
            if(item != null)
                item.Disable(this.name);
        }
            

        items.Clear();
	}

    public void DisableAllObstacles()
    {
        foreach (AbstractTrackElement obstacle in obstacles)
        {
            if (obstacle != null)
                obstacle.Disable();
        }

        obstacles.Clear();
    }

	/// <summary>
	/// Walks the columns and then their cells; each enabled cell with an obstacle is placed and
	/// tracked so DisableAllObstacles can return it.
	/// </summary>
	public void InstantiatePreset(Preset _preset)
	{
		for (int columnIndex = 0; columnIndex < _preset.columns.Count; columnIndex++)
		{        
			Column column = _preset.columns[columnIndex];

			for (int cellIndex = 0; cellIndex < column.cells.Length; cellIndex++)
			{
				Cell cell = column.cells[cellIndex];

				if (!cell.disabled && cell.obstacle != null)
				{
					obstacles.Add(PlaceObstacle(cell, column));
				}
			}
		}
	}
    private void GenerateItems(Preset _preset, bool _flyingMode)
	{
        // Drops earlier item references; ResetModule is what disables them.
        items.Clear();

        // In flying mode _preset may be null, and the short-circuit keeps it from being read.
        if (_flyingMode || _preset.powerItems.Count > 0)
		{
            if (myTransform == null)
                myTransform = transform;

			if (!_flyingMode) // GENERATE ITEMS IN GROUND MODE
			{
                // The count comes from minPowerItems at one minus the difficulty percentage,
                // truncated to int.
                int totalAllowedPowerItems = (int)GameDirector.Instance.minPowerItems.SetPercentage(1f-GameMode.Instance.difficulty.GetPercentage());
                int powerItemPlacedCounter = 0;
                // The lower bound is the value itself, so this only caps it at the number of
                // positions: 7 wanted with 5 positions gives 5. The cap also lets the unique-index
                // loop below finish.
                totalAllowedPowerItems = Mathf.Clamp(totalAllowedPowerItems, totalAllowedPowerItems, _preset.powerItems.Count);

                List<int> coensIndexAdded = new List<int>(totalAllowedPowerItems);
                
                for (; powerItemPlacedCounter < totalAllowedPowerItems; powerItemPlacedCounter++)
                {
                    int randomCoinIndex = UnityEngine.Random.Range(0, _preset.powerItems.Count);
                    // Redraws until an unused position index comes up, so no position gets two
                    // items.
                    while (coensIndexAdded.Contains(randomCoinIndex))
                    {
                        randomCoinIndex = UnityEngine.Random.Range(0, _preset.powerItems.Count);
                    }


                    coensIndexAdded.Add(randomCoinIndex);

                    Vector3 position = _preset.powerItems[randomCoinIndex];
                    GameObject instanced = ModulesManager.Instance.GetPowerItem();
                    instanced.transform.parent = transform;
                    instanced.transform.localPosition = position;
                    instanced.GetComponent<PowerItem>().Initialize(name);
                    items.Add(instanced.GetComponent<PowerItem>());
                }
            }
			else // GENERATE ITEMS IN FLY MODE
			{
                Vector3 startPosition = myTransform.position + Vector3.up * 3f;
                float separationBetweenRows = 10f;
                // Places one row every 10 units: length 45 gives 4 rows, at forward 0, 10, 20 and
                // 30 from a start 3 units above the origin.
                int totalRowsAllowed = (int)(length/separationBetweenRows);

                float lastYPos = -1;
                float lastXPos = -1;
                float maxFlyingOffset = 3f;

                for (int rowIndex = 0; rowIndex < totalRowsAllowed; rowIndex++)
				{
                    float randomY = UnityEngine.Random.Range(-maxFlyingOffset, maxFlyingOffset);
                    float randomX = UnityEngine.Random.Range(-maxFlyingOffset + 0.3f, maxFlyingOffset - 0.3f);

                    const float newRowFactor = 0.4f;

                    // -1 marks that there is no previous row. Later rows drift from the last one:
                    // the new offset is 0.4 times a fresh random value plus the last offset,
                    // clamped to plus or minus 3. Example: last X 2.5 and random 2 give 3.3,
                    // clamped to 3.
                    if (lastYPos != -1)
                    {
                        randomY = randomY * newRowFactor + lastYPos;
                        randomY = Mathf.Clamp(randomY, -maxFlyingOffset, maxFlyingOffset);
                    }

                    if (lastXPos != -1)
                    {
                        randomX = randomX * newRowFactor + lastXPos;
                        randomX = Mathf.Clamp(randomX, -maxFlyingOffset, maxFlyingOffset);
                    }

                    // One item per row; any extra items would each step 1.7 units forward.
                    int itemRowTotalCounter = 1;

                    for (int rowItemsCounter = 0; rowItemsCounter < itemRowTotalCounter; rowItemsCounter++)
                    {
                        GameObject instanceItem = ModulesManager.Instance.GetPowerItem();
                        items.Add(instanceItem.GetComponent<PowerItem>());
                        instanceItem.transform.parent = myTransform;
                        instanceItem.transform.position = startPosition + myTransform.up * randomY + myTransform.right * randomX + myTransform.forward * (separationBetweenRows * rowIndex + 1.7f * rowItemsCounter);
                        instanceItem.GetComponent<PowerItem>().Initialize(name);
                    }
                    
                    lastYPos = randomY;
                    lastXPos = randomX;
				}
			}

            // SPAWN X3 power items
            for (int i = 0; i < items.Count; i++)
			{
                // Each placed item is rolled separately and swapped for an X3 item in the same
                // local spot. The chance is the base probability plus the difficulty-scaled
                // addition plus the player's cineticGenerator. Example: 0.1 + 0.05 + 0.05 gives 20
                // percent.
                AbstractItem current = items[i];
                float randomProbability = UnityEngine.Random.Range(0f, 1f);

                // difficulty effect
                float percentage = GameMode.Instance.difficulty.GetPercentage();
                float x3OfferingByHardcoreMode = GameDirector.Instance.probabilityAdditionFor3XpowerItems.SetPercentage(percentage);
                // The player is looked up by tag for every item, so an object tagged Player with
                // RunbotPlayer must exist.
                x3OfferingByHardcoreMode += GameObject.FindGameObjectWithTag("Player").GetComponent<RunbotPlayer>().robotSpecs.cineticGenerator;                   

                float finalProbability = GameDirector.Instance.baseProbabilityToSpawnX3PowerItem + x3OfferingByHardcoreMode;
				
				if (finalProbability > randomProbability)
				{
                    GameObject spawnMagnet = ModulesManager.Instance.GetPowerItemX3();
                    Vector3 position = current.transform.localPosition;

                    // The replaced item is disabled before its slot is overwritten, so it goes
                    // back to its pool instead of staying active.
                    current.Disable(this.name);
					items[i] = spawnMagnet.GetComponent<AbstractItem>();
                    items[i].Initialize(this.name);

					spawnMagnet.transform.parent = myTransform;
					spawnMagnet.transform.localPosition = position;
				}
			}

            // SPAWN score multiplier
            if (GameDirector.Instance.SpawnMultiplierXpRaffle() && items.Count > 0)
            {
                // These raffles index items, so they are skipped when no items were placed.
                int productIndex = UnityEngine.Random.Range(0, items.Count);
                // Replaces one random item, in place, with a pooled score multiplier.
                AbstractItem itemTarget = items[productIndex];
                PowerUp spawnMagnet = ModulesManager.Instance.GetPowerUp(PowerUp.POWERUP_TYPE.ScoreMultiplier);
                Vector3 position = itemTarget.transform.localPosition;

                spawnMagnet.Initialize(this.name);

                itemTarget.Disable(this.name);
                spawnMagnet.transform.parent = myTransform;
                spawnMagnet.transform.localPosition = position;

                items[productIndex] = spawnMagnet as AbstractItem;
            }

            // SPAWN Milestone item
            if (GameDirector.Instance.SpawnBravoCoinRaffle() && items.Count > 0)
            {
                // Does the same in-place swap as the score multiplier, using a milestone coin.
                int productIndex = UnityEngine.Random.Range(0, items.Count);
                AbstractItem itemTarget = items[productIndex];
                GameObject spawnMagnet = ModulesManager.Instance.GetBravoCoinItem();
                Vector3 position = itemTarget.transform.localPosition;

                itemTarget.Disable(this.name);
                items[productIndex] = spawnMagnet.GetComponent<PowerItem>();
                items[productIndex].Initialize(this.name);

                spawnMagnet.transform.parent = myTransform;
                spawnMagnet.transform.localPosition = position;
            }

            // Special product raffle
            if (GameDirector.Instance.SpawnSpecialItemRaffle())
            {
                PowerUp spawnMagnet = null;

                RunbotSaveGame saveData = Blackboard.Instance.saveData;
                const int failControl = 100;
                int indexControlCounter = failControl;

                // Draws from the powerUps prototypes until one passes the checks; a rejected draw
                // is nulled and the loop draws again.
                while (spawnMagnet == null && ModulesManager.Instance.powerUps.Length > 0 && indexControlCounter > 0)
                {
                    int spawnIndex = UnityEngine.Random.Range(0, ModulesManager.Instance.powerUps.Length);
                    spawnMagnet = ModulesManager.Instance.powerUps[spawnIndex];

                    bool cantSpawnArmor = false;
                    bool cantSpawnAutoShoot = false;
                    bool cantSpawnMagnet = false;
                    bool cantSpawnAutoShield = false;
                    bool cantSpawnJetpack = false;
                    
                    // Outside play mode every flag stays false, so the first draw is accepted.
                    if (Application.isPlaying)
                    {
                        // A refill power-up is refused when its upgrade is not owned or its charge
                        // is already full; the magnet only needs its upgrade.
                        cantSpawnArmor = saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.DefenseReactiveArmor) == 0 || saveData.IsChargeAtFull(RunbotSaveGame.ROBOT_UPGRADES.DefenseReactiveArmor);
                        cantSpawnAutoShoot = saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.WeaponsAutoTargetMissiles) == 0 || saveData.IsChargeAtFull(RunbotSaveGame.ROBOT_UPGRADES.WeaponsAutoTargetMissiles);
                        cantSpawnMagnet = saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.SystemMagneticField) == 0;
                        cantSpawnAutoShield = saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.DefenseAutoShield) == 0 || saveData.IsChargeAtFull(RunbotSaveGame.ROBOT_UPGRADES.DefenseAutoShield);
                        // The jetpack is also refused while the player is flying, on corner or
                        // transition modules, and on ModuleC_onePath.
                        cantSpawnJetpack = (Blackboard.Instance.saveData.GetUpgradeLevel(RunbotSaveGame.ROBOT_UPGRADES.SystemsJetpack) == 0 || GameObject.FindGameObjectWithTag("Player").GetComponent<RunbotPlayer>().currentState == RunbotPlayer.CHARACTER_STATES.Flying || cornerType != CORNER_TYPE.None
                                                            || transitionZone != ModulesManager.ZONE.NONE || moduleId == "ModuleC_onePath");
                    }

                    // total cases to ignore the spawn
                    if (cantSpawnArmor && cantSpawnAutoShoot && cantSpawnMagnet && cantSpawnAutoShield && cantSpawnJetpack)
                    {
                        // When all five are refused, no draw could ever pass, so the raffle ends
                        // with nothing.
                        spawnMagnet = null;
                        break;
                    }
                    else if (spawnMagnet.type == PowerUp.POWERUP_TYPE.AutoArmorRefill && cantSpawnArmor)
                    {
                        spawnMagnet = null;
                    }
                    else if (spawnMagnet.type == PowerUp.POWERUP_TYPE.AutoShootRefill && cantSpawnAutoShoot)
                    {
                        spawnMagnet = null;
                    }
                    else if (spawnMagnet.type == PowerUp.POWERUP_TYPE.Magnetic && cantSpawnMagnet)
                    {
                        spawnMagnet = null;
                    }
                    else if (spawnMagnet.type == PowerUp.POWERUP_TYPE.AutoShieldRefill && cantSpawnAutoShield)
                    {
                        spawnMagnet = null;
                    }
                    else if (spawnMagnet.type == PowerUp.POWERUP_TYPE.Jetpack && cantSpawnJetpack)
                    {
                        spawnMagnet = null;
                    }
                    else
                    {
                        indexControlCounter--;
                        if (indexControlCounter < 0)
                        {
                            Debug.LogError("[ERROR] Infinite loop in PowerUp Ruffle, no random powerup meets with conditions");
                            break;
                        }
                    }
                }
                
				// Only the type is taken from the prototype; a fresh pooled instance of that type
				// is swapped into a random item slot.
				if (spawnMagnet != null && items.Count > 0)
				{
                    int productIndex = UnityEngine.Random.Range(0, items.Count);
                    AbstractItem itemTarget = items[productIndex];
                    PowerUp spawnMagnetObject = ModulesManager.Instance.GetPowerUp(spawnMagnet.type);
                    Vector3 position = itemTarget.transform.localPosition;

                    spawnMagnetObject.Initialize(this.name);

                    itemTarget.Disable(this.name);
                    spawnMagnetObject.transform.parent = myTransform;
                    spawnMagnetObject.transform.localPosition = position;

                    items[productIndex] = spawnMagnetObject as AbstractItem;
				}
			}
		}
	}

	/// <summary>
	/// The name is the module name plus the current preset count, so a module named ModuleA with
	/// two presets produces ModuleA2; the list is sorted after adding.
	/// </summary>
	public Preset AddNewPreset(Vector3 _localDirection, int _rows, int _columns)
	{
		int columns = _columns;
		Preset newPreset = ScriptableObject.CreateInstance<Preset>();
        newPreset.Initialize(_rows, columns, _localDirection, name + presets.Count.ToString());
		CalculateDefaultColumnPositions(newPreset);
		
		presets.Add(newPreset.name);
		presets.Sort();
		
		return newPreset;
	}

	public Preset AddNewPreset(Vector3 _localDirection, int _rows, Preset _oldPreset)
	{
		// Built with the old preset's column count so the column-by-column copy lines up; each old
		// column needs at least _rows cells for Column.Copy.
		Preset newPreset = AddNewPreset(_localDirection, _rows, _oldPreset.columns.Count);
		int addedIndex = presets.IndexOf(newPreset.name);
		newPreset.name = _oldPreset.name + "Copy";
		// This renames the entry added just before it, then sorts the list again.
		presets[addedIndex] = newPreset.name;
		presets.Sort();

		if (_oldPreset != null)
		{
			for (int i = 0; i < newPreset.columns.Count; i++)
	        {         
				Column column = newPreset.columns[i];            
				Column OldColumn = _oldPreset.columns[i];
                column.Copy(OldColumn);
	        }

            newPreset.minDifficulty = _oldPreset.minDifficulty;
            newPreset.maxDifficulty = _oldPreset.maxDifficulty;

			// Power item positions are Vector3 values, so appending them copies them.
			foreach (Vector3 powerItem in _oldPreset.powerItems)
			{
				newPreset.powerItems.Add(powerItem);
			}
		}

		return newPreset;
	}

	/// <summary>
	/// Adds the name of an existing preset, so lookups resolve to that same preset; unlike
	/// AddNewPreset, this does not sort the list.
	/// </summary>
	public void AddPresetReference(Preset _oldPreset)
	{	
		presets.Add(_oldPreset.name);
	}

    /// <summary>
    /// The index refers to the name list; only the name is removed.
    /// </summary>
    public void RemovePreset(int _index)
    {
        presets.RemoveAt(_index);
    }

	/// <summary>
	/// Logs an error and returns null for a name ModulesManager does not know.
	/// </summary>
	public Preset LoadPreset(int _index)
	{
		Preset target = ModulesManager.Instance.GetLoadedPreset(presets[_index]);

        if(target == null)
        {
            Debug.LogError("Preset: " + presets[_index] + " not found in: " + moduleId);
        }

        return target;		
	}

	public string[] GetPresetNames()
	{
		return presets.ToArray();
	}

    public List<Preset> GetFilteredPresetsByDifficulty(int _difficulty)
    {
        List<Preset> filtered = new List<Preset>();  

        // filter by difficulty and TUTORIAL / NonTutorial modes
        for (int i = 0; i < presets.Count; i++)
        {
            Preset current = LoadPreset(i);
            // Difficulty bounds are inclusive, and the preset must be enabled.
            if (current != null && _difficulty <= current.maxDifficulty && _difficulty >= current.minDifficulty && current.enabled)
            {
                // Tutorial presets appear only in passive tutorial mode, and all others only
                // outside it.
                if (
                    current.pasiveTutorial && GameMode.Instance.IsPasiveTutorialMode()
                    || (!current.pasiveTutorial && !GameMode.Instance.IsPasiveTutorialMode())
                   )
                {
                    filtered.Add(current);
                }
            }
        }

        return filtered;
    }

    public Preset GetRandomPreset(int _difficulty)
    {
        List<Preset> filtered = GetFilteredPresetsByDifficulty(_difficulty);

        // Steps the difficulty down until something matches: asking for 3 when only difficulty-1
        // presets exist tries 3, then 2, then 1. The last try is at -1 before giving up.
        while (filtered.Count == 0 && _difficulty >= 0)
        {
            _difficulty--;
            filtered = GetFilteredPresetsByDifficulty(_difficulty);
        }

        if (filtered.Count == 0)
        {
            return null;
        }

        // Every filtered preset has an equal chance.
        Preset targetReturn = filtered[UnityEngine.Random.Range(0, filtered.Count)];
        filtered.Clear();

        return targetReturn;
    }

}
