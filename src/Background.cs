/*
 * Drives level-to-level background changes by picking the BackgroundParam for the next slope's
 * level, recoloring it when the level is procedural, pushing it to the two background slopes, and
 * hiding and re-showing the rotating elements around that swap. ChangeBackground is the entry
 * point: the delayed path hides, waits, applies SetNewBackground and then shows, while the
 * immediate path does the same with no waits. m_bChanging stays true from ChangeBackground until
 * ShowBackground finishes, and IsChanging reports it. Start reads the main slope's first keypoint,
 * so Slope.InstanceMainSlope must already return a slope.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Background : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake and cleared in its own OnDestroy, so Instance() returns null before Awake and
    /// after destruction, and an old background destroyed after a new one woke leaves the new one.
    /// </summary>
    private static Background s_Instance = null;
    public static Background Instance()
    {
        return s_Instance;
    }

    /// <summary>
    /// Becomes true after the first SetNewBackground and is not reset anywhere here.
    /// </summary>
    private bool m_bReady = false;
    public bool bReady
    {
        get { return m_bReady; }
    }

	// Use this for initialization
    private void Awake() 
    {
        s_Instance = this;
	}
    private void OnDestroy()
    {
        if (s_Instance == this)
            s_Instance = null;
    }

	/// <summary>
	/// Collects every RotatingElement under this object once, in hierarchy order, and hides them
	/// all at once. An immediate hide never yields, so that coroutine finishes inside
	/// StartCoroutine before ChangeBackground(true) builds and shows the first background.
	/// </summary>
	private void Start () 
    {
        m_RotatingElements = gameObject.GetComponentsInChildren<RotatingElement>();
        
        StartCoroutine(HideBackground(true));

        NextSlopeParam = Slope.InstanceMainSlope().Keypoints[0].slopeParams;
        ChangeBackground(true);
	}

    /// <summary>
    /// Order matters: HideBackground walks this array from last to first and ShowBackground from
    /// first to last.
    /// </summary>
    private RotatingElement[] m_RotatingElements; 

    /// <summary>
    /// Looked up by level in SetBackgroundIndex. backgroundParam returns the entry at
    /// m_BackgroundParamIndex, which stays -1 until the first ChangeBackground.
    /// </summary>
    public BackgroundParam[] m_BackgroundParams;
    private int m_BackgroundParamIndex = -1;

    #region Procedural params

    /// <summary>
    /// Saturation, brightness and alpha sets used by SetNewBackground for the three procedural
    /// modes. The hue always comes from the slope's primary or secondary color or from white.
    /// </summary>
    public ProceduralParams m_MonochromeProceduralParams = new ProceduralParams();
    public ProceduralParams m_BicolorProceduralParams = new ProceduralParams();
    public ProceduralParams m_WhiteAndColorProceduralParams = new ProceduralParams();

    #endregion

    public BackgroundParam backgroundParam
    {
        get { return m_BackgroundParams[m_BackgroundParamIndex]; }
    }

    /// <summary>
    /// Linear search for the first entry whose m_eLevel matches; for levels [A, B, C] and B it
    /// stores 1. An unknown level logs an error and falls back to entry 0, so the index is never
    /// negative afterwards.
    /// </summary>
    private void SetBackgroundIndex(ELevel eLevel)
    {
        int i = 0;
        foreach (BackgroundParam currParam in m_BackgroundParams)
        {
            if (currParam.m_eLevel == eLevel)
            {
                m_BackgroundParamIndex = i;
                return;
            }
            i++;
        }
        Debug.LogError("Can't find level");
        m_BackgroundParamIndex = 0;
    }

    /// <summary>
    /// When this is still null at ChangeBackground, the main slope's current slopeParams are used
    /// instead.
    /// </summary>
    public SlopeParams NextSlopeParam { get; set; }

    /// <summary>
    /// The index is chosen before either path, so backgroundParam already points at the new entry
    /// while the old elements are hiding. bImmediate true applies and shows the background within
    /// this call, and clears m_bChanging before returning. False starts ChangeBackroundInternal,
    /// which takes at least 1.8 seconds of fixed waits (1.3 plus 0.5) plus the element pauses.
    /// </summary>
    public void ChangeBackground(bool bImmediate)
    {
        m_bChanging = true;

        if (NextSlopeParam == null)
            NextSlopeParam = (Slope.InstanceMainSlope()).slopeParams;

        SetBackgroundIndex(NextSlopeParam.m_eLevel);

        if (!bImmediate)
            StartCoroutine(ChangeBackroundInternal());
        else
        {
            SetNewBackground();

            StartCoroutine(ShowBackground(true));
        }
    }
    

    /// <summary>
    /// HideBackground runs as its own coroutine while this one waits a fixed 1.3 seconds, whatever
    /// the element pauses add up to. The index check always passes when reached from
    /// ChangeBackground, because SetBackgroundIndex never leaves the index negative.
    /// </summary>
    private IEnumerator ChangeBackroundInternal()
    {
        if (m_BackgroundParamIndex >= 0)
        {
            StartCoroutine(HideBackground(false));
            yield return new WaitForSeconds (1.3f);
        }

        SetNewBackground();

        StartCoroutine(ShowBackground(false));
    }

    /// <summary>
    /// Recolors the selected BackgroundParam only when its level is ProceduralSimple; other levels
    /// use their stored values unchanged. In every mode an HSBColor keeps the hue it was built from
    /// while s, b and a are overwritten from the matching ProceduralParams, so each local is reused
    /// for several targets with only its hue carried over. Writes to m_SharedMaterial change every
    /// renderer sharing that material.
    /// </summary>
    private void SetNewBackground()
    {
        if (backgroundParam.m_eLevel == ELevel.ProceduralSimple)
        {
            // Slopes, sky and dust take the primary color's hue; the three shade-above overlays
            // start from white's hue instead.
            if (NextSlopeParam.m_ProceduralGenerationType == EProceduralGenerationType.Monochrome)
            {
                 HSBColor hsbColor = new HSBColor( NextSlopeParam.m_PrimaryColor);
                 HSBColor hsbColorOverlap = new HSBColor(Color.white);

                //light close to dark
                 hsbColorOverlap.s = m_MonochromeProceduralParams.m_LightDark_S;
                 hsbColorOverlap.b = m_MonochromeProceduralParams.m_LightDark_B;
                 hsbColorOverlap.a = m_MonochromeProceduralParams.m_LightDark_A;
                backgroundParam.m_SlopeMainShadeAbove = hsbColorOverlap.ToColor();

                //dark
                hsbColor.s = m_MonochromeProceduralParams.m_SlopeDark_S;
                hsbColor.b = m_MonochromeProceduralParams.m_SlopeDark_B;
                hsbColor.a = m_MonochromeProceduralParams.m_SlopeDark_A;
                backgroundParam.m_SlopeDark.m_SharedMaterial.color = hsbColor.ToColor();

                //dark top
                hsbColorOverlap.s = m_MonochromeProceduralParams.m_LightLight_S;
                hsbColorOverlap.b = m_MonochromeProceduralParams.m_LightLight_B;
                hsbColorOverlap.a = m_MonochromeProceduralParams.m_LightLight_A;
                backgroundParam.m_SlopeDark.m_SharedMaterialShadeAbove.color = hsbColorOverlap.ToColor();

                //light 
                hsbColor.s = m_MonochromeProceduralParams.m_SlopeLight_S;
                hsbColor.b = m_MonochromeProceduralParams.m_SlopeLight_B;
                hsbColor.a = m_MonochromeProceduralParams.m_SlopeLight_A;
                backgroundParam.m_SlopeLight.m_SharedMaterial.color = hsbColor.ToColor();

                //light top
                hsbColorOverlap.s = m_MonochromeProceduralParams.m_LightSky_S;
                hsbColorOverlap.b = m_MonochromeProceduralParams.m_LightSky_B;
                hsbColorOverlap.a = m_MonochromeProceduralParams.m_LightSky_A;
                backgroundParam.m_SlopeLight.m_SharedMaterialShadeAbove.color = hsbColorOverlap.ToColor();
                                

                //sky
                hsbColor.s = m_MonochromeProceduralParams.m_Sky_S;
                hsbColor.b = m_MonochromeProceduralParams.m_Sky_B;
                hsbColor.a = m_MonochromeProceduralParams.m_Sky_A;
                backgroundParam.m_Sky = hsbColor.ToColor();

                //dust 1
                hsbColor.s = m_MonochromeProceduralParams.m_Dust1_S;
                hsbColor.b = m_MonochromeProceduralParams.m_Dust1_B;
                hsbColor.a = m_MonochromeProceduralParams.m_Dust1_A;
                // Dust entries 0 and 1 are indexed directly, so m_DustList needs at least two
                // objects carrying a ParticleSystem.
                backgroundParam.m_DustSettings.m_DustList[0].GetComponent<ParticleSystem>().startColor = hsbColor.ToColor();

                //dust 2
                hsbColor.s = m_MonochromeProceduralParams.m_Dust2_S;
                hsbColor.b = m_MonochromeProceduralParams.m_Dust2_B;
                hsbColor.a = m_MonochromeProceduralParams.m_Dust2_A;
                backgroundParam.m_DustSettings.m_DustList[1].GetComponent<ParticleSystem>().startColor = hsbColor.ToColor();
            }
            else if (NextSlopeParam.m_ProceduralGenerationType == EProceduralGenerationType.Bicolore)
            {
                HSBColor hsbColorPrimary = new HSBColor(NextSlopeParam.m_PrimaryColor);
                HSBColor hsbColorSecondary = new HSBColor(NextSlopeParam.m_SecondaryColor);

                //light close to dark
                hsbColorSecondary.s = m_BicolorProceduralParams.m_LightDark_S;
                hsbColorSecondary.b = m_BicolorProceduralParams.m_LightDark_B;
                hsbColorSecondary.a = m_BicolorProceduralParams.m_LightDark_A;
                backgroundParam.m_SlopeMainShadeAbove = hsbColorSecondary.ToColor();

                //dark
                hsbColorPrimary.s = m_BicolorProceduralParams.m_SlopeDark_S;
                hsbColorPrimary.b = m_BicolorProceduralParams.m_SlopeDark_B;
                hsbColorPrimary.a = m_BicolorProceduralParams.m_SlopeDark_A;
                backgroundParam.m_SlopeDark.m_SharedMaterial.color = hsbColorPrimary.ToColor();

                //dark top
                hsbColorSecondary.s = m_BicolorProceduralParams.m_LightLight_S;
                hsbColorSecondary.b = m_BicolorProceduralParams.m_LightLight_B;
                hsbColorSecondary.a = m_BicolorProceduralParams.m_LightLight_A;
                backgroundParam.m_SlopeDark.m_SharedMaterialShadeAbove.color = hsbColorSecondary.ToColor();

                //light 
                hsbColorPrimary.s = m_BicolorProceduralParams.m_SlopeLight_S;
                hsbColorPrimary.b = m_BicolorProceduralParams.m_SlopeLight_B;
                hsbColorPrimary.a = m_BicolorProceduralParams.m_SlopeLight_A;
                backgroundParam.m_SlopeLight.m_SharedMaterial.color = hsbColorPrimary.ToColor();

                //light top
                hsbColorSecondary.s = m_BicolorProceduralParams.m_LightSky_S;
                hsbColorSecondary.b = m_BicolorProceduralParams.m_LightSky_B;
                hsbColorSecondary.a = m_BicolorProceduralParams.m_LightSky_A;
                backgroundParam.m_SlopeLight.m_SharedMaterialShadeAbove.color = hsbColorSecondary.ToColor();


                //sky
                hsbColorSecondary.s = m_BicolorProceduralParams.m_Sky_S;
                hsbColorSecondary.b = m_BicolorProceduralParams.m_Sky_B;
                hsbColorSecondary.a = m_BicolorProceduralParams.m_Sky_A;
                backgroundParam.m_Sky = hsbColorSecondary.ToColor();

                //dust 1
                hsbColorPrimary.s = m_BicolorProceduralParams.m_Dust1_S;
                hsbColorPrimary.b = m_BicolorProceduralParams.m_Dust1_B;
                hsbColorPrimary.a = m_BicolorProceduralParams.m_Dust1_A;
                backgroundParam.m_DustSettings.m_DustList[0].GetComponent<ParticleSystem>().startColor = hsbColorPrimary.ToColor();

                //dust 2
                hsbColorSecondary.s = m_BicolorProceduralParams.m_Dust2_S;
                hsbColorSecondary.b = m_BicolorProceduralParams.m_Dust2_B;
                hsbColorSecondary.a = m_BicolorProceduralParams.m_Dust2_A;
                backgroundParam.m_DustSettings.m_DustList[1].GetComponent<ParticleSystem>().startColor = hsbColorSecondary.ToColor();
            }
            else if (NextSlopeParam.m_ProceduralGenerationType == EProceduralGenerationType.WhiteAndColor)
            {
                HSBColor hsbColor = new HSBColor(Color.white);
                HSBColor hsbColorBack = new HSBColor(NextSlopeParam.m_PrimaryColor);

                //light close to dark
                hsbColorBack.s = m_WhiteAndColorProceduralParams.m_LightDark_S;
                hsbColorBack.b = m_WhiteAndColorProceduralParams.m_LightDark_B;
                hsbColorBack.a = m_WhiteAndColorProceduralParams.m_LightDark_A;
                backgroundParam.m_SlopeMainShadeAbove = hsbColorBack.ToColor();

                //dark
                hsbColor.s = m_WhiteAndColorProceduralParams.m_SlopeDark_S;
                hsbColor.b = m_WhiteAndColorProceduralParams.m_SlopeDark_B;
                hsbColor.a = m_WhiteAndColorProceduralParams.m_SlopeDark_A;
                backgroundParam.m_SlopeDark.m_SharedMaterial.color = hsbColor.ToColor();

                //dark top
                hsbColorBack.s = m_WhiteAndColorProceduralParams.m_LightLight_S;
                hsbColorBack.b = m_WhiteAndColorProceduralParams.m_LightLight_B;
                hsbColorBack.a = m_WhiteAndColorProceduralParams.m_LightLight_A;
                backgroundParam.m_SlopeDark.m_SharedMaterialShadeAbove.color = hsbColorBack.ToColor();

                //light 
                hsbColor.s = m_WhiteAndColorProceduralParams.m_SlopeLight_S;
                hsbColor.b = m_WhiteAndColorProceduralParams.m_SlopeLight_B;
                hsbColor.a = m_WhiteAndColorProceduralParams.m_SlopeLight_A;
                backgroundParam.m_SlopeLight.m_SharedMaterial.color = hsbColor.ToColor();

                //light top
                hsbColor.s = m_WhiteAndColorProceduralParams.m_LightSky_S;
                hsbColor.b = m_WhiteAndColorProceduralParams.m_LightSky_B;
                hsbColor.a = m_WhiteAndColorProceduralParams.m_LightSky_A;
                backgroundParam.m_SlopeLight.m_SharedMaterialShadeAbove.color = hsbColor.ToColor();


                //sky
                hsbColorBack.s = m_WhiteAndColorProceduralParams.m_Sky_S;
                hsbColorBack.b = m_WhiteAndColorProceduralParams.m_Sky_B;
                hsbColorBack.a = m_WhiteAndColorProceduralParams.m_Sky_A;
                backgroundParam.m_Sky = hsbColorBack.ToColor();

                //dust 1
                hsbColor.s = m_WhiteAndColorProceduralParams.m_Dust1_S;
                hsbColor.b = m_WhiteAndColorProceduralParams.m_Dust1_B;
                hsbColor.a = m_WhiteAndColorProceduralParams.m_Dust1_A;
                backgroundParam.m_DustSettings.m_DustList[0].GetComponent<ParticleSystem>().startColor = hsbColor.ToColor();

                //dust 2
                hsbColorBack.s = m_WhiteAndColorProceduralParams.m_Dust2_S;
                hsbColorBack.b = m_WhiteAndColorProceduralParams.m_Dust2_B;
                hsbColorBack.a = m_WhiteAndColorProceduralParams.m_Dust2_A;
                backgroundParam.m_DustSettings.m_DustList[1].GetComponent<ParticleSystem>().startColor = hsbColorBack.ToColor();
            }
        }

        // Trees are recolored from the materials just written, so they match the new slope colors.
        // Unity's object check skips slopes that are unassigned or destroyed.
        if (m_SlopeDark)
        {        
            Spawner_Tree[] Trees = m_SlopeDark.GetComponentsInChildren<Spawner_Tree>();
            foreach (Spawner_Tree currTree in Trees)
                currTree.UpdateColor(backgroundParam.m_SlopeDark.m_SharedMaterial.color);
        }

        if (m_SlopeLight)
        {
            Spawner_Tree[] Trees = m_SlopeLight.GetComponentsInChildren<Spawner_Tree>();
            foreach (Spawner_Tree currTree in Trees)
                currTree.UpdateColor(backgroundParam.m_SlopeLight.m_SharedMaterial.color);
        }

        // Each background slope takes the new params and rebuilds from its own first keypoint.
        if (m_SlopeDark)
        {
            m_SlopeDark.slopeParams = backgroundParam.m_SlopeDark;
            m_SlopeDark.ChangeLevelInternal(m_SlopeDark.Keypoints[0], false);
        }
        if (m_SlopeLight)
        {
            m_SlopeLight.slopeParams = backgroundParam.m_SlopeLight;
            m_SlopeLight.ChangeLevelInternal(m_SlopeLight.Keypoints[0], false);
        }
        
        m_bReady = true;
    }

    /// <summary>
    /// Walks the elements from last to first. When not immediate it waits each element's
    /// PauseBeforeNextOnHiding after hiding it, so the hide spans the sum of those pauses;
    /// immediate mode never yields.
    /// </summary>
    private IEnumerator HideBackground(bool bImmediate)
    {
        for (int i = m_RotatingElements.Length - 1; i >= 0; --i)
        {
            m_RotatingElements[i].Hide(bImmediate);

            if (!bImmediate)
                yield return new WaitForSeconds(m_RotatingElements[i].PauseBeforeNextOnHiding);
        }
    }


    /// <summary>
    /// Starts the sky and overlay color fades, which take one second each in ChangeMaterialColor.
    /// When animated, it lets them run half a second before the elements appear.
    /// </summary>
    private IEnumerator ShowBackground(bool bImmediate)
    {
        m_SkyChangeMaterialColor.StartChange(backgroundParam.m_Sky, bImmediate);
        m_LightDarkChangeMaterialColor.StartChange(backgroundParam.m_SlopeMainShadeAbove, bImmediate);

        if (!bImmediate)
            yield return new WaitForSeconds(0.5f);
    
        // i counts down, so Length - 1 - i counts up: with three elements it shows 0, 1, 2, the
        // reverse of the hiding order.
        for (int i = m_RotatingElements.Length - 1; i >= 0; --i)
        {
            m_RotatingElements[m_RotatingElements.Length - 1 - i].Show(bImmediate);

            if (!bImmediate)
                yield return new WaitForSeconds(m_RotatingElements[m_RotatingElements.Length - 1 - i].PauseBeforeNextOnShowing);
        }

        // Only after the last element shows is the player told about the level and m_bChanging
        // cleared, so IsChanging covers the whole sequence. The sound plays only when the pawn has
        // more than one level and audio effects are on.
        ShuttlePlayerController.Instance().OnLevelChange(backgroundParam.m_eLevel);

        if(ShuttlePlayerController.Instance().Pawn.NbLevels > 1 && GameMusic.Instance().bPlayAudioEffect)
            m_LevelChangeAudioFx.Play();
    
        m_bChanging = false;
    }

    public Slope m_SlopeDark;
    public Slope m_SlopeLight;
    public BackgrounLayer_Texture m_SkyTop;
    public ChangeMaterialColor m_SkyChangeMaterialColor;
    public ChangeMaterialColor m_LightDarkChangeMaterialColor;

    private bool m_bChanging = false;
    public bool IsChanging() { return m_bChanging; }
    
    public AudioSource m_LevelChangeAudioFx;
}
