// Stand-in for the Cardboard VR SDK: plain state on components, no head tracking or stereo rendering; written for this project.
using UnityEngine;
using UnityEngine.EventSystems;

public class Cardboard : MonoBehaviour
{
    public bool VRModeEnabled { get; set; }
    public bool EnableSettingsButton { get; set; }
}

public class CardboardHead : MonoBehaviour
{
    public bool trackPosition = true;
    public bool trackRotation = true;
}

public class CardboardReticle : MonoBehaviour
{
    /// <summary>Whether the reticle may hide its cursor (set by allowCursorInvisible, cleared by ensureCursorVisible).</summary>
    public bool cursorInvisibleAllowed { get; private set; }

    public void allowCursorInvisible()
    {
        cursorInvisibleAllowed = true;
    }

    public void ensureCursorVisible()
    {
        cursorInvisibleAllowed = false;
    }
}

/// <summary>The gaze input module; it reads no head pose here, so it sends no events.</summary>
public class GazeInputModule : BaseInputModule
{
}
