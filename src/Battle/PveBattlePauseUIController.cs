/*
 * Shows and hides the pause panel and turns each of its four buttons into one OnPauseUIButtonEvent
 * call carrying that button's type. ShowPauseUI fills the wave label and reads the music and sound
 * switches from PlayerPrefs before showing the panel. The labels therefore match the stored
 * settings each time the panel opens.
 */
using System;
using UnityEngine;

/// <summary>
/// The pause menu: the wave reached, music and sound switches, quit and resume.
/// </summary>
public class PveBattlePauseUIController : UIControllerBase
{
    public enum EButtonType
    {
        GameMusic,
        GameSound,
        QuitGame,
        ResumeGame,
    }

    public GameObject PauseUI;
    [AutoBind("PauseUI/WaveLabel")] public UILabel WaveLabel;
    [AutoBind("PauseUI/MusicButton")] public UIButton MusicButton;
    [AutoBind("PauseUI/SoundButton")] public UIButton SoundButton;
    [AutoBind("PauseUI/QuitButton")] public UIButton QuitButton;
    [AutoBind("PauseUI/ResumeButton")] public UIButton ResumeButton;
    [AutoBind("PauseUI/MusicLabel")] public UILabel MusicLabel;
    [AutoBind("PauseUI/SoundLabel")] public UILabel SoundLabel;

    public event Action<EButtonType> OnPauseUIButtonEvent;

    void Awake()
    {
        Bind(MusicButton, EButtonType.GameMusic);
        Bind(SoundButton, EButtonType.GameSound);
        Bind(QuitButton, EButtonType.QuitGame);
        Bind(ResumeButton, EButtonType.ResumeGame);
    }

    public void ShowPauseUI(int waveIndex, int waveCount)
    {
        // waveIndex is zero-based, so index 2 of 5 waves shows 3/5.
        WaveLabel.text = (waveIndex + 1) + "/" + waveCount;
        UpdateMusicButtonState();
        UpdateSoundButtonState();
        PauseUI.SetActive(true);
    }

    public void HidePauseUI()
    {
        PauseUI.SetActive(false);
    }

    public void UpdateMusicButtonState()
    {
        // A missing key counts as 1, so music shows On until some other value is stored.
        MusicLabel.text = PlayerPrefs.GetInt("GameMusic", 1) == 1 ? "On" : "Off";
    }

    public void UpdateSoundButtonState()
    {
        SoundLabel.text = PlayerPrefs.GetInt("GameSound", 1) == 1 ? "On" : "Off";
    }

    public override void ClearContext()
    {
        OnPauseUIButtonEvent = null;
    }

    private void Bind(UIButton button, EButtonType type)
    {
        // The type is captured separately for each button. The event is read at click time, so
        // handlers added after Awake still receive clicks and none do after ClearContext.
        UIEventListener.Get(button.gameObject).onClick = go => { if (OnPauseUIButtonEvent != null) OnPauseUIButtonEvent(type); };
    }
}
