// StageLight: marks the stage's own lights. MapLooper keeps the lights that carry it and removes
// the others; BRDF2Probe takes its directions for the light probes.
using UnityEngine;

public class StageLight : MonoBehaviour
{
}
