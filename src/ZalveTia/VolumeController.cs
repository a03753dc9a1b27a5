/*
 * Two-way link between two UI sliders and the sound and music volumes. The sliders are set from
 * the managers on Awake, and their change handlers write back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ZalveTia
{
public class VolumeController : MonoBehaviour
{
    public Slider soundVolumeSlider;
    public Slider musicVolumeSlider;

	void Awake()
	{
		if (soundVolumeSlider != null) {
			// normalizedValue maps the volume onto the slider's own min–max range, so the slider
			// may use any range.
			soundVolumeSlider.normalizedValue = SoundManager.GetVolume();
		}

		if (musicVolumeSlider != null) {
			musicVolumeSlider.normalizedValue = MusicManager.GetVolume();
		}
	}

    public void SoundValueChanged()
    {
        if (soundVolumeSlider != null)
		{
            SoundManager.SetVolume(soundVolumeSlider.normalizedValue);
        }
    }

    public void MusicValueChanged()
    {
        if (musicVolumeSlider != null)
        {
            MusicManager.SetVolume(musicVolumeSlider.normalizedValue, true);
        }
    }
}
}
