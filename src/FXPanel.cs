/*
 * Keeps a panel of distortion, reverb and echo controls in step with stored effect settings and
 * the drum kit's audio effects. When the panel is enabled, values read from PlayerPrefabs_Utils
 * set the three toggles, rotate six knob images, fill six value labels and position three sliders.
 * Each change handler follows the same path: it converts the control's rotation or slider value to
 * an effect parameter and stores it. Only while that effect's toggle is on does it send the full
 * parameter set to drumkitController, reading the other two parameters back from storage. Paired
 * Calc methods convert in both directions, so a value stored by a handler restores the same
 * control position on the next enable.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class FXPanel : MonoBehaviour
{
    public DrumkitController drumkitController;    
    public Toggle Distortion_Toggle, Reverb_Toggle, Echo_Toggle;  

    public Image Distortion_BandWidth_circle_Image, Distortion_LowPassCutOff_circle_Image, Reverb_Time_circle_Image, Reverb_HighFreqRatio_circle_Image, Echo_Delay_circle_Image, Echo_Feedback_circle_Image;  
    public Text Distortion_EQBandWidth_Text, Distortion_LowPassCutOff_Text, ReverbTime_Text, ReverbHighFreqRatioText, EchoDealy_Text, EchoFeedback_Text;
    /// <summary>
    /// Slider values convert linearly: distortion intensity and echo wet/dry mix are divided by
    /// 100, and reverb mix maps -96 to 0 and 0 to 1.
    /// </summary>
    public Slider Distortion_Intensity_Edget_Slider, Reverb_footSlider, Echo_footSlider; 

    void OnEnable()
    {
        InitToggleStat();
        InitRotationState();
        InitText();
        InitSliderState(); 
    }

    void InitToggleStat()
    {
        Distortion_Toggle.isOn = PlayerPrefabs_Utils.GetDistortionOPEN();
        Reverb_Toggle.isOn = PlayerPrefabs_Utils.GetReverbOPEN();
        Echo_Toggle.isOn = PlayerPrefabs_Utils.GetEchoOPEN();  
    }

    void InitRotationState()
    {
        Quaternion Distortion_BandWidth_circle_Quaternion = CalcQuaternionByDistorEQBandWidth(PlayerPrefabs_Utils.GetDistortionPostEQBandwidth());
        // Quaternion.Euler(0, 0, a) gives a quaternion whose x and y are zero, so copying only z
        // and w keeps the same rotation about the view axis.
        Distortion_BandWidth_circle_Image.rectTransform.rotation = new Quaternion(0, 0, Distortion_BandWidth_circle_Quaternion.z, Distortion_BandWidth_circle_Quaternion.w);

        Quaternion Distortion_LowPassCutOff_circle_Quaternion = CalcQuaternionByDistorLowPassCutOff(PlayerPrefabs_Utils.GetDistortionPreLowpassCutoff());
        Distortion_LowPassCutOff_circle_Image.rectTransform.rotation = new Quaternion(0, 0, Distortion_LowPassCutOff_circle_Quaternion.z, Distortion_LowPassCutOff_circle_Quaternion.w);

        Quaternion ReverbTime_circle_Quaternion = CalcQuaternionByReverbTime(PlayerPrefabs_Utils.GetReverbTime());
        Reverb_Time_circle_Image.rectTransform.rotation = new Quaternion(0, 0, ReverbTime_circle_Quaternion.z, ReverbTime_circle_Quaternion.w);

        Quaternion ReverbHighFreqRatio_circle_Quaternion = CalcQuaternionByReverbHighFreqRatio(PlayerPrefabs_Utils.GetReverbHighFreqRTRatio());
        Reverb_HighFreqRatio_circle_Image.rectTransform.rotation = new Quaternion(0, 0, ReverbHighFreqRatio_circle_Quaternion.z, ReverbHighFreqRatio_circle_Quaternion.w);

        Quaternion Echo_Delay_circle_Quaternion = CalcQuaternionByEchoDelay(PlayerPrefabs_Utils.GetEchoDelay());
        Echo_Delay_circle_Image.rectTransform.rotation = new Quaternion(0, 0, Echo_Delay_circle_Quaternion.z, Echo_Delay_circle_Quaternion.w);

        Quaternion Echo_Feedback_circle_Quaternion = CalcQuaternionByEchoFeedback(PlayerPrefabs_Utils.GetEchoFeedback());
        Echo_Feedback_circle_Image.rectTransform.rotation = new Quaternion(0, 0, Echo_Feedback_circle_Quaternion.z, Echo_Feedback_circle_Quaternion.w);
    }

    void InitText()
    {
        // Labels set here use one decimal, while the change handlers below truncate to whole
        // numbers, so the same bandwidth can read 2075.0Hz on opening and 2075Hz after a turn.
        Distortion_EQBandWidth_Text.text = PlayerPrefabs_Utils.GetDistortionPostEQBandwidth().ToString("0.0") + "Hz";
        Distortion_LowPassCutOff_Text.text = PlayerPrefabs_Utils.GetDistortionPreLowpassCutoff().ToString("0.0") + "Hz";
        ReverbTime_Text.text = PlayerPrefabs_Utils.GetReverbTime().ToString("0.0") + "ms";
        // The stored ratio is a fraction of 1, so 0.5 shows as 50.0%; echo feedback on the next
        // line is already stored as a percentage.
        ReverbHighFreqRatioText.text = (PlayerPrefabs_Utils.GetReverbHighFreqRTRatio() * 100).ToString("0.0") + "%";
        EchoDealy_Text.text = PlayerPrefabs_Utils.GetEchoDelay().ToString("0.0") + "ms";
        EchoFeedback_Text.text = PlayerPrefabs_Utils.GetEchoFeedback().ToString("0.0") + "%";
    }

    void InitSliderState()
    {
        Distortion_Intensity_Edget_Slider.value = CalcSliderValueByDistorIntensity(PlayerPrefabs_Utils.GetDistortionIntensityEdge());
        Reverb_footSlider.value = CalcSliderByReverbMix(PlayerPrefabs_Utils.GetReverbMix());
        Echo_footSlider.value = CalcSliderByEchoWebDry(PlayerPrefabs_Utils.GetEchoWetDryMix());
    }


    #region 失真

    /// <summary>
    /// Turning the effect on pushes all three stored distortion parameters at once, so knob and
    /// slider edits made while it was off take effect here; turning it off only changes the state.
    /// </summary>
    public void OnDistortionToggleChange()
    {
        PlayerPrefabs_Utils.SetDistortionOPEN(Distortion_Toggle.isOn);
        drumkitController.setFxDistortionState(Distortion_Toggle.isOn);
        if (Distortion_Toggle.isOn)
        {
            drumkitController.SetFxDistortionParams(PlayerPrefabs_Utils.GetDistortionIntensityEdge(), PlayerPrefabs_Utils.GetDistortionPostEQBandwidth(), PlayerPrefabs_Utils.GetDistortionPreLowpassCutoff());
        }
    }

    //失真 EQ带宽圆圈
    public void OnDistortionEQBandWidthCircleChange(Quaternion quaternion)
    {
        // Only the changed parameter comes from the knob; the other two distortion parameters
        // passed to the controller are read from storage.
        float EQBandWidth = CalcDistorEQBandWidthByQuaternion(quaternion);
        PlayerPrefabs_Utils.SetDistortionPostEQBandwidth(EQBandWidth);
        if (Distortion_Toggle.isOn)
        {
            drumkitController.SetFxDistortionParams(PlayerPrefabs_Utils.GetDistortionIntensityEdge(), EQBandWidth, PlayerPrefabs_Utils.GetDistortionPreLowpassCutoff());
        }
        // The (int) cast truncates, so 2075.9 shows as 2075Hz.
        Distortion_EQBandWidth_Text.text = (int)EQBandWidth + "Hz";
        Debug.Log("fEQBandWidth: " + EQBandWidth);
    }

    //低通截止频率 圆圈
    public void OnDistortionLowPassCutOffChange(Quaternion quaternion)
    {
        float fLowPassCutOff = CalcDistorLowPassCutOffByQuaternion(quaternion);
        PlayerPrefabs_Utils.SetDistortionPreLowpassCutoff(fLowPassCutOff);
        if (Distortion_Toggle.isOn)
        {
            drumkitController.SetFxDistortionParams(PlayerPrefabs_Utils.GetDistortionIntensityEdge(), PlayerPrefabs_Utils.GetDistortionPostEQBandwidth(), fLowPassCutOff);
        }
        Distortion_LowPassCutOff_Text.text = (int)fLowPassCutOff + "Hz";
        Debug.Log("fPreLowPassCutOff: " + fLowPassCutOff);
    }

    //边缘失真 footSlider
    public void OnDistortion_footSlider_ValueChange()
    {
        // A slider value of 0.35 becomes an intensity of 35.
        float fIntensityEdge = CalcDistortIntensityBySlider(Distortion_Intensity_Edget_Slider.value);
        PlayerPrefabs_Utils.SetDistortionIntensityEdge(fIntensityEdge);
        if (Distortion_Toggle.isOn)
        {
            drumkitController.SetFxDistortionParams(fIntensityEdge, PlayerPrefabs_Utils.GetDistortionPostEQBandwidth(), PlayerPrefabs_Utils.GetDistortionPreLowpassCutoff());
        }
        Debug.Log("fIntensityEdge: " + fIntensityEdge);
    }

    /// <summary>
    /// Maps 100..8000 onto one full turn, with larger values turning the other way from positive z:
    /// 2075 gives 360*1975/7900 = 90, negated to -90; 6025 gives 270, folded to 360-270 = 90, which
    /// is the same orientation as -270. Both branches therefore equal -fEuler modulo 360.
    /// </summary>
    Quaternion CalcQuaternionByDistorEQBandWidth(float _value)
    {
        float fEuler = 360f * (_value - 100) / 7900f;
        if (fEuler > 180f)
        {
            fEuler = 360 - fEuler;
        }
        else
        {
            fEuler = -fEuler;
        }
        return Quaternion.Euler(0, 0, fEuler);
    }

    /// <summary>
    /// Inverse of the method above. eulerAngles.z is reported in 0..360, so a knob set from -90
    /// reads 270 and gives 100 + 90/360*7900 = 2075.
    /// </summary>
    float CalcDistorEQBandWidthByQuaternion(Quaternion quaternion)
    {
        return 100 + (360 - quaternion.eulerAngles.z) / 360 * 7900;
    }



    /// <summary>
    /// Uses the same 100..8000 scale and the same folding as the EQ bandwidth knob.
    /// </summary>
    Quaternion CalcQuaternionByDistorLowPassCutOff(float _value)
    {
        float fEuler = 360f * (_value - 100) / 7900f;
        if (fEuler > 180f)
        {
            fEuler = 360 - fEuler;
        }
        else
        {
            fEuler = -fEuler;
        }
        return Quaternion.Euler(0, 0, fEuler);
    }
    float CalcDistorLowPassCutOffByQuaternion(Quaternion quaternion)
    {
        return 100 + (360 - quaternion.eulerAngles.z) / 360 * 7900;
    }

    /// <summary>
    /// Slider position is intensity divided by 100; CalcDistortIntensityBySlider multiplies it
    /// back.
    /// </summary>
    float CalcSliderValueByDistorIntensity(float intensityEdge)
    {
        return intensityEdge / 100f;
    }
    float CalcDistortIntensityBySlider(float sliderValue)
    {
        return sliderValue * 100;
    }
    #endregion 失真

    #region 混响
    /// <summary>
    /// Same pattern as the distortion toggle: store the state, switch the effect, and push the
    /// stored mix, time and ratio only when switched on.
    /// </summary>
    public void OnReverbToggleValueChange()
    {
        PlayerPrefabs_Utils.SetReverbOPEN(Reverb_Toggle.isOn);
        drumkitController.setFxReverbState(Reverb_Toggle.isOn);
        if (Reverb_Toggle.isOn)
        {
            drumkitController.SetFxReverbParams(PlayerPrefabs_Utils.GetReverbMix(), PlayerPrefabs_Utils.GetReverbTime(), PlayerPrefabs_Utils.GetReverbHighFreqRTRatio());
        }
    }
    //fReverbTime
    public void OnReverbTimeValueChange(Quaternion quaternion)
    {
        float fReverbTime = CalcReverbTimeByQuaternion(quaternion);
        PlayerPrefabs_Utils.SetReverbTime(fReverbTime);
        if (Reverb_Toggle.isOn)
        {
            drumkitController.SetFxReverbParams(PlayerPrefabs_Utils.GetReverbMix(), fReverbTime, PlayerPrefabs_Utils.GetReverbHighFreqRTRatio());
        }
        ReverbTime_Text.text = (int)fReverbTime + "ms";
        Debug.Log("fReverbTime: " + fReverbTime);
    }

    //fHighFreqRatio
    public void OnReverbHighFreqRatioValueChange(Quaternion quaternion)
    {
        float fHighFreqRatio = CalcReverbHighFreqRatioByQuaternion(quaternion);
        PlayerPrefabs_Utils.SetReverbHighFreqRTRatio(fHighFreqRatio);
        if (Reverb_Toggle.isOn)
        {
            drumkitController.SetFxReverbParams(PlayerPrefabs_Utils.GetReverbMix(), PlayerPrefabs_Utils.GetReverbTime(), fHighFreqRatio);
        }

        // This label is not cast to int. The ratio is already cut to three decimals, so 0.5 shows
        // as 50%.
        ReverbHighFreqRatioText.text = (fHighFreqRatio * 100) + "%";
        Debug.Log("fHighFreqRatio: " + fHighFreqRatio);
    }

    //fReverbMix  slider
    public void OnReverb_footSlider_ValueChange()
    {
        float fReverbMix = CalcReverbMixBySlider(Reverb_footSlider.value);
        PlayerPrefabs_Utils.SetReverbMix(fReverbMix);
        if (Reverb_Toggle.isOn)
        {
            drumkitController.SetFxReverbParams(fReverbMix, PlayerPrefabs_Utils.GetReverbTime(), PlayerPrefabs_Utils.GetReverbHighFreqRTRatio());
        }
        Debug.Log("fReverbMix: " + fReverbMix);
    }

    /// <summary>
    /// One full turn spans 0..3000 ms; 750 ms gives 90 degrees, applied as -90.
    /// </summary>
    Quaternion CalcQuaternionByReverbTime(float _value)
    {
        float fEuler = 360f * _value / 3000f;
        if (fEuler > 180f)
        {
            fEuler = 360 - fEuler;
        }
        else
        {
            fEuler = -fEuler;
        }
        return Quaternion.Euler(0, 0, fEuler);
    }

    float CalcReverbTimeByQuaternion(Quaternion quaternion)
    {
        // Adds 0.001, then truncates to three decimals. A z of 270 is a quarter turn: 0.001 +
        // 749.99975 = 750.00075, times 1000 and cast to int gives 750000, so the result is 750.
        return (int)((0.001f + ((360 - quaternion.eulerAngles.z) / 360) * 2999.999f) * 1000f) / 1000f;
    }

    Quaternion CalcQuaternionByReverbHighFreqRatio(float _value)
    {
        // The ratio is itself the fraction of a turn: 0.5 gives 180, which is not above 180, so it
        // is applied as -180.
        float fEuler = 360f * _value;
        if (fEuler > 180f)
        {
            fEuler = 360 - fEuler;
        }
        else
        {
            fEuler = -fEuler;
        }
        return Quaternion.Euler(0, 0, fEuler);
    }

    float CalcReverbHighFreqRatioByQuaternion(Quaternion quaternion)
    {
        // Truncates the fraction of a turn to three decimals, so a z of 270 gives 0.25.
        return (int)(((360 - quaternion.eulerAngles.z) / 360) * 1000) / 1000f;
    }

    float CalcSliderByReverbMix(float _value)
    {
        // Maps reverb mix -96..0 onto slider 0..1, so -48 gives 0.5; CalcReverbMixBySlider is the
        // exact inverse.
        return (_value + 96) / 96;
    }
    float CalcReverbMixBySlider(float sliderValue)
    {
        return -96 + sliderValue * 96;
    }
    #endregion 混响

    #region 回声
    public void OnEchoToggleValueChange()
    {
        PlayerPrefabs_Utils.SetEchoOPEN(Echo_Toggle.isOn);
        drumkitController.setFxEchoState(Echo_Toggle.isOn);
        if (Echo_Toggle.isOn)
        {
            // The echo controller call takes wet/dry mix, feedback and delay, in that order.
            drumkitController.SetFxEchoParams(PlayerPrefabs_Utils.GetEchoWetDryMix(), PlayerPrefabs_Utils.GetEchoFeedback(), PlayerPrefabs_Utils.GetEchoDelay());
        }
    }

    //echoDelay
    public void OnEchoDelayValueChange(Quaternion quaternion)
    {
        float echoDelay = CalcEchoDelayByQuaternion(quaternion);
        PlayerPrefabs_Utils.SetEchoDelay(echoDelay);
        if (Echo_Toggle.isOn)
        {
            drumkitController.SetFxEchoParams(PlayerPrefabs_Utils.GetEchoWetDryMix(), PlayerPrefabs_Utils.GetEchoFeedback(), echoDelay);
        }
        EchoDealy_Text.text = (int)echoDelay + "ms";
        Debug.Log("fEchoDelay: " + echoDelay);
    }

    //echoFeedback
    public void OnEchoFeedbackValueChange(Quaternion quaternion)
    {
        float echoFeedback = CalcEchoFeedbackByQuaternion(quaternion);
        PlayerPrefabs_Utils.SetEchoFeedback(echoFeedback);
        if (Echo_Toggle.isOn)
        {
            drumkitController.SetFxEchoParams(PlayerPrefabs_Utils.GetEchoWetDryMix(), echoFeedback, PlayerPrefabs_Utils.GetEchoDelay());
        }
        // echoFeedback is a whole number from the int cast in its Calc method, so it prints
        // without decimals.
        EchoFeedback_Text.text = echoFeedback + "%";
        Debug.Log("fEchoFeedback: " + echoFeedback);
    }

    //fWetDryMix
    public void OnEcho_footSlider_ValueChange()
    {
        float fWetDryMix = CalcEchoWebDryBySlider(Echo_footSlider.value);
        PlayerPrefabs_Utils.SetEchoWetDryMix(fWetDryMix);
        if (Echo_Toggle.isOn)
        {
            drumkitController.SetFxEchoParams(fWetDryMix, PlayerPrefabs_Utils.GetEchoFeedback(), PlayerPrefabs_Utils.GetEchoDelay());
        }
        Debug.Log("fWetDryMix: " + fWetDryMix);
    }


    float CalcEchoDelayByQuaternion(Quaternion quaternion)
    {
        // Covers 1..2000 ms over one turn, truncated to three decimals: a z of 270 gives 1 +
        // 0.25*1999 = 500.75.
        return (int)((1 + ((360 - quaternion.eulerAngles.z) / 360) * 1999) * 1000) / 1000f;
    }

    Quaternion CalcQuaternionByEchoDelay(float _value)
    {
        // Inverse of the delay mapping: 500.75 gives 360*499.75/1999 = 90 degrees, applied as -90.
        float fEuler = 360 * (_value - 1) / 1999;
        if (fEuler > 180)
        {
            fEuler = 360 - fEuler;
        }
        else
        {
            fEuler = -fEuler;
        }
        return Quaternion.Euler(0, 0, fEuler);
    }

    float CalcEchoFeedbackByQuaternion(Quaternion quaternion)
    {
        // Yields a whole percent by truncation: a z of 270 gives 25.
        return (int)((360 - quaternion.eulerAngles.z) / 360 * 100);
    }
    Quaternion CalcQuaternionByEchoFeedback(float _value)
    {
        float fEuler = 360f * _value / 100;
        if (fEuler > 180f)
        {
            fEuler = 360 - fEuler;
        }
        else
        {
            fEuler = -fEuler;
        }
        return Quaternion.Euler(0, 0, fEuler);
    }

    float CalcSliderByEchoWebDry(float _value)
    {
        // Wet/dry mix 0..100 becomes slider 0..1; CalcEchoWebDryBySlider multiplies back by 100.
        return _value / 100;
    }
    float CalcEchoWebDryBySlider(float value)
    {
        return value * 100;
    }
    #endregion 回声
}
