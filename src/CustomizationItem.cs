/*
 * Drives one tile of the customization menu for an element that is either a category or a wearable
 * item. Initialize stores the element and loads the thumbnail only on its first call, then
 * RefreshState wires the button so categories open and items preview. For items, RefreshState sets
 * bought, sale or locked styling and the selection marker, and returns whether the item is
 * equipped or in use. A preview hides the robot and waits for the changer's HitFloorEvent, and
 * 0.27 s later the menu shows the element. Purchases reported by the menu refresh the matching
 * tile.
 */
using UnityEngine;
using System.Collections;

public class CustomizationItem : MonoBehaviour {

    public exSprite thumbnail;
    public GameObject locked;
    public GameObject isNew;
    public CustomizationMenu customizationMenu;
    public GameObject currentSelection;
    public exSpriteBorder itemBorder;

    public Texture2D defaultSkinTexture;
    public Texture2D defaultArmorTexture;
    public GameObject onSale;
    public Color buyedColor;
    public Color lockedColor;

    private MeshButton button;
    private SkinsManager.ElementDefinition element;

    private bool showingItem;
    private bool isOnSale;
    
	// Use this for initialization
	void Awake () {
        button = GetComponent<MeshButton>();
        // RefreshState only ever turns this marker on, so it starts hidden.
        onSale.gameObject.SetActive(false);
	}

    void OnEnable()
    {
        customizationMenu.OnItemBuyed += ItemBuyedHandler;
    }

    void OnDisable()
    {
        // Also dropped here so a disabled tile does not react to a pending preview landing.
        customizationMenu.customizationChanger.HitFloorEvent -= HitFloorHandler; 
        customizationMenu.OnItemBuyed -= ItemBuyedHandler;
    }

    /// <summary>
    /// Initialize with a tile definition
    /// </summary>
    public void Initialize(SkinsManager.ElementDefinition _element, bool _onSale = false) {
        gameObject.SetActive(true);
        // The thumbnail is set only while no element is stored, so later calls with another
        // element keep the first thumbnail.
        if (element == null)
        {
            Texture2D thumbnailTexture = null;

            // These two names use textures assigned on this component instead of loading through
            // SkinsManager.
            if (_element.name == "DefaultArmor")
            {
                thumbnailTexture = defaultArmorTexture;
            }
            else if (_element.name == "DefaultSkin")
            {
                thumbnailTexture = defaultSkinTexture;
            }
            else
            {
                thumbnailTexture = SkinsManager.Instance.LoadThumbnail(_element.name);
            }

            thumbnail.renderer.material.mainTexture = thumbnailTexture;
        }

        element = _element;
        isOnSale = _onSale;
        currentSelection.gameObject.SetActive(false);

        RefreshState();
    }

    public bool RefreshState()
    {
        bool isInUse = false;

        // Older touch handlers are removed first, so each call leaves exactly one handler.
        button.onTouch -= GoToCategory;
        button.onTouch -= PreviewSkin;
        if (element.type == SkinsManager.ElementType.CATEGORY)
        {
            button.onTouch += GoToCategory;
        }
        else
        {
            // Locked when the player's rank is below the element's rank, unless the SkinsManager
            // debudMode flag is set.
            bool isLocked = Blackboard.Instance.GetPlayerRank() < element.rank && !SkinsManager.Instance.debudMode;
            button.onTouch += PreviewSkin;

            // Bought items skip the lock and sale styling whatever the rank.
            if (Blackboard.Instance.saveData.IsCustomizationItemBuyed(element.name))
            {
                Buyed();
            }
            else
            {
                if (isOnSale) onSale.gameObject.SetActive(true);
                if (isLocked)
                {
                    Lock();
                }
                else
                {
                    Unlock();
                }
            }

            // Saved equipped state is checked first, then SkinsManager's in-use state, and either
            // one marks this tile selected.
            if (Blackboard.Instance.saveData.IsItemEquipped(element.name, customizationMenu.bodyMode, SkinsManager.DEFAULT_MATERIAL))
            {
                isInUse = true;
                EnableCurrentSelectionSelector();
            }
            else if (SkinsManager.Instance.IsItemInUse(element.name, customizationMenu.bodyMode))
            {
                EnableCurrentSelectionSelector();
                isInUse = true;
            }
        }

        return isInUse;
    }

    void Lock()
    {
        locked.gameObject.SetActive(true);
        itemBorder.color = lockedColor;
    }

    void Unlock()
    {
        locked.gameObject.SetActive(false);
    }

    void Buyed()
    {
        itemBorder.color = buyedColor;
        Unlock();
        onSale.gameObject.SetActive(false);
    }

    void PreviewSkin(InputManager.TouchCollision _touch)
    {
        // Taps are ignored while the item is in use, a preview from this tile is pending, a
        // texture is being generated or the changer animation plays, so previews cannot stack.
        if (!SkinsManager.Instance.IsItemInUse(element.name, customizationMenu.bodyMode)
            && !showingItem
            && !SkinsManager.Instance.IsGeneratingATexture()
            && !customizationMenu.customizationChanger.animation.isPlaying)
        {
            Debug.Log("PreviewSkin animation is playing? " + customizationMenu.customizationChanger.animation.isPlaying);
            showingItem = true;
            customizationMenu.HideRobot(true);

            if (element.type != SkinsManager.ElementType.CATEGORY)
            {
                customizationMenu.customizationChanger.HitFloorEvent += HitFloorHandler;
            }
            
            EnableCurrentSelectionSelector();
        }
    }

    void HitFloorHandler()
    {
        // Unsubscribing first makes one preview start the coroutine only once.
        customizationMenu.customizationChanger.HitFloorEvent -= HitFloorHandler;
        StartCoroutine(HitFloorHandlerCoroutine());
    }

    IEnumerator HitFloorHandlerCoroutine()
    {        
        yield return new WaitForSeconds(0.27f);
        // Clearing the flag lets the next tap start a new preview.
        showingItem = false;
        if (element.type != SkinsManager.ElementType.CATEGORY)
            customizationMenu.ShowItem(element);
    }
    
    void EnableCurrentSelectionSelector(bool _disableOthers = true)
    {
        if (_disableOthers)
        {
            // GameObject.Find returns one active object with this marker's name, usually another
            // tile's, and hiding it keeps a single marker visible. If it finds this tile's own
            // marker, the next line turns it back on.
            GameObject itemSelection = GameObject.Find(currentSelection.name);
            if (itemSelection != null)
            {
                itemSelection.gameObject.SetActive(false);
            }
        }

        currentSelection.gameObject.SetActive(true);
    }

    void GoToCategory(InputManager.TouchCollision _touch)
    {
        customizationMenu.ShowCategory(element.name);
    }

    void ItemBuyedHandler(SkinsManager.ElementDefinition _buyedElement)
    {
        // Only the tile holding the element that was bought refreshes.
        if (_buyedElement == element)
        {
            RefreshState();
        }
    }

    public SkinsManager.ElementDefinition GetElement()
    {
        return element;
    }

    public bool IsOnSale()
    {
        return isOnSale;
    }
}
