/*
 * Plays interface sounds through buttonSoundMain for press, release, hover and unhover on a UI
 * control. Start caches whichever Toggle, Button, Slider or TMP_Dropdown sits on the same object,
 * and each handler returns early when any cached one is not interactable, so a disabled control
 * makes no sound. A plain control sounds down on press and up on release. In toggle mode the press
 * is silent and the release picks its sound from toggleObj's active state; hover enter and exit
 * call SoundTDown and SoundTUp.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class buttonSoundScript : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    public buttonSoundMain.buttonTypes buttonType;
    public bool toggle;
    public bool invertToggle;
    public GameObject toggleObj;
    private Toggle Utoggle;
    private Button UButton;
    private Slider USlider;
    private TMP_Dropdown UDropdown;

    void Start()
    {
        Utoggle = GetComponent<Toggle>();
        UButton = GetComponent<Button>();
        USlider = GetComponent<Slider>();
        UDropdown = GetComponent<TMP_Dropdown>();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // A component missing from the object is null and skips its check, so only controls
        // actually present can silence the sound.
        if (Utoggle != null && Utoggle.interactable == false)
            return;
        if (UButton != null && UButton.interactable == false)
            return;
        if (USlider != null && USlider.interactable == false)
            return;
        if (UDropdown != null && UDropdown.interactable == false)
            return;
        // Not inverted, an active toggleObj at release plays SoundDown and an inactive one
        // SoundUp; invertToggle swaps the two. toggleObj must be assigned whenever toggle is set.
        if (toggle)
        {
            if (invertToggle)
            {
                if (toggleObj.activeSelf)
                    buttonSoundMain.SoundUp(buttonType);
                else
                    buttonSoundMain.SoundDown(buttonType); 
            }
            else
            {
                if (toggleObj.activeSelf)
                    buttonSoundMain.SoundDown(buttonType);
                else
                    buttonSoundMain.SoundUp(buttonType);
            }
        } else
            buttonSoundMain.SoundUp(buttonType);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (Utoggle != null && Utoggle.interactable == false)
            return;
        if (UButton != null && UButton.interactable == false)
            return;
        if (USlider != null && USlider.interactable == false)
            return;
        if (UDropdown != null && UDropdown.interactable == false)
            return;
        // Skipping the press in toggle mode leaves a single sound per click, chosen in
        // OnPointerUp.
        if (!toggle)
            buttonSoundMain.SoundDown(buttonType);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Utoggle != null && Utoggle.interactable == false)
            return;
        if (UButton != null && UButton.interactable == false)
            return;
        if (USlider != null && USlider.interactable == false)
            return;
        if (UDropdown != null && UDropdown.interactable == false)
            return;
        buttonSoundMain.SoundTDown(buttonType);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (Utoggle != null && Utoggle.interactable == false)
            return;
        if (UButton != null && UButton.interactable == false)
            return;
        if (USlider != null && USlider.interactable == false)
            return;
        if (UDropdown != null && UDropdown.interactable == false)
            return;
        buttonSoundMain.SoundTUp(buttonType);
    }
}
