/*
 * Switches global scene fog off just before the attached camera renders and puts the previous fog
 * setting back right after it finishes rendering.
 */
using UnityEngine;

public class CollectedCardIntro : MonoBehaviour
{
    public Camera _Camera;
    public Transform _MovingObject;

    private bool m_bSceneFogEnabled;

    private void OnPreRender()
    {
        m_bSceneFogEnabled = RenderSettings.fog;
        RenderSettings.fog = false;
    }

    private void OnPostRender()
    {
        RenderSettings.fog = m_bSceneFogEnabled;
    }
}
