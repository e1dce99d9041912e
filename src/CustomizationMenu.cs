/*
 * Runs the robot customization screen. It first makes sure the skins asset bundle is loaded, then
 * lets the player move from a two-button start screen (skins or armors) to a category list and
 * into a list of items, previewing, buying, unlocking or equipping each. Item lists are built by
 * cloning a hidden template into a scroll list. Selecting an item calls ShowItem, which sets the
 * buy, equip, locked and share controls through RefreshPanel and loads the piece onto the preview.
 * Leaving a list restores the saved look behind a changer animation: ResetCustomizationToSavedOne
 * hides the robot, HitFloorAndReset swaps the pieces when the animation reports hitting the floor,
 * and HideRobot(false) reveals it, either at once or from Update once texture generation ends. The
 * shared state is currentElement, bodyMode and the navigation fields showingArmorsOrSkins,
 * showingCategories and lastCategoryShowed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CustomizationMenu : MonoBehaviour {
	
	//  ----------------------- Events -----------------------
	
	public delegate void ItemBuyedHandler(SkinsManager.ElementDefinition _elementBuyed);
	/// <summary>
	/// Raised with the element just bought, after either a normal purchase or an unlock-now
	/// purchase, and before that item is equipped.
	/// </summary>
	public event ItemBuyedHandler OnItemBuyed;
	
	//  ----------------------- Fields -----------------------
	
	#region downloadingPopUp
	
	public GameObject downloadingBundlePopUp;
	
	public BravoText progressText;
	
	#endregion
	
	#region categoryButtons
	
	public SpriteBorderButton backButton;
	
	public SpriteButton backToCategory;
	
	public MainMenu mainMenuScript;
	
	public GameObject customizationMenu;
	
	#endregion
	
	#region itemsCreation
	
	public GameObject scrollParent;
	
	public float itemsSeparation;
	
	public ScrollList scrollList;
	
	public GameObject scrollListUpArrow;
	public GameObject scrollListDownArrow;
	public GameObject scrollListUpLimiter;
	public GameObject scrollListDownLimiter;
	
	// hidden CustomizationItem (reference for instantiate)
	public CustomizationItem referenceElement;
	
	/// <summary>
	/// Clones made from referenceElement for the list now shown, in display order. Reset clears it
	/// before each rebuild, and the body/armor toggle reads its first entry, so that path expects
	/// it to be non-empty.
	/// </summary>
	private List<CustomizationItem> createdElements = new List<CustomizationItem>();
	
	public string selectCategoryTitleKey;
	public string selectSkinTitleKey;
	public string selectArmorTitleKey;
	
	public BravoText title;
	
	/// <summary>
	/// Item whose panel is showing. It is null while the category list is rebuilt or after a toggle
	/// that left no item selected, and RefreshBuyButton and RefreshUnlockButton return early when
	/// it is null.
	/// </summary>
	private SkinsManager.ElementDefinition currentElement;
	
	#endregion
	
	#region customizationContainer
	
	public RotateObject robotRotateObject;
	
	#endregion
	
	#region buttonsBuy
	
	public SpriteBorderButton buyButton;
	public Color baterriesColor;
	public Color bravoCoinsColor;
	public GameObject batteriesIcon;
	public GameObject bravoCoinsIcon;
	public BravoText priceText;
	public BravoText oldPriceText;
	public BravoText buyTitle;
	public BravoText unlockNowPrice;
	public GameObject crossPriceSprite;
	public SpriteBorderButton equipButton;
	public SpriteBorderButton openShopButton;
	public SpriteBorderButton unlockNowButton;
	public MeshButton armorsCategoryButton;
	public MeshButton skinsCategoryButton;
	
	//  ----------------------- Buy box
	
	public BravoText itemDescription;
		
	public BravoText armorTitle;
	
	public SpriteBorderButton shareButton;
		
	//  ----------------------- Locked box
	
	public GameObject lockedBar;
	public BravoText lockedText;

	//  ----------------------- Body / Armor
	
	public MeshButton toggleModeButton;
	public GameObject bodySelected;
	public GameObject armorSelected;
	
	/// <summary>
	/// True while picks apply to the robot body, false while they apply to the armor. It is passed
	/// to SkinsManager and the save data to choose which slot is read or written.
	/// </summary>
	[HideInInspector]
	public bool bodyMode = true;
	
	#endregion
	
	#region animation
	
	public CustomizerChangerEffects customizationChanger;
	
	public GameObject preview3d;

	public string onSaleKey;
	
	public Transform onSaleTextPosition;
	
	#endregion
	
	#region Particles
	
	public GameObject equipParticles;
	
	#endregion
	
	#region Sounds
	
	public AudioClip equipSound;
	public AudioClip buySound;
	
	#endregion
	
	#region Private Attributes
	
	/// <summary>
	/// True while the scroll list holds the category list rather than the items of one category.
	/// </summary>
	private bool showingCategories = false;
	public bool IsShowingCategories
	{
		get{ return showingCategories; }
	}
	
	/// <summary>
	/// Value of IsGeneratingATexture seen in the last Update. RefreshPanel also forces it true, so
	/// the next Update with no generation running reveals the robot.
	/// </summary>
	private bool previousGeneratingTexture = false;
	
	/// <summary>
	/// Price label position captured in Start. It is restored for items not on sale after a sale
	/// item has moved the label.
	/// </summary>
	private Vector3 originalPricePosition;
	
	/// <summary>
	/// Captured in Awake so ToggleShareButton and ToggleBuyButton can restore the colors after
	/// greying the buttons out.
	/// </summary>
	private Color shareButtonOriginalColor = new Color();
	private Color buyButtonOriginalColor = new Color();
	
	/// <summary>
	/// Category most recently opened by ShowCategory. When it is "ArmorParts", back navigation goes
	/// straight to the two-button screen.
	/// </summary>
	private string lastCategoryShowed;
	
	/// <summary>
	/// True between HideRobot(true) and HideRobot(false); back navigation is refused while it is
	/// set.
	/// </summary>
	private bool isHiding = false;
	
	#endregion
	
	
	//  ----------------------- Built-in methods -----------------------
	
	private bool showingArmorsOrSkins = true;
	
	/// <summary>
	/// Subscribes the touch, scroll, bank and login handlers and hides the optional widgets. The
	/// bank subscriptions are undone in BackAction rather than in OnDisable.
	/// </summary>
	private void OnEnable()
	{
		backButton.onTouch += Back;
		backToCategory.onTouchUp += BackToCategorySelection;
		
		scrollList.OnTouchDownEvent += ScrollListTouchDown;
		scrollList.OnTouchUpEvent += ScrollListTouchUp;

		toggleModeButton.onTouch += HandleToggleModeButtononTouch;
		
		shareButton.onTouch += ShareButtonTouch;
		
		Blackboard.Instance.saveData.onBatteryBankChangedEvent += MoneyChanged;
		Blackboard.Instance.saveData.onCoinsBankChangedEvent += MoneyChanged;
		
		armorsCategoryButton.onTouch += ArmosCategoryButtonPressed;
		skinsCategoryButton.onTouch += SkinsCategoryButtonPressed;
		
		// The handler is removed again in OnDisable, so one touch opens the shop once.
		openShopButton.onTouch += OpenShopButtonTouch;

		armorSelected.gameObject.SetActive(false);
		downloadingBundlePopUp.gameObject.SetActive(false);
		preview3d.gameObject.SetActive(false);
		crossPriceSprite.gameObject.SetActive(false);
		bravoCoinsIcon.gameObject.SetActive(false);
		
		Prime31.FacebookManager.sessionOpenedEvent += LoginSucceed;
		BravoFacebookManager.Instance.LogOutEvent += LogoutSucceed;

		// Share starts enabled only for a player who is already logged in to Facebook.
		if(BravoFacebookManager.IsLogged)
		{
			ToggleShareButton(true, false, false);
		}
	}
	
	private void OnDisable()
	{
		backButton.onTouch -= Back;
		backToCategory.onTouchUp -= BackToCategorySelection;
		
		scrollList.OnTouchDownEvent -= ScrollListTouchDown;
		scrollList.OnTouchUpEvent -= ScrollListTouchUp;
		
		armorsCategoryButton.onTouch -= ArmosCategoryButtonPressed;
		skinsCategoryButton.onTouch -= SkinsCategoryButtonPressed;
		
		toggleModeButton.onTouch -= HandleToggleModeButtononTouch;
		
		shareButton.onTouch -= ShareButtonTouch;
		
		openShopButton.onTouch -= OpenShopButtonTouch;
		
		Prime31.FacebookManager.sessionOpenedEvent -= LoginSucceed;
		BravoFacebookManager.Instance.LogOutEvent -= LogoutSucceed;
	}
	
	private void OpenShopButtonTouch(InputManager.TouchCollision _collisionInfo)
	{
		BravoShop.Instance.Open("CustomizationMenu");
	}
	
	private void LoginSucceed()
	{
		Debug.Log("FACEBOOK SHARE LOGIN");
		// Items not yet owned (buy button enabled or locked bar showing) keep share disabled.
		// Otherwise the third argument lets the button enable without checking IsLogged.
		if(buyButton.Enable || lockedBar.activeSelf)
		{
			Debug.Log("FACEBOOK SHARE desactivando boton " + buyButton.Enable + " " + lockedBar.activeSelf);
			ToggleShareButton(false, false, false);
		}
		else
		{
			Debug.Log("FACEBOOK SHARE activando boton " + buyButton.Enable + " " + lockedBar.activeSelf);
			ToggleShareButton(true, false, true);
		}
	}
	
	private void LogoutSucceed()
	{
		Debug.Log("FACEBOOK SHARE logout");
		ToggleShareButton(false, false, false);
	}
	
	/// <summary>
	/// Keeps the menu content hidden until AssetBundleDownloaded shows it, and stores the button
	/// colors before anything greys them.
	/// </summary>
	private void Awake()
	{
		customizationMenu.SetActive(false);
		
		shareButtonOriginalColor = shareButton.GetComponent<exSpriteBorder>().color;
		
		buyButtonOriginalColor = buyButton.GetComponent<exSpriteBorder>().color;
	}
	
	private void Start()
	{
		originalPricePosition = priceText.transform.position;
	}
	
	private void Update()
	{
		// Reveals the robot on the frame where texture generation goes from running to finished.
		// Because RefreshPanel sets previousGeneratingTexture for a newly picked item, the reveal
		// also happens on the next frame when the load builds no texture at all.
		bool generatingTexture = SkinsManager.Instance.IsGeneratingATexture();
		
		if(!generatingTexture && previousGeneratingTexture)
		{
			HideRobot(false);
		}
		
		previousGeneratingTexture = generatingTexture;
	}
	
	//  ----------------------- Custom methods -----------------------
	
	public void Open()
	{
		// Activates the menu object first so that OnEnable makes its subscriptions; the content
		// itself appears only once the bundle is available.
		gameObject.SetActive(true);
		
		// Without a loaded bundle, the three download events are subscribed before the download
		// starts and the popup shows progress. With a bundle, the downloaded handler runs at once,
		// so both paths end the same way.
		if(SkinsManager.Instance.GetAssetBundle() == null)
		{
			SkinsManager.Instance.BundleDownloadedEvent += AssetBundleDownloaded;
			SkinsManager.Instance.BundleDownloadError += AssetBundleError;
			SkinsManager.Instance.BundleDownloadedStatusChange += DonloadProgressChange;
			
			SkinsManager.Instance.DownloadAssetBundle(Blackboard.Instance.GetAssetBundleCompleteUrl(), Blackboard.Instance.bundleVersionNumber);

			downloadingBundlePopUp.gameObject.SetActive(true);
		}
		else
		{
			AssetBundleDownloaded(SkinsManager.Instance.GetAssetBundle());
		}
		
		// Every open starts in body mode with the category flag set and every item control hidden.
		bodyMode = true;
		showingCategories = true;
		
		// hide old items price
		oldPriceText.gameObject.SetActive(false);
		crossPriceSprite.SetActive(false);
		
		// hide back button
		backToCategory.gameObject.SetActive(false);
		
		DisableAllButtons();
		
		BravoAnalytics.Instance.LogGAEvent("Customization:Open From Score Summary:" + MainMenu.goDirectlyToCustomize);
		
		BravoAnalytics.Instance.LogEventWithParameters("aaa Open Customise Shop",
                            new Dictionary<string, string>
                            {
                                {"Opened From Score Summary", MainMenu.goDirectlyToCustomize.ToString()}
                            },
                            false);
		
		BravoMissionManager.Instance.IncreaseValue("ACCESS_CUSTOMIZE_MENU", 1f);
    }
	
	//  ----------------------- EVENTS -----------------------
	
	private void DonloadProgressChange(float _progress)
	{
		// Progress is a 0 to 1 fraction shown as a percentage; for example, 0.25 is shown as
		// "25%".
		progressText.SetText((_progress * 100).ToString() + "%");
	}
	
	private void AssetBundleDownloaded(AssetBundle _bundle)
	{
		downloadingBundlePopUp.gameObject.SetActive(false);
		
		// All three download events are removed so a later download does not call back into this
		// menu; the content is then shown.
		SkinsManager.Instance.BundleDownloadedEvent -= AssetBundleDownloaded;
		SkinsManager.Instance.BundleDownloadedStatusChange -= DonloadProgressChange;
		SkinsManager.Instance.BundleDownloadError -= AssetBundleError;
		
		Debug.Log("ASSET BUNDLE DOWNLOADED: ");
		
		customizationMenu.SetActive(true);
	}
	
	/// <summary>
	/// On a failed download the menu unsubscribes and closes through BackAction, returning to the
	/// main menu.
	/// </summary>
	private void AssetBundleError()
	{
		SkinsManager.Instance.BundleDownloadedEvent -= AssetBundleDownloaded;
		SkinsManager.Instance.BundleDownloadedStatusChange -= DonloadProgressChange;
		SkinsManager.Instance.BundleDownloadError -= AssetBundleError;
		
		BackAction();
	}
	
	/// <summary>
	/// Rebuilds the scroll list from _items. Its first entry decides the title and whether a
	/// default entry is added, so _items must hold at least one element. For the
	/// SubstanceSolidColor and ArmorParts categories a synthetic DefaultArmor or DefaultSkin entry
	/// goes first. Entries named in _toIgnore, TEXTURE entries, and names containing both "Special"
	/// and "Substance" are skipped. Each clone is offset from the template by itemsSeparation times
	/// its index; for example, with a separation of 2 the third entry sits 4 units below.
	/// </summary>
	private void GenerateItems(SkinsManager.ElementDefinition[] _items, params SkinsManager.ElementDefinition[] _toIgnore)
	{
		// title
		
		if(title != null)
		{
			if(_items[0].type == SkinsManager.ElementType.CATEGORY)
			{
				title.SetKey(selectCategoryTitleKey);
			}
			else if(_items[0].type == SkinsManager.ElementType.ARMOR)
			{
				title.SetKey(selectArmorTitleKey);
			}
			else
			{
				title.SetKey(selectSkinTitleKey);
			}
		}
		
		// Clears the old clones before the new ones are counted from zero.
		Reset();
		
		if(_items[0].type != SkinsManager.ElementType.CATEGORY)
		{
			if(_items[0].category == "SubstanceSolidColor" || _items[0].category == "ArmorParts")
			{
				CustomizationItem item = (CustomizationItem)Instantiate(referenceElement,
			                                                          referenceElement.transform.position,
			                                                          Quaternion.identity);
				// createdElements is empty here after Reset, so this offset is zero and the
				// default entry sits at the template position.
				item.transform.position += Vector3.right * itemsSeparation * createdElements.Count;
				
				// The default definition carries only a type and a name. ShowItem recognises these
				// names and resets the slot instead of loading a piece.
				SkinsManager.ElementDefinition defaultDefinition = new SkinsManager.ElementDefinition();
				defaultDefinition.type = _items[0].type;
				
				if(_items[0].type == SkinsManager.ElementType.ARMOR)
				{
					defaultDefinition.name = "DefaultArmor";
				}
				else
				{
					defaultDefinition.name = "DefaultSkin";
				}
				
				item.name = defaultDefinition.name;
				item.Initialize(defaultDefinition, false);
				createdElements.Add(item);
			}
		}
		
		for(int it=0; it<_items.Length; it++)
		{
			// check if we are going to ignore this skin
			bool ignore = false;
			
			foreach(SkinsManager.ElementDefinition definition in _toIgnore)
			{
				if(definition.name == _items[it].name)
				{
					ignore = true;
					break;
				}
			}
			
			// elements not available : special (substance, texture)
			if((_items[it].name.Contains("Special") &&
			   _items[it].name.Contains("Substance")) || ignore ||
				_items [it].type == SkinsManager.ElementType.TEXTURE)
			{
				continue;
			}
			
			CustomizationItem referenceInstance =
					(CustomizationItem)Instantiate(referenceElement,
					                               referenceElement.transform.position,
					                               Quaternion.identity);
			
			referenceInstance.name = _items[it].name;
			referenceInstance.transform.position += Vector3.down * itemsSeparation * createdElements.Count;
			// The sale flag is looked up in the save data by item name.
			referenceInstance.Initialize(_items[it], Blackboard.Instance.saveData.IsItemOnSale(_items[it].name));
			createdElements.Add(referenceInstance);
		}
		
		scrollList.InitializeScrollList(createdElements.ToArray());
		
		// Five or more entries enable scrolling and show the arrows and limiters; fewer entries
		// keep the list fixed with them hidden.
		if(createdElements.Count >= 5)
		{
			scrollList.disableScroll = false;
			scrollListUpArrow.gameObject.SetActive(true);
			scrollListDownLimiter.gameObject.SetActive(true);
			scrollListUpLimiter.gameObject.SetActive(true);
			scrollListDownArrow.gameObject.SetActive(true);
		}
		else
		{
			scrollList.disableScroll = true;
			scrollListUpArrow.gameObject.SetActive(false);
			scrollListDownArrow.gameObject.SetActive(false);
			scrollListDownLimiter.gameObject.SetActive(false);
			scrollListUpLimiter.gameObject.SetActive(false);
		}
		
		// The template stays hidden; only its clones appear in the list.
		referenceElement.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Refreshes the panel first, then changes the preview. Default names remove the armor, or
	/// reset the body or armor skin depending on bodyMode. Other items load only when not already
	/// in use, so touching the shown item again loads nothing.
	/// </summary>
	public void ShowItem(SkinsManager.ElementDefinition _element)
	{
		RefreshPanel(_element);
		
		if(_element.type == SkinsManager.ElementType.ARMOR)
		{
			if(_element.name == "DefaultArmor")
			{
				SkinsManager.Instance.RemoveArmor();
			}
			else if(!SkinsManager.Instance.IsItemInUse(_element.name, bodyMode))
			{
				SkinsManager.Instance.LoadArmor(_element.name);
			}
		}
		else
		{
			if(_element.name == "DefaultSkin")
			{
				if(bodyMode)
				{
					SkinsManager.Instance.ResetBodySkin();
				}
				else
				{
					SkinsManager.Instance.ResetArmorSkin();
				}
			}
			else if(!SkinsManager.Instance.IsItemInUse(_element.name, bodyMode))
			{
				SkinsManager.Instance.LoadSkin(_element.name, bodyMode);
			}
		}
	}
	
	/// <summary>
	/// Chooses one of four panel states: owned and equipped, owned but not equipped, buyable, or
	/// locked when the item rank exceeds the player rank outside debug mode.
	/// </summary>
	private void RefreshPanel(SkinsManager.ElementDefinition _element)
	{
		// avoid refresh when you touch again the selected element
		if(currentElement != _element && !SkinsManager.Instance.IsItemInUse(_element.name, bodyMode))
		{
			// Marks generation as pending so that Update reveals the robot once the newly loaded
			// piece is ready.
			previousGeneratingTexture = true;
		}

		currentElement = _element;
		
		// unregister
		buyButton.onTouch -= BuyItem;
		// Removing the handlers before the state methods add them back keeps each button at most
		// one subscription across repeated selections.
		equipButton.onTouch -= EquipItem;
		unlockNowButton.onTouch -= UnlockNowButton;
		
		
		// Si el elemento ha sido comprado, es equipable / equipado
		if(Blackboard.Instance.saveData.IsCustomizationItemBuyed(_element.name))
		{
			// Whether the item is equipped is checked against the slot chosen by bodyMode.
			if(Blackboard.Instance.saveData.IsItemEquipped(_element.name, bodyMode, SkinsManager.DEFAULT_MATERIAL))
			{
				EquipedItem();
			}
			else
			{
				EquipableItem();
			}
		}
		else
		{
			// For example, an item of rank 5 with the player at rank 3 shows the locked bar unless
			// SkinsManager is in debug mode.
			bool blockedByRank = _element.rank > Blackboard.Instance.GetPlayerRank()
				&& !SkinsManager.Instance.debudMode;
			
			if(!blockedByRank)
			{
				BuyableItem();
			}
			else
			{
				LockedItem();
			}
		}

		// Items with an improvement id show the description box, using that id as the text key and
		// the item name as the title key.
		if(!String.IsNullOrEmpty(_element.improvementId))
		{
			itemDescription.transform.parent.gameObject.SetActive(true);
			itemDescription.SetKey(_element.improvementId);
			armorTitle.SetKey(_element.name);
		}
		else
		{
			itemDescription.transform.parent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Opens the items of one category and swaps the main back button for the category back button.
	/// </summary>
	public void ShowCategory(string _category)
	{
		lastCategoryShowed = _category;
		
		// show back button
		backToCategory.gameObject.SetActive(true);
		
		// hide mainBackButton
		backButton.transform.parent.gameObject.SetActive(false);
		
		showingCategories = false;
		
		// The body/armor toggle appears only for categories other than ArmorParts, and only while
		// an armor is loaded; ToggleButton then marks the current mode.
		if(_category != "ArmorParts" &&
				SkinsManager.Instance.CurrentArmor != null)
		{
			toggleModeButton.gameObject.SetActive(true);
			ToggleButton();
		}
		
		GenerateItems(SkinsManager.Instance.GetElementsFromCollection(_category));
	}
	
	/// <summary>
	/// True moves from the two-button screen to the scroll list, and false returns to it. The
	/// navigation flags and which back button is visible follow the argument.
	/// </summary>
	public void ShowCategories(bool _toggle)
	{
		armorsCategoryButton.gameObject.SetActive(!_toggle);
		skinsCategoryButton.gameObject.SetActive(!_toggle);
		scrollParent.gameObject.SetActive(_toggle);
		showingArmorsOrSkins = !_toggle;
		showingCategories = _toggle;
		backButton.transform.parent.gameObject.SetActive(!_toggle);
		backToCategory.gameObject.SetActive(_toggle);
	}
	
	private void Back(InputManager.TouchCollision _collisionInfo)
	{
		BackAction();
	}
	
	/// <summary>
	/// Leaves the menu. It clears the direct-to-customize flag, deactivates this object (so
	/// OnDisable removes its handlers), hands control back to the main menu, re-enables robot
	/// rotation, releases SkinsManager resources and drops the bank subscriptions made in OnEnable.
	/// </summary>
	public void BackAction()
	{
		MainMenu.goDirectlyToCustomize = false;
		
		gameObject.SetActive(false);
		
		mainMenuScript.BackFromCustomization();
		
		robotRotateObject.enabled = true;
		
		SkinsManager.Instance.FreeResources();
		
		Blackboard.Instance.saveData.onBatteryBankChangedEvent -= MoneyChanged;
		Blackboard.Instance.saveData.onCoinsBankChangedEvent -= MoneyChanged;
	}
	
	/// <summary>
	/// Back navigation is refused while the robot is being hidden or the changer animation plays,
	/// so a swap in progress is not interrupted by a new screen.
	/// </summary>
	private bool ignoreConditions()
	{
		return isHiding ||
				customizationChanger.animation.isPlaying;
	}
	
	private void BackToCategorySelection(InputManager.TouchCollision _collisionInfo)
	{
		if(ignoreConditions())
		{
			return;
		}
		
		BackToCategoryAction(_collisionInfo);
	}
		
	/// <summary>
	/// Moves back one level. From the two-button screen it closes the menu. From the category list
	/// or the armor list it returns to the two-button screen, restoring the saved look after
	/// ArmorParts. From a skin category it rebuilds the category list without ArmorParts, restores
	/// the saved look and clears the selection. Every path then hides the item controls and
	/// unsubscribes buy and equip.
	/// </summary>
	public void BackToCategoryAction(InputManager.TouchCollision _collisionInfo = null)
	{
		if(ignoreConditions())
		{
			return;
		}
		
		if(showingArmorsOrSkins)
		{
			Back(_collisionInfo);
		}
		else if(showingCategories || lastCategoryShowed == "ArmorParts")
		{
			ShowCategories(false);
			
			if(lastCategoryShowed == "ArmorParts")
			{
				ResetCustomizationToSavedOne();
			}
		}
		else
		{
			showingCategories = true;
			GenerateItems(SkinsManager.Instance.GetElementsFromCollection(SkinsManager.ElementType.CATEGORY),
			              SkinsManager.Instance.GetElementFromCollection("ArmorParts"));
			
			ResetCustomizationToSavedOne();
			
			currentElement = null;
		}
		
		buyButton.gameObject.SetActive(false);
		equipButton.gameObject.SetActive(false);
		toggleModeButton.gameObject.SetActive(false);
		lockedBar.gameObject.SetActive(false);
		preview3d.gameObject.SetActive(false);
		ToggleShareButton(true, false, false);
		
		itemDescription.transform.parent.gameObject.SetActive(false);
		
		// unregister
		buyButton.onTouch -= BuyItem;
		equipButton.onTouch -= EquipItem;
	}
	
	/// <summary>
	/// Any bank change recolors the buy and unlock prices, since affordability may have changed;
	/// both helpers return early when no item is selected.
	/// </summary>
	private void MoneyChanged(int _currentBatteryBank, int _quantity)
	{
		RefreshBuyButton();
		RefreshUnlockButton();
	}
	
	/// <summary>
	/// Builds the category list without ArmorParts, which has its own button, then shows it.
	/// </summary>
	private void SkinsCategoryButtonPressed(InputManager.TouchCollision _collisionInfo)
	{
		GenerateItems(SkinsManager.Instance.GetElementsFromCollection(SkinsManager.ElementType.CATEGORY),
		              SkinsManager.Instance.GetElementFromCollection("ArmorParts"));

		ShowCategories(true);
	}
	
	/// <summary>
	/// The armor button skips the category list and opens ArmorParts directly.
	/// </summary>
	private void ArmosCategoryButtonPressed(InputManager.TouchCollision _collisionInfo)
	{
		ShowCategories(true);
		ShowCategory("ArmorParts");
	}

	/// <summary>
	/// Only logs analytics with the player rank.
	/// </summary>
	private void ShareButtonTouch(InputManager.TouchCollision _collisionInfo)
	{
        BravoAnalytics.Instance.LogGAEvent("Customization:Share:Rank", Blackboard.Instance.GetPlayerRank());
		BravoAnalytics.Instance.LogEventWithParameters("aaa Share Customise",
                            new Dictionary<string, string>
                            {
                                {"Player Rank", Blackboard.Instance.GetPlayerRank().ToString()}
                            },
                            false);
	}
	
	/// <summary>
	/// Restores the saved look, flips bodyMode, and lets each list entry refresh its own state; an
	/// entry that reports true has the panel rebuilt for the new slot. If none does, the selection
	/// marker named by the first entry is found and hidden and the selection is cleared, which
	/// expects the list to be non-empty.
	/// </summary>
	private void HandleToggleModeButtononTouch(InputManager.TouchCollision _collisionInfo)
	{
		ResetCustomizationToSavedOne();
		bodyMode = !bodyMode;

		bool refreshedAPanel = false;
		
		foreach(CustomizationItem item in createdElements)
		{
			if(item.RefreshState())
			{
				RefreshPanel(item.GetElement());
				refreshedAPanel = true;
			}
		}
		
		if(!refreshedAPanel)
		{
			GameObject toDesactivate =
				GameObject.Find(createdElements[0].currentSelection.name);
			
			if(toDesactivate != null)
			{
				toDesactivate.gameObject.SetActive(false);
			}

			currentElement = null;
		}
		
		ToggleButton();
	}
	
	/// <summary>
	/// Owned but not worn: buy is hidden, share is enabled, equip is shown and wired, the lock bar
	/// is hidden and the 3D preview is shown.
	/// </summary>
	private void EquipableItem()
	{
		ToggleBuyButton(false, true);
		ToggleShareButton(true, false, false);
		equipButton.gameObject.SetActive(true);
		equipButton.onTouch += EquipItem;
		lockedBar.gameObject.SetActive(false);
		preview3d.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Worn: only share stays usable; equip, the lock bar and the preview are hidden.
	/// </summary>
	private void EquipedItem()
	{
		ToggleBuyButton(false, true);
		ToggleShareButton(true, false, false);
		equipButton.gameObject.SetActive(false);
		lockedBar.gameObject.SetActive(false);
		preview3d.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Refreshes both price labels, shows the buy button greyed out beside the locked bar, fills
	/// the unlock rank into the text and wires the unlock-now button.
	/// </summary>
	private void LockedItem()
	{
		RefreshBuyButton();
		RefreshUnlockButton();
		
		ToggleBuyButton(false, false);
		ToggleShareButton(false, false, false);
		equipButton.gameObject.SetActive(false);
		lockedBar.gameObject.SetActive(true);
		preview3d.gameObject.SetActive(false);
		
		// The item rank replaces the [VARIABLE_NAME] placeholder in the SHOP_UNLOCK_AT text.
		lockedText.SetKey("SHOP_UNLOCK_AT", new string[]{"[VARIABLE_NAME]"},
		                                    new string[]{currentElement.rank.ToString()});
		
		unlockNowButton.onTouch += UnlockNowButton;
	}
	
	/// <summary>
	/// Not owned and not rank-locked: buy is enabled and wired, share is disabled and the preview
	/// is shown.
	/// </summary>
	private void BuyableItem()
	{
		ToggleBuyButton(true, false);
		equipButton.gameObject.SetActive(false);
		ToggleShareButton(false, false, false);
		lockedBar.gameObject.SetActive(false);
		preview3d.gameObject.SetActive(true);
		
		RefreshBuyButton();
		
		buyButton.onTouch += BuyItem;
	}
	
	/// <summary>
	/// Shows the price in the item's currency. When the save data lists the item on sale, it shows
	/// the sale price, the struck-through old price and the sale title instead. For example, a
	/// 100-price item on sale at 60 shows 60 at onSaleTextPosition with 100 crossed out.
	/// </summary>
	private void RefreshBuyButton()
	{
		if(currentElement == null)
			return;
		
		float price = currentElement.price;
		float oldPrice = price;
		
		bool onSale = false;
		
		if(Blackboard.Instance.saveData.IsItemOnSale(currentElement.name))
		{
			onSale = true;
			price = Blackboard.Instance.saveData.GetOnSalePrice(currentElement);
		}
		
		priceText.SetText(price);
		
		if(currentElement.moneyType == RunbotSaveGame.COIN_TYPES.Hard)
		{
			buyButton.GetComponent<exSpriteBorder>().color = bravoCoinsColor;
			batteriesIcon.gameObject.SetActive(false);
			bravoCoinsIcon.gameObject.SetActive(true);
		}
		else
		{
			buyButton.GetComponent<exSpriteBorder>().color = baterriesColor;
			bravoCoinsIcon.gameObject.SetActive(false);
			batteriesIcon.gameObject.SetActive(true);
		}
		
		if(onSale)
		{
			oldPriceText.gameObject.SetActive(true);
			oldPriceText.SetText(oldPrice.ToString());
			crossPriceSprite.SetActive(true);
			
			priceText.transform.position = onSaleTextPosition.position;
			buyTitle.SetKey(onSaleKey);
		}
		else
		{
			oldPriceText.gameObject.SetActive(false);
			crossPriceSprite.SetActive(false);
			priceText.transform.position = originalPricePosition;
			buyTitle.SetKey("MENU_BUY");
		}
		
		// An unaffordable price turns red. An affordable one turns white and the button pulses
		// once: it scales to 1.2 and back over two ping-pong iterations of 0.15 s.
		if(!Blackboard.Instance.saveData.HasMoney(price, currentElement.moneyType))
		{
			priceText.SetColor(Color.red);
		}
		else
		{
			priceText.SetColor(Color.white);

			// Existing tweens on the button are killed first so that repeated refreshes, such as
			// those from MoneyChanged, do not stack pulses.
			Go.killAllTweensWithTarget(buyButton.transform);
			
			TweenConfig config = new TweenConfig()
						  .scale(1.2f, false)
						  .setIterations(2)
						  .setEaseType(EaseType.ExpoInOut);
			
			config.loopType = LoopType.PingPong;
			
			Go.to(buyButton.transform, 0.15f, config);
		}
	}
	
	/// <summary>
	/// Shows the unlock-now price, which is always paid in hard currency, and turns it red when the
	/// hard balance cannot cover it.
	/// </summary>
	public void RefreshUnlockButton()
	{
		if(currentElement == null)
			return;
		
		unlockNowPrice.SetText(GetUnlockPrice(currentElement.price, currentElement.moneyType));
		
		if(!Blackboard.Instance.saveData.HasMoney(
			GetUnlockPrice(currentElement.price, currentElement.moneyType),
			RunbotSaveGame.COIN_TYPES.Hard))
		{
			unlockNowPrice.SetColor(Color.red);
		}
		else
		{
			unlockNowPrice.SetColor(Color.white);
		}
	}
	
	/// <summary>
	/// Hides buy, equip, the description, the lock bar and the toggle; Open calls this so a new
	/// session starts with no item controls.
	/// </summary>
	private void DisableAllButtons()
	{
		ToggleBuyButton(false, true);
		equipButton.gameObject.SetActive(false);
		itemDescription.transform.parent.gameObject.SetActive(false);
		lockedBar.gameObject.SetActive(false);
		toggleModeButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Buys the current item at the price on the button (the sale price while it is on sale) in its
	/// own money type, then equips it straight away. Without enough money it opens the shop and stops.
	/// </summary>
	private void BuyItem(InputManager.TouchCollision _collisionInfo)
	{
		// Computes the price the same way RefreshBuyButton does, so the amount charged matches the
		// label.
		float price = Blackboard.Instance.saveData.IsItemOnSale(currentElement.name) ? Blackboard.Instance.saveData.GetOnSalePrice(currentElement) : currentElement.price;
		if(!Blackboard.Instance.saveData.HasMoney(price, currentElement.moneyType))
		{
			openShopButton.OnTouchUp(null);
			return;
		}
		
		// The handler is removed before buying so a second touch cannot buy the item again;
		// RefreshPanel adds it back only for an unowned item.
		buyButton.onTouch -= BuyItem;
		Blackboard.Instance.saveData.BuyCustomizationItem(currentElement, currentElement.moneyType, price);
		
		LogPurchase(false);
		
		BravoAnalytics.Instance.LogRelationalEvent("aaa Customise Purchase Made",
                            new Dictionary<string, string>
                            {
                                {"Purchase Type", currentElement.name},
                                {"Money Type", currentElement.moneyType.ToString()},
    							{"Opened From Score Summary", MainMenu.goDirectlyToCustomize.ToString()}
                            },
                            new Dictionary<string, float>
                            {
                                {"Player Rank", Blackboard.Instance.GetPlayerRank()}
                            });
		
		if(OnItemBuyed != null)
		{
			OnItemBuyed(currentElement);
		}
		
		SoundManager.Instance.Play2DSound(buySound);
		
		equipParticles.SetActive(true);
		
		// EquipItem runs with no touch info to save and equip the new item at once.
		EquipItem(null);
	}
	
	/// <summary>
	/// Saves whatever the preview shows for the current slot as the player's customization, then
	/// switches the panel to the equipped state with particles and sound.
	/// </summary>
	private void EquipItem(InputManager.TouchCollision _collisionInfo)
	{
		SkinsManager.Instance.SaveCurrentCustomization(bodyMode);
		EquipedItem();
		
		equipParticles.SetActive(true);
		SoundManager.Instance.Play2DSound(equipSound);
		
		switch(currentElement.name)
		{
			
		case "SpecialSkinName1Example":
		break;
		default:
			break;
		}
	}

	private void Reset()
	{
		// Clears the scroll list and createdElements so the next build starts at index zero.
		scrollList.Clear();
		scrollList.Reset();
		
		createdElements.Clear();
	}
	
	//  ----------------------- EQUIP / UNEQUIP SKINS ON CUSTOMIZATION MODE -----------------------
	
	private void ResetCustomizationToSavedOne()
	{
		Debug.Log("ResetCustomizationToSavedOne");
		// A reset is needed when any saved piece (body skin, armor skin with an armor, armor) is
		// not what the preview shows. It is also needed when the selection is a non-default skin
		// while the saved slot is default, or an armor while none is saved.
		bool reset = false;
		
		if(Blackboard.Instance.saveData.currentBodySkin != null &&
			!SkinsManager.Instance.IsItemInUse(Blackboard.Instance.saveData.currentBodySkin, true))
		{
			reset = true;
		}
		
		if(Blackboard.Instance.saveData.currentArmorSkin != null &&
			Blackboard.Instance.saveData.currentArmor != null &&
			!SkinsManager.Instance.IsItemInUse(Blackboard.Instance.saveData.currentArmorSkin, false))
		{
			reset = true;
		}
		
		if(Blackboard.Instance.saveData.currentArmor != null &&
			!SkinsManager.Instance.IsItemInUse(Blackboard.Instance.saveData.currentArmor, false))
		{
			reset = true;
		}
		
		if(currentElement != null)
		{
			if(currentElement.type != SkinsManager.ElementType.ARMOR)
			{
				// Body has default skin, and...
				if(bodyMode && Blackboard.Instance.saveData.currentBodySkin == null &&
					currentElement.name != "DefaultSkin")
				{
					reset = true;
				}
				// Armor is base armor, and the current skin bought is different
				else if(!bodyMode && Blackboard.Instance.saveData.currentArmorSkin == null &&
					currentElement.name != "DefaultSkin")
				{
					reset = true;
				}
			}
			// checking armor instance, that has an armor equipped or has the default armor equipped
			else if(Blackboard.Instance.saveData.currentArmor == null)
			{
				reset = true;
			}
		}
		
		// The swap is deferred: HitFloorAndReset waits for the changer's floor hit while the robot
		// is hidden.
		if(reset)
		{
			customizationChanger.HitFloorEvent += HitFloorAndReset;
			HideRobot(true);
		}
	}
	
	private void HitFloorAndReset()
	{
		Debug.Log("HitFloorAndReset");
		// Removes itself first, so each reset runs once. It then loads each saved piece that is
		// not already shown, or resets the slot to its default when nothing is saved, removing a
		// loaded armor only if one exists.
		customizationChanger.HitFloorEvent -= HitFloorAndReset;
		
		if(Blackboard.Instance.saveData.currentBodySkin != null)
		{
			if(!SkinsManager.Instance.IsItemInUse(Blackboard.Instance.saveData.currentBodySkin, true))
			{
				SkinsManager.Instance.LoadSkin(Blackboard.Instance.saveData.currentBodySkin, true);
			}
		}
		else
		{
			SkinsManager.Instance.ResetBodySkin();
		}
		
		if(Blackboard.Instance.saveData.currentArmor != null)
		{
			if(!SkinsManager.Instance.IsItemInUse(Blackboard.Instance.saveData.currentArmor, false))
			{
				SkinsManager.Instance.LoadArmor(Blackboard.Instance.saveData.currentArmor);
			}
		}
		else if(SkinsManager.Instance.CurrentArmor != null)
		{
			SkinsManager.Instance.RemoveArmor();
		}
		
		if(Blackboard.Instance.saveData.currentArmorSkin != null)
		{
			if(!SkinsManager.Instance.IsItemInUse(Blackboard.Instance.saveData.currentArmorSkin, false))
			{
				SkinsManager.Instance.LoadSkin(Blackboard.Instance.saveData.currentArmorSkin, false);
			}
		}
		else
		{
			SkinsManager.Instance.ResetArmorSkin();
		}
		
		// If no texture is being built, the robot is revealed now; otherwise Update reveals it
		// when generation ends.
		if(!SkinsManager.Instance.IsGeneratingATexture())
		{
			HideRobot(false);
		}
	}
	
	//  ----------------------- Scroll list delegates -----------------------
	
	private void ScrollListTouchDown()
	{
		// Rotation is off while the list is touched, so dragging the list does not turn the robot.
		robotRotateObject.enabled = false;
	}
	
	private void ScrollListTouchUp()
	{
		robotRotateObject.enabled = true;
	}
	
	//  ----------------------- ROBOT MANAGEMENT -----------------------
	
	public void HideRobot(bool _hide)
	{
		// Sets isHiding either way. Hiding plays CustomizerChangerIn at double speed only if the
		// changer is idle, and hides the category back button while inside a list. Showing
		// restores the back button for the current level and queues CustomizerChangerOut at double
		// speed after whatever is playing.
		isHiding = _hide;
		
		if(_hide)
		{
			if(!customizationChanger.animation.isPlaying)
			{
				if(!showingArmorsOrSkins)
				{
					backToCategory.gameObject.SetActive(false);
				}
				
				customizationChanger.animation["CustomizerChangerIn"].speed = 2;
				customizationChanger.animation.Play("CustomizerChangerIn");
				
				// Removing before adding keeps a single HitFloorHandler subscription across
				// repeated hides.
				customizationChanger.HitFloorEvent -= HitFloorHandler;
				customizationChanger.HitFloorEvent += HitFloorHandler;
			}
		}
		else
		{
			if(!showingArmorsOrSkins)
			{
				backToCategory.gameObject.SetActive(true);
			}
			else
			{
				backButton.transform.parent.gameObject.SetActive(true);
			}
			
			customizationChanger.animation.PlayQueued("CustomizerChangerOut").speed = 2;
		}
	}

	private void HitFloorHandler()
	{
	}
	
	private void ToggleButton()
	{
		// Shows the marker for the slot that bodyMode selects and hides the other.
		if(bodyMode)
		{
			bodySelected.SetActive(true);
			armorSelected.SetActive(false);
		}
		else
		{
			bodySelected.SetActive(false);
			armorSelected.SetActive(true);
		}
	}
	
	/// <summary>
	/// _hide hides the button; otherwise it is shown only when the player is logged in. It is
	/// colored and enabled when _enable is true and either the player is logged in or
	/// _ignoreFacebookLogged is set; in every other case it is grey and disabled.
	/// </summary>
	private void ToggleShareButton(bool _enable, bool _hide = false, bool _ignoreFacebookLogged = false)
	{
		if(_hide)
		{
			shareButton.gameObject.SetActive(false);
		}
		else if(BravoFacebookManager.IsLogged)
		{
			shareButton.gameObject.SetActive(true);
		}
		
		
		if(_enable && (BravoFacebookManager.IsLogged || _ignoreFacebookLogged))
		{
			Debug.Log("FACEBOOK SHARE Toogle a true. SET ORIGINAL COLOR");
			shareButton.GetComponent<exSpriteBorder>().color = shareButtonOriginalColor;
			shareButton.Enable = true;
		}
		else
		{
			Debug.Log("FACEBOOK SHARE Toogle a FALSE. SET GREY COLOR");
			shareButton.GetComponent<exSpriteBorder>().color = Color.grey;
			shareButton.Enable = false;
		}
	}
	
	/// <summary>
	/// _hide controls visibility and _enable controls interactivity, so (false, false) leaves a
	/// visible grey button and (false, true) hides it.
	/// </summary>
	private void ToggleBuyButton(bool _enable, bool _hide = false)
	{
		if(_hide)
		{
			buyButton.gameObject.SetActive(false);
		}
		else
		{
			buyButton.gameObject.SetActive(true);
		}
		
		if(_enable)
		{
			buyButton.GetComponent<exSpriteBorder>().color = buyButtonOriginalColor;
			buyButton.Enable = true;
		}
		else
		{
			buyButton.GetComponent<exSpriteBorder>().color = Color.grey;
			buyButton.Enable = false;
		}
	}
	
	/// <summary>
	/// _forced marks purchases made through unlock-now.
	/// </summary>
	private void LogPurchase(bool _forced)
	{
		BravoAnalytics.Instance.LogGAEvent("Customization:Purchase:Item Name:" + currentElement.name);
		BravoAnalytics.Instance.LogGAEvent("Customization:Purchase:Money Type:" + currentElement.moneyType);
		BravoAnalytics.Instance.LogGAEvent("Customization:Purchase:Opened From Score Summary:" + MainMenu.goDirectlyToCustomize);
		BravoAnalytics.Instance.LogGAEvent("Customization:Purchase:Rank", Blackboard.Instance.GetPlayerRank());
		BravoAnalytics.Instance.LogGAEvent("Customization:Purchase:Unlock Now:" + _forced);
	}
	
	/// <summary>
	/// Charges the unlock price in hard currency, whatever the item's own money type, after
	/// checking the hard balance; without enough, the shop opens and nothing changes. The handler
	/// is removed before buying so repeated touches charge once, then the item is reported through
	/// OnItemBuyed and equipped.
	/// </summary>
	private void UnlockNowButton(InputManager.TouchCollision _collisionInfo)
	{
		if(!Blackboard.Instance.saveData.HasMoney(GetUnlockPrice(currentElement.price, currentElement.moneyType), RunbotSaveGame.COIN_TYPES.Hard))
		{
			openShopButton.OnTouchUp(null);
			return;
		}
		
		unlockNowButton.onTouch -= UnlockNowButton;
			
		LogPurchase(true);
		
		BravoAnalytics.Instance.LogRelationalEvent("Customise Unlock Now",
                            new Dictionary<string, string>
                            {
                                {"Item", currentElement.name}
                            },
                            new Dictionary<string, float>
                            {
                                {"Cost", currentElement.price}
                            });
		
		Blackboard.Instance.saveData.BuyCustomizationItem(currentElement, RunbotSaveGame.COIN_TYPES.Hard, GetUnlockPrice(currentElement.price, currentElement.moneyType));
		
		if(OnItemBuyed != null)
		{
			OnItemBuyed(currentElement);
		}
		
		EquipItem(null);
	}
	
	/// <summary>
	/// Hard-currency items cost their price times 1.5, rounded up; for example, 7 becomes 11 (10.5
	/// rounded up). Other items are converted with Blackboard's
	/// batteriesToPowerCoreConversionUnlock factor, rounded up and raised to at least 1. For
	/// example, a factor of 0.01 turns 250 into 3 and 0 into 1.
	/// </summary>
	private int GetUnlockPrice(float _batteries, RunbotSaveGame.COIN_TYPES _coinType)
	{
		if(_coinType == RunbotSaveGame.COIN_TYPES.Hard)
		{
			return Mathf.CeilToInt(_batteries * 1.5F);
		}
		else
		{
			int batteriesToPowerCoreConversion = Mathf.CeilToInt(_batteries * Blackboard.Instance.batteriesToPowerCoreConversionUnlock);
			
			batteriesToPowerCoreConversion = Mathf.Clamp(
				batteriesToPowerCoreConversion, (
					int)1, batteriesToPowerCoreConversion);
			
			return batteriesToPowerCoreConversion;
		}
	}
}
