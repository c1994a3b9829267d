using UnityEngine;

/// <summary>A camera post effect; the camera's owner (S3DCamsHandlerScript, screenshotscript) switches it on and off.</summary>
public class postprocessingscript : MonoBehaviour
{
    /// <summary>Re-applies the effect's settings on a settings refresh; enabled stays as its owner set it.</summary>
    public void FStart()
    {
    }
}
