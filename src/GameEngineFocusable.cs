/*
 * Shows focus on a UI element when it is selected with a controller or keyboard. Awake resolves
 * the highlight targets once: texts, images and objects to activate. The select, deselect, enable
 * and disable handlers set isSelected and call UpdateSelectedState, which applies either the focus
 * look or the normal look. While the element is selected, Update pulses the alpha of those
 * targets. Pointer or touch selection leaves the normal look in place because the handlers check
 * GameEngineInput for a connected device.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;

/// @ingroup GameEngine
/// @brief GameEngine Component to support platform specific input devices
///
/// Controller support in GameEngine (PC only)
///
public class GameEngineFocusable : MonoBehaviour,
			IUpdateSelectedHandler,
			ISelectHandler,
			IDeselectHandler
{
    [Header("Text")]
    // The text object to highlight with flash effects
    public bool highlightText = true;
    /// <summary>
    /// An empty array lets Awake look for Text components on this object or its children, as long
    /// as highlightText is set.
    /// </summary>
    public Text[]           highlightTextObjects;

    // The colors to assign in the select or selected state
	[Header("Colors")]
	public Color            colorNormal = Defs.kGameEngineFocusDefaultColorNormal;
	public Color            colorFocus = Defs.kGameEngineFocusDefaultColorFocus;

	// Flashing effect
	[Header("Flash")]
	public bool             flashFocusText = true;
	public bool             flashFocusImage = true;
	public bool             flashFocusObject = true;
    public float            flashMin = 0.3f;
	public float            flashSpeed = 6.0f;

	/// <summary>
	/// Scales the pulsing alpha computed in Update. The default 0.3 keeps flashing targets mostly
	/// transparent.
	/// </summary>
	public float            flashMultiplier = 0.3f;

    [Header("Image")]
    public bool highlightImage;
    public Image[] highlightImageObjects;

    // Activatable Object support
    [Header("Activatable")]
	public bool             activateFocusObject = false;
	public GameObject[]      activableObjects;

	// Is object currently selected?
	public bool             isSelected;

	[HideInInspector]
	public UnityEngine.UI.Navigation.Mode
					savedNavigation;

	// Event
	public UnityEvent       onSelect;

    /// <summary>
    /// The resolved targets built in Awake. A list can stay null when auto-discovery finds nothing,
    /// so every loop checks for null first.
    /// </summary>
    private List<UnityEngine.UI.Text> listTextObjects;
    private List<UnityEngine.UI.Image> listImageObjects;
    private List<GameObject>   listGameObjects;

	public void Awake()
	{
		// Auto-discovery runs only when highlighting is on and no objects were assigned. It
		// prefers a Text on this GameObject and otherwise takes all Texts in children. The else
		// branch copies the assigned array even when highlightText is false.
		if (highlightText && highlightTextObjects.Length == 0) {
			var textObject = GetComponent<Text>();
			if (textObject != null) {
 				if (listTextObjects == null) {
					listTextObjects = new List<UnityEngine.UI.Text>();
				}
				listTextObjects.Add(textObject);
			} else {
				// This runs only when this GameObject has no Text, so the results come from
				// descendants.
				var textObjects = GetComponentsInChildren<UnityEngine.UI.Text>();
				if (textObjects != null && textObjects.Length > 0) {
					if (listTextObjects == null) {
						listTextObjects = new List<UnityEngine.UI.Text>();
					}
					foreach (var item in textObjects) {
						listTextObjects.Add(item);
					}
				}
			}
        } else {
            listTextObjects = new List<UnityEngine.UI.Text>();
            foreach (var item in highlightTextObjects)
            {
                listTextObjects.Add(item);
            }
        }

        // Images are resolved the same way as texts: the component's own Image first, then
        // children, else the assigned array.
        if (highlightImage && highlightImageObjects.Length == 0) {
            var imageObject = GetComponent<Image>();
            if (imageObject != null) {
                if (listImageObjects == null) {
                    listImageObjects = new List<Image>();
                }
                listImageObjects.Add(imageObject);
            } else {
                var imageObjects = GetComponentsInChildren<UnityEngine.UI.Image>();
                if (imageObjects != null && imageObjects.Length > 0) {
                    if (listImageObjects == null) {
                        listImageObjects = new List<UnityEngine.UI.Image>();
                    }
                    foreach (var item in imageObjects) {
                        listImageObjects.Add(item);
                    }
                }
            }
        } else {
            listImageObjects = new List<UnityEngine.UI.Image>();
            foreach (var item in highlightImageObjects)
            {
                listImageObjects.Add(item);
            }
        }

        if (activateFocusObject && activableObjects.Length == 0) {
			// Without assigned objects, the only candidate is a direct child named "Focus". If it
			// is missing, listGameObjects stays null and focus activation does nothing.
			Transform focus = transform.FindChild("Focus");
			if (focus != null) {
				listGameObjects = new List<GameObject>();
				listGameObjects.Add(focus.gameObject);
			}
        } else {
            listGameObjects = new List<UnityEngine.GameObject>();
            foreach (var item in activableObjects)
            {
                listGameObjects.Add(item);
            }
        }
    }

	/// <summary>
	/// Reapplies the look when the object is re-enabled, so focus objects and colors match
	/// isSelected.
	/// </summary>
	public void OnEnable()
	{
        UpdateSelectedState();
	}

    public void OnDisable()
    {
        // Clears the selection before refreshing, so a disabled element does not keep its focus
        // objects active or its focus color.
        isSelected = false;
        UpdateSelectedState();
    }

    public void OnSelect(BaseEventData eventData)
	{
		// Selection counts only while a controller or keyboard is connected. The refresh still
		// runs either way, so without such a device the element shows the normal look.
		if (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected() || GameEngineSingleton<GameEngineInput>.Instance.IsKeyboardConnected()) {
			isSelected = true;
			onSelect.Invoke();
		}

        UpdateSelectedState();
	}

    public void OnUpdateSelected(BaseEventData eventData)
    {
    }

    private void UpdateSelectedState() {
        // Focus visuals need both isSelected and a connected controller or keyboard. Otherwise the
        // focus objects are hidden and all targets are reset to colorNormal.
        if (isSelected && (GameEngineSingleton<GameEngineInput>.Instance.IsControllerConnected() || GameEngineSingleton<GameEngineInput>.Instance.IsKeyboardConnected())) {
            if (listGameObjects != null)
            {
                foreach (var item in listGameObjects)
                {
                    if (item != null)
                        item.SetActive(true);
                }
            }
            if (listTextObjects != null) {
				foreach (var item in listTextObjects) {
					if (item != null)
						item.color = colorFocus;
				}
			}
            if (listImageObjects != null) {
                foreach (var item in listImageObjects) {
                    if (item != null)
                        item.color = colorFocus;
                }
            }
        } else {
            if (listGameObjects != null) {
                foreach (var item in listGameObjects) {
                    if (item != null)
                        item.SetActive(false);
                }
            }
            if (listTextObjects != null) {
                foreach (var item in listTextObjects) {
                    if (item != null)
                        item.color = colorNormal;
                }
            }
            if (listImageObjects != null) {
                foreach (var item in listImageObjects) {
                    if (item != null)
                        item.color = colorNormal;
                }
            }
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
		// Nothing changes while GameEngine.isQuitting is set, and isSelected keeps its value.
		if (GameEngine.isQuitting) {
			return;
		}

        isSelected = false;
        UpdateSelectedState();
    }

    public void Update()
    {
        if (isSelected)
        {
            // The sine maps to 0..1, and flashMin shifts it to 0.3..1.3. Multiplied by
            // flashMultiplier 0.3, the alpha ranges from 0.09 to 0.39 with a period of 2π/6, about
            // 1.05 s. Unscaled time keeps the pulse running when Time.timeScale is 0.
            var t = (Mathf.Sin(Time.unscaledTime * flashSpeed) + 1) / 2;
            t += flashMin;

            // Flashing overwrites the color with colorFocus RGB and the pulsing alpha every frame,
            // replacing the color UpdateSelectedState set.
            if (flashFocusText && listTextObjects != null)
            {
                foreach (var item in listTextObjects)
                {
                    if (item != null)
                        item.color = new Color(colorFocus.r, colorFocus.g, colorFocus.b, t * flashMultiplier);
                }
            }

            if (flashFocusImage && listImageObjects != null)
            {
                foreach (var item in listImageObjects)
                {
                    if (item != null)
                        item.color = new Color(colorFocus.r, colorFocus.g, colorFocus.b, t * flashMultiplier);
                }
            }

            if (flashFocusObject && listGameObjects != null)
            {
                foreach (var item in listGameObjects)
                {
                    if (item != null)
                    {
                        // Focus objects keep their own Image RGB, and only the alpha pulses.
                        // Objects without an Image are not animated.
                        var imageComponent = item.GetComponent<Image>();
                        if (imageComponent != null)
                        {
                            imageComponent.color = new Color(imageComponent.color.r, imageComponent.color.g, imageComponent.color.b, t * flashMultiplier);
                        }
                    }
                }
            }
        }
    }

	// Helper to invoke a button Click action
	public void InvokeButtonClick(Button button)
	{
		// Sends a submit event to the button through the current EventSystem, as pressing submit
		// on it would, so the button's own submit handling runs.
		ExecuteEvents.Execute(button.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
	}
}
