// Stand-in for Unity's image effects SunShafts, SSAOEffect and Vignetting (Standard Assets): only their enabled state.
using UnityEngine;

/// <summary>
/// Draws nothing in this stub, unlike the Standard Assets effect, which renders in OnRenderImage.
/// </summary>
public class SunShafts : MonoBehaviour
{
}

public class SSAOEffect : MonoBehaviour
{
}

public class Vignetting : MonoBehaviour
{
}
