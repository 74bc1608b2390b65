/*
 * Moves a material's color to a target either at once or over one second on a smoothstep curve,
 * optionally mirroring it into the main camera's background color.
 */
using UnityEngine;

public class ChangeMaterialColor : MonoBehaviour 
{
    public Material m_Material;
    public bool m_bCamera = false;
    private bool m_bAnimating;
    private Color m_StartColor = Color.white;
    private Color m_DestColor  = Color.white;
    private float m_StartTime;

    public void StartChange(Color color, bool bInstant)
    {
        if (bInstant)
        {
            m_Material.color = color;
            m_bAnimating = false;
        }
        else
        {
           // The fade starts from whatever the material shows now, so a change started mid-fade
           // continues from the current color.
           m_DestColor = color;
           m_StartColor = m_Material.color;
           m_bAnimating = true;
           m_StartTime = Time.time;
        }

        if (m_bCamera)
        {
            Camera.main.backgroundColor = m_Material.color;
        }
    }

    void Update()
    {
        if (m_bAnimating)
        {
            float totalAnimationTime = 1;

            // After 0.5 seconds lerpTime is 0.5 and SmoothStep gives 0.5, halfway. From one second
            // on it gives exactly 1, which writes the target and ends the animation.
            float runTime = Time.time - m_StartTime;
            float lerpTime = runTime / totalAnimationTime;
            float percent = Mathf.SmoothStep(0, 1, lerpTime);
            percent = Mathf.Clamp01(percent);

            if (percent == 1)
            {
                m_bAnimating = false;
            }
            m_Material.color = Color.Lerp(m_StartColor, m_DestColor, percent);

            if (m_bCamera)
            {
                Camera.main.backgroundColor = m_Material.color;
            }
        }
    }

}
