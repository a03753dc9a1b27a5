/*
 * Edits the game's control settings through sliders and toggles, and switches the interface
 * language through a dropdown. Awake copies the stored values from GameControlSettings into the
 * controls and fills the language list, the controls are then edited freely, and OnDisable writes
 * every control back into GameControlSettings. SetDefault writes fixed defaults into
 * GameControlSettings and reloads the controls, so the defaults also pass through OnDisable when
 * the menu closes.
 */
using CyveTix.Game.UI;
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CardGameSystem
{
    public class SettingsMenu : MonoBehaviour
    {
        public Slider sliderDragThreshold;
        public Slider sliderAnimationSpeed;
        public Toggle toggleAutoPlay;
        public Toggle toggleFastPlay;
        public Toggle toggleWinAnimation;
        public Toggle toggleShowPoints;
        public Toggle toggleLeftHand;
        public Slider sliderDeselectTime;
        public Toggle toggleDragRotation;
        public Slider sliderOpaque;
        public Toggle toggleTouchMark;
        public Toggle toggleThrowCard;

        public TMP_Dropdown dropdownLanguage;

        /// <summary>
        /// False while SetupControls assigns control values, so that value-change events raised by
        /// those assignments play no sound.
        /// </summary>
        bool isUse = false;
        public List<string> languages = new List<string>();

        /// <summary>
        /// Slider values are saved as normalizedValue, a fraction from 0 to 1 across each slider's
        /// range. The opacity slider becomes an int from 0 to 255 by truncation, so 0.5 gives 127.
        /// That value is also passed to UIModalDialog.Opaque.
        /// </summary>
        private void OnDisable()
        {
            GameControlSettings.CardDragThreshold = sliderDragThreshold.normalizedValue;
            GameControlSettings.AnimationSpeed = sliderAnimationSpeed.normalizedValue;
            GameControlSettings.AutoPlayWhenSolved = toggleAutoPlay.isOn;
            GameControlSettings.FastPlay = toggleFastPlay.isOn;
            GameControlSettings.WinAnimation = toggleWinAnimation.isOn;
            GameControlSettings.ShowGameInfo = toggleShowPoints.isOn;
            GameControlSettings.LeftHand = toggleLeftHand.isOn;
            GameControlSettings.DeselectTime = sliderDeselectTime.normalizedValue;
            GameControlSettings.DragRotation = toggleDragRotation.isOn;
            GameControlSettings.BackgroundOpaque = (int)(sliderOpaque.normalizedValue * 255);
            GameControlSettings.TouchMark = toggleTouchMark.isOn;
            GameControlSettings.AnimateCardThrow = toggleThrowCard.isOn;
            UIModalDialog.Opaque = GameControlSettings.BackgroundOpaque;
        }

        private void Awake()
        {
            SetupControls();
            // Uses the index of the current language in the list, or 0 if it is not found.
            // languages is only appended to, so its order matches the dropdown options added
            // below.
            var _languages = LocalizationManager.GetAllLanguages();
            int langIndex = 0;
            for(int i = 0; i < _languages.Count; i++)
            {
                languages.Add(_languages[i]);
                if (string.Equals(LocalizationManager.CurrentLanguage, _languages[i]))
                {
                    langIndex = i;
                }
            }
            dropdownLanguage.ClearOptions();
            dropdownLanguage.AddOptions(_languages);
            dropdownLanguage.value = langIndex;
        }

        private void SetupControls()
        {
            // Setting isOn or a slider value raises that control's change event straight away,
            // which is why isUse stays false until every control has been assigned.
            isUse = false;
            sliderDragThreshold.normalizedValue = GameControlSettings.CardDragThreshold;
            sliderAnimationSpeed.normalizedValue = GameControlSettings.AnimationSpeed;
            toggleAutoPlay.isOn = GameControlSettings.AutoPlayWhenSolved;
            toggleFastPlay.isOn = GameControlSettings.FastPlay;
            toggleWinAnimation.isOn = GameControlSettings.WinAnimation;
            toggleShowPoints.isOn = GameControlSettings.ShowGameInfo;
            toggleLeftHand.isOn = GameControlSettings.LeftHand;
            sliderDeselectTime.normalizedValue = GameControlSettings.DeselectTime;
            toggleDragRotation.isOn = GameControlSettings.DragRotation;
            // Turns the 0 to 255 opacity into a fraction, so the default 180 becomes about 0.706.
            sliderOpaque.normalizedValue = (float)(GameControlSettings.BackgroundOpaque) / 255f;
            toggleTouchMark.isOn = GameControlSettings.TouchMark;
            toggleThrowCard.isOn = GameControlSettings.AnimateCardThrow;
            isUse = true;
        }

        /// <summary>
        /// The index parameter is replaced by the dropdown's current value. That value is looked up
        /// in languages to set both the language name and its code.
        /// </summary>
        public void LanguageChanged(int index)
        {
            index = dropdownLanguage.value;
            I2.Loc.LocalizationManager.SetLanguageAndCode(languages[index], I2.Loc.LocalizationManager.GetLanguageCode(languages[index]));
        }

        public void PlayButtonSound()
        {
            if (isUse)
            {
                SoundPlayer.PlaySound("menu", 1);
            }
        }

        public void GoHome()
        {
            SoundPlayer.PlaySound(Sound.EffectSoundIndex.Button, 1f);
            UIScene.GoBack();
        }

        /// <summary>
        /// Writes the defaults into GameControlSettings first; SetupControls then shows them in the
        /// controls without playing the menu sound.
        /// </summary>
        public void SetDefault()
        {
            SoundPlayer.PlaySound(Sound.EffectSoundIndex.Button, 1f);
            
            GameControlSettings.CardDragThreshold = 0.5f;
            GameControlSettings.AnimationSpeed = 0.5f;
            GameControlSettings.AutoPlayWhenSolved = true;
            GameControlSettings.FastPlay = true;
            GameControlSettings.WinAnimation = true;
            GameControlSettings.ShowGameInfo = true;
            GameControlSettings.LeftHand = false;
            GameControlSettings.DeselectTime = 0.2f;
            GameControlSettings.DragRotation = true;
            GameControlSettings.BackgroundOpaque = 180;
            GameControlSettings.TouchMark = true;
            GameControlSettings.AnimateCardThrow = false;

            SetupControls();
        }
    }
}
