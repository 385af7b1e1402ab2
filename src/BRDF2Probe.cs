/*
 * Rebuilds the scene's light probe spherical harmonics from a StageLight's orientation when run
 * from the component's context menu. For each probe, ConvertBRDF adds six directional lights: a
 * forward and backward pair colored from the BRDF texture, and right and up pairs in a fixed
 * color. AddSHDirectionalLight accumulates each light into one flat coefficient array, which is
 * then written back to LightmapSettings.
 */
using UnityEngine;

public class BRDF2Probe : MonoBehaviour
{
	public Texture2D	_BRDFTexture;

	[Range(0, 1)]
	public float		_Intensity = 1;

    private float[] coefficients;

	[ContextMenu("Convert BRDF")]
	void ConvertBRDF()
	{
		// Sized to the existing probe data and zero-filled; without a StageLight the zeros are
		// still written back, clearing every probe.
		coefficients = new float[LightmapSettings.lightProbes.coefficients.Length];

		int nNumProbes = LightmapSettings.lightProbes.count;

		StageLight stageLight = FindObjectOfType(typeof(StageLight)) as StageLight;
		// Nine SH terms times three color channels, so probe n starts at n*27.
		int nCoefsPerProbe = 27;

		if(stageLight != null)
		{
			float fIntensity	= _Intensity;

			for (int i = 0; i < coefficients.Length; i++) 
			{
				coefficients[i] = 0;
			}

			// Light travels along the light's forward axis, so the direction toward it is the
			// negation.
			Vector3 vecDirection = -stageLight.transform.forward;

			for(int nProbe = 0; nProbe < nNumProbes; ++nProbe)
			{
				Vector3 vecPointLightDir = vecDirection;

				Color pointLightColor = new Color(188.0f/255.0f, 158.0f/255.0f, 118.0f/255.0f);			
				Color pointLightColor2 = _BRDFTexture.GetPixelBilinear(1, 0);
				// The forward light takes the texture's colour at (1,0) and the opposite light the
				// colour at (0,0).
				AddSHDirectionalLight(pointLightColor2, vecPointLightDir, fIntensity, coefficients, nProbe * nCoefsPerProbe);
				
				pointLightColor2 = _BRDFTexture.GetPixelBilinear(0, 0);

				AddSHDirectionalLight(pointLightColor2, -vecPointLightDir, fIntensity, coefficients, nProbe * nCoefsPerProbe);

				pointLightColor = new Color(86.0f/255.0f, 91.0f/255.0f, 108.0f/255.0f) * 0.5f;

				vecPointLightDir = stageLight.transform.right;

				pointLightColor2 = _BRDFTexture.GetPixelBilinear(0.5f, 0.0f);
				AddSHDirectionalLight(pointLightColor, vecPointLightDir, fIntensity, coefficients, nProbe * nCoefsPerProbe);
				AddSHDirectionalLight(pointLightColor, -vecPointLightDir, fIntensity, coefficients, nProbe * nCoefsPerProbe);

				vecPointLightDir = stageLight.transform.up;
	
				pointLightColor2 = _BRDFTexture.GetPixelBilinear(0.5f, 0.1f);

				AddSHDirectionalLight(pointLightColor, vecPointLightDir, fIntensity, coefficients, nProbe * nCoefsPerProbe);
				AddSHDirectionalLight(pointLightColor, -vecPointLightDir, fIntensity, coefficients, nProbe * nCoefsPerProbe);
			}
		}

		LightmapSettings.lightProbes.coefficients = coefficients;
    }

    /// <summary>
    /// Evaluates the nine band 0 to 2 SH basis terms for direction, scales each by a colour channel
    /// times doubled intensity and a constant, and adds the result at index with RGB interleaved:
    /// term j writes index+3j, +3j+1 and +3j+2. It adds rather than overwrites, so several lights
    /// sum. Example: term 0 with red 1 and intensity 1 adds about 1.668 to coefficients[index].
    /// </summary>
    void AddSHDirectionalLight(Color color, Vector3 direction, float intensity, float[] coefficients, int index)
    {
        const float shBand0 = 0.2820948f;
        const float shBand1 = 0.48860252f;
        const float shBand2 = 1.0925485f;
        const float shBand2Zonal = 0.9461747f;
        const float shBand2Last = 0.54627424f;
        const float shOneThird = 0.33333334f;

		float[] sh = new float[9];
		sh[0] = shBand0;
		sh[1] = -direction[1] * shBand1;
		sh[2] = direction[2] * shBand1;
		sh[3] = -direction[0] * shBand1;
		sh[4] = direction[0] * direction[1] * shBand2;
		sh[5] = -direction[1] * direction[2] * shBand2;
		sh[6] = (direction[2] * direction[2] - shOneThird) * shBand2Zonal;
		sh[7] = -direction[0] * direction[2] * shBand2;
		sh[8] = (direction[0] * direction[0] - direction[1] * direction[1]) * shBand2Last;

		float fFudgeValue = 2.956793f;

		intensity = intensity * 2;

		float fRed			= (color.r * intensity * fFudgeValue);
		float fGreen		= (color.g * intensity * fFudgeValue);
		float fBlue			= (color.b * intensity * fFudgeValue);

        for (int j = 0; j < 9; j++)
        {
			float fValue = sh[j];
            coefficients[index + (3 * j + 0)] += fValue * fRed;
            coefficients[index + (3 * j + 1)] += fValue * fGreen;
            coefficients[index + (3 * j + 2)] += fValue * fBlue;
        }
    }
}
